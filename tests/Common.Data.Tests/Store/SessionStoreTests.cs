/*
 * Checks that an audiogram session saved for a client can be rebuilt from its sessions and tests
 * rows with its date, ears, threshold type and points. It also checks that saving again updates in
 * place while saving as new adds rows, that removal deletes rows, and that a clone of a stored
 * session is an independent unsaved copy. Each test attaches a fresh TestDatabase through the
 * static DatabaseManager and saves one client first, so sessions have a client row to point to.
 * NewAudiogramSession builds the shared fixture, and StoredSessions reads back what the database
 * holds for that client.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Common.Data.Aud.Audiometry;
using Common.Data.Common;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;
using Common.SuiteTools;
using Xunit;

namespace Common.Data.Tests.Store
{
    public class SessionStoreTests : IDisposable
    {
        private readonly TestDatabase m_db = new TestDatabase();
        /// <summary>
        /// Created in a field initialiser, before the constructor attaches the database, and saved
        /// only after that.
        /// </summary>
        private readonly Client m_client = new Client { FirstName = "Ann" };

        public SessionStoreTests()
        {
            DatabaseManager.ModuleIds = null;
            DatabaseManager.Database = m_db;
            m_client.Save();
        }

        public void Dispose()
        {
            DatabaseManager.Database = null;
            m_db.Dispose();
        }

        /// <summary>
        /// What Client.Sessions does for a client loaded from its row (Client.LoadData cannot run
        /// under Mono: it also creates Journals, which hold a FlowDocument).
        /// </summary>
        private List<Session> StoredSessions()
        {
            var client = new Client(m_db.Sql.GetDataTable("select * from clients where id = " + m_client.SqlId).Rows[0]);
            // The client id is matched as a quoted string.
            return m_db.Sql.GetDataTable("select * from sessions where clientid = '" + client.SqlId + "'").Rows
                       .Cast<DataRow>()
                       .Select(r => new Session(ParseEnum.Parse<ModuleId>((string)r["moduleid"]), ParseEnum.Parse<Earside>((string)r["earside"]), client, r))
                       .ToList();
        }

        private static AudiometryCurveData Curve(ISession session) =>
            session.GetDataSet<AudiometryDataSet>(TestId.Audiometry).Single();

        private static object[] Points(ISession session) =>
            Curve(session).Select(p => (object)(p.Frequency, p.Level, p.Status)).ToArray();

        private Session NewAudiogramSession()
        {
            var session = (Session)m_db.CreateSession(ModuleId.Audiometry);
            // A fixed creation date lets the tests check it exactly after reading back.
            session.CreationDate = new DateTime(2024, 3, 4, 5, 6, 7);
            var dataSet = session.GetDataSet<AudiometryDataSet>(TestId.Audiometry);
            var curve = dataSet.CreateCurve();
            curve.Earside = Earside.Left;
            curve.ThresholdType = ThresholdType.UncomfThreshold;
            curve.Add(new AudiometryDataPoint(1000, 20, AudStatus.Ok));
            // Points are added with frequency 1000 first, then 500.
            curve.Add(new AudiometryDataPoint(500, 10, AudStatus.NoResponse));
            dataSet.Data.Add(curve);
            // Adding the session to the client ties it to the client's saved row.
            m_client.Add(session);
            return session;
        }

        [Fact]
        public void SavedAudiogramSessionIsListedByTheClientLoadedFromItsRow()
        {
            var session = NewAudiogramSession();
            // A new session with a curve counts as having new data until it is saved.
            Assert.True(session.HasNewData);

            Assert.True(session.Save());

            Assert.True(session.IsInDatabase);
            Assert.False(session.HasNewData);
            // One tests row is written for the one data set, with testtype 1.
            Assert.Equal(1L, m_db.Sql.GetDataTable("select testtype from tests").Rows[0][0]);
            var stored = Assert.Single(StoredSessions());
            Assert.Equal(m_client.Guid, stored.Client.Guid);
            Assert.Equal(ModuleId.Audiometry, stored.ModuleId);
            // The session itself is stored for both ears, while its curve keeps Left.
            Assert.Equal(Earside.Both, stored.Earside);
            Assert.Equal(new DateTime(2024, 3, 4, 5, 6, 7), stored.CreationDate);
            Assert.True(stored.IsInDatabase && stored.HasData);
            Assert.False(stored.HasNewData || stored.IsModified);
            Assert.Equal(Earside.Left, Curve(stored).Earside);
            Assert.Equal(ThresholdType.UncomfThreshold, Curve(stored).ThresholdType);
            // The points come back as 500 then 1000, the reverse of the order they were added in.
            Assert.Equal(new object[] { (500, 10, AudStatus.NoResponse), (1000, 20, AudStatus.Ok) }, Points(stored));
        }

        [Fact]
        public void SaveUpdatesInPlaceAndSaveAsNewWritesASecondRow()
        {
            var session = NewAudiogramSession();
            session.Save();
            Curve(session).Add(new AudiometryDataPoint(2000, 30, AudStatus.Ok));

            // Saving an already stored session updates its rows, so there is still one session row
            // and one test row.
            Assert.True(session.Save());
            Assert.Equal(1, m_db.Count("sessions"));
            Assert.Equal(1, m_db.Count("tests"));

            Assert.True(session.Save(asNew: true));
            Assert.Equal(2, m_db.Count("sessions"));
            Assert.Equal(2, m_db.Count("tests"));
            var rows = m_db.Sql.GetDataTable("select guid from sessions").Rows;
            // The second session row gets its own guid.
            Assert.NotEqual(rows[0]["guid"], rows[1]["guid"]);
            var stored = StoredSessions();
            Assert.Equal(2, stored.Count);
            // Both stored sessions carry the third point, which was added before these saves.
            Assert.All(stored, s => Assert.Equal(3, Points(s).Length));
        }

        [Fact]
        public void RemovedSessionsLoseTheirRows()
        {
            var first = NewAudiogramSession();
            first.Save();
            var second = NewAudiogramSession();
            second.Save();

            // Removing a session from its client deletes its session and test rows and marks it as
            // not in the database.
            m_client.Remove(first);

            Assert.False(first.IsInDatabase);
            Assert.Equal(1, m_db.Count("sessions"));
            Assert.Equal(1, m_db.Count("tests"));
            Assert.Single(StoredSessions());

            second.RemoveFromDatabase();

            Assert.Equal(0, m_db.Count("sessions"));
            Assert.Equal(0, m_db.Count("tests"));
            // The client row is left untouched.
            Assert.Equal(1, m_db.Count("clients"));
        }

        [Fact]
        public void CloneOfAStoredSessionKeepsItsDataAsAnUnsavedCopy()
        {
            NewAudiogramSession().Save();
            var stored = StoredSessions().Single();

            // The clone is not in the database, keeps the same Client object and creation date,
            // and has equal points in a separate curve.
            var clone = (Session)stored.Clone();

            Assert.False(clone.IsInDatabase);
            Assert.Same(stored.Client, clone.Client);
            Assert.Equal(stored.CreationDate, clone.CreationDate);
            Assert.Equal(Points(stored), Points(clone));
            Assert.NotSame(Curve(stored), Curve(clone));
            Curve(clone).First().Level = 40;
            // The first point is the 500 one at level 10. Changing the clone's copy leaves the
            // stored curve at 10.
            Assert.Equal(10, Curve(stored).First().Level);

            // Saving the clone adds a second session row rather than overwriting the first.
            Assert.True(clone.Save());
            Assert.Equal(2, m_db.Count("sessions"));
            Assert.Contains(StoredSessions(), s => Curve(s).First().Level == 40);
        }
    }
}
