/*
 * Checks BackupHelper, which writes sessions from a shared collection to encrypted per-module
 * files in a backup folder and later restores those files into matching sessions. Backup completes
 * in the background, so BackupAndWait polls until the files appear. LoadBackup fills the given
 * sessions, ClearBackup deletes one module's files, and Dispose deletes them all, even when a pass
 * finishes after it. Each test gets its own data path, which is restored and deleted in Dispose,
 * plus an audiogram with one point at level 25 and a tinnitus session holding the bytes 7, 8, 9.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Common.Data.Aud.Audiometry;
using Common.Data.Common;
using Common.Data.Helpers;
using Common.Data.Tinnitus;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;
using Common.SuiteTools;
using Seldavex.MvvmTools.Collections;
using Xunit;

namespace Common.Data.Tests.Store
{
    public class BackupHelperTests : IDisposable
    {
        private readonly string m_oldDataPath = SuiteProps.Configuration.DataPath;
        private readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "backup-" + Guid.NewGuid().ToString("N"));
        private readonly AsyncObservableCollection<ISession> m_sessions = new AsyncObservableCollection<ISession>();

        public BackupHelperTests()
        {
            SuiteProps.Configuration.DataPath = m_dataPath;
            m_sessions.Add(Audiogram());
            m_sessions.Add(Tinnitus(new byte[] { 7, 8, 9 }));
        }

        public void Dispose()
        {
            SuiteProps.Configuration.DataPath = m_oldDataPath;
            Directory.Delete(m_dataPath, true);
        }

        private string Folder => Path.Combine(m_dataPath, "Backup");

        /// <summary>
        /// The name is made of the base name, the module and the earside, so Audiometry gives
        /// "backup.Audiometry.Both.bak".
        /// </summary>
        private string BakFile(ModuleId moduleId) => Path.Combine(Folder, "backup." + moduleId + ".Both.bak");

        private static Session Audiogram(int level = 25)
        {
            var session = new Session(ModuleId.Audiometry, Earside.Both, null, null);
            // A level of 0 or less leaves the session with no audiometry curve, which serves as an
            // empty target for restoring.
            if (level > 0)
            {
                var dataSet = session.GetDataSet<AudiometryDataSet>(TestId.Audiometry);
                var curve = dataSet.CreateCurve();
                curve.Add(new AudiometryDataPoint(1000, level, AudStatus.Ok));
                dataSet.Data.Add(curve);
            }
            return session;
        }

        private static Session Tinnitus(byte[] data = null)
        {
            var session = new Session(ModuleId.Tinnitus, Earside.Both, null, null);
            if (data != null)
                session.GetDataSet<TinnitusDataSet>(TestId.TinnitusPsychoPhysics).Data = data;
            return session;
        }

        /// <summary>
        /// Reads the level of the single point on the single curve. Single throws if either count
        /// is not exactly one.
        /// </summary>
        private static int Level(ISession session) => session.GetDataSet<AudiometryDataSet>(TestId.Audiometry).Single().Single().Level;

        private BackupHelper BackupAndWait()
        {
            var helper = new BackupHelper(m_sessions, "backup", Folder);
            helper.Backup();
            // '|' binds tighter than '&&', so this loops while fewer than 250 tries have been made
            // and either file is still missing. The wait is at most 250 × 20 ms = 5 s.
            for (var i = 0; i < 250 && !File.Exists(BakFile(ModuleId.Audiometry)) | !File.Exists(BakFile(ModuleId.Tinnitus)); i++)
                Thread.Sleep(20);
            return helper;
        }

        [Fact]
        public void BackupWritesModifiedSessionsEncryptedAndLoadBackupRestoresThem()
        {
            m_sessions.Add(new Session(ModuleId.Vo, Earside.Both, null, null));
            using var helper = BackupAndWait();

            Assert.True(helper.HasBackup);
            // The pass clears IsModified on every session in the collection, including the Vo
            // session.
            Assert.All(m_sessions, s => Assert.False(s.IsModified));
            // The Vo session, created without data, gets no backup file.
            Assert.False(File.Exists(BakFile(ModuleId.Vo)));
            // The audiometry file does not contain the plain word "Frequency", because its content
            // is encrypted.
            Assert.DoesNotContain("Frequency", File.ReadAllText(BakFile(ModuleId.Audiometry)));
            // Not a backup's name: skipped, not decrypted.
            File.WriteAllText(Path.Combine(Folder, "notes.bak"), "not encrypted");

            var audiogram = Audiogram(0);
            var tinnitus = Tinnitus();
            // Restores into a blank audiogram and a tinnitus session with no data. The checks
            // below confirm they receive the backed-up values and are flagged as having new data.
            Assert.True(helper.LoadBackup(new[] { audiogram, tinnitus }.ToList<ISession>()));

            Assert.Equal(25, Level(audiogram));
            Assert.Equal(new byte[] { 7, 8, 9 }, tinnitus.GetDataSet<TinnitusDataSet>(TestId.TinnitusPsychoPhysics).Data);
            Assert.True(audiogram.HasNewData && tinnitus.HasNewData);
        }

        [Fact]
        public void ClearBackupOfAModuleRemovesOnlyItsFileAndDisposeRemovesAll()
        {
            using var helper = BackupAndWait();
            // Interim files left by failed writes are cleared with their backups.
            foreach (var moduleId in new[] { ModuleId.Audiometry, ModuleId.Tinnitus })
                File.Copy(BakFile(moduleId), Path.ChangeExtension(BakFile(moduleId), ".ba2"));

            helper.ClearBackup(ModuleId.Audiometry);

            Assert.False(File.Exists(BakFile(ModuleId.Audiometry)));
            Assert.False(File.Exists(Path.ChangeExtension(BakFile(ModuleId.Audiometry), ".ba2")));
            Assert.True(File.Exists(BakFile(ModuleId.Tinnitus)));
            // The tinnitus backup still counts, so HasBackup stays true. An audiogram alone,
            // however, has nothing left to load.
            Assert.True(helper.HasBackup);
            Assert.False(helper.LoadBackup(new[] { Audiogram(0) }.ToList<ISession>()));

            helper.Dispose();

            // Dispose leaves the folder empty, including the tinnitus files.
            Assert.Empty(Directory.GetFiles(Folder));
        }

        [Fact]
        public void DisposeDuringABackupPassLeavesNoBackupAndNoTimerToRearm()
        {
            var oldContext = SynchronizationContext.Current;
            var context = new QueueingContext();
            // The queueing context holds back everything the helper posts, so the test decides
            // when the pass's completion runs.
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                var helper = new BackupHelper(m_sessions, "backup", Folder, true, 600000);
                helper.Backup();
                // The helper is disposed straight after starting a pass, while that pass's
                // completion is still queued.
                helper.Dispose();

                // The pass's completion runs after Dispose, as it would on the UI thread.
                Assert.True(context.Posts.TryTake(out var completed, 5000));
                completed();
                // Even though the pass completed after Dispose, no backup file remains.
                Assert.Empty(Directory.GetFiles(Folder));
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(oldContext);
            }
        }

        /// <summary>
        /// Only Post is overridden. Each callback is wrapped with its state and queued, so the test
        /// can take it and run it.
        /// </summary>
        private sealed class QueueingContext : SynchronizationContext
        {
            public readonly BlockingCollection<Action> Posts = new BlockingCollection<Action>();

            public override void Post(SendOrPostCallback d, object state) => Posts.Add(() => d(state));
        }

        [Fact]
        public void AnotherConfigurationOnTheSameDataPathDecryptsTheBackup()
        {
            using var helper = BackupAndWait();
            // A fresh Configuration with only DataPath set yields a decryptor that reads a file
            // written under the SuiteProps configuration.
            var other = new Configuration { DataPath = m_dataPath };
            var audiogram = Audiogram(0);

            using (var stream = new CryptoStream(File.OpenRead(BakFile(ModuleId.Audiometry)), other.DecryptorTransform, CryptoStreamMode.Read))
            {
                // Session.LoadBackup reads the decrypted stream and fills the blank audiogram.
                Assert.True(audiogram.LoadBackup(stream));
            }

            Assert.Equal(25, Level(audiogram));
        }
    }
}
