using System;
using System.Security.Cryptography;
using System.Text;

namespace Velrolia.CodyCross.Util.Hash
{
    public static class MD5Helper
    {
        /// <summary>
        /// Lowercase hex of the MD5 of the text's UTF-8 bytes.
        /// </summary>
        public static string CalculateMD5Hash(string input)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        }
    }
}
