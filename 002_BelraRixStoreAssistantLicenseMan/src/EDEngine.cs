using System;
using System.Security.Cryptography;
using System.Text;

namespace BelraRix.StoreAssistant.LicenseManager.Reader {
    /// <summary>
    /// Decrypts the text of a licence file. The file holds its tagged fields encrypted with AES
    /// (CBC, PKCS7 padding) and written as Base64; the key and IV are derived from the passphrase
    /// and salt below.
    /// </summary>
    public class EDEngine {
        private const string PassPhrase = "BelraRix.StoreAssistant.LicenseFile";
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("BelraRix.Salt.01");
        private const int Iterations = 1000;

        /// <summary>
        /// Decrypts the Base64 text of a licence file into its tagged fields.
        /// </summary>
        /// <param name="encryptedText">The file's text.</param>
        /// <returns>The plain text of the tagged fields.</returns>
        /// <exception cref="FormatException">The text is not Base64.</exception>
        /// <exception cref="CryptographicException">The data does not decrypt with this file format's key.</exception>
        public string DecryptString(string encryptedText) {
            byte[] cipherBytes = Convert.FromBase64String(encryptedText.Trim());
            using (Rfc2898DeriveBytes keyBytes = new Rfc2898DeriveBytes(PassPhrase, Salt, Iterations))
            using (Aes aes = Aes.Create()) {
                aes.Key = keyBytes.GetBytes(32);
                aes.IV = keyBytes.GetBytes(16);
                using (ICryptoTransform decryptor = aes.CreateDecryptor()) {
                    byte[] plainBytes = decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                    return Encoding.UTF8.GetString(plainBytes);
                }
            }
        }
    }
}
