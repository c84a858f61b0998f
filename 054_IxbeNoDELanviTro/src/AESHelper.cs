/*
 * Encrypts and decrypts strings with AES and carries the ciphertext as hexadecimal text. Both
 * public methods build the same key from the caller's key plus a fixed suffix, and both use ECB
 * mode with zero padding, so only text produced by EncryptAES decrypts correctly with DecryptAES.
 * EncryptAES hex-encodes its bytes through byteToHexStr, and DecryptAES hex-decodes its input
 * through Convert.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace IxbeNo.DE.LanviTro
{
    /// <summary>
    /// 提供AES加解密服务
    /// </summary>
    public class AESHelper
    {
        /// <summary>
        /// Fixed suffix appended to every caller key before the key is sized, so it only affects
        /// keys shorter than 32 characters.
        /// </summary>
        private static string iv = "com.jaltero.scm1";
        /// <summary>
        /// 获取密钥
        /// </summary>
        private static byte[] GetAESKey(string myKey)
        {
            // Sizes by characters, not bytes: 32 ASCII characters give a 32-byte AES-256 key, but
            // non-ASCII characters encode to more than one byte each.
            if (myKey.Length < 32)
            {
                myKey = myKey.PadRight(32, '0');
            }
            if (myKey.Length > 32)
            {
                myKey = myKey.Substring(0, 32);
            }
            return Encoding.UTF8.GetBytes(myKey);
        }

        /// <summary>
        /// AES加密
        /// </summary>
        /// <param name="source">要加密的原始数据</param>
        /// <param name="key">密钥</param>
        /// <returns>加密后的密文</returns>
        public static string EncryptAES(string source, string key)
        {
            using (var aesProvider = new AesCryptoServiceProvider())
            {
                // For example, a 20-character key plus the 16-character suffix is 36 characters
                // and is cut to 32.
                aesProvider.Key = GetAESKey(key + iv);
                // Mode and padding must match DecryptAES exactly, or decryption yields wrong
                // bytes.
                aesProvider.Mode = CipherMode.ECB;
                aesProvider.Padding = PaddingMode.Zeros;

                using (var cryptoTransform = aesProvider.CreateEncryptor())
                {
                    var inputBuffer = Encoding.UTF8.GetBytes(source);
                    var outputBuffer = cryptoTransform.TransformFinalBlock(inputBuffer, 0, inputBuffer.Length);

                    aesProvider.Clear();
                    aesProvider.Dispose();

                    return byteToHexStr(outputBuffer);
                }
            }
        }

        /// <summary>
        /// AES解密
        /// </summary>
        /// <param name="source">要解密的密文</param>
        /// <param name="key">密钥</param>
        /// <returns>解密后的原文</returns>
        public static string DecryptAES(string source, string key)
        {
            using (var aesProvider = new AesCryptoServiceProvider())
            {
                aesProvider.Key = GetAESKey(key + iv);
                aesProvider.Mode = CipherMode.ECB;
                aesProvider.Padding = PaddingMode.Zeros;

                using (var cryptoTransform = aesProvider.CreateDecryptor())
                {
                    // Turns the hex text from EncryptAES back into raw cipher bytes.
                    var inputBuffer = Convert(source);
                    var outputBuffer = cryptoTransform.TransformFinalBlock(inputBuffer, 0, inputBuffer.Length);

                    aesProvider.Clear();
                    return Encoding.UTF8.GetString(outputBuffer);
                }
            }
        }

        public static string byteToHexStr(byte[] bytes)
        {
            string returnStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Each byte becomes two uppercase hex digits, so 0x0A gives "0A".
                    returnStr += bytes[i].ToString("X2");
                }
            }
            return returnStr;
        }

        private static byte[] Convert(string str)
        {
            //将 空格 用 '' 替换
            str = str.Replace(" ", "");
            // An odd length gets a trailing space so the last Substring still has two characters
            // to read.
            if ((str.Length % 2) != 0) str += " ";
            byte[] returnBytes = new byte[str.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = System.Convert.ToByte(str.Substring(i * 2, 2), 16);
            return returnBytes;
        }


    }

}
