/*
 * Holds one shared database connection, the open sessions (one per module and earside slot) and
 * the active journal, and re-raises their changes through the static
 * DatabaseManagerPropertyChanged event. Assigning Database attaches handlers, resolves a launch
 * session from the command-line arguments, fills Sessions through LoadSessions and picks a journal
 * through SetJournal. Saves go through SaveUnsavedSessions, SaveSessions and SaveSession, and each
 * checks the connection and client in PrepareSaveSession first. When the database reports a new
 * selected client, sessions bound to the old client are replaced and the new client's stored
 * sessions are loaded.
 */
using Common.Interfaces.Data;
using Seldavex.MvvmTools.Collections;
using Seldavex.MvvmTools.Collections.Interfaces;
using Seldavex.MvvmTools.Helpers.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Common.Data.Common
{
    public static class DatabaseManager
    {
        #region Members

        private static IDatabase m_database;
        private static IJournal m_journal;
        private static IObservableCollection<ISession> m_sessions;
        /// <summary>
        /// Session named by the command-line arguments when Database was assigned; LoadSessions
        /// puts it in its slot and uses its creation date as a cut-off for the other slots.
        /// </summary>
        private static ISession m_launchSession;
        #endregion

        #region Public

        /// <summary>
        /// While this is null, LoadSessions does nothing and OnNewClientSelected loads no stored
        /// sessions.
        /// </summary>
        public static IList<Interfaces.Enums.ModuleId> ModuleIds { get; set; }

        /// <summary>
        /// Database is cleared before Disconnect so the setter first detaches the handlers and
        /// listeners are told IsConnected changed. Sessions are left as they are, unlike in
        /// Disconnect below.
        /// </summary>
        public static void Close()
        {
            if (Database is not null)
            {
                IDatabase db = Database;
                Database = null;
                db.Disconnect();
            }
        }

        public static bool IsConnected => Database?.IsConnected ?? false;

        public static IDatabase Database
        {
            get => m_database;
            // Handlers are attached only after LoadSessions and SetJournal, so database property
            // changes raised while loading are not routed to OnDatabasePropertyChanged. All three
            // notifications are raised even when the new value is null.
            set
            {
                if (m_database == value)
                    return;

                if (m_database is not null)
                {
                    m_database.PropertyChanged -= OnDatabasePropertyChanged;
                    m_database.CanSwitchClientFunc -= OnDatabaseCanSwitchClient;
                }

                m_database = value;

                if (m_database is not null)
                {
                    // The same arguments go to GetLaunchSession and to SetJournal, so one launch
                    // can name either a session or a journal.
                    string[] commandArgs = Environment.GetCommandLineArgs();

                    m_launchSession = m_database?.GetLaunchSession(commandArgs);

                    // Must run after m_launchSession is set, because LoadSessions reads it to fill
                    // the launch slot.
                    LoadSessions();
                    SetJournal(commandArgs);

                    m_database.PropertyChanged += OnDatabasePropertyChanged;
                    m_database.CanSwitchClientFunc += OnDatabaseCanSwitchClient;
                }

                OnPropertyChanged(nameof(IsConnected));
                OnPropertyChanged(nameof(IsJournalSupported));
                OnPropertyChanged(nameof(Database));
            }
        }

        /// <summary>
        /// The application's UI dispatcher, which OnNewClientSelected uses to move its work onto
        /// the UI thread.
        /// </summary>
        public static Dispatcher Dispatcher => System.Windows.Application.Current.Dispatcher;

        public static bool IsJournalSupported => Journal is not null;

        public static IJournal Journal
        {
            get => m_journal;
            // The old journal is unsubscribed before the swap, so only the current journal's
            // HasData and HasNewData changes reach JournalPropertyChanged.
            set
            {
                if (m_journal == value)
                    return;

                if (m_journal is not null)
                {
                    m_journal.PropertyChanged -= OnJournalPropertyChanged;
                }

                m_journal = value;

                if (m_journal is not null)
                {
                    Journal.PropertyChanged += OnJournalPropertyChanged;
                }

                OnPropertyChanged();
                OnPropertyChanged(nameof(IsJournalSupported));
            }
        }

        public static IClient SelectedClient => m_database?.SelectedClient;

        /// <summary>
        /// Null when there is no database or no selected client, which the checks below treat as
        /// having no journal data.
        /// </summary>
        public static IObservableCollection<IJournal> ClientJournals => SelectedClient?.Journals;

        public static ISession LaunchSession => m_launchSession;

        public static IObservableCollection<ISession> Sessions
        {
            get => m_sessions;
            set
            {
                if (m_sessions == value)
                    return;

                m_sessions = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each event starts with an empty handler, so raising it never fails for lack of
        /// subscribers.
        /// </summary>
        public static event PropertyChangedEventHandler DatabaseManagerPropertyChanged = (a, c) => { };

        public static event PropertyChangedEventHandler SessionPropertyChanged = (a, c) => { };

        public static event PropertyChangedEventHandler JournalPropertyChanged = (a, c) => { };

        public static bool SupportDataSave => Database is not null && !Database.IsReadOnly;

        /// <summary>
        /// Saving needs a writable database, some data and some unsaved data, counted across the
        /// sessions and the selected client's journals.
        /// </summary>
        public static bool CanSave => SupportDataSave && HasData && HasNewData;

        /// <summary>
        /// The comparison with true turns a null ClientJournals into false, so without a client
        /// only the sessions count.
        /// </summary>
        public static bool HasData => Sessions.Any(n => n.HasData) || ClientJournals?.Any(j => j.HasData) == true;

        public static bool HasNewData => Sessions.Any(s => s.HasNewData) || ClientJournals?.Any(j => j.HasNewData) == true;
        #endregion

        #region Private

        /// <summary>
        /// Sessions begins as an empty collection, so HasData, HasNewData and SetSession work
        /// before any database is assigned.
        /// </summary>
        static DatabaseManager()
        {
            Sessions = new AsyncObservableCollection<ISession>();
        }

        /// <summary>
        /// Choosing a new session in the dialog turns an OK result into YesAll, which
        /// SaveUnsavedSessions maps to saving everything as new.
        /// </summary>
        private static ButtonType SaveSessionsDialog(string text)
        {
            var dlg = new SaveSessionDialogViewModel(text, Sessions.Any(s => s.IsInDatabase), Database?.SelectedClient?.GetFullName());
            var res = SuiteTools.SuiteProps.Dialog.ShowDialog(dlg);

            if (res.IsOK() && dlg.NewSession)
                res = ButtonType.YesAll;

            return res;
        }

        /// <summary>
        /// Same as the overload above, but the dialog is built from the askUnsaved flag and not
        /// from a message text.
        /// </summary>
        private static ButtonType SaveSessionsDialog(bool askUnsaved)
        {
            var dlg = new SaveSessionDialogViewModel(askUnsaved, Sessions.Any(s => s.IsInDatabase), Database?.SelectedClient?.GetFullName());
            var res = SuiteTools.SuiteProps.Dialog.ShowDialog(dlg);

            if (res.IsOK() && dlg.NewSession)
                res = ButtonType.YesAll;

            return res;
        }

        /// <summary>
        /// Returns whether the caller may go on: true when there is nothing to save, on No, or when
        /// the save works; false on Cancel, on a failed save or on any other button. With no text,
        /// the onExit flag picks the dialog.
        /// </summary>
        private static bool SaveUnsavedSessions(string text = null, bool onExit = false)
        {
            if (!CanSave)
                return true;

            switch (text is null ? SaveSessionsDialog(onExit) : SaveSessionsDialog(text))
            {
                case ButtonType.Cancel:
                    return false;

                case ButtonType.No:
                    return true;

                case ButtonType.Yes:
                    return SaveSessions();

                case ButtonType.YesAll:
                    return SaveSessions(true);
            }
            return false;
        }

        public static bool Save(bool onExit = false)
        {
            return SaveUnsavedSessions(null, onExit);
        }

        /// <summary>
        /// Module ids are taken before the save prompt, so each open module gets fresh sessions for
        /// every earside it uses. On Cancel the current sessions stay.
        /// </summary>
        public static void NewSession()
        {
            var moduleIds = Sessions.Select(s => s.ModuleId).ToList();

            if (!SaveUnsavedSessions())
                return;

            foreach (var moduleId in moduleIds)
                foreach (var earside in moduleId.EarsideForSessions())
                    SetSession(m_database.CreateSession(moduleId, earside));

            OnPropertyChanged(nameof(Sessions));
        }

        /// <summary>
        /// The sessions with new data are copied under the collection lock, so the loop below does
        /// not walk Sessions while SetSession changes it.
        /// </summary>
        public static bool SaveSessions(bool asNew = false)
        {
            if (!PrepareSaveSession(true))
                return false;

            List<ISession> sessions;

            lock (Sessions)
                sessions = Sessions.Where(x => x.HasNewData).ToList();

            // One read-only session is enough to save the whole batch as new records.
            if (!asNew && sessions.Any(n => n.IsReadOnly))
                asNew = true;

            // When any client journal has new data, only the journal with the latest CreateDate is
            // saved.
            if (ClientJournals?.Any(j => j.HasNewData) == true)
                ClientJournals.OrderByDescending(j => j.CreateDate).FirstOrDefault().Save();

            foreach (var session in sessions)
                SaveSession(session, asNew);

            return true;
        }

        /// <summary>
        /// Raised before each database write with the session and the as-new flag; SessionSaved is
        /// raised after the flags are cleared.
        /// </summary>
        public static event Action<ISession, bool> SessionSaving;

        public static event Action<ISession, bool> SessionSaved;

        private static void SaveSessionToDb(ISession session, bool asNew)
        {
            // The creation date is stamped only when the session has unsaved data.
            if (session.HasNewData)
                session.CreationDate = DateTime.Now;

            SessionSaving?.Invoke(session, asNew);

            session.Save(asNew);
            // Puts the saved session back in its slot; a saved read-only session is swapped for an
            // editable clone there.
            SetSession(session);
            session.HasNewData = session.IsModified = false;

            SessionSaved?.Invoke(session, asNew);
        }

        /// <summary>
        /// Returns true also when there is nothing to save: no data, or no new data without asNew.
        /// </summary>
        public static bool SaveSession(ISession session, bool asNew = false)
        {
            if (!PrepareSaveSession(true))
                return false;

            lock (session)
            {
                if (!session.HasData || (!session.HasNewData && !asNew))
                    return true;

                // Saving a stored session as new writes a clone. The clone takes the slot through
                // SaveSessionToDb, and the original is only marked clean.
                if (asNew && session.IsInDatabase)
                {
                    var newSession = (ISession)session.Clone();

                    Database.SelectedClient.Add(newSession);
                    SaveSessionToDb(newSession, asNew);

                    session.HasNewData = session.IsModified = false;
                }
                else
                {
                    // Attaches the session to the selected client when it has no client or the
                    // client's list does not hold it yet.
                    if (session.Client is null || !Database.SelectedClient.Sessions.Contains(session))
                        Database.SelectedClient.Add(session);

                    SaveSessionToDb(session, asNew);
                }

                OnPropertyChanged(nameof(HasNewData));
                OnPropertyChanged(nameof(HasData));
                OnPropertyChanged(nameof(CanSave));
            }

            return true;
        }

        /// <summary>
        /// Tries one reconnect before choosing a client and warns if that fails.
        /// </summary>
        public static bool SelectClient()
        {
            if (!Database.IsConnected)
            {
                Database.Connect();

                if (!Database.IsConnected)
                {
                    SuiteTools.SuiteProps.WarningMessageBox(SuiteTools.SuiteProps.ResourceString("NoConnection_DialogText"), SuiteTools.SuiteProps.ResourceString("NoConnection_DialogTitle"));
                    return false;
                }
            }

            return Database.SelectClient();
        }

        /// <summary>
        /// Keeps one session per ModuleId and Earside slot by replacing any match. Re-setting the
        /// same instance does nothing and raises no notifications.
        /// </summary>
        public static void SetSession(ISession session)
        {
            if (session is null)
                throw new ArgumentNullException(nameof(session));

            ISession toRemove = Sessions.FirstOrDefault(n => n.ModuleId == session.ModuleId && n.Earside == session.Earside);

            if (toRemove == session)
                return;

            if (toRemove is not null)
            {
                toRemove.PropertyChanged -= OnSessionPropertyChanged;
                Sessions.Remove(toRemove);
            }

            // A read-only stored session is cloned, so the slot holds an editable copy that keeps
            // HasNewData and starts unmodified.
            if (session.IsReadOnly && session.IsInDatabase)
            {
                ISession s = (ISession)session.Clone();

                s.Client = m_database?.SelectedClient;
                s.HasNewData = session.HasNewData;
                s.IsModified = false;
                session = s;
            }

            session.Client = m_database?.SelectedClient;
            Sessions.Add(session);

            session.PropertyChanged += OnSessionPropertyChanged;
            OnPropertyChanged(nameof(Sessions));
            OnPropertyChanged(nameof(HasNewData));
            OnPropertyChanged(nameof(HasData));
            OnPropertyChanged(nameof(CanSave));
        }

        /// <summary>
        /// Returns the launch session, the launch journal, or null. It returns a boxed false when a
        /// pending session for the same module cannot be saved. That pending session is found by
        /// ModuleId only, whatever its earside.
        /// </summary>
        public static object LoadSessionOrJournal(string[] commandArgs)
        {
            if (!Database.IsConnected)
                Database.Connect();

            if (!Database.IsConnected)
                return null;

            ISession launchSession = Database.GetLaunchSession(commandArgs);

            if (launchSession is not null)
            {
                ISession session = Sessions.FirstOrDefault(s => s.ModuleId == launchSession.ModuleId);

                if (session is not null && session.HasNewData)
                {
                    if (!SaveSession(session))
                        return false;
                }

                SetSession(launchSession);

                return launchSession;
            }

            IJournal journal = Database.GetLaunchJournal(commandArgs);

            if (journal is not null)
            {
                Journal = journal;

                return journal;
            }

            return null;
        }

        public static bool SaveUser(Interfaces.Access.IUser user)
        {
            // A null database and a failed save both give false.
            return Database?.SaveUser(user) == true;
        }

        public static bool DeleteUser(Interfaces.Access.IUser user)
        {
            return Database?.DeleteUser(user) == true;
        }

        /// <summary>
        /// After a reconnect, the client selected before it, or Guid.Empty if there was none, is
        /// compared with the client selected now. If they differ, the user must confirm before
        /// saving.
        /// </summary>
        private static bool PrepareSaveSession(bool selectClient = false)
        {
            if (!Database.IsConnected)
            {
                Guid guid = Database.SelectedClient?.Guid ?? Guid.Empty;

                Database.Connect();

                if (!Database.IsConnected)
                {
                    SuiteTools.SuiteProps.WarningMessageBox(SuiteTools.SuiteProps.ResourceString("ConnectionLost_DialogText"), null);
                    return false;
                }

                if (Database.SelectedClient is null)
                {
                    SuiteTools.SuiteProps.WarningMessageBox(SuiteTools.SuiteProps.ResourceString("SelectClient_DialogText"), SuiteTools.SuiteProps.ResourceString("NoClientSelected"));
                    // On this reconnect path the result is false even when selectClient opens the
                    // client selection.
                    if (selectClient)
                        SelectClient();

                    return false;
                }

                if (Database.SelectedClient.Guid != guid && !SuiteTools.SuiteProps.QuestionMessageBox(SuiteTools.SuiteProps.ResourceString("ClientChanged_SaveData_Question"), Database.SelectedClient.GetFullName(SuiteTools.SuiteProps.ResourceString("Client")), System.Windows.MessageBoxButton.YesNo))
                {
                    return false;
                }
            }
            // When the connection was already up, a missing client is warned about, and with
            // selectClient the result of SelectClient decides.
            if (Database.SelectedClient is null)
            {
                SuiteTools.SuiteProps.WarningMessageBox(SuiteTools.SuiteProps.ResourceString("SelectClient_DialogText"), SuiteTools.SuiteProps.ResourceString("NoClientSelected"));
                if (selectClient)
                    return SelectClient();
            }

            return true;
        }

        /// <summary>
        /// Order of choice: the journal named by the arguments; else the client's journal created
        /// latest today; else, when that is missing or read-only, a newly created journal added to
        /// the client's list. Example: today at 08:00 and 15:00 plus one from yesterday gives the
        /// 15:00 one.
        /// </summary>
        private static void SetJournal(string[] commandArgs = null)
        {
            IJournal journal = commandArgs is not null ? m_database.GetLaunchJournal(commandArgs) : null;

            if (journal is not null)
            {
                Journal = journal;
                return;
            }

            Journal = ClientJournals?.Where(n => n.CreateDate.Date == DateTime.Now.Date).OrderByDescending(n => n.CreateDate).FirstOrDefault();

            if (Journal is null || Journal.IsReadOnly)
            {
                Journal = m_database.CreateJournal();

                if (Journal is not null)
                    ClientJournals?.Add(Journal);
            }
        }

        /// <summary>
        /// Only empty slots are filled. Each module id is mapped with DataSaveIn to the module its
        /// data is stored under, and each earside of that module is a slot.
        /// </summary>
        public static void LoadSessions()
        {
            if (ModuleIds is null)
                return;

            var sessionList = Database?.SelectedClient?.Sessions?.OrderByDescending(n => n.CreationDate);

            foreach (var moduleId in ModuleIds)
            {
                var storedModuleId = moduleId.DataSaveIn();

                foreach (var earside in storedModuleId.EarsideForSessions())
                {
                    if (!Sessions.Any(n => n.ModuleId == storedModuleId && n.Earside == earside))
                    {
                        if (m_launchSession is not null && m_launchSession.ModuleId == storedModuleId && earside == m_launchSession.Earside)
                            SetSession(m_launchSession);
                        else
                        {
                            ISession session = null;

                            if (sessionList is not null)
                            {
                                // The list is ordered newest first, so FirstOrDefault picks the
                                // newest match. With a launch session it picks the newest one no
                                // later than it: stored 10:00 and 12:00 with launch 11:00 gives
                                // 10:00.
                                var slotSessions = sessionList.Where(s => s.ModuleId == storedModuleId && s.Earside == earside);

                                if (m_launchSession is not null)
                                    session = slotSessions?.Where(s => s.CreationDate <= m_launchSession.CreationDate).FirstOrDefault();
                                else
                                    session = slotSessions?.FirstOrDefault();
                            }

                            // A slot with no stored session gets a new session, or null if there
                            // is no database, and then SetSession throws.
                            if (session is null)
                                session = Database?.CreateSession(storedModuleId, earside);

                            SetSession(session);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returning false stops the client switch. After saving, sessions bound to the old client
        /// are replaced with fresh ones so their data does not follow to the new client.
        /// </summary>
        private static bool OnDatabaseCanSwitchClient()
        {
            if (Database?.SelectedClient is null || !HasNewData)
                return true;

            if (!SaveUnsavedSessions(SuiteTools.SuiteProps.ResourceString("Save_Data_Client_Question")))
                return false;

            List<ISession> list = Sessions.Where(session => session.Client is not null).ToList();

            foreach (ISession session in list)
                SetSession(m_database.CreateSession(session.ModuleId, session.Earside));

            return true;
        }

        /// <summary>
        /// No save prompt here: with unsaved data, sessions bound to a client are replaced with
        /// fresh ones. The result is always true.
        /// </summary>
        private static bool OnDatabaseCanDisconnect()
        {
            if (!HasNewData)
                return true;

            List<ISession> list = Sessions.Where(session => session.Client is not null).ToList();

            foreach (ISession session in list)
                SetSession(m_database.CreateSession(session.ModuleId, session.Earside));

            return true;
        }

        /// <summary>
        /// The database can report the change from another thread, so the work is queued again on
        /// the UI thread.
        /// </summary>
        private static void OnNewClientSelected()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(OnNewClientSelected));
                return;
            }

            List<ISession> assignedSessions = m_sessions.Where(s => s.Client is not null).ToList();
            // Sessions with unsaved data but no client are noted first. They are re-set at the end
            // so they win their slots over the stored sessions loaded in between.
            List<ISession> unassignedSessions = m_sessions.Where(s => s.Client is null && s.HasNewData).ToList();

            foreach (ISession session in assignedSessions)
                SetSession(m_database.CreateSession(session.ModuleId, session.Earside));

            foreach (ISession session in m_sessions)
            {
                if (session.Client is null)
                    session.Client = m_database.SelectedClient;
            }

            if (m_database.SelectedClient is not null && ModuleIds is not null)
            {
                foreach (Interfaces.Enums.ModuleId id in ModuleIds)
                {
                    var sessions = m_database.SelectedClient.Sessions.Where(n => n.ModuleId == id).OrderByDescending(n => n.CreationDate);

                    // Stored sessions are matched by the module id itself, without the DataSaveIn
                    // mapping that LoadSessions uses.
                    foreach (Interfaces.Enums.Earside es in new Interfaces.Enums.Earside[] { Interfaces.Enums.Earside.Both, Interfaces.Enums.Earside.Left, Interfaces.Enums.Earside.Right })
                    {
                        ISession session = sessions.FirstOrDefault(n => n.Earside == es);

                        if (session is not null)
                            SetSession(session);
                    }
                }
            }

            foreach (ISession session in unassignedSessions)
                SetSession(session);

            // A journal with data that belongs to no client moves to the new client. Otherwise it
            // is replaced by that client's journal for today.
            if (Journal is not null && Journal.HasData && Journal.Client is null)
            {
                Journal.Client = Database.SelectedClient;

                if (ClientJournals is not null && !ClientJournals.Contains(Journal))
                    ClientJournals.Add(Journal);
            }
            else
                SetJournal();
        }

        /// <summary>
        /// The new client is loaded before SelectedClient is re-raised, so listeners see the new
        /// sessions when notified.
        /// </summary>
        private static void OnDatabasePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(IsConnected):
                    OnPropertyChanged(args.PropertyName);
                    break;

                case nameof(IDatabase.SelectedClient):
                    OnNewClientSelected();
                    OnPropertyChanged(args.PropertyName);
                    break;
            }
        }

        /// <summary>
        /// Only HasData and HasNewData are forwarded, with the session as sender. HasNewData also
        /// refreshes CanSave.
        /// </summary>
        private static void OnSessionPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(IObservableData.HasData):
                    SessionPropertyChanged?.Invoke(sender, args);
                    OnPropertyChanged(args.PropertyName);
                    break;

                case nameof(IObservableData.HasNewData):
                    SessionPropertyChanged?.Invoke(sender, args);
                    OnPropertyChanged(args.PropertyName);
                    OnPropertyChanged(nameof(CanSave));
                    break;
            }
        }

        private static void OnJournalPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(IObservableData.HasData):
                    JournalPropertyChanged?.Invoke(sender, args);
                    OnPropertyChanged(args.PropertyName);
                    break;

                case nameof(IObservableData.HasNewData):
                    JournalPropertyChanged?.Invoke(sender, args);
                    OnPropertyChanged(args.PropertyName);
                    OnPropertyChanged(nameof(CanSave));
                    break;
            }
        }

        /// <summary>
        /// The static event has no instance, so the sender is null.
        /// </summary>
        private static void OnPropertyChanged([CallerMemberName] string propName = null)
        {
            DatabaseManagerPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(propName));
        }
        #endregion

        /// <summary>
        /// Handlers stay attached during Disconnect and are removed after it, when Database is set
        /// to null. Because OnDatabaseCanDisconnect always returns true, this returns true.
        /// </summary>
        public static bool Disconnect()
        {
            if (Database is null)
                return true;

            if (OnDatabaseCanDisconnect())
            {
                Database.Disconnect();
                Database = null;
                return true;
            }
            return false;
        }
    }
}
