// Stand-in for the host platform: hashes passwords as the host stores them (SHA-256 of the text,
// with the salt when there is one).
using System;
using System.Security.Cryptography;
using System.Text;

namespace Kingdee.BOS.Util
{
    public static class ConfidentialDataSecurityUtil
    {
        public static string HashString(string text)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)));
            }
        }

        /// <summary>A secret as the client sends it to the host (the stand-in's cipher: the text's
        /// UTF-8 bytes in Base64); the host reads it back with Decipher.</summary>
        public static string CipherText(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }

        public static string Decipher(string cipherText)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(cipherText ?? string.Empty));
        }

        public static string GenSecurityPW(string password, string salt)
        {
            return HashString((password ?? string.Empty) + salt);
        }
    }
}
