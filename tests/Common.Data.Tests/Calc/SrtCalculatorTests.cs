/*
 * Tests SrtCalculator's methods on speech recognition curves. Points carry either a fixed score
 * over ten words (Pt) or a score from weighted words (Words). While a disposable calculator is
 * alive, it recomputes whenever words, levels, the chosen point, the method, the curve or the norm
 * curve change. It publishes the same SrtScore object on the curve, except on a read-only curve.
 * When no valid SRT exists, both Srt and the curve's SrtScore become null.
 */
using System.Collections.Generic;
using System.Windows;
using Common.Data.Aud.Speech;
using Common.Data.Aud.Speech.SpeechRecognition;
using Common.Data.Aud.SpeechRecognition;
using Common.Data.Common;
using Common.Data.Helpers.Calc;
using Common.Interfaces.Enums;
using Xunit;

namespace Common.Data.Tests.Calc
{
    public class SrtCalculatorTests
    {
        /// <summary>
        /// A FixedScore with FixedWordCount 10 fixes the score no matter what words the point
        /// holds.
        /// </summary>
        private static SpeechDataPoint Pt(int level, double score, AudStatus status = AudStatus.Ok) =>
            new SpeechDataPoint { Level = level, FixedScore = score, FixedWordCount = 10, Status = status };

        /// <summary>
        /// The score comes from the weights, for example 1, 0, 0, 0 gives 25%.
        /// </summary>
        private static SpeechDataPoint Words(int level, params double[] weights)
        {
            var point = new SpeechDataPoint { Level = level };
            foreach (var weight in weights)
                point.Add(new SpeechWord("w", weight));
            return point;
        }

        [Fact]
        public void SrtFollowsWordsAndLevelsOfSessionCurveAndIsWrittenToIt()
        {
            var ds = new Session(ModuleId.Audiometry, Earside.Left, null, null).GetDataSet<SpeechRecognitionDataSet>(TestId.SpeechRecognition);
            var curve = ds.CreateCurve();
            ds.Data.Add(curve);
            var low = Words(40, 1, 0, 0, 0);
            var high = Words(50, 1, 1, 1, 0);
            // The points are added out of level order; the expected 45 dB still interpolates from
            // the 40 dB point up to the 50 dB point.
            curve.Add(high);
            curve.Add(low);
            // The using declaration disposes the calculator when the test ends.
            using var calc = new SrtCalculator(SrtCalculationMethod.Approximate, curve);

            // 25% at 40 dB and 75% at 50 dB: 40 + 25 * 10 / 50.
            Assert.Same(calc.Srt, curve.SrtScore);
            Assert.Equal(45, curve.SrtScore.Level, 1e-9);
            // The word count of 8 is the four words at each of the two points used.
            Assert.Equal(8, curve.SrtScore.WordCount);
            Assert.Equal(SrtCalculationMethod.Approximate, curve.SrtScore.Method);

            // A fifth correct word makes the high point 80%, a 55-point rise over 10 dB: 40 + 25 *
            // 10 / 55 ≈ 44.55.
            high.Add(new SpeechWord("w", 1));
            Assert.Equal(40 + 25 * 10 / 55.0, curve.SrtScore.Level, 1e-9);
            // The span is now 20 dB: 30 + 25 * 20 / 55 ≈ 39.09. The word count becomes 4 + 5 = 9.
            low.Level = 30;
            Assert.Equal(30 + 25 * 20 / 55.0, curve.SrtScore.Level, 1e-9);
            Assert.Equal(9, curve.SrtScore.WordCount);
        }

        [Fact]
        public void LastScoredUsesChosenPointAndDropsLowOrOutOfRangeResults()
        {
            var p40 = Pt(40, 60);
            var curve = new SpeechRecognitionCurveData { p40, Pt(50, 80) };
            // With no point chosen yet, the calculator uses the curve's default last scored point,
            // the 50 dB one.
            using var calc = new SrtCalculator(SrtCalculationMethod.LastScored, curve);
            Assert.Equal(50, calc.Level);

            // Choosing the 40 dB point, at 60%, moves the SRT to 40 dB.
            curve.LastScoredDataPoint = p40;
            Assert.Equal(40, curve.SrtScore.Level);
            var p30 = Pt(30, 30);
            curve.Add(p30);
            // A chosen point at 30%, below 50%, clears the SRT.
            curve.LastScoredDataPoint = p30;
            Assert.Null(curve.SrtScore);
            // A 125 dB point is rejected even at 90%.
            curve.Add(p30 = Pt(125, 90));
            curve.LastScoredDataPoint = p30;
            Assert.Null(calc.Srt);
        }

