/*
 * Wraps one SQLite file connection as an ISqlDatabase and adds schema helpers. The constructor
 * opens the file and turns foreign keys on. Every statement is then built by CreateCommand, which
 * throws once the connection is null or closed. Insert, Update and Delete catch that or any other
 * error, log it and return null or false, while GetDataTable and the schema helpers let exceptions
 * reach the caller. Names pass through Quote and values are bound as parameters, but where text
 * and column types go into the SQL as given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Common.SuiteTools;
using Microsoft.Data.Sqlite;

namespace Common.Data.Sql
{
    /// <summary>
    /// One SQLite file with foreign keys on. A file that fails to open is logged and leaves
    /// IsOpen false.
    /// </summary>
    public class SQLiteDatabase : ISqlDatabase, IDisposable
    {
        public SQLiteDatabase(string filePath)
        {
            try
            {
                // Without pooling, Close really releases the file.
                var builder = new SqliteConnectionStringBuilder
                    {
                        DataSource = filePath,
                        Mode = SqliteOpenMode.ReadWriteCreate,
                        Pooling = false
                    };
                m_connection = new SqliteConnection(builder.ToString());
                m_connection.Open();
                ExecuteNonQuery("PRAGMA foreign_keys = ON");
            }
            catch (Exception e)
            {
                ErrorLogger.Log("Database", e);
                // Disposes any connection already created and nulls the field, so IsOpen then
                // reads false and later calls throw in CreateCommand.
                Close();
            }
        }

        public bool IsOpen => m_connection != null && m_connection.State == ConnectionState.Open;

        public bool IsCascadingSupported => true;

        public void Close()
        {
            m_connection?.Dispose();
            m_connection = null;
        }

        public void Dispose()
        {
            Close();
        }

        public long GetDatabaseUserVersion()
        {
            using (var command = CreateCommand("PRAGMA user_version"))
            {
                return Convert.ToInt64(command.ExecuteScalar(), CultureInfo.InvariantCulture);
            }
        }

        public void SetDatabaseUserVersion(long version)
        {
            ExecuteNonQuery("PRAGMA user_version = " + version.ToString(CultureInfo.InvariantCulture));
        }

        public bool DoesTableExist(string tableName)
        {
            using (var command = CreateCommand("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = @name"))
            {
                command.Parameters.AddWithValue("@name", tableName);
                // count(*) comes back as a long, so the cast is exact. The table name is bound as
                // a parameter and needs no quoting.
                return (long)command.ExecuteScalar() > 0;
            }
        }

        public bool DoesColumnExist(string tableName, string columnName)
        {
            // SQLite compares identifiers case-insensitively, so this does too.
            using (var command = CreateCommand("PRAGMA table_info(" + Quote(tableName) + ")"))
            using (var reader = command.ExecuteReader())
            {
                var nameOrdinal = reader.GetOrdinal("name");
                while (reader.Read())
                {
                    if (string.Equals(reader.GetString(nameOrdinal), columnName, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
                return false;
            }
        }

        public void CreateColumn(string tableName, string columnName, string columnType)
        {
            // columnType goes into the statement unquoted, so it may carry constraints after the
            // type name.
            ExecuteNonQuery("ALTER TABLE " + Quote(tableName) + " ADD COLUMN " + Quote(columnName) + " " + columnType);
        }

        public void CreateIndex(string indexName, string tableName, string columnName)
        {
            ExecuteNonQuery("CREATE INDEX IF NOT EXISTS " + Quote(indexName) + " ON " + Quote(tableName) + " (" + Quote(columnName) + ")");
        }

        /// <summary>
        /// Columns are name to type, in order. An integer primary key is the rowid alias.
        /// </summary>
        public void CreateTable(string tableName, IDictionary<string, string> columns, string primaryKey = null,
                                string foreignKey = null, string foreignKeyTarget = null, string foreignKeyTable = null)
        {
            // For columns {id: INTEGER, name: TEXT} with primaryKey "id", this gives "id" INTEGER
            // PRIMARY KEY, "name" TEXT. A null primaryKey matches no column.
            var definitions = columns
                .Select(c => Quote(c.Key) + " " + c.Value + (c.Key == primaryKey ? " PRIMARY KEY" : ""))
                .ToList();
            // When foreignKey is set, foreignKeyTable and foreignKeyTarget must be set too,
            // because Quote dereferences them.
            if (!string.IsNullOrEmpty(foreignKey))
            {
                // Deleting a parent row then removes its child rows, which is why
                // IsCascadingSupported reports true.
                definitions.Add("FOREIGN KEY(" + Quote(foreignKey) + ") REFERENCES " + Quote(foreignKeyTable) +
                                "(" + Quote(foreignKeyTarget) + ") ON DELETE CASCADE");
            }
            ExecuteNonQuery("CREATE TABLE " + Quote(tableName) + " (" + string.Join(", ", definitions) + ")");
        }

        public DataTable GetDataTable(string sql, IDictionary<string, object> parameters = null)
        {
            using (var command = CreateCommand(sql, parameters))
            using (var reader = command.ExecuteReader())
            {
                // Untyped columns keep the stored values; DataTable.Load would coerce them to the
                // declared column types.
                var table = new DataTable();
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    var name = reader.GetName(i);
                    var unique = name;
                    // DataTable rejects repeated column names, so a query that selects id three
                    // times gets columns id, id1 and id2.
                    for (var n = 1; table.Columns.Contains(unique); n++) unique = name + n;
                    table.Columns.Add(unique, typeof(object));
                }
                // Rows.Add stores the values in the new row's columns, so the one array can be
                // refilled for each row.
                var values = new object[reader.FieldCount];
                while (reader.Read())
                {
                    reader.GetValues(values);
                    table.Rows.Add(values);
                }
                return table;
            }
        }

        public long? Insert(string tableName, IDictionary<string, string> data)
        {
            try
            {
                using (var command = CreateCommand(null))
                {
                    var names = AddParameters(command, data);
                    // An empty data map inserts a row of defaults. Data {name, age} gives INSERT
                    // INTO "t" ("name", "age") VALUES (@p0, @p1), with the names and parameters in
                    // the same enumeration order.
                    command.CommandText = names.Count == 0
                        ? "INSERT INTO " + Quote(tableName) + " DEFAULT VALUES"
                        : "INSERT INTO " + Quote(tableName) + " (" + string.Join(", ", names) + ") VALUES (" +
                          string.Join(", ", names.Select((n, i) => "@p" + i)) + ")";
                    command.ExecuteNonQuery();
                    // The insert's parameters are dropped before the command is reused.
                    // last_insert_rowid is kept per connection, so it returns the id of the row
                    // just inserted.
                    command.Parameters.Clear();
                    command.CommandText = "SELECT last_insert_rowid()";
                    return (long)command.ExecuteScalar();
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("Database", e);
                return null;
            }
        }

        /// <summary>
        /// An empty where updates every row. True when the statement ran, even if no row matched.
        /// </summary>
        public bool Update(string tableName, IDictionary<string, string> data, string where, IDictionary<string, object> parameters = null)
        {
            try
            {
                // The caller's where parameters are bound first and the values as @p0, @p1 and so
                // on after them, so the where parameters must not use @pN names.
                using (var command = CreateCommand(null, parameters))
                {
                    var names = AddParameters(command, data);
                    // Data {name} with where "id = @id" gives UPDATE "t" SET "name" = @p0 WHERE id
                    // = @id. An empty data map leaves nothing after SET, the statement fails, and
                    // the call returns false.
                    command.CommandText = "UPDATE " + Quote(tableName) + " SET " +
                                          string.Join(", ", names.Select((n, i) => n + " = @p" + i)) + Where(where);
                    command.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Log("Database", e);
                return false;
            }
        }

        /// <summary>
        /// An empty where deletes every row. True when the statement ran, even if no row matched.
        /// </summary>
        public bool Delete(string tableName, string where, IDictionary<string, object> parameters = null)
        {
            try
            {
                // Values in the where text come through parameters, for example where "clientid =
                // @id" with {"@id": 7}.
                using (var command = CreateCommand("DELETE FROM " + Quote(tableName) + Where(where), parameters))
                {
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception e)
            {
                ErrorLogger.Log("Database", e);
                return false;
            }
        }

        /// <summary>
        /// Adds @p0, @p1 ... for the values and returns the quoted column names in the same order.
        /// </summary>
        private static List<string> AddParameters(SqliteCommand command, IDictionary<string, string> data)
        {
            var names = new List<string>();
            foreach (var entry in data)
            {
                // Values are strings and are bound as text. A null value becomes DBNull, which is
                // stored as SQL NULL.
                command.Parameters.AddWithValue("@p" + names.Count, (object)entry.Value ?? DBNull.Value);
                names.Add(Quote(entry.Key));
            }
            return names;
        }

        /// <summary>
        /// The named parameters (such as "@id") hold the values the SQL text refers to.
        /// </summary>
        private SqliteCommand CreateCommand(string sql, IDictionary<string, object> parameters = null)
        {
            // Every statement path starts here, so a database that failed to open or was closed
            // throws InvalidOperationException rather than reaching a null connection.
            if (!IsOpen) throw new InvalidOperationException("The database is not open.");
            var command = m_connection.CreateCommand();
            command.CommandText = sql;
            foreach (var parameter in parameters ?? new Dictionary<string, object>())
            {
                command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
            }
            return command;
        }

        private void ExecuteNonQuery(string sql)
        {
            using (var command = CreateCommand(sql))
            {
                command.ExecuteNonQuery();
            }
        }

        private static string Where(string where)
        {
            // Null, empty or whitespace where text drops the clause, which is why Update and
            // Delete then affect every row.
            return string.IsNullOrWhiteSpace(where) ? "" : " WHERE " + where;
        }

        private static string Quote(string identifier)
        {
            // Wraps the name in double quotes and doubles any inner quote, so my"col becomes
            // "my""col" and cannot end the identifier early.
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Null when the constructor failed or after Close. IsOpen and CreateCommand test it.
        /// </summary>
        private SqliteConnection m_connection;
    }
}
