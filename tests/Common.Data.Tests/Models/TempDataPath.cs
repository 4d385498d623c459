/*
 * Points SuiteProps.Configuration.DataPath at a fresh, uniquely named temp folder for as long as
 * this object lives. On dispose it restores the earlier path and deletes the folder and its
 * contents if the folder exists.
 */
using System;
using System.IO;
using Common.SuiteTools;

namespace Common.Data.Tests.Models
{
    internal sealed class TempDataPath : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the path in use
        /// before the swap.
        /// </summary>
        private readonly string m_oldPath = SuiteProps.Configuration.DataPath;

        public TempDataPath()
        {
            SuiteProps.Configuration.DataPath = FullPath;
        }

        public string FullPath { get; } = Path.Combine(Path.GetTempPath(), "models-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            SuiteProps.Configuration.DataPath = m_oldPath;
            if (Directory.Exists(FullPath))
                Directory.Delete(FullPath, true);
        }
    }
}
