/*
 * Reads a DataRow column as type T, returning default(T) when the cell holds DBNull and casting
 * the stored value otherwise.
 */
using System.Data;

namespace Common.Data.Sql
{
    internal static class DataRowExtensions
    {
        public static T ConvertTo<T>(this DataRow dataRow, string columnName)
        {
            var type = dataRow[columnName].GetType();
            if (type == typeof(System.DBNull))
                return default(T);
            else
                return (T) dataRow[columnName];
        }
    }
}