        [Fact]
        public void BestScoredAndApproximatePickPointsByTheirRules()
        {
            var curve = new SpeechRecognitionCurveData { Pt(30, 20), Pt(40, 50), Pt(50, 100, AudStatus.NoResponse), Pt(60, 80), Pt(70, 80) };
            // The 100% point is NoResponse and is skipped. Of the two 80% points, the test expects
            // the 70 dB one.
            using var calc = new SrtCalculator(SrtCalculationMethod.BestScored, curve);
            Assert.Equal(70, curve.SrtScore.Level);
            // Switching the method recalculates at once; 40 dB sits at exactly 50%, so it is taken
            // without interpolation.
            calc.SrtCalculationMethod = SrtCalculationMethod.Approximate;
            Assert.Equal(40, curve.SrtScore.Level);
            // 80% at 20 dB and 90% at 30 dB extrapolate to -10 dB.
            calc.CurveData = new SpeechRecognitionCurveData { Pt(20, 80), Pt(30, 90) };
            Assert.Null(calc.Srt);
            // Scores all above 50% give no SRT, even where the extrapolated level is in range.
            calc.CurveData = new SpeechRecognitionCurveData { Pt(60, 80), Pt(70, 90) };
            Assert.Null(calc.Srt);
            // An unscored point is passed over: 30% at 45 dB and 70% at 55 dB give 50 dB.
            calc.CurveData = new SpeechRecognitionCurveData { Pt(40, 20), Pt(45, 30), new SpeechDataPoint { Level = 50 }, Pt(55, 70) };
            Assert.Equal(50, calc.Level);

            // A single NoResponse point on a read-only curve.
            var single = new SpeechRecognitionCurveData { Pt(30, 20, AudStatus.NoResponse) };
            single.IsReadOnly = true;
            calc.SrtCalculationMethod = SrtCalculationMethod.BestScored;
            // The calculator still reports the point's level and NoResponse status, but the
            // read-only curve does not receive an SrtScore.
            calc.CurveData = single;
            Assert.Equal(AudStatus.NoResponse, calc.Status);
            Assert.Equal(30, calc.Level);
            Assert.Null(single.SrtScore);
        }

        [Fact]
        public void NormCurveShiftsPointClosestToFiftyPercent()
        {
            // Each Point is (level, score), so this norm rises from 0% at 15 dB through 50% at 30
            // dB to 100% at 45 dB.
            var norm = new List<List<Point>> { new List<Point> { new Point(15, 0), new Point(30, 50), new Point(45, 100) } };
            var curve = new SpeechRecognitionCurveData { Pt(40, 40), Pt(60, 90) };
            using var calc = new SrtCalculator(SrtCalculationMethod.ApproximateByNormCurve, curve, norm);

            // Norm gives 30 dB at 50% and 27 dB at 40%, so 40 dB moves to 43 dB.
            Assert.Equal(43, calc.Level.Value, 1e-9);
            // The shifted point is reported at 50% by construction, and its ten words form the
            // word count.
            Assert.Equal(50, calc.Score);
            Assert.Equal(10, curve.SrtScore.WordCount);

            // Dropping the 40 dB point to 25% leaves no SRT.
            curve[0].FixedScore = 25;
            Assert.Null(curve.SrtScore);
            // The score is restored before the norm changes, so the next checks depend only on the
            // new norm.
            curve[0].FixedScore = 40;
            // New norm: 20 dB at 50% and 18 dB at 40%.
            calc.NormCurve = new List<Point> { new Point(10, 0), new Point(20, 50), new Point(30, 100) };
            Assert.Equal(20, calc.NormCurve50);
            // The 40% point moves by 20 - 18 = 2 dB, to 42.
            Assert.Equal(42, calc.Level.Value, 1e-9);
        }
    }
}
