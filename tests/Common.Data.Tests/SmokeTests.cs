using System;
using Common.Data.Aud.Audiometry;
using Common.Data.Common;
using Common.Interfaces.Enums;
using Newtonsoft.Json;
using Xunit;

namespace Common.Data.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Smoke()
        {
            var session = new Session(ModuleId.Audiometry, Earside.Both, null, null);
            var ds = session.GetDataSet<AudiometryDataSet>(TestId.Audiometry);
            var curve = ds.CreateCurve();
            curve.Earside = Earside.Left;
            curve.Add(new AudiometryDataPoint(1000, 20, AudStatus.Ok));
            curve.Add(new AudiometryDataPoint(500, 10, AudStatus.Ok));
            ds.Data.Add(curve);
            Assert.True(session.HasNewData);
            Assert.True(session.HasData);
            var json = JsonConvert.SerializeObject(ds, Session.JsonSettings);
            Console.WriteLine(json);
            var back = new AudiometryDataSet();
            JsonConvert.PopulateObject(json, back, Session.JsonSettings);
            Assert.Equal(500, back.Data[0][0].Frequency);
            var clone = (Session)session.Clone();
            Assert.Equal(20, clone.GetDataSet<AudiometryDataSet>(TestId.Audiometry).Data[0][1].Level);
        }
    }
}
