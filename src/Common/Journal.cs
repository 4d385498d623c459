/*
 * Loads a journal note from a journals row or saves it to one. The note's bytes are kept as UTF-8
 * text in the data column. Save inserts the first time and updates after that, and it clears the
 * change flags only when the write succeeds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using Common.Data.Sql;
using Common.Interfaces.Data;

namespace Common.Data.Common
{
    /// <summary>
    /// A client's journal note, stored as one journals row with the note's RTF text in data;
    /// m_sqlId stays null until the first Save inserts the row.
    /// </summary>
    public class Journal : JournalData, IJournal
    {
        private const int DataVersion = 1;

        private Guid m_guid = Guid.NewGuid();
        private long? m_sqlId;

        internal Journal(Client client, DataRow dataRow)
        {
            Client = client;

            if (dataRow != null)
            {
                // Reads id, guid, creation date and text from the row.
                m_sqlId = (long)dataRow["id"];
                m_guid = new Guid((string)dataRow["guid"]);
                CreateDate = DateTime.Parse(dataRow.ConvertTo<string>("createdate"), CultureInfo.InvariantCulture);
                // A null data column becomes empty text instead of null bytes.
                TextData = Encoding.UTF8.GetBytes(dataRow.ConvertTo<string>("data") ?? string.Empty);
                // A note that was just loaded counts as saved.
                HasNewData = IsModified = false;
            }
        }

        public IClient Client { get; set; }

        public bool Save()
        {
            var sqlDb = DatabaseManager.Database.SqlDb;
            // The clientid is null when the client is not a Client or has no SqlId yet.
            var values = new Dictionary<string, string>
                {
                    {"guid", m_guid.ToString()},
                    {"clientid", (Client as Client)?.SqlId?.ToString()},
                    {"createdate", CreateDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)},
                    {"dataversion", DataVersion.ToString()},
                    {"data", Encoding.UTF8.GetString(TextData)}
                };

            // A note that already has an id is updated by that id; otherwise it is inserted.
            if (m_sqlId.HasValue)
            {
                if (!sqlDb.Update("journals", values, "id = @id", new Dictionary<string, object> { { "@id", m_sqlId } }))
                    return false;
            }
            else
            {
                // A failed insert leaves m_sqlId null, so the next Save tries to insert again.
                m_sqlId = sqlDb.Insert("journals", values);
                if (!m_sqlId.HasValue)
                    return false;
            }

            // The flags are cleared only after a successful write.
            HasNewData = IsModified = false;
            return true;
        }
    }
}
