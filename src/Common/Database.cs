/*
 * Manages the SQLite file behind the data layer. Connect opens the file, updates the schema when
 * the stored user version differs from CurrentDatabaseVersion, registers this instance as
 * DatabaseManager.Database and loads every client row into an in-memory list. CreateClient returns
 * an unsaved Client; AddClient and Remove keep the list current and raise CollectionChanged with
 * the item's index, and Remove also deletes the client's rows. Changing the selected client first
 * asks every CanSwitchClientFunc handler, then raises PropertyChanged. The user, print and launch
 * members return fixed answers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Common.Data.Sql;
using Common.Interfaces.Access;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;
using Common.SuiteTools;
using Seldavex.MvvmTools.Helpers.Implementations;

namespace Common.Data.Common
{
    public class Database : IDatabase, ILocalDatabase
    {
        /// <summary>
        /// Starts with an empty handler, so the event is never null and can be raised without a
        /// check.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged =
            (x, y) => { };

        /// <summary>
        /// Compared with the SQLite user version on every Connect; raising it makes the next
        /// Connect run InitDatabase once and then store the new number.
        /// </summary>
        private const long CurrentDatabaseVersion = 1;
        private const string DatabaseFileName = "Database.sqlite";

        /// <summary>
        /// readOnly sets IsReadOnly, which Client.Save checks before writing anything.
        /// </summary>
        public Database(bool readOnly = false)
        {
            m_readOnly = readOnly;
        }

        public Database(string filePath, bool readOnly = false)
            : this(readOnly)
        {
            m_filePath = filePath;
        }

        public ISqlDatabase SqlDb => m_sqlDatabase;

        /// <summary>
        /// Returns Open at once when a connection already exists, without reloading clients. The
        /// default path is the Database folder under the configured data path.
        /// </summary>
        public ConnectionResult Connect()
        {
            if (m_sqlDatabase != null) return ConnectionResult.Open;
            var path = m_filePath ?? Path.Combine(SuiteProps.Configuration.DataPath, "Database", DatabaseFileName);
            // The folder is created before opening so that a new database file can be created
            // inside it.
            FileHelper.CreateDirectory(Path.GetDirectoryName(path));
            m_sqlDatabase = new SQLiteDatabase(path);

            if (m_sqlDatabase.IsOpen)
            {
                // Any mismatch, whether the stored version is older or newer, runs InitDatabase,
                // which only adds tables and columns that are missing.
                if (CurrentDatabaseVersion != m_sqlDatabase.GetDatabaseUserVersion())
                {
                    InitDatabase();
                    m_sqlDatabase.SetDatabaseUserVersion(CurrentDatabaseVersion);
                }

                // Clients reach the database only through DatabaseManager.Database, so this
                // instance is registered before the client list is built.
                DatabaseManager.Database = this;
                LoadClients();
                return ConnectionResult.Open;
            }
            // A failed open leaves no connection, so IsConnected stays false and a later Connect
            // tries again.
            m_sqlDatabase = null;
            return ConnectionResult.None;
        }

        private void Close()
        {
            if (m_sqlDatabase != null)
            {
                m_sqlDatabase.Close();
                m_sqlDatabase = null;
            }
        }

        public bool Disconnect()
        {
            Close();
            return true;
        }

        public void Dispose()
        {
            Close();
        }

        public IClient SelectedClient
        {
            get { return m_selectedClient; }
            private set
            {
                // Setting the same client again raises no PropertyChanged.
                if (m_selectedClient == value) return;
                m_selectedClient = value;
                OnPropertyChanged();
            }
        }

        public bool IsConnected => m_sqlDatabase != null && m_sqlDatabase.IsOpen;
        public bool IsReadOnly => m_readOnly;
        public DatabaseType DatabaseType => m_readOnly ? DatabaseType.ReadOnly : DatabaseType.ReadWrite;
        bool IDatabase.ExecutePrint(string[] args) { return false; }

        public Type SessionType => typeof(Session);
        public Type ClientType => typeof(Client);
        public Type JournalType => typeof(Journal);
        
        public event Func<bool> CanSwitchClientFunc;
        public Func<bool> SelectClientAction { get; set; }

        /// <summary>
        /// Delegates the choice to SelectClientAction and returns false when none is set.
        /// </summary>
        public bool SelectClient()
        {
            return SelectClientAction?.Invoke() ?? false;
        }

        public bool SelectClient(IClient client)
        {
            // Every handler must return true. All stops at the first false, so for handlers
            // returning true, false, true the third one is never called, the selection stays and
            // the method returns false.
            if (CanSwitchClientFunc == null || CanSwitchClientFunc.GetInvocationList().Cast<Func<bool>>().All(f => f()))
            {
                SelectedClient = client;
                return true;
            }
            return false;
        }

        public ISession CreateSession(ModuleId moduleId, Earside earside = Earside.Both)
        {
            // The session is bound to whatever client is selected now, which may be null.
            return new Session(moduleId, earside, SelectedClient, null);
        }

        public IJournal CreateJournal()
        {
            // The as cast gives the journal a null client when nothing is selected or the
            // selection is not a Client.
            return new Journal(m_selectedClient as Client, null);
        }

        public ISession GetLaunchSession(string[] args)
        {
            return null;
        }

        public IJournal GetLaunchJournal(string[] args)
        {
            return null;
        }

        /// <summary>
        /// Deletes the client's rows first, then takes its list index before removing it so the
        /// Remove event can report where the item was.
        /// </summary>
        public void Remove(IClient client)
        {
            client.RemoveFromDatabase();
            var index = m_clients.IndexOf(client);
            m_clients.Remove(client);

            // Removing the selected client also clears the selection, which raises
            // PropertyChanged.
            if (client == m_selectedClient)
            {
                SelectedClient = null;
            }
            CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, client, index));
        }

        /// <summary>
        /// The new client is neither saved nor added to the list; callers use Save and AddClient
        /// for that.
        /// </summary>
        public IClient CreateClient()
        {
            return new Client();
        }

        /// <summary>
        /// Adds the client to the list only, without saving it, and reports the last index as its
        /// position.
        /// </summary>
        public void AddClient(IClient client)
        {
            m_clients.Add(client);
            CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, client, m_clients.Count - 1));
        }

        public IEnumerator<IClient> GetEnumerator()
        {
            return m_clients.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Rebuilds the list from every row of clients without raising CollectionChanged.
        /// </summary>
        private void LoadClients()
        {
            m_clients.Clear();
            var dataTable = m_sqlDatabase.GetDataTable("SELECT * FROM clients");
            foreach (DataRow dataRow in dataTable.Rows)
            {
                m_clients.Add(new Client(dataRow));
            }
        }

        /// <summary>
        /// Safe to run on an existing file: each table is created only if it is missing, and then
        /// every listed column that is still missing is added, so an older file gains new columns
        /// and keeps its rows.
        /// </summary>
        private void InitDatabase()
        {
            var clientsColumns = new Dictionary<string, string>
                {
                    {"id", "integer"},
                    {"guid", "text"},
                    {"firstname", "text"},
                    {"lastname", "text"},
                    {"middlename", "text"},
                    {"gender", "integer"},
                    {"dateofbirth", "text"},
                    {"ssn", "text"},
                    {"address1", "text"},
                    {"address2", "text"},
                    {"zip", "text"},
                    {"city", "text"},
                    {"state", "text"},
                    {"homephone", "text"},
                    {"mobilephone", "text"},
                    {"email", "text"},
                    {"patientno", "text"},
                    {"createdby", "text"},
                    {"createdate", "text"},
                    {"status", "integer"},
                    {"physician", "text"},
                    {"comment", "text"}
                };

            if (!m_sqlDatabase.DoesTableExist("clients"))
            {
                m_sqlDatabase.CreateTable("clients", clientsColumns, primaryKey: "id");
            }

            foreach (var entry in clientsColumns)
            {
                if (!m_sqlDatabase.DoesColumnExist("clients", entry.Key))
                {
                    m_sqlDatabase.CreateColumn("clients", entry.Key, entry.Value);
                }
            }

            var sessionsColumns = new Dictionary<string, string>
                {
                    {"id", "integer"},
                    {"guid", "text"},
                    {"clientid", "integer"},
                    {"createdate", "text"},
                    {"moduleId", "text"},
                    {"earside", "text"}
                };

            if (!m_sqlDatabase.DoesTableExist("sessions"))
            {
                // Sessions point at clients through clientid; the index serves the per-client
                // query in Client.LoadData.
                m_sqlDatabase.CreateTable("sessions", sessionsColumns, primaryKey: "id",
                                          foreignKey: "clientid",
                                          foreignKeyTarget: "id", foreignKeyTable: "clients");
                m_sqlDatabase.CreateIndex("sessionclientid", "sessions", "clientid");
            }

            foreach (var entry in sessionsColumns)
            {
                if (!m_sqlDatabase.DoesColumnExist("sessions", entry.Key))
                {
                    m_sqlDatabase.CreateColumn("sessions", entry.Key, entry.Value);
                }
            }

            var journalColumns = new Dictionary<string, string>
                {
                    {"id", "integer"},
                    {"guid", "text"},
                    {"clientid", "integer"},
                    {"createdate", "text"},
                    {"dataversion", "integer"},
                    {"data", "blob"}
                };

            if (!m_sqlDatabase.DoesTableExist("journals"))
            {
                // Journals also point at clients through clientid, with an index for the same
                // per-client query.
                m_sqlDatabase.CreateTable("journals", journalColumns, primaryKey: "id",
                                          foreignKey: "clientid",
                                          foreignKeyTarget: "id", foreignKeyTable: "clients");
                m_sqlDatabase.CreateIndex("journalsclientid", "journals", "clientid");
            }

            foreach (var entry in journalColumns)
            {
                if (!m_sqlDatabase.DoesColumnExist("journals", entry.Key))
                {
                    m_sqlDatabase.CreateColumn("journals", entry.Key, entry.Value);
                }
            }

            var testColumns = new Dictionary<string, string>
                {
                    {"id", "integer"},
                    {"guid", "text"},
                    {"sessionid", "integer"},
                    {"testtype", "integer"},
                    {"dataversion", "integer"},
                    {"data", "blob"}
                };

            if (!m_sqlDatabase.DoesTableExist("tests"))
            {
                // Tests point at sessions through sessionid, one level below the client.
                m_sqlDatabase.CreateTable("tests", testColumns, primaryKey: "id",
                                          foreignKey: "sessionid",
                                          foreignKeyTarget: "id", foreignKeyTable: "sessions");
                m_sqlDatabase.CreateIndex("testsessionid", "tests", "sessionid");
            }

            foreach (var entry in testColumns)
            {
                if (!m_sqlDatabase.DoesColumnExist("tests", entry.Key))
                {
                    m_sqlDatabase.CreateColumn("tests", entry.Key, entry.Value);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// SaveUser and DeleteUser store nothing and always report success.
        /// </summary>
        public bool SaveUser(IUser user)
        {
            return true;
        }

        public bool DeleteUser(IUser user)
        {
            return true;
        }

        /// <summary>
        /// Null means Connect uses the default path under the configured data folder.
        /// </summary>
        private readonly string m_filePath;
        private SQLiteDatabase m_sqlDatabase;
        private IClient m_selectedClient;
        private readonly bool m_readOnly;
        private readonly List<IClient> m_clients = new List<IClient>();
    }
}
