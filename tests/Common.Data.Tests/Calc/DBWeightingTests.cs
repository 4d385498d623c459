/*
 * Tests DBWeighting, which looks up the weighting gain for each point's frequency. Process either
 * adds that gain to the point's Input and Output in place or hands it to a callback. The expected
 * gains are the values of the A, C and D curves at the tested frequencies.
 */
using Common.Data.Helpers.Calc;
using Common.Interfaces.Core.Common;
using Common.Interfaces.Enums;
using Xunit;

namespace Common.Data.Tests.Calc
{
    public class DBWeightingTests
    {
        private static ProbePoint[] Frame() => new[]
        {
            new ProbePoint { Frequency = 100, Input = 50, Output = 60 },
            new ProbePoint { Frequency = 1000, Input = 50, Output = 60 },
        };

        private static double Gain(WeightingType type, int frequency)
        {
            // NaN stays in place if the callback never runs, so a missing call fails the assertion
            // instead of passing as 0.
            var gain = double.NaN;
            // This overload passes each point's index and gain to the callback and does not change
            // the point.
            new DBWeighting(type).Process(new[] { new ProbePoint { Frequency = frequency } }, (i, g) => gain = g);
            return gain;
        }

        [Fact]
        public void AWeightingAddsGainToInputAndOutputUntilTypeChanges()
        {
            var weighting = new DBWeighting(WeightingType.A);
            var points = Frame();
            weighting.Process(points);
            // A-weighting is -19.1 dB at 100 Hz and 0 dB at 1 kHz.
            Assert.Equal(50 - 19.14, points[0].Input, 0.01);
            // The same gain is added to Output as to Input.
            Assert.Equal(60 - 19.14, points[0].Output, 0.01);
            Assert.Equal(50, points[1].Input, 0.01);
            // Same count, other frequencies: the gains follow the frequencies.
            points = new[] { new ProbePoint { Frequency = 1000, Input = 50 }, new ProbePoint { Frequency = 100, Input = 50 } };
            weighting.Process(points);
            Assert.Equal(50, points[0].Input, 0.01);
            Assert.Equal(50 - 19.14, points[1].Input, 0.01);

            weighting.Type = WeightingType.Z;
            points = Frame();
            weighting.Process(points);
            // Z weighting leaves a fresh frame at its 50 dB input.
            Assert.Equal(50, points[0].Input);

            weighting.Type = WeightingType.None;
            weighting.Process(points);
            // These are the points already processed with Z, so an Output of 60 shows that None
            // leaves them unchanged as well.
            Assert.Equal(60, points[0].Output);
        }

        [Fact]
        public void CAndDWeightingFollowTheirStandardCurves()
        {
            // C: -0.3 dB at 100 Hz, -1.3 dB at 50 Hz. D: 0 dB at 1 kHz, +8 dB at 2 kHz.
            Assert.Equal(0, Gain(WeightingType.C, 1000), 0.01);
            Assert.Equal(-0.3, Gain(WeightingType.C, 100), 0.05);
            Assert.Equal(-1.3, Gain(WeightingType.C, 50), 0.05);
            Assert.Equal(0, Gain(WeightingType.D, 1000), 0.05);
            Assert.Equal(8.0, Gain(WeightingType.D, 2000), 0.1);
        }
    }
}
