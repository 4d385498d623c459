/*
 * Tests behaviour shared by word and speech recognition curves. Curves keep points ordered by
 * level and track a last scored point and a current point through adds, removals and clones. A
 * fixed score overrides word scores. Masking depends on the masking ear and on whether the curve
 * is binaural. Curves export tab-separated text, and a data set picks a common curve by
 * transducer, audio mode and masking. The helpers build points with words named a, b, c… and
 * left-ear curves that each hold one 50 dB point.
 */
using Common.Data.Aud.Common;
using Common.Data.Aud.Speech;
using Common.Data.Aud.Speech.SpeechRecognition;
using Common.Data.Aud.SpeechRecognition;
using Common.Data.Aud.WordRecognition;
using Common.Data.Common;
using Common.Interfaces.Core.Aud;
using Common.Interfaces.Enums;
using Xunit;

namespace Common.Data.Tests.Models
{
    public class SpeechCurveTests
    {
        [Fact]
        public void WrCurveFromSessionSortsScoresAndExportsText()
        {
            var session = new Session(ModuleId.Audiometry, Earside.Left, null, null);
            var dataSet = session.GetDataSet<WordRecognitionDataSet>(TestId.WR);
            var curve = dataSet.CreateCurve();
            curve.Earside = Earside.Left;
            dataSet.Data.Add(curve);
            var words = Point(50, null, 1, 1, 0.5);
            curve.Add(words);
            curve.Add(new SpeechDataPoint { Level = 40, FixedScore = 60 });

            // The 40 dB point, added second, sorts ahead of the 50 dB point.
            Assert.Equal(40, curve[0].Level);
            Assert.Equal(3, words.GetCorrectCount());
            // The later fixed-score point does not replace the 50 dB point as last scored.
            Assert.Same(words, curve.LastScoredDataPoint);
            // Each point exports its level and rounded percent, then one line per word; 2.5 of 3
            // gives 83%.
            Assert.Equal("WR\tLeft\n\n40dB\t60%\n\n\n50dB\t83%\n\na\t100%\nb\t100%\nc\t50%\n", curve.ExportText("WR"));
        }

        [Fact]
        public void FixedScoreOverridesWordsUntilCleared()
        {
            // The words give 3 of 4; the fixed 50% then takes over.
            var point = Point(40, null, 1, 1, 1, 0);
            point.FixedScore = 50;
            Assert.Null(point.GetRealCount());
            // The test expects GetCount to give 100 while the fixed score is set.
            Assert.Equal(100, point.GetCount());
            point.FixedWordCount = 5;
            // 50% of 5 words is 2.5, and the expected 3 shows it rounds up.
            Assert.Equal(3, point.GetCorrectCount());

            // Clearing the fixed score also clears its word count, and the score returns to 75%
            // from the words.
            point.FixedScore = null;
            Assert.Null(point.FixedWordCount);
            Assert.Equal(75, point.Score);
            Assert.Equal(4, point.GetRealCount());
        }

        [Fact]
        public void LastScoredPointFollowsRemovalsAndClones()
        {
            var curve = new WordRecognitionCurveData();
            var low = new SpeechDataPoint { Level = 40, FixedScore = 80 };
            var high = new SpeechDataPoint { Level = 50, FixedScore = 80 };
            curve.Add(low);
            curve.Add(high);
            Assert.Same(high, curve.LastScoredDataPoint);

            curve.LastScoredDataPoint = low;
            curve.CurrentDataPoint = low;
            // The clone's last scored point is the copy at 40 dB.
            var clone = (WordRecognitionCurveData)curve.Clone();
            Assert.Equal(40, clone.LastScoredDataPoint.Level);

            // Removing the chosen point makes the last scored point fall back to the remaining one
            // and clears the current point.
            curve.Remove(low);
            Assert.Same(high, curve.LastScoredDataPoint);
            Assert.Null(curve.CurrentDataPoint);
            curve.Clear();
            // After Clear, the first scored point added becomes the last scored.
            curve.Add(new SpeechDataPoint { Level = 60, FixedScore = 10 });
            Assert.Equal(60, curve.LastScoredDataPoint.Level);
        }

        [Fact]
        public void MaskingNeedsAMaskingEarAndANonBinauralCurve()
        {
            var curve = new SpeechRecognitionCurveData { Earside = Earside.Left };
            curve.Add(Point(50, 45, 1));
            // The point has a masking level, but there is no masking ear yet, so nothing counts as
            // masked.
            Assert.False(curve.HaveMasked);
            curve.MaskingEarside = Earside.Right;
            Assert.True(curve.IsMasked);
            curve.Add(Point(60, null));
            // With one masked point and one unmasked point, HaveMasked holds and IsMasked does
            // not.
            Assert.True(curve.HaveMasked);
            Assert.False(curve.IsMasked);

            // A binaural curve never counts as masked, and its export shows L:level R:masking
            // level; the unscored 60 dB point shows 0%.
            curve.Earside = Earside.Both;
            Assert.False(curve.HaveMasked);
            Assert.Equal("Both\n\nL:50dB R:45dB\t100%\n\na\t100%\n\n60dB\t0%\n\n", curve.ExportText());
            // An empty curve exports null.
            Assert.Null(new SpeechRecognitionCurveData().ExportText());
        }

