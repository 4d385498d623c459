/*
 * Tests TinnitusPoint side handling and JSON, and the byte payload of TinnitusDataSet. The data
 * set tests cover how the payload is wrapped and flags the session as changed, its JSON form,
 * clearing, and older JSON where Data was an object.
 */
using Common.Data.Common;
using Common.Data.Tinnitus;
using Common.Interfaces.Enums;
using Newtonsoft.Json;
using Xunit;

namespace Common.Data.Tests.Models
{
    public class TinnitusTests
    {
        [Fact]
        public void SingleSidedPointUsesItsOwnSideAndBinauralPointTheAskedOne()
        {
            // On a right-ear point, the level is stored on the right side.
            var point = new TinnitusPoint { Earside = Earside.Right, Frequency = 1234.56 };
            point.SetLevel(Earside.Right, 30);
            point.SetThreshold(Earside.Left, 5);
            // A single-sided point answers a Left query with its own Right level; asking with no
            // side gives the Right threshold, which is unset.
            Assert.Equal(30, point.GetLevel(Earside.Left));
            Assert.Equal(5, point.LeftThreshold);
            Assert.Null(point.GetThreshold());

            var read = JsonConvert.DeserializeObject<TinnitusPoint>(JsonConvert.SerializeObject(point));
            Assert.Equal(30, read.RightLevel);
            Assert.Equal(5, read.LeftThreshold);
            // Frequency 1234.56 reads back as 1234.6, so the JSON keeps one decimal.
            Assert.Equal(1234.6, read.Frequency);

            point.Earside = Earside.Both;
            // For a binaural point, the two values go to left and right, and a query with no side
            // returns the left.
            point.SetMml(Earside.Both, 10, 20);
            Assert.Equal(20, point.GetMml(Earside.Right));
            Assert.Equal(10, point.GetMml());
            // Omitting the second value clears the right MML.
            point.SetMml(Earside.Both, 15);
            Assert.Null(point.RightMml);
        }

        [Fact]
        public void DataSetBytesReachTheSessionAndSurviveJson()
        {
            var session = new Session(ModuleId.Tinnitus, Earside.Both, null, null);
            var dataSet = session.GetDataSet<TinnitusDataSet>(TestId.TinnitusPsychoPhysics);
            Assert.False(dataSet.HasData);
            dataSet.Data = new byte[] { 1, 2 };
            // The cast reaches the wrapper object that holds the bytes.
            var wrapper = ((DataSet<GenericObservableData<byte[]>>)dataSet).Data;
            session.HasNewData = false;
            dataSet.Data = new byte[] { 1, 2, 3 };
            // Reassigning keeps the same wrapper and marks the session as having new data.
            Assert.Same(wrapper, ((DataSet<GenericObservableData<byte[]>>)dataSet).Data);
            Assert.True(session.HasNewData);

            var json = JsonConvert.SerializeObject(dataSet);
            // Json.NET writes byte arrays as base64, so Data appears as a string.
            Assert.Contains("\"Data\":\"AQID\"", json);
            var read = new TinnitusDataSet();
            JsonConvert.PopulateObject(json, read);
            Assert.Equal(new byte[] { 1, 2, 3 }, read.Data);
            read.Clear();
            Assert.False(read.HasData);
        }

        [Fact]
        public void OlderJsonWithAnObjectForDataLoadsAsNoData()
        {
            var read = new TinnitusDataSet();
            // An object where bytes are expected loads as no data, while the numeric TestId is
            // still read.
            JsonConvert.PopulateObject("{\"Data\":{\"Points\":[{\"Frequency\":1000}]},\"TestId\":8}", read);
            Assert.Null(read.Data);
            Assert.False(read.HasData);
            Assert.Equal(TestId.TinnitusPsychoPhysics, read.TestId);
        }
    }
}
