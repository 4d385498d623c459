/*
 * Checks that DatabaseManager.NewSession swaps each module's session for a new blank one.
 * DatabaseManager is static, so Dispose clears its database, module ids and sessions before the
 * test database is dropped.
 */
using System;
using System.Linq;
using Common.Data.Common;
using Common.Interfaces.Enums;
using Xunit;

namespace Common.Data.Tests.Store
{
    public class DatabaseManagerTests : IDisposable
    {
        private readonly TestDatabase m_db = new TestDatabase();

        public void Dispose()
        {
            DatabaseManager.Database = null;
            DatabaseManager.ModuleIds = null;
            DatabaseManager.Sessions.Clear();
            m_db.Dispose();
        }

        [Fact]
        public void NewSessionReplacesEveryModuleSessionWithABlankOne()
        {
            DatabaseManager.ModuleIds = new[] { ModuleId.Audiometry, ModuleId.Tinnitus };
            DatabaseManager.Database = m_db;
            var before = DatabaseManager.Sessions.ToList();
            // With two module ids set and a database attached, one session exists per module.
            Assert.Equal(2, before.Count);

            DatabaseManager.NewSession();

            var after = DatabaseManager.Sessions.ToList();
            Assert.Equal("Audiometry,Tinnitus", string.Join(",", after.Select(s => s.ModuleId).OrderBy(m => m)));
            Assert.All(after, s => Assert.DoesNotContain(s, before));
            // The new sessions are not the old objects, hold no data, and are not in the database.
            Assert.All(after, s => Assert.False(s.HasData || s.IsInDatabase));
        }
    }
}
