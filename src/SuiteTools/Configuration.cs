using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Common.Interfaces.Configuration;
using Seldavex.MvvmTools.Helpers.Implementations;

namespace Common.SuiteTools
{
    /// <summary>
    /// The data folder and the backup cipher. The AES key and IV are made once and kept in
    /// "backup.key" under the data folder, so later runs can read earlier backups.
    /// </summary>
    public class Configuration : IConfiguration
    {
        public string DataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Common", "Data");

        public ICryptoTransform EncryptorTransform => CreateAes().CreateEncryptor();

        public ICryptoTransform DecryptorTransform => CreateAes().CreateDecryptor();

        private Aes CreateAes()
        {
            var aes = Aes.Create();
            lock (this)
            {
                var keyFile = Path.Combine(DataPath, "backup.key");
                if (!File.Exists(keyFile))
                {
                    aes.GenerateKey();
                    aes.GenerateIV();
                    FileHelper.CreateDirectory(DataPath, false);
                    File.WriteAllBytes(keyFile, aes.Key.Concat(aes.IV).ToArray());
                }
                var bytes = File.ReadAllBytes(keyFile);
                aes.Key = bytes.Take(32).ToArray();
                aes.IV = bytes.Skip(32).Take(16).ToArray();
            }
            return aes;
        }
    }
}
