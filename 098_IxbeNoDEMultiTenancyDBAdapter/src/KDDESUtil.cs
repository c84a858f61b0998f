/*
 * Encrypts and decrypts strings with DES, and converts byte arrays to and from upper-case hex and
 * Base64. The string overloads take the key as Base64 and decode it. They then call the byte-array
 * overload with UTF-8, and the ciphertext comes back as Base64, so Encrypt(string, string) and
 * Decrypt(string, string) round-trip with the same key string. Each call builds its own provider
 * and stream, so calls share no state.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace IxbeNo.DE.MultiTenancy.DBAdapter
{
    public class KDDESUtil
    {
        /// <summary>
        /// The same key bytes serve as both Key and IV, so a given plaintext and key always give
        /// the same ciphertext. The provider throws if the key is not 8 bytes long.
        /// </summary>
        public static byte[] Encrypt(string encryptString, byte[] keyBytes, Encoding encoding)
        {
            byte[] plainBytes = encoding.GetBytes(encryptString);
            using (MemoryStream ms = new MemoryStream())
            {
                DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();
                desProvider.Key = keyBytes;
                desProvider.IV = keyBytes;
                CryptoStream cStream = new CryptoStream(ms, desProvider.CreateEncryptor(), CryptoStreamMode.Write);

                cStream.Write(plainBytes, 0, plainBytes.Length);
                // FlushFinalBlock writes the padded last block into the MemoryStream; without it,
                // ToArray would miss the final partial block.
                cStream.FlushFinalBlock();
                return ms.ToArray();
            }
        }
        /// <summary>
        /// Example: a 12-character Base64 key decodes to 8 bytes, the DES key length. The UTF-8
        /// bytes of the text are then encrypted and returned as Base64.
        /// </summary>
        public static string Encrypt(string encryptString, string sKey)
        {
            byte[] bytes = FromBase64String(sKey);
            return ToBase64(Encrypt(encryptString, bytes, Encoding.UTF8));
        }

        /// <summary>
        /// Mirrors Encrypt through a decryptor. At FlushFinalBlock, a length that is not a multiple
        /// of 8 or padding that does not check out can raise CryptographicException.
        /// </summary>
        public static string Decrypt(byte[] decryptBytes, byte[] keyBytes, Encoding encoding)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();
                desProvider.Key = keyBytes;
                desProvider.IV = keyBytes;
                CryptoStream cStream = new CryptoStream(ms, desProvider.CreateDecryptor(), CryptoStreamMode.Write);
                cStream.Write(decryptBytes, 0, decryptBytes.Length);
                cStream.FlushFinalBlock();
                return encoding.GetString(ms.ToArray());
            }
        }

        /// <summary>
        /// Both the ciphertext and the key arrive as Base64, and the plaintext is read back as
        /// UTF-8, matching Encrypt(string, string).
        /// </summary>
        public static string Decrypt(string decryptString, string sKey)
        {
            byte[] bytes = FromBase64String(sKey);
            return Decrypt(FromBase64String(decryptString), bytes, Encoding.UTF8);
        }

        /// <summary>
        /// 字节数组转16进制(大写)字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string ToHexString(byte[] bytes)
        {
            // Each byte becomes exactly two upper-case digits, so {0x0A, 0xFF} gives "0AFF", and
            // an empty array gives an empty string.
            StringBuilder str = new StringBuilder();

            foreach (byte b in bytes)
            {
                str.AppendFormat("{0:X2}", b);
            }
            return str.ToString();
        }

        /// <summary>
        /// 16进制(大写)字符串转字节数组
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        public static byte[] HexStringToArray(string hexString)
        {
            // Reads two characters at a time, so "0AFF" yields {0x0A, 0xFF}. An odd trailing
            // character is dropped by the integer division, Convert.ToInt32 accepts either letter
            // case, and a non-hex pair throws FormatException.
            byte[] byteText = new byte[hexString.Length / 2];
            for (int i = 0; i < hexString.Length / 2; i++)
            {
                int iTemp = Convert.ToInt32(hexString.Substring(i * 2, 2), 16);
                byteText[i] = (byte)iTemp;
            }
            return byteText;
        }

        /// <summary>
        /// 转Base64String
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static string ToBase64(byte[] buffer)
        {

            return Convert.ToBase64String(buffer);
        }

        /// <summary>
        /// Base64String转bytes
        /// </summary>
        /// <param name="base64String"></param>
        /// <returns></returns>
        public static byte[] FromBase64String(string base64String)
        {
            return Convert.FromBase64String(base64String);
        }

        /// <summary>
        /// Java 中的byte是-128~127，而C#是0~255。
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static byte[] De(byte[] b)
        {
            // Returns a new array of the same length and leaves the input array untouched.
            byte[] temp = new byte[b.Length];
            for (int i = 0; i < b.Length; i++)
            {
                if (b[i] > 127)
                    temp[i] = (byte)(b[i] - 256);
                else
                    temp[i] = b[i];
            }
            return temp;
        }
    }
}
