using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace JalvaNex.Plugins.Storage.Core.Services
{
    /// <summary>
    /// Encrypts file contents with a password: AES-256 with a key derived from the password
    /// (PBKDF2, SHA-256) and a random salt and IV, stored after a short marker as
    /// marker + salt + IV + ciphertext. Content without the marker was not encrypted and is
    /// returned as it is.
    /// </summary>
    internal static class FileEncryption
    {
        private static readonly byte[] Marker = Encoding.ASCII.GetBytes("JNXE1");

        private const int SaltSize = 16;

        private const int Iterations = 10000;

        internal static byte[] Encrypt(byte[] content, string password)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);

            using (var aes = Aes.Create())
            {
                aes.Key = DeriveKey(password, salt);
                aes.GenerateIV();

                using (var output = new MemoryStream())
                {
                    output.Write(Marker, 0, Marker.Length);
                    output.Write(salt, 0, salt.Length);
                    output.Write(aes.IV, 0, aes.IV.Length);

                    byte[] cipher = aes.EncryptCbc(content ?? new byte[0], aes.IV);
                    output.Write(cipher, 0, cipher.Length);
                    return output.ToArray();
                }
            }
        }

        internal static byte[] Decrypt(byte[] stored, string password)
        {
            if (stored.Length < Marker.Length || !stored.Take(Marker.Length).SequenceEqual(Marker))
            {
                return stored;
            }

            using (var aes = Aes.Create())
            {
                int offset = Marker.Length;
                byte[] salt = new byte[SaltSize];
                Array.Copy(stored, offset, salt, 0, SaltSize);
                offset += SaltSize;

                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(stored, offset, iv, 0, iv.Length);
                offset += iv.Length;

                aes.Key = DeriveKey(password, salt);
                return aes.DecryptCbc(new ReadOnlySpan<byte>(stored, offset, stored.Length - offset), iv);
            }
        }

        private static byte[] DeriveKey(string password, byte[] salt)
            => Rfc2898DeriveBytes.Pbkdf2(password ?? string.Empty, salt, Iterations, HashAlgorithmName.SHA256, 32);
    }
}
