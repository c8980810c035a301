/*
 * Encrypts and decrypts strings with AES, deriving a 256-bit key and the IV once in the
 * constructor from the password and the UTF-8 bytes of the salt through PBKDF2. Encryption writes
 * UTF-8 text through a CryptoStream into memory and returns raw bytes or Base64, and decryption
 * reverses that path. Every call shares the single Algorithm instance until Dispose clears it and
 * sets it to null, so later calls find no algorithm.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace JalvaNex.Libraries.Utilities.Cryptography
{
    public class AesCryptographer : IDisposable, ICryptographer
    {
        private bool _disposed;

        #region Constructor
        public AesCryptographer(string password, string salt)
        {
            Password = password ?? throw new ArgumentNullException(nameof(password));
            Salt = salt ?? throw new ArgumentNullException(nameof(salt));
            Algorithm = new AesManaged
            {
                KeySize = 256,
                BlockSize = 128
            };

            // Key and IV lengths follow the algorithm settings: 256 / 8 = 32 bytes of key and 128
            // / 8 = 16 bytes of IV.
            var passwordBytes = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(salt));
            Algorithm.Key = passwordBytes.GetBytes(Algorithm.KeySize / 8);
            passwordBytes.Reset();
            Algorithm.IV = passwordBytes.GetBytes(Algorithm.BlockSize / 8);            
        }

        ~AesCryptographer()
        {
            Dispose(false);
        }

        #endregion


        #region Public methods
        public async Task<string> EncryptStringAsync(string plainText)
        {
            var encryptedByteArray = await EncryptStringToBytesAsync(plainText);
            return Convert.ToBase64String(encryptedByteArray);
        }

        public async Task<byte[]> EncryptStringToBytesAsync(string plainText)
        {
            // Empty text is rejected the same way as null, with ArgumentNullException.
            if (string.IsNullOrEmpty(plainText))
                throw new ArgumentNullException(nameof(plainText));

            var encryptor = CreateEncryptor();
            byte[] encrypted;
            using (var msEncrypt = new MemoryStream())
            {
                using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    using (var swEncrypt = new StreamWriter(csEncrypt))
                    {
                        await swEncrypt.WriteAsync(plainText);
                    }
                    // The array is read only after the writer's using block has closed both the
                    // writer and the CryptoStream, which flushes the final padded block. With the
                    // default PKCS7 padding, 5 bytes of text give 16 bytes of output and 16 bytes
                    // give 32.
                    encrypted = msEncrypt.ToArray();
                }
            }
            return encrypted;
        }

        public Task<string> DecryptString(string base64CypherText)
        {
            // Null input throws ArgumentNullException and malformed Base64 throws FormatException
            // before any decryption starts.
            var cypherBytes = Convert.FromBase64String(base64CypherText);
            return DecryptStringFromBytesAsync(cypherBytes);
        }

        public async Task<string> DecryptStringFromBytesAsync(byte[] cipherText)
        {
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException(nameof(cipherText));

            var decryptor = CreateDecryptor();
            string plaintext;
            using (var msDecrypt = new MemoryStream(cipherText))
            {
                using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                {
                    using (var srDecrypt = new StreamReader(csDecrypt))
                    {
                        // Data encrypted with another password or salt usually fails the padding
                        // check here and throws CryptographicException.
                        plaintext = await srDecrypt.ReadToEndAsync();
                    }
                }
            }
            return plaintext;
        }

        public ICryptoTransform CreateDecryptor() => Algorithm.CreateDecryptor();

        public ICryptoTransform CreateEncryptor() => Algorithm.CreateEncryptor();
        #endregion


        #region Disposal stuff        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer passes false, so only the flag is set, and the key material is cleared
        /// only through an explicit Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                Algorithm?.Clear();
                Algorithm?.Dispose();
                Algorithm = null;
            }
            _disposed = true;
        }
        #endregion


        #region Properties
        protected AesManaged Algorithm
        {
            get;
            private set;
        }

        protected string Password
        {
            get;
        }

        protected string Salt
        {
            get;
        }
        #endregion
    }
}
