/*
 * Keeps encrypted backup files of modified sessions in one folder, written on a timer or on
 * demand, and deletes them when sessions leave the watched collection. Backup picks modified
 * sessions, clones them, clears their modified flag and hands the clones to a background worker.
 * The worker writes each clone to a ".ba2" file and then swaps it into ".bak". When the worker
 * finishes, the one-shot timer is armed again. The instance lock serializes writing, clearing,
 * loading and disposal, and the worker and timer callback read m_disposed and m_autoBackup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;
using Common.SuiteTools;
using Seldavex.MvvmTools.Collections.Interfaces;
using Seldavex.MvvmTools.Helpers.Implementations;

namespace Common.Data.Helpers;

public class BackupHelper : PropertyChangeHelper, IDisposable
{
    private int m_backupInterval = 10000;
    private string m_name;
    private string m_path;
    private bool m_hasBackup;
    /// <summary>
    /// One-shot timer: it is always given a period of -1, so every backup pass must arm it again
    /// with Change.
    /// </summary>
    private readonly Timer m_backupTimer;
    private bool m_autoBackup;
    private bool m_disposed;
    private readonly IObservableCollection<ISession> m_sessions;

    public BackupHelper(IObservableCollection<ISession> sessions, IObservableCollection<IJournal> journals, int backupTimeMs = 10000)
    {
        m_sessions = sessions;
        // Unsubscribed in Dispose.
        m_sessions.CollectionChanged += OnSessionsCollectionChanged;
        m_backupInterval = backupTimeMs;
        // The timer fires on a thread-pool thread, so Backup is queued to the UI dispatcher at
        // idle priority, and skipped if AutoBackup was turned off meanwhile. The timer is created
        // stopped and only starts when AutoBackup turns on.
        m_backupTimer = new Timer(_ =>
        {
            Application.Current.Dispatcher.BeginInvoke(() => { if (m_autoBackup) Backup(); },
                DispatcherPriority.ApplicationIdle);
        });
    }

    public BackupHelper(IObservableCollection<ISession> sessions, int backupTimeMs = 10000) : this(sessions, null, backupTimeMs)
    {
    }

    /// <summary>
    /// This overload defaults to 5000 ms instead of 10000, chains to the two-argument constructor
    /// for the timer and subscription, then sets name and path.
    /// </summary>
    public BackupHelper(IObservableCollection<ISession> sessions, string name = "", string path = ".", bool autoBackup = false, int backupTimeMs = 5000) : this(sessions, backupTimeMs)
    {
        Initialize(name, path, autoBackup);
    }

    /// <summary>
    /// Runs Dispose, so a finalized instance also deletes the backup files in its folder.
    /// </summary>
    ~BackupHelper()
    {
        Dispose();
    }

    private void OnSessionsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
    {
        // Add and Move leave files alone. Remove and Replace delete the files tagged with each old
        // item's ModuleId, for every Earside. Reset deletes every backup file.
        switch (args.Action)
        {
            case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
            case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                return;
            case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
            case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                foreach (ISession oldItem in args.OldItems!)
                    ClearBackup(oldItem.ModuleId);
                return;
            case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                ClearBackup();
                return;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public void Initialize(string name = "", string path = ".", bool autoBackup = false)
    {
        // Stops the timer while name and path change. It is armed again below only if autoBackup
        // is requested.
        AutoBackup = false;
        m_name = name;
        m_path = path;
        try
        {
            // Any ".ba?" file in the folder counts, whatever its name prefix. This writes the
            // field, so no change notification is raised, and an I/O error keeps the previous
            // value.
            m_hasBackup = Directory.Exists(path) && Directory.GetFiles(path, "*.ba?").Any();
        }
        catch
        {
            // ignored
        }

        if (autoBackup)
            AutoBackup = autoBackup;
    }

    private void WriteAsync(List<ISession> sessions)
    {
        var worker = new BackgroundWorker();
        worker.DoWork += (s, a) =>
        {
            try
            {
                FileHelper.CreateDirectory(m_path, false);
                // Held for the whole pass, so clearing waits for it, and a pass that starts after
                // Dispose writes nothing.
                lock (this)
                foreach (ISession session in sessions)
                {
                    if (m_disposed) break;
                    // Gives name.module.earside, for example "cal.<module>.<earside>". LoadBackup
                    // reads the module and earside from the second and third dot-separated parts,
                    // so a name containing dots is not restored.
                    string filename = Path.Combine(m_path, m_name + "." + session.ModuleId + "." + session.Earside);
                    // Writing to ".ba2" first keeps the previous ".bak" intact if this write
                    // fails.
                    using(var stream = new CryptoStream(new FileStream(filename + ".ba2", FileMode.Create,
                                             FileAccess.Write),  SuiteProps.Configuration.EncryptorTransform!,
                                   CryptoStreamMode.Write))
                    {
                        session.SaveBackup(stream);
                        // Closing flushes the final cipher block before the file counts as a
                        // backup.
                        stream.Close();
                        HasBackup = true;
                    }

                    File.Delete(filename + ".bak");
                    // If the process stops between the delete and the move, only the ".ba2"
                    // remains, and LoadBackup reads ".ba2" files first.
                    File.Move(filename + ".ba2", filename + ".bak");
                }
            }
            catch (Exception ex)
            {
                // An exception ends the rest of this pass; the remaining sessions wait for a later
                // pass.
                ErrorLogger.Log("Recovery", ex.ToString());
            }
        };
        // The timer is armed only after the write completes, so timer-driven passes never overlap.
        worker.RunWorkerCompleted += (s, a) =>
        {
            lock (this)
            {
                if (m_autoBackup)
                    m_backupTimer.Change(m_backupInterval, -1);
            }
        };
        worker.RunWorkerAsync();
    }

    public void Backup(bool forceAll = false)
    {
        // forceAll takes every modified session that has data; otherwise a modified session needs
        // HasNewData to be included.
        var sessions = (forceAll
            ? m_sessions.Where(n => n.HasData && n.IsModified)
            : m_sessions.Where(n => n.HasNewData && n.IsModified)).ToList();

        // No worker will run, so the timer is armed here instead.
        if (!sessions.Any())
        {
            lock (this)
            {
                if (m_autoBackup)
                    m_backupTimer.Change(m_backupInterval, -1);
            }
            return;
        }

        List<ISession> newSessions = new List<ISession>();

        foreach (ISession session in sessions)
        {
            // The worker writes a snapshot while the live session stays editable. Clearing
            // IsModified keeps the session out of later passes until it changes again.
            newSessions.Add((ISession)session.Clone());
            session.IsModified = false;
        }

        WriteAsync(newSessions);
    }

    /// <summary>
    /// Deletes every ".ba?" file in the folder, including files with other name prefixes, but only
    /// when HasBackup is set.
    /// </summary>
    public void ClearBackup()
    {
        try
        {
            lock (this)
            {
                if (HasBackup)
                {
                    foreach (string f in Directory.EnumerateFiles(m_path, "*.ba?"))
                        File.Delete(f);
                    HasBackup = false;
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLogger.Log("Recovery", ex.ToString());
        }
    }

    public void ClearBackup(string tag)
    {
        try
        {
            lock (this)
            {
                if (HasBackup)
                {
                    m_hasBackup = false;
                    foreach (string f in Directory.EnumerateFiles(m_path, "*.ba?"))
                    {
                        // Case-insensitive match on ".tag." anywhere in the file name, e.g. tag
                        // "journal" matches "cal.journal.x.bak". HasBackup stays true only if some
                        // non-matching file remains. It is set on the field, so no notification is
                        // raised.
                        if (Path.GetFileName(f).IndexOf("." + tag + ".", StringComparison.CurrentCultureIgnoreCase) >= 0)
                            File.Delete(f);
                        else
                            m_hasBackup = true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLogger.Log("Recovery", ex.ToString());
        }
    }
    
    public void ClearBackup(ModuleId moduleId)
    {
        ClearBackup(moduleId.ToString());
    }

    public void ClearJournalsBackup()
    {
        ClearBackup("journal");
    }


    /// <summary>
    /// Restores, for each file matching fileMask, the session whose ModuleId and Earside come from
    /// the name, e.g. "cal.A.B.ba2" splits into ["cal","A","B","ba2"]. Pairs already in loadedData
    /// are skipped. loadedAny turns true once a matching session is found, even if its own
    /// LoadBackup reports failure, and an exception stops the scan of this mask.
    /// </summary>
    private bool LoadBackup(List<ISession> sessions, string fileMask, List<(ModuleId moduleId, Earside earside)> loadedData)
    {
        bool loadedAny = false;
        try
        {
            foreach (string f in Directory.EnumerateFiles(m_path, fileMask))
            {
                var parts = Path.GetFileName(f)?.Split('.');
                if (parts != null && 1 < parts.Length && Enum.TryParse(parts[1], out ModuleId moduleId) && 2 < parts.Length && Enum.TryParse(parts[2], out Earside earside) && !loadedData.Contains((moduleId, earside)))
                {
                    var session = sessions.FirstOrDefault(n => n.ModuleId == moduleId && n.Earside == earside);
                    if (session != null)
                    {
                        using (var stream = new CryptoStream(new FileStream(f, FileMode.Open, FileAccess.Read),
                                   SuiteProps.Configuration.DecryptorTransform!, CryptoStreamMode.Read))
                        {
                            if (session.LoadBackup(stream))
                                loadedData.Add((moduleId, earside));
                        }

                        
                        loadedAny = true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLogger.Log("Recovery", ex.ToString());
        }
        return loadedAny;
    }

    /// <summary>
    /// ".ba2" is scanned before ".bak" because a leftover ".ba2" is newer than the ".bak" beside
    /// it; loadedData then keeps the older file from overwriting it.
    /// </summary>
    public bool LoadBackup(List<ISession> sessions)
    {
        lock (this)
        {
            bool loaded = false;
            List<(ModuleId moduleId, Earside earside)> loadedData = [];
            if (LoadBackup(sessions, "*.ba2", loadedData))
                loaded = true;
            if (LoadBackup(sessions, "*.bak", loadedData))
                loaded = true;
            return loaded;
        }
    }
    
    public bool HasBackup
    {
        get { return m_hasBackup; }
        private set { SetProperty(value, ref m_hasBackup); }
    }

    /// <summary>
    /// A new value takes effect only the next time the timer is armed.
    /// </summary>
    public int BackupInterval
    {
        get { return m_backupInterval; }
        set { SetProperty(value, ref m_backupInterval); }
    }

    public bool AutoBackup
    {
        get { return m_autoBackup; }
        set
        {
            // Turning it on arms the timer once with BackupInterval; turning it off passes -1,
            // which stops the timer.
            if (SetProperty(value, ref m_autoBackup))
                m_backupTimer.Change(m_autoBackup ? m_backupInterval : -1, -1);
        }
    }

    public void Dispose()
    {
        lock (this)
        {
            // A pass still pending must neither re-arm the disposed timer nor write.
            m_autoBackup = false;
            m_disposed = true;
            m_sessions.CollectionChanged -= OnSessionsCollectionChanged;
            m_backupTimer?.Dispose();
            // Monitor locks are re-entrant, so ClearBackup can take the lock this method already
            // holds. Disposal deletes the backup files.
            ClearBackup();
        }
    }
}