        [Fact]
        public void WrCommonDataPrefersAirThenFreeFieldThenBoneAndMasked()
        {
            // The curves are bone, air, and a masked curve without a transducer on the left, plus
            // a masked right-ear curve that a Left query must never return.
            var dataSet = new WordRecognitionDataSet();
            var bone = Add(dataSet, TransducerType.BoneConduction, false);
            var air = Add(dataSet, TransducerType.AirConduction, false);
            var airMasked = Add(dataSet, null, true);
            Add(dataSet, null, true).Earside = Earside.Right;

            // A default Left query returns the masked curve; masked: false returns the unmasked
            // air curve.
            Assert.Same(airMasked, dataSet.GetCommonData(Earside.Left));
            Assert.Same(air, dataSet.GetCommonData(Earside.Left, masked: false));
            air.AudioMode = AudioMode.HL;
            // Air is expected even though its mode is HL and Free is asked for, when its
            // transducer is given.
            Assert.Same(air, dataSet.GetCommonData(Earside.Left, transducer: air.TransducerData.Transducer, audioMode: AudioMode.Free));

            dataSet.Data.Remove(air);
            dataSet.Data.Remove(airMasked);
            // With no air curves left, bone is chosen, until a free-field curve is added and takes
            // precedence.
            Assert.Same(bone, dataSet.GetCommonData(Earside.Left));
            var free = Add(dataSet, TransducerType.FreeField, false);
            Assert.Same(free, dataSet.GetCommonData(Earside.Left));
        }

        [Fact]
        public void SrCommonDataMatchesModesAndFallsBackByTransducerType()
        {
            var dataSet = new SpeechRecognitionDataSet();
            // An empty data set gives null.
            Assert.Null(dataSet.GetCommonData(Earside.Left));
            var bone = Add(dataSet, TransducerType.BoneConduction, false, AudioMode.HL);
            var free = Add(dataSet, TransducerType.FreeField, true, AudioMode.Free);
            var air = Add(dataSet, TransducerType.AirConduction, false, AudioMode.HL);

            Assert.Same(air, dataSet.GetCommonData(Earside.Left));
            Assert.Same(free, dataSet.GetCommonData(Earside.Left, audioMode: AudioMode.Free));
            // Asking for a masked curve in mode None still returns the unmasked air curve.
            Assert.Same(air, dataSet.GetCommonData(Earside.Left, audioMode: AudioMode.None, masked: true));
            Assert.Same(bone, dataSet.GetCommonData(Earside.Left, bone.TransducerData.Transducer, AudioMode.None));
            dataSet.Data.Remove(air);
            // With air removed, bone is chosen over the masked free-field curve.
            Assert.Same(bone, dataSet.GetCommonData(Earside.Left));
        }

        private static SpeechDataPoint Point(int level, int? maskingLevel, params double[] weights)
        {
            var point = new SpeechDataPoint { Level = level, MaskingLevel = maskingLevel };
            for (var i = 0; i < weights.Length; i++)
                point.Add(new SpeechWord(((char)('a' + i)).ToString(), weights[i]));
            return point;
        }

        /// <summary>
        /// Builds a left-ear curve in the given mode, Monitoring by default. A type adds a
        /// transducer, and masked sets the right ear as masking and gives the point a masking level
        /// of 40.
        /// </summary>
        private static T Add<T>(BaseAudDataSet<T> dataSet, TransducerType? type, bool masked,
            AudioMode mode = AudioMode.Monitoring) where T : SpeechCurveData, new()
        {
            var curve = new T { Earside = Earside.Left, AudioMode = mode };
            if (type.HasValue)
                curve.TransducerData = new TransducerData(new TestTransducer(type.ToString(), type.Value));
            if (masked)
                curve.MaskingEarside = Earside.Right;
            curve.Add(Point(50, masked ? 40 : null));
            dataSet.Data.Add(curve);
            return curve;
        }

        /// <summary>
        /// A minimal transducer: its Id is the type's name, with no calibration and a RETSPL of 1.
        /// </summary>
        private sealed class TestTransducer(string id, TransducerType type) : ITransducer
        {
            public string Id => id;
            public TransducerType Type => type;
            public TransducerSubType SubType => TransducerSubType.None;
            public ITransducerCalibration Calibration => null;
            public double GetRETSPL(SignalType signal) => 1;
        }
    }
}
