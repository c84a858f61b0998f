/*
 * Reversible phone masking with no key. Encrypt maps each digit by its position, and Decrypt
 * undoes it with Plain. Decrypt accepts a value only if re-encrypting the recovered text rebuilds
 * the exact stored string, prefix included.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace IxbeNo.DE.Core.CRM
{
    /// <summary>
    /// 客户手机号加密。每位数字按其位置换成一个字符，换后的号码（Encrypt(phone, false)）逐位只取决于该位数字，
    /// 所以库中按 SUBSTRING(FMOBILE, 10, 11) 比较整号、按其后4位比较尾号；存库的全文（Encrypt(phone, true)）
    /// 在前面加9位校验前缀。Decrypt 取回明文；不像密文的值原样返回。
    /// </summary>
    public static class CRMPhoneEncrypt
    {
        /// <summary>
        /// The first 60 characters are used: digit position i picks from the block of ten starting
        /// at 10*(i%6).
        /// </summary>
        private const string Alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
        private const int PrefixLength = 9;

        public static string Encrypt(string phone, bool withPrefix = true)
        {
            if (string.IsNullOrEmpty(phone)) return string.Empty;
            var body = new StringBuilder();
            for (int i = 0; i < phone.Length; i++)
            {
                char c = phone[i];
                // Example "13…": position 0, digit 1 gives Alphabet[1]='1'; position 1, digit 3
                // gives (3+3)%10=6, plus 10, so Alphabet[16]='G'. Non-digits are copied unchanged.
                body.Append(char.IsDigit(c) ? Alphabet[((c - '0') + 3 * i) % 10 + 10 * (i % 6)] : c);
            }
            if (!withPrefix) return body.ToString();
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(body.ToString()));
                // The first nine uppercase hex characters of the body's MD5 act as a checksum
                // prefix.
                string prefix = string.Concat(hash.Select(b => b.ToString("X2"))).Substring(0, PrefixLength);
                return prefix + body;
            }
        }

        public static string Decrypt(string cipher)
        {
            if (string.IsNullOrEmpty(cipher) || cipher.Length <= PrefixLength) return cipher ?? string.Empty;
            string body = cipher.Substring(PrefixLength);
            // Rejects plain numbers and values that only look encrypted: if the prefix does not
            // match, the input comes back unchanged.
            if (Encrypt(Plain(body), true) != cipher) return cipher;
            return Plain(body);
        }

        private static string Plain(string body)
        {
            var phone = new StringBuilder();
            for (int i = 0; i < body.Length; i++)
            {
                int k = Alphabet.IndexOf(body[i]);
                // k/10 must equal the block for that position, otherwise the character is kept.
                // Subtracting (3*i)%10 and adding 10 keeps the result non-negative before the
                // final %10.
                phone.Append(k >= 0 && k / 10 == i % 6 ? (char)('0' + ((k % 10) - 3 * i % 10 + 10) % 10) : body[i]);
            }
            return phone.ToString();
        }
    }
}
