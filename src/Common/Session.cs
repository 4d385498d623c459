using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Common.Data.Aud.Audiometry;
using Common.Data.Aud.QuickSin;
using Common.Data.Aud.Sisi;
using Common.Data.Aud.SpeechRecognition;
using Common.Data.Aud.Stenger;
using Common.Data.Aud.ToneDecay;
using Common.Data.Aud.WordRecognition;
using Common.Data.Helpers;
using Common.Data.Sql;
using Common.Data.Tinnitus;
using Common.Data.Vng;
using Common.Data.Vo;
using Common.Data.VROA;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;
using Common.SuiteTools;
using Newtonsoft.Json;

namespace Common.Data.Common
{
    /// <summary>
    /// One module's session for a client, with its data sets by test. It is stored as a sessions
    /// row and one tests row per data set holding data (testtype, dataversion, data = the data
    /// set's JSON); m_sqlId stays null until the first Save inserts the row.
    /// </summary>
    public class Session : ObservableData, ISession
    {
        private const int DataVersion = 1;
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        private readonly ModuleId m_moduleId;
        private readonly Earside m_earside;
        private readonly Dictionary<TestId, BaseDataSet> m_dataSets = new Dictionary<TestId, BaseDataSet>();
        private IClient m_client;
        private DateTime m_creationDate = DateTime.Now;
        private Guid m_guid = Guid.NewGuid();
        private long? m_sqlId;

        /// <summary>
        /// With a sessions row, the session and its data sets are read from the store.
        /// </summary>
        public Session(ModuleId moduleId, Earside earside, IClient client, DataRow dataRow)
        {
            m_moduleId = moduleId;
            m_earside = earside;
            m_client = client;

            if (dataRow != null)
            {
                m_sqlId = (long)dataRow["id"];
                m_guid = new Guid((string)dataRow["guid"]);
                m_creationDate = DateTime.Parse(dataRow.ConvertTo<string>("createdate"), CultureInfo.InvariantCulture);

                using (var dataTable = SqlDb.GetDataTable("select * from tests where sessionid = @id", IdParameter))
                {
                    foreach (DataRow testRow in dataTable.Rows)
                    {
                        Load((TestId)testRow.ConvertTo<long>("testtype"), testRow, testRow.ConvertTo<string>("data"));
                    }
                }
                HasNewData = IsModified = false;
            }
        }

        /// <summary>
        /// The JSON settings of the stored data sets: type names where a declared type is not the
        /// stored one, and images as JPEG.
        /// </summary>
        public static JsonSerializerSettings JsonSettings => new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                Converters = { new JpegConverter() }
            };

        public ModuleId ModuleId => m_moduleId;

        public Earside Earside => m_earside;

        public IClient Client
        {
            get { return m_client; }
            set { m_client = value; }
        }

        public DateTime CreationDate
        {
            get { return m_creationDate; }
            set { SetProperty(value, ref m_creationDate); }
        }

        public bool IsInDatabase => m_sqlId.HasValue;

        public override bool HasData => m_dataSets.Values.Any(d => d.HasData);

        private static ISqlDatabase SqlDb => DatabaseManager.Database.SqlDb;

        private Dictionary<string, object> IdParameter => new Dictionary<string, object> { { "@id", m_sqlId } };

        public T GetDataSet<T>(TestId testId) where T : class, IDataSet
        {
            if (!m_dataSets.TryGetValue(testId, out var dataSet))
                dataSet = Add(testId, CreateDataSet(testId, null));
            return dataSet as T;
        }

        /// <summary>
        /// Each data set is made through its internal constructor, which binds it to this session.
        /// </summary>
        private BaseDataSet CreateDataSet(TestId testId, DataRow dataRow)
        {
            switch (testId)
            {
                case TestId.Audiometry:
                    return new AudiometryDataSet(this, dataRow);
                case TestId.WR:
                    return new WordRecognitionDataSet(this, dataRow);
                case TestId.SpeechRecognition:
                    return new SpeechRecognitionDataSet(this, dataRow);
                case TestId.QuickSIN:
                    return new QuickSinDataSet(this, dataRow);
                case TestId.SISI:
                    return new SisiDataSet(this, dataRow);
                case TestId.STG:
                    return new StengerDataSet(this, dataRow);
                case TestId.ToneDecay:
                    return new ToneDecayDataSet(this, dataRow);
                case TestId.TinnitusPsychoPhysics:
                    return new TinnitusDataSet(this, dataRow);
                case TestId.VoDataSet:
                    return new VoDataSet(this, dataRow);
                case TestId.VROA:
                    return new VROADataSet(this, dataRow);
                case TestId.Spontaneous:
                case TestId.Gaze:
                case TestId.Saccade:
                case TestId.SmoothPursuit:
                case TestId.Optokinetic:
                case TestId.Caloric:
                    return new VngDataSet(testId, this, dataRow);
                default:
                    throw new ArgumentOutOfRangeException(nameof(testId), testId, null);
            }
        }

