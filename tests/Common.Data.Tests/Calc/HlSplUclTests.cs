/*
 * Tests HL2SPLCalculator, which converts a hearing-level curve or a single level to sound pressure
 * level, and PredictedUCL, which derives a curve of uncomfortable levels from the valid thresholds
 * of a curve. Both take the ear side from the input, and both return null for a null or empty
 * curve.
 */
using System.Linq;
using Common.Data.Aud.Audiometry;
using Common.Data.Common;
using Common.Data.Helpers.Calc;
using Common.Interfaces.Enums;
using Xunit;

namespace Common.Data.Tests.Calc
{
    public class HlSplUclTests
    {
        private static AudiometryDataPoint Pt(int frequency, int level, AudStatus status = AudStatus.Ok) =>
            new AudiometryDataPoint(frequency, level, status);

        [Fact]
        public void SplCurveConvertsValidPointsWithinTableAndLevelsOutsideIt()
        {
            var ds = new Session(ModuleId.Audiometry, Earside.Left, null, null).GetDataSet<AudiometryDataSet>(TestId.Audiometry);
            var curve = ds.CreateCurve();
            curve.Earside = Earside.Left;
            ds.Data.Add(curve);
            // 100 Hz and 10000 Hz lie outside the conversion table, and the 4000 Hz point has
            // NoResponse; the assertions below show that all three are dropped.
            foreach (var p in new[] { Pt(100, 10), Pt(125, 5), Pt(1250, 20), Pt(2000, 10), Pt(4000, 30, AudStatus.NoResponse), Pt(10000, 10) })
                curve.Add(p);

            var spl = HL2SPLCalculator.HL2SPL(curve);

            // 125 Hz: 5 + 24; 1250 Hz: 20 + 7.1; 2000 Hz: 10 + 12.5 rounds away from zero.
            Assert.Equal(new[] { 125, 1250, 2000 }, spl.Select(p => p.Frequency));
            Assert.Equal(new[] { 29, 27, 23 }, spl.Select(p => p.Level));
            Assert.Equal(Earside.Left, spl.Earside);
            Assert.Equal(12.5, HL2SPLCalculator.HL2SPL(0, 40));
            Assert.Equal(64.0, HL2SPLCalculator.HL2SPL(100, 40));
            // The single-level overload still returns a number for frequencies the curve overload
            // drops: 100 Hz is given the same +24 as 125 Hz, and 9000 Hz gives 0.
            Assert.Equal(0.0, HL2SPLCalculator.HL2SPL(9000, 40));
            Assert.Null(HL2SPLCalculator.HL2SPL(null));
            // An empty curve gives null, not an empty result.
            Assert.Null(HL2SPLCalculator.HL2SPL(new AudiometryCurveData()));
        }

        [Fact]
        public void PredictedUclFromValidThresholds()
        {
            var curve = new AudiometryCurveData { Pt(500, 39), Pt(1000, 40), Pt(2000, 60), Pt(4000, 70, AudStatus.CouldNotTest), Pt(8000, 80) };
            curve.Earside = Earside.Right;

            var ucl = PredictedUCL.CalcPredictedUCL(curve);

            // The 4000 Hz point marked CouldNotTest is left out, and every other threshold gets a
            // predicted level.
            Assert.Equal(new[] { 500, 1000, 2000, 8000 }, ucl.Select(p => p.Frequency));
            // Thresholds of 39 and 40 both give 110, then 60 gives 120 and 80 gives 130.
            Assert.Equal(new[] { 110, 110, 120, 130 }, ucl.Select(p => p.Level));
            Assert.Equal(ThresholdType.UncomfThreshold, ucl.ThresholdType);
            Assert.Equal(Earside.Right, ucl.Earside);
            Assert.Null(PredictedUCL.CalcPredictedUCL(new AudiometryCurveData()));
        }
    }
}
