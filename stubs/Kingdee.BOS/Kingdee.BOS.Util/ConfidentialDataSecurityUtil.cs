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

        public static string GenSecurityPW(string password, string salt)
        {
            return HashString((password ?? string.Empty) + salt);
        }
    }
}
