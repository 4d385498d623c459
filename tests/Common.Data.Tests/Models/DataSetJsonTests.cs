/*
 * Round-trips a filled data set of each of eleven test types through Json.NET with
 * Session.JsonSettings. The test fills a session's data sets, then for each one serializes it,
 * populates a fresh instance of the same runtime type from that JSON, and expects the copy to
 * serialize to the identical string. Comparing JSON with JSON catches any property that is written
 * but not read back, or read back differently, without per-type assertions. The fields are given
 * non-default values so that they actually appear in the output.
 */
using System;
using System.Collections.Generic;
using Common.Data.Aud.Audiometry;
using Common.Data.Aud.Common;
using Common.Data.Aud.QuickSin;
using Common.Data.Aud.Sisi;
using Common.Data.Aud.Speech;
using Common.Data.Aud.Speech.SpeechRecognition;
using Common.Data.Aud.Stenger;
using Common.Data.Aud.ToneDecay;
using Common.Data.Aud.WordRecognition;
using Common.Data.Common;
using Common.Data.Tinnitus;
using Common.Data.Vng;
using Common.Data.Vng.Caloric;
using Common.Data.Vo;
using Common.Data.VROA;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;
using Newtonsoft.Json;
using Xunit;

namespace Common.Data.Tests.Models
{
    public class DataSetJsonTests
    {
        [Fact]
        public void EveryFilledDataSetReadsBackToTheSameJson()
        {
            // Points the configured data path at a throwaway folder for the test, and restores it
            // on dispose.
            using var dataPath = new TempDataPath();
            var session = new Session(ModuleId.Audiometry, Earside.Left, null, null);
            // Adds an item to the CollectionDataSet<T> that the session holds for the given test
            // id.
            void Put<T>(TestId testId, T item) where T : class, IData => session.GetDataSet<CollectionDataSet<T>>(testId).Data.Add(item);
            // A masking ear and transducer data are set so that these nested objects must survive
            // the round trip.
            var audiometry = new AudiometryCurveData { MaskingEarside = Earside.Right, TransducerData = new TransducerData(null, "S1", new DateTime(2024, 5, 6)) };
            audiometry.Add(new AudiometryDataPoint(1000, 20, AudStatus.NoResponse));
            Put(TestId.Audiometry, audiometry);
            var wr = new WordRecognitionCurveData { ListName = "NU-6", WrScore = new WrScore(50, 80, 40) { Method = WrCalculationMethod.First } };
            wr.Add(new SpeechDataPoint { Level = 60, FixedScore = 90, FixedWordCount = 10 });
            wr.Add(Speech(50));
            // The last scored point refers to an item in the curve, so the round trip must keep
            // that reference.
            wr.LastScoredDataPoint = wr[0];
            Put(TestId.WR, wr);
            var sr = new SpeechRecognitionCurveData { SrtScore = new SrtScore(30, 50, 20) { WordCount = 25 } };
            sr.Add(Speech(30));
            Put(TestId.SpeechRecognition, sr);
            var quickSin = new QuickSinDataPoint { Level = 70, SetNumber = 3 };
            // The & marks and a nonzero score mask both have to come back unchanged.
            quickSin.Sentences.Add(new QuickSinSentenceData("&A &b c") { ScoreMask = 2 });
            Put(TestId.QuickSIN, quickSin);
            var sisi = new SisiCurveData();
            sisi.Add(new SisiDataPoint { Frequency = 1000, MaskingLevel = 0, ModulationSize = 1.5 });
            Put(TestId.SISI, sisi);
            Put(TestId.STG, new StengerCurveData { new StengerDataPoint { Frequency = 500, LevelRight = 30 } });
            var toneDecay = new ToneDecayCurveData();
            toneDecay.Add(new ToneDecayDataPoint { Frequency = 4000, MaskingLevel = 30 });
            // The time point is nested inside a tone decay point, testing serialization two levels
            // deep.
            toneDecay[0].Add(new ToneDecayTimePoint { Time = 12, IsSignalPresented = true });
            Put(TestId.ToneDecay, toneDecay);
            // Tinnitus data is a byte array that is assigned rather than added.
            session.GetDataSet<TinnitusDataSet>(TestId.TinnitusPsychoPhysics).Data = new byte[] { 7, 8 };
            Put(TestId.VoDataSet, new VoDataImage { Label = "drum", Earside = Earside.Left });
            var vroa = session.GetDataSet<VROADataSet>(TestId.VROA);
            vroa.Data.Add(vroa.CreateCurve());
            vroa.TestLogData.Add("start");
            var caloric = new CaloricCurveData(Earside.Left, CaloricType.Warm) { EyesList = new List<EyesData>() };
            caloric.Add(new EyesData { DateTime = new DateTime(20), Left = new EyeData(1, 2, true), Right = new EyeData(3, 4), State = 1 });
            // Naming IVngCurveData selects CollectionDataSet<IVngCurveData>, not the data set that
            // inference from CaloricCurveData would pick.
            Put<IVngCurveData>(TestId.Caloric, caloric);

            foreach (var testId in new[] { TestId.Audiometry, TestId.WR, TestId.SpeechRecognition, TestId.QuickSIN, TestId.SISI, TestId.STG,
                         TestId.ToneDecay, TestId.TinnitusPsychoPhysics, TestId.VoDataSet, TestId.VROA, TestId.Caloric })
            {
                // Each data set is fetched as BaseDataSet, so one loop handles every type.
                var dataSet = session.GetDataSet<BaseDataSet>(testId);
                var json = JsonConvert.SerializeObject(dataSet, Session.JsonSettings);
                // The fresh instance is built from the runtime type through its parameterless
                // constructor, then filled by PopulateObject.
                var read = (BaseDataSet)Activator.CreateInstance(dataSet.GetType());
                JsonConvert.PopulateObject(json, read, Session.JsonSettings);
                Assert.Equal(json, JsonConvert.SerializeObject(read, Session.JsonSettings));
            }
        }

        /// <summary>
        /// Gives a speech point a Missing status, a masking level 10 dB below its level, and one
        /// half-weight word with incorrect text.
        /// </summary>
        private static SpeechDataPoint Speech(int level)
        {
            var point = new SpeechDataPoint { Level = level, MaskingLevel = level - 10, Status = AudStatus.Missing };
            point.Add(new SpeechWord("hat", 0.5) { IncorrectText = "cat" });
            return point;
        }
    }
}
