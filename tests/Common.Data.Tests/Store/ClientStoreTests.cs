/*
 * Checks that a Client is saved to and read back from the clients table of a test SQLite database,
 * and that a second save updates the row rather than inserting a new one. It also checks that any
 * handler can veto a client switch, that a read-only database refuses writes, and that removing a
 * client deletes its sessions and tests. DatabaseManager holds its database and module ids
 * statically, so each test instance sets both in its constructor and detaches the database in
 * Dispose. Load builds a Client from the row with the given id.
 */
using System;
using System.Collections.Generic;
using Common.Data.Common;
using Common.Data.Enums;
using Common.Data.Tinnitus;
using Common.Interfaces.Enums;
using Xunit;

namespace Common.Data.Tests.Store
{
    public class ClientStoreTests : IDisposable
    {
        private readonly TestDatabase m_db = new TestDatabase();

        public ClientStoreTests()
        {
            DatabaseManager.ModuleIds = null;
            // Clients made with new Client() in these tests save into this database through this
            // static setting.
            DatabaseManager.Database = m_db;
        }

        public void Dispose()
        {
            DatabaseManager.Database = null;
            m_db.Dispose();
        }

        /// <summary>
        /// Builds the Client from the first row, so an id with no row throws.
        /// </summary>
        private Client Load(long? id) => new Client(m_db.Sql.GetDataTable("select * from clients where id = " + id).Rows[0]);

        [Fact]
        public void SavedClientIsReadBackFromItsRow()
        {
            var client = (Client)m_db.CreateClient();
            client.FirstName = "Ann";
            client.LastName = "Lee";
            client.Gender = Gender.Female;
            client.DateOfBirth = new DateTime(1970, 5, 6);
            client.Number = "P-7";
            client.IsActive = false;
            client.Comment = "note";

            Assert.True(client.Save());
            var loaded = Load(client.SqlId);

            Assert.Equal(client.Guid, loaded.Guid);
            // SqlId is a nullable long, while ClientId holds the same value as an int.
            Assert.Equal((int)client.SqlId, loaded.ClientId);
            Assert.Equal("Ann", loaded.FirstName);
            Assert.Equal("Lee", loaded.LastName);
            // A middle name that was never set reads back as null.
            Assert.Null(loaded.MiddleName);
            Assert.Equal(Gender.Female, loaded.Gender);
            Assert.Equal(new DateTime(1970, 5, 6), loaded.DateOfBirth);
            Assert.Equal("P-7", loaded.Number);
            Assert.False(loaded.IsActive);
            Assert.Equal("note", loaded.Comment);
        }

        [Fact]
        public void SecondSaveUpdatesTheRowAndNoDateOfBirthReadsBackAsNull()
        {
            var client = new Client { FirstName = "Ann", DateOfBirth = new DateTime(1970, 5, 6) };
            Assert.True(client.Save());
            var id = client.SqlId;

            client.FirstName = "Anna";
            client.DateOfBirth = null;
            Assert.True(client.Save());

            // The second save keeps the same id and updates the one existing row.
            Assert.Equal(id, client.SqlId);
            Assert.Equal(1, m_db.Count("clients"));
            var loaded = Load(id);
            Assert.Equal("Anna", loaded.FirstName);
            Assert.Null(loaded.DateOfBirth);
            // IsActive was never set, and it reads back as true.
            Assert.True(loaded.IsActive);

            // Later saves keep the stored creation date.
            m_db.Sql.Update("clients", new Dictionary<string, string> { { "createdate", "2020-01-02 03:04:05" } }, "id=" + id);
            loaded = Load(id);
            loaded.Comment = "edited";
            Assert.True(loaded.Save() && loaded.Save());
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), Load(id).CreatedDate);
        }

        [Fact]
        public void AnyHandlerCanVetoTheClientSwitch()
        {
            var database = new Database();
            var client = new Client();
            // The two handlers are combined. The first returns false, and that alone blocks the
            // switch even though the second returns true.
            database.CanSwitchClientFunc += () => false;
            database.CanSwitchClientFunc += () => true;

            Assert.False(database.SelectClient(client));
            // A refused switch leaves no client selected.
            Assert.Null(database.SelectedClient);
        }

        [Fact]
        public void ReadOnlyDatabaseNeverWrites()
        {
            m_db.ReadOnly = true;
            var client = new Client { FirstName = "Ann" };

            // Save reports failure, the client gets no id, and no row is written.
            Assert.False(client.Save());
            Assert.Null(client.SqlId);
            Assert.Equal(0, m_db.Count("clients"));
        }

        [Fact]
        public void RemoveFromDatabaseDeletesTheClientWithItsSessionsAndTests()
        {
            var client = new Client { FirstName = "Ann" };
            client.Save();
            var other = new Client { FirstName = "Bo" };
            other.Save();
            var session = new Session(ModuleId.Audiometry, Earside.Both, null, null);
            // One tinnitus data set holding one byte gives the session data, so its save writes
            // one tests row.
            session.GetDataSet<TinnitusDataSet>(TestId.TinnitusPsychoPhysics).Data = new byte[] { 1 };
            client.Add(session);
            Assert.True(session.Save());
            Assert.Equal(1, m_db.Count("tests"));

            client.RemoveFromDatabase();

            // Only the other client's row remains, and the removed client's session and test rows
            // are gone as well.
            Assert.Equal(1, m_db.Count("clients"));
            Assert.Equal("Bo", Load(other.SqlId).FirstName);
            Assert.Equal(0, m_db.Count("sessions"));
            Assert.Equal(0, m_db.Count("tests"));
        }
    }
}
