/*
 * Checks that an audiometer maintenance record saved under the data path loads into a new instance
 * with its devices and results, and that the static IsTestedToday follows the loaded TestTime.
 * Each test instance points the shared SuiteProps data path at its own temporary folder. Dispose
 * puts the old path back and deletes that folder, so records never leak between tests. The record
 * file lives at Calibration/MaintenanceData/AudMaintenanceData.json under that path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Data.External;
using Common.Interfaces.Enums;
using Common.SuiteTools;
using Xunit;

namespace Common.Data.Tests.Store
{
    public class AudMaintenanceDataTests : IDisposable
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so this captures the path in force
        /// before the test replaces it.
        /// </summary>
        private readonly string m_oldDataPath = SuiteProps.Configuration.DataPath;
        private readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "maintenance-" + Guid.NewGuid().ToString("N"));

        public AudMaintenanceDataTests()
        {
            SuiteProps.Configuration.DataPath = m_dataPath;
        }

        public void Dispose()
        {
            SuiteProps.Configuration.DataPath = m_oldDataPath;
            // The folder exists only if a test saved something, hence the check before deleting
            // it.
            if (Directory.Exists(m_dataPath))
                Directory.Delete(m_dataPath, true);
        }

        [Fact]
        public void SavedRecordLoadsIntoANewInstanceAndIsTestedToday()
        {
            var record = new AudMaintenanceData
                {
                    Audiometer = new AudiometerDetails { Name = "AD 1", Serial = "S1" },
                    Transducers = new List<TransducerDetails> { new TransducerDetails { Name = "TDH", OutputType = "AC", TransducerId = "T1" } },
                    TestStatus = new List<MaintenanceTestResult>
                        {
                            new MaintenanceTestResult
                                {
                                    Name = "Listening", TransducerId = "T1", Completed = true, Level = 40,
                                    Points = new List<TestedPoint> { new TestedPoint { Frequency = 1000, Failed = true, Earside = Earside.Right } }
                                }
                        }
                };
            Assert.True(record.Save());

            var loaded = new AudMaintenanceData();
            Assert.True(loaded.Load());

            // The test never sets TestTime. Even so, after loading, the record counts as tested
            // today and its TestTime matches the saved one.
            Assert.True(AudMaintenanceData.IsTestedToday);
            Assert.Equal(record.TestTime, loaded.TestTime);
            Assert.Equal("S1", loaded.Audiometer.Serial);
            Assert.Equal("T1", Assert.Single(loaded.Transducers).TransducerId);
            var result = Assert.Single(loaded.TestStatus);
            Assert.True(result.Completed);
            Assert.Equal(40, result.Level);
            var point = Assert.Single(result.Points);
            Assert.Equal((1000, true, Earside.Right), (point.Frequency, point.Failed, point.Earside));
        }

        [Fact]
        public void MissingOrEarlierRecordIsNotTestedToday()
        {
            // Saving a blank record creates the folders. Deleting its file then gives the
            // missing-record case.
            new AudMaintenanceData().Save();
            var path = Path.Combine(m_dataPath, "Calibration", "MaintenanceData", "AudMaintenanceData.json");
            File.Delete(path);

            // With no file, Load returns false and IsTestedToday is then false.
            Assert.False(new AudMaintenanceData().Load());
            Assert.False(AudMaintenanceData.IsTestedToday);

            // JsonTools.Save writes a record dated yesterday straight to the path, so the file
            // exists but its TestTime falls before today.
            JsonTools.Save(new AudMaintenanceData { TestTime = DateTime.Today.AddDays(-1) }, path);
            Assert.True(new AudMaintenanceData().Load());
            Assert.False(AudMaintenanceData.IsTestedToday);
        }
    }
}