        private void Load(TestId testId, DataRow dataRow, string json)
        {
            var dataSet = CreateDataSet(testId, dataRow);
            JsonConvert.PopulateObject(json, dataSet, JsonSettings);
            dataSet.HasNewData = dataSet.IsModified = false;
            Add(testId, dataSet);
        }

        /// <summary>
        /// The data set is kept under its test, replacing any earlier one; its changes mark the
        /// session.
        /// </summary>
        private BaseDataSet Add(TestId testId, BaseDataSet dataSet)
        {
            if (m_dataSets.TryGetValue(testId, out var oldDataSet))
                oldDataSet.PropertyChanged -= OnDataSetPropertyChanged;
            dataSet.TestId = testId;
            dataSet.PropertyChanged += OnDataSetPropertyChanged;
            m_dataSets[testId] = dataSet;
            return dataSet;
        }

        private void OnDataSetPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (IsStateProperty(args.PropertyName))
                return;
            HasNewData = IsModified = true;
            OnPropertyChanged(nameof(HasData));
        }

        /// <summary>
        /// Inserts on first save, or as a new record when asked, and updates otherwise; the tests
        /// rows are written anew, one per data set holding data.
        /// </summary>
        public bool Save(bool asNew = false)
        {
            var sqlDb = SqlDb;
            if (asNew && m_sqlId.HasValue)
                m_guid = Guid.NewGuid();

            var values = new Dictionary<string, string>
                {
                    {"guid", m_guid.ToString()},
                    {"clientid", (m_client as Client)?.SqlId?.ToString()},
                    {"createdate", m_creationDate.ToString(DateFormat, CultureInfo.InvariantCulture)},
                    {"moduleId", m_moduleId.ToString()},
                    {"earside", m_earside.ToString()}
                };

            if (asNew || !m_sqlId.HasValue)
            {
                m_sqlId = sqlDb.Insert("sessions", values);
                if (!m_sqlId.HasValue)
                    return false;
            }
            else
            {
                sqlDb.Update("sessions", values, "id = @id", IdParameter);
                sqlDb.Delete("tests", "sessionid = @id", IdParameter);
            }

            foreach (var entry in m_dataSets.Where(e => e.Value.HasData))
            {
                sqlDb.Insert("tests", new Dictionary<string, string>
                    {
                        {"guid", Guid.NewGuid().ToString()},
                        {"sessionid", m_sqlId.ToString()},
                        {"testtype", ((int)entry.Key).ToString()},
                        {"dataversion", DataVersion.ToString()},
                        {"data", JsonConvert.SerializeObject(entry.Value, JsonSettings)}
                    });
            }

            HasNewData = IsModified = false;
            return true;
        }

        /// <summary>
        /// Deletes the session's rows; an unsaved session does nothing.
        /// </summary>
        public void RemoveFromDatabase()
        {
            if (!m_sqlId.HasValue)
                return;
            SqlDb.Delete("tests", "sessionid = @id", IdParameter);
            SqlDb.Delete("sessions", "id = @id", IdParameter);
            m_sqlId = null;
        }

        /// <summary>
        /// Writes the data sets holding data as JSON: each test's stored JSON under its test id.
        /// </summary>
        public void SaveBackup(Stream stream)
        {
            var data = m_dataSets.Where(e => e.Value.HasData)
                                 .ToDictionary(e => e.Key, e => JsonConvert.SerializeObject(e.Value, JsonSettings));
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false), 4096, true))
            {
                writer.Write(JsonConvert.SerializeObject(data));
            }
        }

        /// <summary>
        /// Replaces the data sets found in a backup; the recovered data counts as new. False when
        /// the stream is not a readable backup.
        /// </summary>
        public bool LoadBackup(Stream stream)
        {
            try
            {
                Dictionary<TestId, string> data;
                using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
                {
                    data = JsonConvert.DeserializeObject<Dictionary<TestId, string>>(reader.ReadToEnd());
                }
                foreach (var entry in data)
                {
                    Load(entry.Key, null, entry.Value);
                }
                HasNewData = IsModified = true;
                OnPropertyChanged(nameof(HasData));
                return true;
            }
            catch (Exception e)
            {
                ErrorLogger.Log("Recovery", e);
                return false;
            }
        }

        /// <summary>
        /// An unsaved copy with copies of the data sets; it keeps the client, date and flags.
        /// </summary>
        public override object Clone()
        {
            var clone = new Session(m_moduleId, m_earside, m_client, null) { m_creationDate = m_creationDate };
            foreach (var entry in m_dataSets)
            {
                clone.Add(entry.Key, entry.Value.CloneDataSet(clone));
            }
            clone.HasNewData = HasNewData;
            clone.IsModified = IsModified;
            return clone;
        }
    }
}
