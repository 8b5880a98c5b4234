using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Common.Params;

namespace Nova.Codec.KeyCodec
{
    /// <summary>
    /// The program's own saved data file: AES-GCM over the data, with a key derived (PBKDF2,
    /// SHA-256) from the program's pass phrase and a salt of each file. Layout: "IQD1", salt (16),
    /// nonce (12), tag (16), then the cipher text. A file that is missing, short or altered does
    /// not decrypt.
    /// </summary>
    public static class DataFileKeyCodec
    {
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("IQD1");
        private static readonly byte[] PassPhrase = Encoding.UTF8.GetBytes("ImageQuality.DataFile");
        private const int SaltSize = 16, NonceSize = 12, TagSize = 16, KeySize = 32, Rounds = 10000;

        private static byte[] DeriveKey(byte[] salt) => Rfc2898DeriveBytes.Pbkdf2(PassPhrase, salt, Rounds, HashAlgorithmName.SHA256, KeySize);

        /// <summary>
        /// Encrypts the data into the file: written first under ConstPathValue.EncryTempDic, then
        /// moved over the file, so a failed save leaves the old file whole.
        /// </summary>
        public static bool EncryptDatatoFile(byte[] data, string path)
        {
            try
            {
                byte[] salt = RandomNumberGenerator.GetBytes(SaltSize), nonce = RandomNumberGenerator.GetBytes(NonceSize);
                byte[] tag = new byte[TagSize], cipher = new byte[data.Length];
                using (var aes = new AesGcm(DeriveKey(salt), TagSize))
                {
                    aes.Encrypt(nonce, data, cipher, tag);
                }
                Directory.CreateDirectory(ConstPathValue.EncryTempDic);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                string temp = Path.Combine(ConstPathValue.EncryTempDic, Guid.NewGuid().ToString("N"));
                using (var stream = File.Create(temp))
                {
                    foreach (var part in new[] { Magic, salt, nonce, tag, cipher })
                    {
                        stream.Write(part, 0, part.Length);
                    }
                }
                File.Move(temp, path, true);
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is CryptographicException || ex is ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Decrypts the file into data; false (data null) when the file is missing or does not decrypt.
        /// </summary>
        public static bool DecryptFiletoData(string path, out byte[] data)
        {
            data = null;
            try
            {
                if (!File.Exists(path))
                {
                    return false;
                }
                byte[] file = File.ReadAllBytes(path);
                int head = Magic.Length + SaltSize + NonceSize + TagSize;
                if (file.Length < head || !file.AsSpan(0, Magic.Length).SequenceEqual(Magic))
                {
                    return false;
                }
                var salt = file.AsSpan(Magic.Length, SaltSize).ToArray();
                var nonce = file.AsSpan(Magic.Length + SaltSize, NonceSize);
                var tag = file.AsSpan(Magic.Length + SaltSize + NonceSize, TagSize);
                var plain = new byte[file.Length - head];
                using (var aes = new AesGcm(DeriveKey(salt), TagSize))
                {
                    aes.Decrypt(nonce, file.AsSpan(head), tag, plain);
                }
                data = plain;
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is CryptographicException)
            {
                return false;
            }
        }
    }
}
