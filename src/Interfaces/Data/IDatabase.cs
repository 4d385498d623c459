/*
 * Client database contract. It enumerates clients, raises property and collection change events
 * and is disposable. Through it, clients, sessions and journals are created, added, selected and
 * removed, and launch arguments are turned into a session or journal. SqlDb exposes the underlying
 * row store.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Common.Data.Sql;
using Common.Interfaces.Access;
using Common.Interfaces.Enums;

namespace Common.Interfaces.Data
{
    public interface IDatabase : IEnumerable<IClient>, INotifyPropertyChanged, INotifyCollectionChanged, IDisposable
    {
        ISqlDatabase SqlDb { get; }
        IClient SelectedClient { get; }
        bool IsConnected { get; }
        bool IsReadOnly { get; }

        event Func<bool> CanSwitchClientFunc;

        ConnectionResult Connect();
        bool Disconnect();
        bool ExecutePrint(string[] args);
        bool SelectClient();
        bool SelectClient(IClient client);
        IClient CreateClient();
        void AddClient(IClient client);
        void Remove(IClient client);
        /// <summary>
        /// Earside defaults to Both, the only slot that ModuleIdExtensions.EarsideForSessions
        /// returns for any module.
        /// </summary>
        ISession CreateSession(ModuleId moduleId, Earside earside = Earside.Both);
        IJournal CreateJournal();
        ISession GetLaunchSession(string[] args);
        IJournal GetLaunchJournal(string[] args);
        bool SaveUser(IUser user);
        bool DeleteUser(IUser user);
    }

    /// <summary>
    /// A database kept in a local file.
    /// </summary>
    public interface ILocalDatabase : IDatabase
    {
    }
}
