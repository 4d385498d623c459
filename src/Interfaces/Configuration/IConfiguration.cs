using System.Security.Cryptography;

namespace Common.Interfaces.Configuration
{
    public interface IConfiguration
    {
        string DataPath { get; set; }

        /// <summary>
        /// A new transform on each call, from a key that stays the same across runs.
        /// </summary>
        ICryptoTransform EncryptorTransform { get; }
        ICryptoTransform DecryptorTransform { get; }
    }
}
