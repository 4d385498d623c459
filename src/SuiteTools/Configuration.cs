using System;
using System.IO;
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
        private byte[] m_key;
        private byte[] m_iv;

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
                    File.WriteAllBytes(keyFile, Combine(aes.Key, aes.IV));
                }
                var bytes = File.ReadAllBytes(keyFile);
                m_key = new byte[32];
                m_iv = new byte[16];
                Array.Copy(bytes, m_key, 32);
                Array.Copy(bytes, 32, m_iv, 0, 16);
            }
            aes.Key = m_key;
            aes.IV = m_iv;
            return aes;
        }

        private static byte[] Combine(byte[] key, byte[] iv)
        {
            var bytes = new byte[key.Length + iv.Length];
            key.CopyTo(bytes, 0);
            iv.CopyTo(bytes, key.Length);
            return bytes;
        }
    }
}
