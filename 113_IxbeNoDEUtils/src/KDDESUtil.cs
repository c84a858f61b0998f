/*
 * DES encryption and decryption of strings, plus helpers that convert between bytes and text. The
 * byte-array overloads do the cipher work, with one 8-byte array used as both key and IV, under
 * the provider's defaults of CBC mode and PKCS7 padding. The string overloads take the key as
 * Base64, use UTF-8 for the text and carry the ciphertext as Base64. A value made by
 * Encrypt(string, string) decrypts with Decrypt(string, string) and the same Base64 key.
 */
using System;


using System.Linq;

using System.Text;



using System.Security.Cryptography;

using System.IO;

using System.Security.Cryptography.X509Certificates;



namespace IxbeNo.DE.Utils

{
    /// <summary>

    /// 老的DES加密解密工具

    /// </summary>

    public class KDDESUtil

    {

        #region "DES加密字符串"

        /// <summary>

        /// DES加密字符串

        /// </summary>

        /// <param name="encryptString">待加密的字符串</param>

        /// <param name="keyBytes">加密密钥,要求为8位</param>

        /// <param name="encoding">字符编码</param>

        /// <returns>加密后的字节</returns>

        public static byte[] Encrypt(string encryptString, byte[] keyBytes, Encoding encoding)

        {

            byte[] inputByteArray = encoding.GetBytes(encryptString);



            using (MemoryStream mStream = new MemoryStream())

            {

                // DES needs an 8-byte key, and a key of any other length makes the Key setter
                // throw.
                DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();

                dCSP.Key = keyBytes;

                // The IV comes from the same bytes, so Decrypt has to set it the same way for the
                // first block to come out right.
                dCSP.IV = keyBytes;



                CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(), CryptoStreamMode.Write);



                cStream.Write(inputByteArray, 0, inputByteArray.Length);

                // FlushFinalBlock pads and writes the last block. A 5-byte input becomes one
                // 8-byte block, and an 8-byte input becomes 16 bytes, because a full padding block
                // is added.
                cStream.FlushFinalBlock();

                // ToArray copies the ciphertext out before the using block disposes the stream.
                return mStream.ToArray();

            }

        }



        /// <summary>
        /// Flow: the Base64 sKey is decoded to the key bytes, the UTF-8 text is encrypted with DES,
        /// and the result is returned as Base64.
        /// </summary>
        public static string Encrypt(string encryptString, string sKey)

        {

            byte[] keyBytes = FromBase64String(sKey);



            return ToBase64(Encrypt(encryptString, keyBytes, Encoding.UTF8));

        }

        #endregion



        #region "DES解密字符串"

        /// <summary>

        /// DES解密字符串

        /// </summary>

        /// <param name="decryptBytes">待解密的字节</param>

        /// <param name="keyBytes">解密密钥,要求为8位,和加密密钥相同</param>

        /// <param name="encoding">字符编码</param>

        /// <returns>解密后的字符串</returns>

        public static string Decrypt(byte[] decryptBytes, byte[] keyBytes, Encoding encoding)

        {



            using (MemoryStream mStream = new MemoryStream())

            {

                DESCryptoServiceProvider DCSP = new DESCryptoServiceProvider();

                DCSP.Key = keyBytes;

                DCSP.IV = keyBytes;

                // Decryption also runs in write mode: the ciphertext goes in and the plaintext
                // collects in mStream.
                CryptoStream cStream = new CryptoStream(mStream, DCSP.CreateDecryptor(), CryptoStreamMode.Write);





                cStream.Write(decryptBytes, 0, decryptBytes.Length);

                // FlushFinalBlock removes the padding and throws CryptographicException when the
                // input is not a multiple of 8 bytes or the padding does not check out, which is
                // the usual result of a different key.
                cStream.FlushFinalBlock();



                return encoding.GetString(mStream.ToArray());

            }

        }



        public static string Decrypt(string decryptString, string sKey)

        {

            byte[] keyBytes = FromBase64String(sKey);



            return Decrypt(FromBase64String(decryptString), keyBytes, Encoding.UTF8);

        }

        #endregion



        #region "Other"



        /// <summary>
        /// Gives two uppercase hex digits per byte, so {0x0A, 0xFF} becomes 0AFF.
        /// </summary>
        public static String ToHexString(byte[] bytes)

        {

            StringBuilder ret = new StringBuilder();

            foreach (byte b in bytes)

            {

                ret.AppendFormat("{0:X2}", b);

            }

            return ret.ToString();

        }



        /// <summary>
        /// Reads the string as pairs of hex digits, so an odd-length string loses its last digit
        /// (ABC gives the single byte 0xAB), and a pair that is not hex makes Convert.ToInt32
        /// throw.
        /// </summary>
        public static byte[] HexStringToArray(string hexString)

        {

            byte[] returnBytes = new byte[hexString.Length / 2];



            for (int i = 0; i < hexString.Length / 2; i++)

            {

                int value = Convert.ToInt32(hexString.Substring(i * 2, 2), 16);



                returnBytes[i] = (byte)value;

            }



            return returnBytes;

        }



        public static String ToBase64(byte[] buffer)

        {

            return Convert.ToBase64String(buffer);

        }



        /// <summary>
        /// Text that is not valid Base64 throws FormatException, and both string overloads pass
        /// that on to their caller.
        /// </summary>
        public static byte[] FromBase64String(String base64String)

        {

            return Convert.FromBase64String(base64String);

        }



        public static byte[] De(byte[] b)

        {

            byte[] tem = new byte[b.Length];



            for (int i = 0; i < b.Length; i++)

            {

                if (b[i] > 127)

                {

                    tem[i] = (byte)(b[i] - 256);

                }

                else

                {

                    tem[i] = b[i];

                }

            }



            return tem;

        }



        #endregion

    }

}
