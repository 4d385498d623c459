using System.Collections.Generic;
using System.Data;

namespace Common.Data.Sql
{
    /// <summary>
    /// Row access to the SQL store; table and column names come from code, values as parameters.
    /// </summary>
    public interface ISqlDatabase
    {
        /// <summary>
        /// Runs the SQL text as is; cells hold the stored SQLite values (long, double, string,
        /// byte[] or DBNull). Errors propagate. The named parameters hold the values the text refers to.
        /// </summary>
        DataTable GetDataTable(string sql, IDictionary<string, object> parameters = null);

        /// <summary>
        /// Returns the new row id, or null on failure.
        /// </summary>
        long? Insert(string tableName, IDictionary<string, string> data);

        bool Update(string tableName, IDictionary<string, string> data, string where, IDictionary<string, object> parameters = null);

        bool Delete(string tableName, string where, IDictionary<string, object> parameters = null);

        /// <summary>
        /// True when deleting a row also deletes the rows that reference it.
        /// </summary>
        bool IsCascadingSupported { get; }
    }
}
