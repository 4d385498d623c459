using System.Data;

namespace Common.Data.Sql
{
    internal static class DataRowExstensions
    {
        /// <summary>
        /// Returns default(T) for DBNull; other values are cast directly, so the stored type must
        /// match T exactly.
        /// </summary>
        public static T ConvertTo<T>(this DataRow dataRow, string text)
        {
            var type = dataRow[text].GetType();
            if (type == typeof(System.DBNull))
                return default(T);
            else
                return (T) dataRow[text];
        }
    }
}
