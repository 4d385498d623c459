/*
 * Tests the pure-tone average and AI calculators in two ways: as live objects bound to a curve,
 * and as static helpers. The first test builds a curve through a Session and wraps it in a
 * PTACalculator with an observable frequency list and in an AICalculator. It then edits a point
 * level and the frequency list and expects both values to refresh without any explicit
 * recalculation call. The static tests pin rounding, stopping at missing or non-Ok points, the
 * fallback value, and AI interpolation and clamping.
 */
using Common.Data.Aud.Audiometry;
using Common.Data.Common;
using Common.Data.Helpers.Calc;
using Common.Interfaces.Enums;
using Seldavex.MvvmTools.Collections;
using Xunit;

namespace Common.Data.Tests.Calc
{
    public class PtaAiCalculatorTests
    {
        /// <summary>
        /// Status defaults to Ok; tests pass NoResponse to make points that the calculators must
        /// treat as unusable.
        /// </summary>
        private static AudiometryDataPoint Pt(int frequency, int level, AudStatus status = AudStatus.Ok) =>
            new AudiometryDataPoint(frequency, level, status);

        [Fact]
        public void LevelChangeInSessionCurveUpdatesPtaAndAiAtOnce()
        {
            var ds = new Session(ModuleId.Audiometry, Earside.Right, null, null).GetDataSet<AudiometryDataSet>(TestId.Audiometry);
            var curve = ds.CreateCurve();
            ds.Data.Add(curve);
            // Points are added in ascending frequency, so 1000 Hz sits at index 2, which the level
            // change below relies on.
            foreach (var f in new[] { 250, 500, 1000, 2000, 3000, 4000, 6000 })
                curve.Add(Pt(f, 10));
            // An ObservableCollection is used so that removing a frequency later reaches the
            // calculator without building a new one.
            var frequencies = new ObservableCollection<int> { 500, 1000, 2000 };
            var pta = new PTACalculator(frequencies, curve);
            var ai = new AICalculator(curve);
            Assert.Equal(10, pta.PTAValue);
            // Every band up to 4000 Hz clamps to 30; 6000 Hz gives 33 - 10.
            Assert.Equal((0.9204 * 30 + 0.0796 * 23) / 30, ai.AIValue.Value, 1e-9);

            // Raising 1000 Hz to 40 gives a PTA of (10 + 40 + 10) / 3 = 20.
            curve[2].Level = 40;
            Assert.Equal(20, pta.PTAValue);
            // 1000 Hz: 50.3 - 40; 1500 Hz interpolated to 25: 48.4 - 25.
            var rest = 30 * (0.0617 + 0.1671 + 0.1328 + 0.1285 + 0.1039) + 23 * 0.0796;
            Assert.Equal((rest + 10.3 * 0.1943 + 23.4 * 0.1321) / 30, ai.AIValue.Value, 1e-9);

            // Only 500 and 1000 Hz remain, so the PTA is (10 + 40) / 2 = 25. This shows the
            // calculator reads the live list rather than a copy taken in its constructor.
            frequencies.Remove(2000);
            Assert.Equal(25, pta.PTAValue);
        }

        [Fact]
        public void CalculatePtaRoundsAndStopsAtMissingOrInvalidPoints()
        {
            var curve = new AudiometryCurveData { Pt(500, 20), Pt(1000, 25), Pt(2000, 35), Pt(4000, 50, AudStatus.NoResponse) };
            // (20 + 25 + 35) / 3 = 26.67, which rounds to 27.
            Assert.Equal(27, PTACalculator.CalculatePTA(new[] { 500, 1000, 2000 }, curve));
            // A duplicate frequency counts twice: (20 + 20 + 25) / 3 = 21.67, which rounds to 22.
            Assert.Equal(22, PTACalculator.CalculatePTA(new[] { 500, 500, 1000 }, curve));
            // 3000 Hz has no point, so the result is null even though 500 Hz exists.
            Assert.Null(PTACalculator.CalculatePTA(new[] { 500, 3000 }, curve));
            // 4000 Hz is NoResponse, so the third argument, -1, comes back in place of null.
            Assert.Equal(-1, PTACalculator.CalculatePTA(new[] { 4000, 3000 }, curve, -1));
            // An empty frequency list and a null curve both give null rather than zero or an
            // exception.
            Assert.Null(PTACalculator.CalculatePTA(new int[0], curve));
            Assert.Null(PTACalculator.CalculatePTA(new[] { 500 }, null));
        }

        [Fact]
        public void CalculateAiInterpolatesClampsAndStopsAboveLastPoint()
        {
            // 250 Hz takes the 500 Hz level; 1000 and 1500 Hz lie on the line to 2000 Hz; 3000 Hz ends the sum.
            var curve = new AudiometryCurveData { Pt(500, 20), Pt(2000, 40) };
            var expected = 30 * 0.0617 + 30 * 0.1671 + (50.3 - 80.0 / 3) * 0.1943 + (48.4 - 100.0 / 3) * 0.1321 + 7.3 * 0.1328;
            Assert.Equal(expected / 30, AICalculator.CalculateAI(curve).Value, 1e-9);
            // A curve at 60 dB from 250 to 6000 Hz gives exactly 0.
            Assert.Equal(0, AICalculator.CalculateAI(new AudiometryCurveData { Pt(250, 60), Pt(6000, 60) }));
            // An empty curve gives 0, not null.
            Assert.Equal(0, AICalculator.CalculateAI(new AudiometryCurveData()));
        }
    }
}
