/*
 * Client records. IClientData holds the Guid and the name parts, and IClient adds the session and
 * journal collections, adding sessions, saving and removal from the database. GetFullName builds a
 * display name from the name parts.
 */
using System;
using System.Linq;
using Seldavex.MvvmTools.Collections.Interfaces;

namespace Common.Interfaces.Data
{
    public interface IClientData : IObservableData
    {
        Guid Guid { get; }
        string FirstName { get; }
        string MiddleName { get; }
        string LastName { get; }
    }

    public interface IClient : IClientData
    {
        IObservableCollection<ISession> Sessions { get; }
        IObservableCollection<IJournal> Journals { get; }
        void Add(ISession session);
        bool Save();
        void RemoveFromDatabase();
    }

    public static class ClientDataExtensions
    {
        /// <summary>
        /// First, middle and last name joined by spaces; defaultName when all are empty.
        /// </summary>
        public static string GetFullName(this IClientData client, string defaultName = null)
        {
            // Null or blank parts are skipped, so first "A", middle null and last "B" give "A B"
            // with a single space.
            var name = string.Join(" ", new[] { client.FirstName, client.MiddleName, client.LastName }.Where(n => !string.IsNullOrWhiteSpace(n)));
            return name.Length > 0 ? name : defaultName;
        }
    }
}
