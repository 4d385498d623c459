/*
 * Data types for an audiometer maintenance check, persisted as one JSON file under the configured
 * data path. Load and Save also maintain the static IsTestedToday flag, which all instances share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Interfaces.Configuration;
using Common.Interfaces.Enums;
using Common.SuiteTools;

namespace Common.Data.External
{
	public class AudiometerDetails : DeviceDetails
	{
	}

	public class AudMaintenanceData
	{
		public AudiometerDetails Audiometer { get; set; }
		public List<TransducerDetails> Transducers { get; set; }
		public List<MaintenanceTestResult> TestStatus { get; set; }
		public DateTime TestTime { get; set; }

		/// <summary>
		/// Static, so it reflects the most recent Load or Save in the process rather than any
		/// particular instance.
		/// </summary>
		public static bool IsTestedToday { get; private set; }

		public bool Load()
		{
			var configuration = SuiteProps.Resolve<IConfiguration>();
			var res = JsonTools.Load(this, Path.Combine(configuration.DataPath, "Calibration", "MaintenanceData", "AudMaintenanceData.json"));
			// True only when the file loaded and the stored test date equals today's local date; a
			// failed load resets it to false.
			IsTestedToday = res && TestTime.Date == DateTime.Today;
			return res;
		}

		public bool Save()
		{
			// Stamps the test time and flags today as tested before writing, so the flag stays set
			// even if the write fails.
			TestTime = DateTime.Now;
			IsTestedToday = true;

			var configuration = SuiteProps.Resolve<IConfiguration>();
			return JsonTools.Save(this, Path.Combine(configuration.DataPath, "Calibration", "MaintenanceData", "AudMaintenanceData.json"));
		}
	}

	public class DeviceDetails
	{
		public string Name { get; set; }
		public string Serial { get; set; }
	}

	public class TransducerDetails : DeviceDetails
	{
		public string OutputType { get; set; }
		public string TransducerId { get; set; }
	}

	public class MaintenanceTestResult
	{
		public string Name { get; set; }
		public string OutputType { get; set; }
		public string TransducerId { get; set; }
		public bool Completed { get; set; }
		public bool IsBC { get; set; }
		public int Level { get; set; }
		public List<TestedPoint> Points { get; set; }
	}

	public class TestedPoint
	{
		public int Frequency { get; set; }
		public bool Failed { get; set; }
		public bool Skipped { get; set; }
		public Earside Earside { get; set; }
	}
}
