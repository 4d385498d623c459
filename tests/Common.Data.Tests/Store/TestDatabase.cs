/*
 * Provides an IDatabase test double that is backed by a real SQLite file in a new temp folder. The
 * constructor creates the folder and an SQLiteDatabase on a file inside it. It then builds the
 * clients, sessions, journals and tests tables with CreateSchema, so tests can write through SqlDb
 * and check row counts with Count. Most other IDatabase members do nothing: Connect reports Open,
 * client selection fails, events drop their handlers and enumeration yields no clients. Dispose
 * closes the SQL database and then deletes the folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using Common.Data.Common;
using Common.Data.Sql;
using Common.Interfaces.Access;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;

namespace Common.Data.Tests.Store
{
    /// <summary>
    /// Test double of Database: a real SQLiteDatabase on a temp file with the schema of
    /// Database.InitDatabase, and no journal (Database.Connect passes through WPF).
    /// </summary>
    internal sealed class TestDatabase : IDatabase
    {
        public TestDatabase()
        {
            // A GUID in "N" format (32 hex digits, no dashes) gives each instance its own folder,
            // so two instances never share a database file.
            Folder = Path.Combine(Path.GetTempPath(), "store-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Sql = new SQLiteDatabase(Path.Combine(Folder, "Database.sqlite"));
            // The schema is built once per instance, right after construction, so every table
            // starts empty.
            CreateSchema(Sql);
        }

        public string Folder { get; }
        public SQLiteDatabase Sql { get; }
        /// <summary>
        /// Only read back through IsReadOnly; nothing in this class checks it before writing.
        /// </summary>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// The same calls, tables, keys and indexes as Database.InitDatabase on a new file.
        /// </summary>
        public static void CreateSchema(SQLiteDatabase db)
        {
            var clients = new Dictionary<string, string>
                {
                    {"id", "integer"}, {"guid", "text"}, {"firstname", "text"}, {"lastname", "text"},
                    {"middlename", "text"}, {"gender", "integer"}, {"dateofbirth", "text"}, {"ssn", "text"},
                    {"address1", "text"}, {"address2", "text"}, {"zip", "text"}, {"city", "text"},
                    {"state", "text"}, {"homephone", "text"}, {"mobilephone", "text"}, {"email", "text"},
                    {"patientno", "text"}, {"createdby", "text"}, {"createdate", "text"}, {"status", "integer"},
                    {"physician", "text"}, {"comment", "text"}
                };
            // Tables are created in foreign-key order: sessions and journals reference clients.id,
            // and tests references sessions.id, so each parent table exists before its children.
            db.CreateTable("clients", clients, primaryKey: "id");
            db.CreateTable("sessions", new Dictionary<string, string>
                {
                    {"id", "integer"}, {"guid", "text"}, {"clientid", "integer"}, {"createdate", "text"},
                    {"moduleId", "text"}, {"earside", "text"}
                }, primaryKey: "id", foreignKey: "clientid", foreignKeyTarget: "id", foreignKeyTable: "clients");
            // Each child table gets an index on its foreign-key column, matching lookups by parent
            // id.
            db.CreateIndex("sessionclientid", "sessions", "clientid");
            db.CreateTable("journals", new Dictionary<string, string>
                {
                    {"id", "integer"}, {"guid", "text"}, {"clientid", "integer"}, {"createdate", "text"},
                    {"dataversion", "integer"}, {"data", "blob"}
                }, primaryKey: "id", foreignKey: "clientid", foreignKeyTarget: "id", foreignKeyTable: "clients");
            db.CreateIndex("journalsclientid", "journals", "clientid");
            db.CreateTable("tests", new Dictionary<string, string>
                {
                    {"id", "integer"}, {"guid", "text"}, {"sessionid", "integer"}, {"testtype", "integer"},
                    {"dataversion", "integer"}, {"data", "blob"}
                }, primaryKey: "id", foreignKey: "sessionid", foreignKeyTarget: "id", foreignKeyTable: "sessions");
            db.CreateIndex("testsessionid", "tests", "sessionid");
        }

        /// <summary>
        /// Reads the single result row's n column as a long; after inserting two sessions,
        /// Count("sessions") returns 2.
        /// </summary>
        public long Count(string table) => (long)Sql.GetDataTable("select count(*) as n from " + table).Rows[0]["n"];

        public ISqlDatabase SqlDb => Sql;
        /// <summary>
        /// No client is ever selected, so CreateSession below always builds sessions with a null
        /// client.
        /// </summary>
        public IClient SelectedClient => null;
        public bool IsConnected => Sql.IsOpen;
        public bool IsReadOnly => ReadOnly;

        /// <summary>
        /// Empty accessors discard subscriptions, so these handlers are never stored or raised.
        /// </summary>
        public event Func<bool> CanSwitchClientFunc { add { } remove { } }
        public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        public event NotifyCollectionChangedEventHandler CollectionChanged { add { } remove { } }

        /// <summary>
        /// Does nothing and reports Open whatever IsConnected says.
        /// </summary>
        public ConnectionResult Connect() => ConnectionResult.Open;
        public bool Disconnect() => true;
        public bool ExecutePrint(string[] args) => false;
        public bool SelectClient() => false;
        public bool SelectClient(IClient client) => false;
        public IClient CreateClient() => new Client();
        public void AddClient(IClient client) { }
        public void Remove(IClient client) { }
        public ISession CreateSession(ModuleId moduleId, Earside earside = Earside.Both) => new Session(moduleId, earside, SelectedClient, null);
        public IJournal CreateJournal() => null;
        public ISession GetLaunchSession(string[] args) => null;
        public IJournal GetLaunchJournal(string[] args) => null;
        public bool SaveUser(IUser user) => true;
        public bool DeleteUser(IUser user) => true;
        /// <summary>
        /// Always yields no clients, even when the clients table has rows.
        /// </summary>
        public IEnumerator<IClient> GetEnumerator() => new List<IClient>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
            // Closed before the folder that holds its file is deleted.
            Sql.Close();
            try
            {
                // Recursive delete; an IOException is swallowed, which leaves the temp folder
                // behind instead of failing the test.
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
