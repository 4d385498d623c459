/*
 * Maps one row of the clients table onto an in-memory client. The constructor copies the id and
 * guid from the row, and Reload copies the remaining columns into the inherited properties.
 * Sessions and journals are queried from their own tables the first time either collection is
 * read, under a lock, and are queried again only after Reload resets the loaded flag. Save writes
 * the property values back through GetData, which walks the fixed column list and asks GetValue
 * for each text value, then re-reads the stored row so a later Reload sees the database copy. Load
 * errors are logged and shown as a warning instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Common.Data.Enums;
using Common.Data.Sql;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;
using Common.SuiteTools;
using Seldavex.MvvmTools.Collections;
using Seldavex.MvvmTools.Collections.Interfaces;
using Seldavex.MvvmTools.Helpers.Implementations;

namespace Common.Data.Common
{
    internal class Client : ClientData, IClient
    {
        /// <summary>
        /// With a row, the SQL id, ClientId and guid come from it and Reload fills the rest.
        /// Without a row the client is new: it gets a fresh guid and has no SQL id until Save
        /// inserts it.
        /// </summary>
        public Client(DataRow dataRow = null)
        {
            m_dataRow = dataRow;

            if (dataRow != null)
            {
                m_sqlId = (long)dataRow["id"];
                ClientId = (int)m_sqlId;
                m_guid = new Guid((string)dataRow["guid"]);

                Reload();
            }
            else
            {
                m_guid = Guid.NewGuid();
            }
        }

        public long? SqlId => m_sqlId;
        /// <summary>
        /// Returns false when there is no cached row, that is, for a client never read from or
        /// saved to the database. Clearing both collections and the loaded flag makes the next read
        /// of Sessions or Journals query the tables again.
        /// </summary>
        public bool Reload()
        {
            if (m_dataRow == null) return false;

            try
            {
                m_journals.Clear();
                m_sessions.Clear();
                m_isDataLoaded = false;

                FirstName = m_dataRow.ConvertTo<string>("firstname");
                LastName = m_dataRow.ConvertTo<string>("lastname");
                MiddleName = m_dataRow.ConvertTo<string>("middlename");
                // Gender is stored as an integer, and Enum.ToObject does not validate it, so a
                // number with no named Gender member still becomes a Gender value.
                Gender = (Gender)Enum.ToObject(typeof(Gender), m_dataRow.ConvertTo<long>("gender"));

                // A missing or empty date of birth becomes null; any other text is parsed with the
                // invariant culture, the reverse of GetValue writing an empty string for null.
                var dateOfBirth = m_dataRow.ConvertTo<string>("dateofbirth");
                DateOfBirth = dateOfBirth == null || dateOfBirth == ""
                                  ? null
                                  : (DateTime?)DateTime.Parse(dateOfBirth, CultureInfo.InvariantCulture);

                SSN = m_dataRow.ConvertTo<string>("ssn");
                Address1 = m_dataRow.ConvertTo<string>("address1");
                Address2 = m_dataRow.ConvertTo<string>("address2");
                City = m_dataRow.ConvertTo<string>("city");
                ZipCode = m_dataRow.ConvertTo<string>("zip");
                State = m_dataRow.ConvertTo<string>("state");
                HomePhone = m_dataRow.ConvertTo<string>("homephone");
                MobilePhone = m_dataRow.ConvertTo<string>("mobilephone");
                Email = m_dataRow.ConvertTo<string>("email");
                Number = m_dataRow.ConvertTo<string>("patientno");
                CreatedBy = m_dataRow.ConvertTo<string>("createdby");
                // Unlike the date of birth, the creation date has no empty check: text that does
                // not parse throws into the catch below, and properties assigned before this line
                // keep their new values.
                CreatedDate = DateTime.Parse(m_dataRow.ConvertTo<string>("createdate"), CultureInfo.InvariantCulture);
                // Any non-zero status counts as active, matching GetValue, which writes "1" or
                // "0".
                IsActive = m_dataRow.ConvertTo<long>("status") != 0;
                Physician = m_dataRow.ConvertTo<string>("physician");
                Comment = m_dataRow.ConvertTo<string>("comment");
                
                return true;
            }
            catch (Exception e)
            {
                // On any failure the error is logged, a warning is shown and Reload returns false.
                ErrorLogger.Log("Database", e);
                SuiteProps.WarningMessageBox(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Reading this property triggers the lazy load, so the first access can run database
        /// queries.
        /// </summary>
        public IObservableCollection<ISession> Sessions
        {
            get
            {
                LoadData();
                return m_sessions;
            }
        }

        public IObservableCollection<IJournal> Journals
        {
            get
            {
                LoadData();
                return m_journals;
            }
        }

        /// <summary>
        /// Runs the queries at most once until Reload clears the flag. The lock on this instance
        /// keeps two concurrent readers from filling the lists twice. A failure leaves the flag
        /// false, so the next read of Sessions or Journals retries.
        /// </summary>
        private void LoadData()
        {
            lock (this)
            {
                if (m_isDataLoaded) return;
                try
                {
                    using (new SuppressCollectionNotifications(m_sessions, true))
                    {
                        // A retry after a failed load starts again from empty lists.
                        m_sessions.Clear();
                        using (DataTable dataTable = SqlDb.GetDataTable("select * from sessions where clientid = '" + SqlId + "'"))
                        {
                            foreach (DataRow dataRow in dataTable.Rows)
                            {
                                // The moduleid text is parsed as a ModuleId name; a name that is
                                // not defined throws, which ends the whole load in the catch below
                                // with the flag still false.
                                var moduleId = (ModuleId)Enum.Parse(typeof(ModuleId), dataRow.ConvertTo<string>("moduleid"));
                                // When the manager holds a module filter, sessions of any other
                                // module are skipped; a null filter keeps every session.
                                if (DatabaseManager.ModuleIds != null && !DatabaseManager.ModuleIds.Contains(moduleId))
                                    continue;
                                var earside = ParseEnum.Parse<Earside>(dataRow.ConvertTo<string>("earside"));
                                var session = new Session(moduleId, earside, this, dataRow);
                                // Inserting at index 0 reverses the row order: rows returned as A,
                                // B, C end up in the list as C, B, A.
                                m_sessions.Insert(0, session);
                            }
                        }
                    }

                    using (new SuppressCollectionNotifications(m_journals, true))
                    {
                        m_journals.Clear();
                        // Journals keep the order in which the rows are returned.
                        using (DataTable dataTable = SqlDb.GetDataTable("select * from journals where clientid = '" + SqlId + "'"))
                        {
                            foreach (DataRow dataRow in dataTable.Rows)
                            {
                                m_journals.Add(new Journal(this, dataRow));
                            }
                        }
                    }

                    // The flag is set only after both lists are filled, so a failure in the
                    // journal query forces both lists to be rebuilt on the next read.
                    m_isDataLoaded = true;
                }
                catch (Exception e)
                {
                    ErrorLogger.Log("Database", e);
                    SuiteProps.WarningMessageBox(e.Message);
                }
            }
        }

        /// <summary>
        /// Builds the column-to-text map that Save passes to both Insert and Update, taking the
        /// keys in s_columnNames order.
        /// </summary>
        private IDictionary<string, string> GetData()
        {
            var items = new Dictionary<string, string>();
            foreach (string name in s_columnNames)
            {
                items.Add(name, GetValue(name));
            }
            return items;
        }

        /// <summary>
        /// Some cases read backing fields and others read properties. Any key without a case yields
        /// an empty string.
        /// </summary>
        private string GetValue(string key)
        {
            switch (key)
            {
                case "guid":
                    return m_guid.ToString();
                case "city":
                    return City;
                case "firstname":
                    return m_firstName;
                case "homephone":
                    return HomePhone;
                case "patientno":
                    return m_number;
                case "createdby":
                    return m_createdBy;
                case "physician":
                    return m_physician;
                case "lastname":
                    return m_lastName;
                case "address1":
                    return Address1;
                case "address2":
                    return Address2;
                case "middlename":
                    return m_middleName;
                case "createdate":
                    // The creation date is written as text in this fixed pattern and read back by
                    // Reload with DateTime.Parse.
                    return m_createdDate.ToString("yyyy-MM-dd HH:mm:sss");
                case "gender":
                    return ((int)m_gender).ToString();
                case "status":
                    return m_isActive ? "1" : "0";
                case "dateofbirth":
                    // A null date of birth is stored as an empty string, which Reload turns back
                    // into null.
                    return !m_dateOfBirth.HasValue ? "" : m_dateOfBirth.Value.ToString("yyyy-MM-dd HH:mm:sss");
                case "mobilephone":
                    return MobilePhone;
                case "ssn":
                    return m_ssn;
                case "zip":
                    return ZipCode;
                case "state":
                    return State;
                case "email":
                    return Email;
                case "comment":
                    return m_comment;
            }
            return "";
        }

        /// <summary>
        /// Sets the session's back reference to this client and adds it to the in-memory list only;
        /// nothing is written here.
        /// </summary>
        public void Add(ISession session)
        {
            session.Client = this;
            m_sessions.Add(session);
        }

        /// <summary>
        /// A session that is not in the list is ignored. A session that is in the list is removed
        /// and then has its rows deleted, which requires it to be the concrete Session type because
        /// of the cast.
        /// </summary>
        public void Remove(ISession session)
        {
            var index = m_sessions.IndexOf(session);
            if(index < 0) return;
            m_sessions.Remove(session);
            ((Session)session).RemoveFromDatabase();
        }

        /// <summary>
        /// Journal add and remove change only the in-memory list and make no database call.
        /// </summary>
        public void Add(IJournal journal)
        {
            m_journals.Add(journal);
        }

        public void Remove(IJournal journal)
        {
            m_journals.Remove(journal);
        }

        /// <summary>
        /// Resolved through DatabaseManager on every use, so these properties follow whichever
        /// database is currently registered.
        /// </summary>
        private IDatabase Database => DatabaseManager.Database;
        private ISqlDatabase SqlDb => Database.SqlDb;

        /// <summary>
        /// Returns false on a read-only database. The first save inserts a row and keeps the id
        /// that Insert returns; later saves update the row with that id.
        /// </summary>
        public bool Save()
        {
            if (Database.IsReadOnly) return false;

            if (!m_sqlId.HasValue)
            {
                // The creation date is the time of the first save; updates keep it.
                CreatedDate = DateTime.Now;
                m_sqlId = SqlDb.Insert("clients", GetData());
            }
            else  //If the record already exist, update it instead
            {
                SqlDb.Update("clients", GetData(), "id=" + m_sqlId);
            }

            // If Insert returned no id, the save fails and ClientId and the cached row stay
            // unchanged.
            if (!m_sqlId.HasValue)
                return false;

            // After a successful insert or update, ClientId and the cached row are refreshed from
            // the table, so Reload reflects what was actually stored.
            ClientId = (int)m_sqlId.Value;
            m_dataRow = SqlDb.GetDataTable("select * from clients where id = " + m_sqlId).Rows[0];
            return true;
        }

        /// <summary>
        /// Deletes the client row; without cascading deletes each session, loaded first if needed,
        /// removes its own rows. An unsaved client does nothing.
        /// </summary>
        public void RemoveFromDatabase()
        {
            if (m_sqlId.HasValue)
            {
                Database.SqlDb.Delete("clients", "id = " + m_sqlId);

                if (!Database.SqlDb.IsCascadingSupported)
                {
                    foreach (var session in Sessions)
                    {
                        var sqlSession = session as Session;
                        sqlSession?.RemoveFromDatabase();
                    }
                }
            }
        }

        /// <summary>
        /// Columns written by Save; each needs a matching case in GetValue and a matching column in
        /// the clients table. id is left out because Save takes it from Insert.
        /// </summary>
        private static readonly List<string> s_columnNames = new List<string>
            {
                "guid",
                "firstname",
                "lastname",
                "middlename",
                "gender",
                "dateofbirth",
                "ssn",
                "address1",
                "address2",
                "zip",
                "city",
                "state",
                "homephone",
                "mobilephone",
                "email",
                "patientno",
                "createdby",
                "createdate",
                "status",
                "physician",
                "comment"
            };

        /// <summary>
        /// Set by a successful LoadData and cleared by Reload.
        /// </summary>
        private bool m_isDataLoaded;
        /// <summary>
        /// Null until the client is read from a row or inserted by Save.
        /// </summary>
        private long? m_sqlId;
        private readonly AsyncObservableCollection<ISession> m_sessions = new AsyncObservableCollection<ISession>();
        private readonly AsyncObservableCollection<IJournal> m_journals = new AsyncObservableCollection<IJournal>();
        /// <summary>
        /// Source row for Reload; replaced after every successful Save.
        /// </summary>
        private DataRow m_dataRow;
    }
}
