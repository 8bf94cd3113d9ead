using System;
using System.Security.Cryptography;
using System.Text;

namespace Velrolia.CodyCross.Util.Cryptography
{
    /// <summary>
    /// The server's encrypted records: Base64 of a 16-byte IV followed by the AES-256-CBC (PKCS7)
    /// ciphertext of the UTF-8 text; the key is the SHA-256 of the fixed key phrase.
    /// </summary>
    public static class Crypto
    {
        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("Velrolia.CodyCross.Records"));

        public static string Decrypt(string text)
        {
            byte[] data = Convert.FromBase64String(text);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                byte[] plain = aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16), PaddingMode.PKCS7);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
