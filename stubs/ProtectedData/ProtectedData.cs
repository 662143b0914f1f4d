// A stand-in for Windows DPAPI (System.Security.Cryptography.ProtectedData), compiled into the
// library off Windows in place of that package, which throws PlatformNotSupportedException there.
// Only the members that the sign-in provider calls. Data is sealed with AES-GCM under a random
// 256-bit key made once per user and kept in a file that only that user can read, in the user's
// local application data folder. The output is nonce, tag and cipher text; optionalEntropy, when
// given, is bound as associated data.
using System.IO;

namespace System.Security.Cryptography
{
    internal enum DataProtectionScope
    {
        CurrentUser,
    }

    internal static class ProtectedData
    {
        private static readonly object _keyLock = new object();
        private static byte[] _key;

        public static byte[] Protect(byte[] userData, byte[] optionalEntropy, DataProtectionScope scope)
        {
            var nonce = RandomNumberGenerator.GetBytes(AesGcm.NonceByteSizes.MaxSize);
            var tag = new byte[AesGcm.TagByteSizes.MaxSize];
            var cipherText = new byte[userData.Length];
            using (var aes = new AesGcm(Key(), tag.Length))
            {
                aes.Encrypt(nonce, userData, cipherText, tag, optionalEntropy);
            }
            var result = new byte[nonce.Length + tag.Length + cipherText.Length];
            nonce.CopyTo(result, 0);
            tag.CopyTo(result, nonce.Length);
            cipherText.CopyTo(result, nonce.Length + tag.Length);
            return result;
        }

        /// <exception cref="CryptographicException">The data was altered or protected under another key.</exception>
        public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy, DataProtectionScope scope)
        {
            var nonceSize = AesGcm.NonceByteSizes.MaxSize;
            var tagSize = AesGcm.TagByteSizes.MaxSize;
            if (encryptedData.Length < nonceSize + tagSize)
                throw new CryptographicException("The data is too short to be protected data.");
            var plainText = new byte[encryptedData.Length - nonceSize - tagSize];
            using (var aes = new AesGcm(Key(), tagSize))
            {
                aes.Decrypt(encryptedData.AsSpan(0, nonceSize), encryptedData.AsSpan(nonceSize + tagSize), encryptedData.AsSpan(nonceSize, tagSize), plainText, optionalEntropy);
            }
            return plainText;
        }

        /// <summary>
        /// The user's key: read from its file, or made and written there (readable by the user
        /// alone) the first time.
        /// </summary>
        private static byte[] Key()
        {
            lock (_keyLock)
            {
                if (_key != null)
                    return _key;
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ProtectedData", "user.key");
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    var created = Path.Combine(Path.GetDirectoryName(path), Guid.NewGuid().ToString("N") + ".tmp");
                    using (var file = new FileStream(created, new FileStreamOptions { Mode = FileMode.CreateNew, Access = FileAccess.Write, UnixCreateMode = UnixFileMode.UserRead | UnixFileMode.UserWrite }))
                    {
                        file.Write(RandomNumberGenerator.GetBytes(32));
                    }
                    try
                    {
                        // Another process may have made the key meanwhile; its key is kept.
                        File.Move(created, path, false);
                    }
                    catch (IOException)
                    {
                        File.Delete(created);
                    }
                }
                _key = File.ReadAllBytes(path);
                return _key;
            }
        }
    }
}
