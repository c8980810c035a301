/*
 * Declares encryption of strings to bytes or text and decryption back from bytes or base64 text,
 * plus creation of ICryptoTransform encryptors and decryptors.
 */
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace JalvaNex.Libraries.Utilities.Cryptography
{
    public interface ICryptographer
    {
        Task<byte[]> EncryptStringToBytesAsync(string plainText);
        Task<string> EncryptStringAsync(string plainText);
        Task<string> DecryptStringFromBytesAsync(byte[] cipherText);
        Task<string> DecryptString(string base64CypherText);
        ICryptoTransform CreateEncryptor();
        ICryptoTransform CreateDecryptor();
    }
}
