/*
 * Checks SQLiteDatabase against a fresh TestDatabase file. The tests cover the schema its setup
 * creates, the user version, inserts and updates with text values and parameters, reading rows
 * back with native types, cascading deletes, refused foreign keys, and the state of a database
 * whose file cannot be opened. Each test gets its own TestDatabase, disposed afterwards, so row
 * ids start at 1 in every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Data.Sql;
using Xunit;

namespace Common.Data.Tests.Store
{
    public class SQLiteDatabaseTests : IDisposable
    {
        private readonly TestDatabase m_db = new TestDatabase();

        public void Dispose() => m_db.Dispose();

        private SQLiteDatabase Sql => m_db.Sql;

        [Fact]
        public void SchemaOfInitDatabaseHasTablesColumnsIndexesAndUserVersion()
        {
            foreach (var table in new[] { "clients", "sessions", "journals", "tests" })
                Assert.True(Sql.DoesTableExist(table));
            // A table that setup never creates is reported as missing.
            Assert.False(Sql.DoesTableExist("users"));
            // Client reads "moduleid" from a column created as "moduleId".
            Assert.True(Sql.DoesColumnExist("sessions", "moduleid"));
            // Session rows carry no data column. Test data is stored in the tests table, as the
            // inserts further down show.
            Assert.False(Sql.DoesColumnExist("sessions", "data"));
            var indexes = Sql.GetDataTable("select name from sqlite_master where type = 'index' order by name");
            // The query sorts the indexes by name, so they are listed here in alphabetical order.
            Assert.Equal(new object[] { "journalsclientid", "sessionclientid", "testsessionid" },
                         new[] { indexes.Rows[0][0], indexes.Rows[1][0], indexes.Rows[2][0] });

            // The upgrade path of InitDatabase adds a missing column to an existing table.
            Sql.CreateColumn("sessions", "note", "text");
            Assert.True(Sql.DoesColumnExist("sessions", "note"));

            // A fresh database has user version 0. The version set next is kept in the file and
            // read again by a new connection.
            Assert.Equal(0, Sql.GetDatabaseUserVersion());
            Sql.SetDatabaseUserVersion(1);
            // TestDatabase keeps its file as Database.sqlite in its Folder.
            var path = Path.Combine(m_db.Folder, "Database.sqlite");
            using (var reopened = new SQLiteDatabase(path))
            {
                Assert.Equal(1, reopened.GetDatabaseUserVersion());
            }
        }

        [Fact]
        public void InsertUpdateAndReadBackGiveStoredNativeTypes()
        {
            // Insert returns the new row's id as a long, 1 and then 2, even though every value is
            // given as a string.
            var first = Sql.Insert("clients", new Dictionary<string, string> { { "firstname", "Ann" }, { "gender", "2" }, { "status", "1" } });
            // A null value is stored as SQL NULL and read back as DBNull.
            var second = Sql.Insert("clients", new Dictionary<string, string> { { "firstname", "Bo" }, { "gender", "1" }, { "comment", null } });
            Assert.Equal(1L, first);
            Assert.Equal(2L, second);

            Assert.True(Sql.Update("clients", new Dictionary<string, string> { { "lastname", "Lee" } }, "id = @id",
                                   new Dictionary<string, object> { { "@id", 2L } }));
            // The int parameter 2 matches the gender stored from the text "2".
            var rows = Sql.GetDataTable("select * from clients where gender = @g", new Dictionary<string, object> { { "@g", 2 } }).Rows;
            Assert.Single(rows);
            Assert.Equal(1L, rows[0]["id"]);
            // Text written to an integer column is stored and read as an integer.
            Assert.Equal(2L, rows[0]["gender"]);
            Assert.Equal("Ann", rows[0]["firstname"]);
            // A column that was never written reads back as DBNull.
            Assert.Equal(DBNull.Value, rows[0]["lastname"]);

            var bo = Sql.GetDataTable("select * from clients where id = 2").Rows[0];
            Assert.Equal("Lee", bo["lastname"]);
            Assert.Equal(DBNull.Value, bo["comment"]);

            // An empty where updates every row.
            Assert.True(Sql.Update("clients", new Dictionary<string, string> { { "city", "Oslo" } }, null));
            // count(*) comes back as a long.
            Assert.Equal(2L, Sql.GetDataTable("select count(*) from clients where city = 'Oslo'").Rows[0][0]);
        }

        [Fact]
        public void DeletingAClientCascadesToSessionsAndTests()
        {
            var client = Sql.Insert("clients", new Dictionary<string, string> { { "firstname", "Ann" } });
            // Ids are passed back in as text for the foreign key columns.
            var session = Sql.Insert("sessions", new Dictionary<string, string> { { "clientid", client.ToString() } });
            Sql.Insert("tests", new Dictionary<string, string> { { "sessionid", session.ToString() }, { "data", "{}" } });
            var other = Sql.Insert("clients", new Dictionary<string, string> { { "firstname", "Bo" } });
            Sql.Insert("sessions", new Dictionary<string, string> { { "clientid", other.ToString() } });

            // Joined tables keep both id columns under unique names.
            var joined = Sql.GetDataTable("select * from sessions join tests on tests.sessionid = sessions.id");
            // "id" holds the session's id, and the tests table's id appears as "id1".
            Assert.Equal(session, joined.Rows[0]["id"]);
            Assert.True(joined.Columns.Contains("id1"));
            Assert.Equal("{}", joined.Rows[0]["data"]);

            Assert.True(Sql.IsCascadingSupported);
            // Deleting Ann's row also removes her session and its test through the cascade,
            // leaving Bo's client and session in place.
            Assert.True(Sql.Delete("clients", "id = @id", new Dictionary<string, object> { { "@id", client } }));
            Assert.Equal(1, m_db.Count("clients"));
            Assert.Equal(1, m_db.Count("sessions"));
            Assert.Equal(0, m_db.Count("tests"));

            // Foreign keys are on: a session of a missing client is refused.
            Assert.Null(Sql.Insert("sessions", new Dictionary<string, string> { { "clientid", "99" } }));
        }

        [Fact]
        public void AFileThatCannotOpenLeavesTheDatabaseClosed()
        {
            // The "missing" folder does not exist, so the file cannot be opened.
            using var db = new SQLiteDatabase(Path.Combine(m_db.Folder, "missing", "Database.sqlite"));

            Assert.False(db.IsOpen);
            // Queries on the closed database throw, while Insert returns null instead.
            Assert.Throws<InvalidOperationException>(() => db.GetDataTable("select 1"));
            Assert.Null(db.Insert("clients", new Dictionary<string, string> { { "firstname", "Ann" } }));
        }
    }
}
