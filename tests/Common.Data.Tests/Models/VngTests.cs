/*
 * Checks that VNG curves keep their concrete types, targets and sample times through the session's
 * JSON settings and through Clone, and that normalising, trimming and clearing work from each
 * sample's DateTime. Sample builds one EyesData at a given second with fixed eye positions and a
 * blinking right eye, so both tests use the same sample shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Data.Common;
using Common.Data.Vng;
using Common.Data.Vng.Caloric;
using Common.Data.Vng.Gaze;
using Common.Interfaces.Enums;
using Newtonsoft.Json;
using Xunit;

namespace Common.Data.Tests.Models
{
    public class VngTests
    {
        [Fact]
        public void TypedCurvesInAVngDataSetSurviveSessionJsonAndClone()
        {
            using var dataPath = new TempDataPath();
            var session = new Session(ModuleId.Vng, Earside.Both, null, null);
            var dataSet = session.GetDataSet<VngDataSet>(TestId.Gaze);
            var gaze = new GazeCurveData(new TargetData(3, 4) { Focus = true }) { EyesList = new List<EyesData>() };
            // Samples at 5 s and 7.5 s give a total time of 7.5 − 5 = 2.5 s. Only the first sample
            // carries a target, and FindTarget returns that target with Parameter 0.5.
            gaze.Add(Sample(5, new TargetData(1, 2) { Parameter = 0.5f }));
            gaze.Add(Sample(7.5));
            dataSet.Data.Add(gaze);
            dataSet.Data.Add(new CaloricCurveData(Earside.Right, CaloricType.Cool));

            var read = new VngDataSet();
            // Populating a blank data set with the same settings used for writing brings each
            // curve back as GazeCurveData or CaloricCurveData, which the IsType checks confirm.
            JsonConvert.PopulateObject(JsonConvert.SerializeObject(dataSet, Session.JsonSettings), read, Session.JsonSettings);
            var readGaze = Assert.IsType<GazeCurveData>(read.Data[0]);
            Assert.True(readGaze.TargetData.Focus);
            Assert.Equal(TimeSpan.FromSeconds(2.5), readGaze.GetTotalTime());
            Assert.Equal(0.5f, readGaze.FindTarget().Parameter);
            Assert.True(readGaze.EyesList[1].Right.IsBlinking);
            Assert.Equal(CaloricType.Cool, Assert.IsType<CaloricCurveData>(read.Data[1]).CaloricType);

            var clone = (GazeCurveData)readGaze.Clone();
            // The clone holds its own copy of the sample's target, with the same values.
            Assert.NotSame(readGaze.EyesList[0].Target, clone.EyesList[0].Target);
            Assert.Equal(0.5f, clone.FindTarget().Parameter);
            Assert.True(clone.TargetData.Focus);
        }

        [Fact]
        public void NormaliseAndTrimWorkOnSampleTimes()
        {
            var curve = new VngCurveData { EyesList = new List<EyesData> { Sample(5), Sample(6), Sample(7.5), Sample(9) } };
            curve.NormalizeTime();
            // NormalizeTime moves the first sample to zero, so 5, 6, 7.5 and 9 s become 0, 1, 2.5
            // and 4 s.
            Assert.Equal(new[] { 0, 1, 2.5, 4 }, curve.EyesList.Select(curve.GetSeconds));

            // Trimming with a default start and a 1 s end still leaves all four samples.
            curve.Trim(default, new DateTime(TimeSpan.TicksPerSecond));
            Assert.Equal(4, curve.EyesList.Count);
            curve.Trim(new DateTime(TimeSpan.TicksPerSecond), new DateTime(3 * TimeSpan.TicksPerSecond));
            // Trimming to 1 s..3 s keeps the samples at 1 s and 2.5 s, which span 1.5 s.
            Assert.Equal(TimeSpan.FromSeconds(1.5), curve.GetTotalTime());
            curve.Clear();
            // With no samples, the total time is null rather than zero.
            Assert.Null(curve.GetTotalTime());
        }

        /// <summary>
        /// DateTime ticks count from year one, so 7.5 s becomes 75,000,000 ticks and only the
        /// differences between samples matter.
        /// </summary>
        private static EyesData Sample(double seconds, TargetData target = null)
        {
            return new EyesData
                {
                    DateTime = new DateTime((long)(seconds * TimeSpan.TicksPerSecond)),
                    Left = new EyeData(1, 2),
                    Right = new EyeData(3, 4, true),
                    Target = target
                };
        }
    }
}
