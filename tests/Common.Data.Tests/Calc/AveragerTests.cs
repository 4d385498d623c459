/*
 * Tests the Ltas averagers and the point averagers. The Ltas averagers average a window of the
 * last AverageCount frames; the point averagers blend each new frame into the stored one by Alpha.
 * Each kind works either on plain values or on decibels, and the decibel kinds are checked against
 * DbMean.
 */
using System;
using Common.Data.Helpers.Calc;
using Common.Interfaces.Core.Common;
using Xunit;

namespace Common.Data.Tests.Calc
{
    public class AveragerTests
    {
        // 0 dB and 20 dB averaged as amplitudes: (1 + 10) / 2.
        private static readonly double DbMean = 20 * Math.Log10(5.5);

        private static ProbePoint Probe(int frequency, double input, double output) =>
            new ProbePoint { Frequency = frequency, Input = input, Output = output };

        [Fact]
        public void LtasAveragesWindowOfCopiedFrames()
        {
            // Window of two frames: 60 gives 60, then (60 + 80) / 2 = 70, then (80 + 100) / 2 = 90
            // once the oldest frame is dropped.
            var ltas = new LtasDouble { AverageCount = 2 };
            var frame = new[] { 60.0 };
            Assert.Equal(60, ltas.Process(frame)[0]);
            frame[0] = 80;
            Assert.Equal(70, ltas.Process(frame)[0]);
            frame[0] = 100;
            Assert.Equal(90, ltas.Process(frame)[0]);
            // The same array is changed and passed in again each time, yet the earlier values stay
            // in the mean, so Process keeps copies of the frames.
            Assert.Equal(2, ltas.Count);

            Assert.Equal(new[] { 10.0, 20.0 }, ltas.Process(new[] { 10.0, 20.0 }));
            // A frame of a different length starts a new window, so the result equals that frame
            // alone and Count falls back to 1.
            Assert.Equal(1, ltas.Count);
            ltas.AverageCount = 2.5;
            // A fractional count of 2.5 reads back as 3.
            Assert.Equal(3, ltas.AverageCount);
            // Changing AverageCount clears the stored window, so Points is null.
            Assert.Null(ltas.Points);
            ltas.AverageCount = 1;
            // With a window of one frame, Process returns the caller's own array, not a copy.
            Assert.Same(frame, ltas.Process(frame));
        }

        [Fact]
        public void EachLtasKindAveragesInItsDomain()
        {
            var db = new LtasDb();
            db.Process(new[] { 0.0 });
            // LtasDb turns 0 and 20 dB into amplitudes, averages them and converts back, which
            // gives DbMean of about 14.8 dB and not the linear 10.
            Assert.Equal(DbMean, db.Process(new[] { 20.0 })[0], 1e-9);

            var probeDb = new LtasProbePointDb();
            probeDb.Process(new[] { Probe(500, 0, 20) });
            var p = probeDb.Process(new[] { Probe(600, 20, 20) })[0];
            // This averager keeps the first frame's frequency (500), although the second frame has
            // 600.
            Assert.Equal(500, p.Frequency);
            Assert.Equal(DbMean, p.Input, 1e-9);
            // Both outputs are 20 dB, so their mean in either domain is 20.
            Assert.Equal(20, p.Output, 1e-9);

            var probeLinear = new LtasProbePointLinear();
            probeLinear.Process(new[] { Probe(500, 0, 20) });
            // Linear mean of the outputs: (20 + 40) / 2 = 30.
            Assert.Equal(30, probeLinear.Process(new[] { Probe(500, 20, 40) })[0].Output);

            var gainDb = new LtasGainPointDb();
            gainDb.Process(new[] { new GainPoint(500, 0) });
            Assert.Equal(DbMean, gainDb.Process(new[] { new GainPoint(500, 20) })[0].Gain, 1e-9);
            var gainLinear = new LtasGainPointLinear();
            gainLinear.Process(new[] { new GainPoint(500, 0) });
            // The same two gains averaged linearly give (0 + 20) / 2 = 10.
            Assert.Equal(10, gainLinear.Process(new[] { new GainPoint(500, 20) })[0].Gain);
        }

        [Fact]
        public void PointAveragersBlendFramesByAlphaInTheirDomain()
        {
            // Number 4 gives an alpha of 1/4: 40 + (80 − 40) / 4 = 50 for Input and 80 + (40 − 80)
            // / 4 = 70 for Output.
            var averager = new ProbePointLinearAverager { Number = 4 };
            averager.Average(new[] { Probe(500, 40, 80) });
            var p = averager.Average(new[] { Probe(600, 80, 40) })[0];
            // Unlike the Ltas averager, the point averager takes the newest frame's frequency.
            Assert.Equal(600, p.Frequency);
            Assert.Equal(50, p.Input);
            Assert.Equal(70, p.Output);

            // A null frame leaves the stored points as they are, and Count stays at 2.
            Assert.Same(averager.Points, averager.Average(null));
            Assert.Equal(2, averager.Count);
            averager.Average(new ProbePoint[3]);
            Assert.Equal(3, averager.Points.Length);
            // A frame of three points replaces the stored two, and Count still rises by one, to 3.
            Assert.Equal(3, averager.Count);
            averager.Reset();
            Assert.Equal(0, averager.Count);
            Assert.Null(averager.Points);
            averager.Number = 0;
            // Number 0 reads back as an Alpha of 1, and Alpha 0 reads back as a Number of 1.
            Assert.Equal(1, averager.Alpha);
            averager.Alpha = 0;
            Assert.Equal(1, averager.Number);

            var probeDb = new ProbePointDbAverager(0.5);
            probeDb.Average(new[] { Probe(500, 0, 20) });
            // With alpha 0.5, blending 0 dB into 20 dB in the amplitude domain gives the same
            // DbMean as a two-frame mean.
            Assert.Equal(DbMean, probeDb.Average(new[] { Probe(500, 20, 20) })[0].Input, 1e-9);

            var gainDb = new GainPointDbAverager(0.5);
            gainDb.Average(new[] { new GainPoint(500, 0) });
            // The two frames have different frequencies, and the gains are still blended into
            // DbMean.
            Assert.Equal(DbMean, gainDb.Average(new[] { new GainPoint(600, 20) })[0].Gain, 1e-9);

            // The default alpha of 1 keeps only the newest frame.
            var gainLinear = new GainPointLinearAverager();
            gainLinear.Average(new[] { new GainPoint(500, 0) });
            Assert.Equal(20, gainLinear.Average(new[] { new GainPoint(600, 20) })[0].Gain);
        }
    }
}
