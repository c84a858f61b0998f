/*
 * Wraps AES encryption for big-data uploads. Each key and IV is fixed to a valid length once, at
 * construction. Encrypt and Decrypt then use those bytes with Base64 text on the outside.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace IxbeNo.DE.App.Core.UpLoadBigData
{
    /// <summary>
    /// 大数据平台上传数据的加解密：AES（CBC，PKCS7），密钥与向量取参数 FBigDataKey / FBigDataIv 的 UTF-8 字节
    /// （不足补 0，超出截断到 16/24/32 与 16 字节），密文为 Base64
    /// </summary>
    public class EncryptDecrypt
    {
        private readonly byte[] key;
        private readonly byte[] iv;

        public EncryptDecrypt(string key, string iv)
        {
            // The key size is chosen from the key's UTF-8 byte count. For example, 10 bytes pads
            // to 16, 20 pads to 24, 30 pads to 32, and 40 is cut to 32.
            this.key = Fit(key, key != null && Encoding.UTF8.GetByteCount(key) > 24 ? 32 : key != null && Encoding.UTF8.GetByteCount(key) > 16 ? 24 : 16);
            this.iv = Fit(iv, 16);
        }

        private static byte[] Fit(string text, int length)
        {
            // The new array starts zero-filled, so a short or null input is padded with zero
            // bytes.
            byte[] result = new byte[length];
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
            Array.Copy(bytes, result, Math.Min(bytes.Length, length));
            return result;
        }

        public string Encrypt(string plainText)
        {
            // Aes.Create defaults to CBC mode with PKCS7 padding, which the class description
            // depends on.
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(key, iv))
            {
                byte[] input = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(input, 0, input.Length));
            }
        }

        public string Decrypt(string cipherText)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(key, iv))
            {
                // Expects Base64 produced by Encrypt with the same key and IV. A wrong key or
                // malformed input makes TransformFinalBlock or FromBase64String throw.
                byte[] input = Convert.FromBase64String(cipherText);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(input, 0, input.Length));
            }
        }
    }
}
