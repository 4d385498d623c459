/*
 * Tests WrCalculator. The calculator picks a word recognition level and score from a curve using a
 * method (Max, First or Interpolate) and a target score, and writes the result to the curve's
 * WrScore while it is alive. The tests cover live refresh on word and level edits, skipping
 * NoResponse points, and masking taken from the points used. They also cover returning null rather
 * than extrapolating, and a binaural curve that forces Max and reports a second-ear level.
 */
using Common.Data.Aud.Speech;
using Common.Data.Aud.WordRecognition;
using Common.Data.Common;
using Common.Data.Helpers.Calc;
using Common.Interfaces.Enums;
using Xunit;

namespace Common.Data.Tests.Calc
{
    public class WrCalculatorTests
    {
        /// <summary>
        /// The masking level is optional; only the interpolation and binaural cases set it.
        /// </summary>
        private static SpeechDataPoint Pt(int level, double score, AudStatus status = AudStatus.Ok, int? masking = null) =>
            new SpeechDataPoint { Level = level, FixedScore = score, FixedWordCount = 10, Status = status, MaskingLevel = masking };

        [Fact]
        public void WrFollowsWordsAndLevelsOfSessionCurveAndIsWrittenToIt()
        {
            var ds = new Session(ModuleId.Audiometry, Earside.Left, null, null).GetDataSet<WordRecognitionDataSet>(TestId.WR);
            var curve = ds.CreateCurve();
            curve.Earside = Earside.Left;
            ds.Data.Add(curve);
            var a = new SpeechDataPoint { Level = 40 };
            var b = new SpeechDataPoint { Level = 50 };
            // Point a scores 1 of 2 (50%) and point b scores 3 of 4 (75%).
            foreach (var weight in new[] { 1.0, 0 })
                a.Add(new SpeechWord("a", weight));
            foreach (var weight in new[] { 1.0, 1, 1, 0 })
                b.Add(new SpeechWord("b", weight));
            curve.Add(a);
            curve.Add(b);
            // Max takes the best-scoring point, b at 50 dB, whatever the target of 50.
            using var calc = new WrCalculator(WrCalculationMethod.Max, 50, curve);

            Assert.Equal(50, curve.WrScore.Level);
            Assert.Equal(75, curve.WrScore.Score);
            // Only the chosen point's four words are counted.
            Assert.Equal(4, curve.WrScore.WordCount);
            Assert.Equal(WrCalculationMethod.Max, curve.WrScore.Method);

            // 3 of 4 ties with 75%: the earlier point wins.
            a.Add(new SpeechWord("a", 1));
            a.Add(new SpeechWord("a", 1));
            Assert.Equal(40, curve.WrScore.Level);
            // Moving the winning point's level moves the result with it.
            a.Level = 45;
            Assert.Equal(45, curve.WrScore.Level);
        }

        [Fact]
        public void FirstAndInterpolateFindTargetScoreAmongValidPoints()
        {
            // The 90% point at 30 dB is NoResponse, so no method may use it; the 40 dB point
            // carries masking 35.
            var curve = new WordRecognitionCurveData { Pt(30, 90, AudStatus.NoResponse), Pt(40, 30, masking: 35), Pt(50, 70), Pt(60, 90) };
            curve.Earside = Earside.Left;
            // With a target of 60, the first valid point reaching it is 50 dB at 70%.
            using var calc = new WrCalculator(WrCalculationMethod.First, 60, curve);
            Assert.Equal(50, calc.Level);
            Assert.Equal(70, calc.Score);
            // Raising the target to 80 moves the result to 60 dB at 90%.
            calc.WrCalculationScore = 80;
            Assert.Equal(60, calc.Level);

            // 30% at 40 dB and 70% at 50 dB: 40 + 20 * 10 / 40; masking comes from the lower point.
            calc.WrCalculationMethod = WrCalculationMethod.Interpolate;
            calc.WrCalculationScore = 50;
            Assert.Equal(45, calc.Level);
            Assert.Equal(35, calc.MaskingLevel);
            // An interpolated result counts the ten words of each of the two points: 20.
            Assert.Equal(20, curve.WrScore.WordCount);
            // A target outside the measured scores gives no result rather than an extrapolation.
            calc.WrCalculationScore = 20;
            Assert.Null(calc.Level);
            calc.WrCalculationScore = 95;
            Assert.Null(calc.Level);

            // No valid point reaches 95%, so First gives no level and a NoResponse status.
            calc.WrCalculationMethod = WrCalculationMethod.First;
            calc.WrCalculationScore = 95;
            Assert.Null(calc.Level);
            Assert.Equal(AudStatus.NoResponse, calc.Status);
        }

        [Fact]
        public void BinauralCurveForcesMaxAndReportsSecondEarLevel()
        {
            var curve = new WordRecognitionCurveData { Pt(40, 30, masking: 45), Pt(50, 80, masking: 55), Pt(60, 70, masking: 65) };
            curve.Earside = Earside.Both;
            // Interpolate is requested, but the Both earside overrides it. The 80% point at 50 dB
            // wins, its masking 55 becomes Level2, and the binaural WrScore gets no MaskingLevel.
            using var calc = new WrCalculator(WrCalculationMethod.Interpolate, 50, curve);

            Assert.Equal(50, calc.Level);
            Assert.Equal(80, calc.Score);
            Assert.Equal(55, calc.Level2);
            Assert.True(curve.WrScore.IsBinaural);
            Assert.Null(curve.WrScore.MaskingLevel);
        }
    }
}
