/*
 * Supplies stateless static helpers for SHA-256 hashing, hex conversion and three symmetric
 * ciphers, each working only on its arguments and the two constants. The hash and hex helpers turn
 * bytes into text. The Triple DES pair works on raw bytes with a key supplied by the caller. The
 * DES pair uses the class constants and Base64 text, so TcpEncode output feeds TcpDecode. The
 * Rijndael pair serialises a dictionary to JSON, encrypts it and URL-encodes the Base64, while its
 * decrypt side expects Base64 that is already URL-decoded.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json;

namespace IxbeNo.DE.Core
{
    /// <summary>
    /// 加密工具类
    /// </summary>
    public class EncryptHelper
    {
        /// <summary>
        /// DES key bytes come from this string through ASCII encoding, and DES needs exactly 8
        /// bytes, so the string must stay 8 ASCII characters or creating the encryptor or decryptor
        /// throws.
        /// </summary>
        public const String KEY_64 = "CHANGEME";
        /* 加密初始化向量,必须是8位 */
        public const String IV_64 = "TCPKIV64";

        #region  SHA256加密
        /// <summary>
        /// SHA256加密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string SHA256Encrypt(string data)
        {
            // Hashes the UTF-8 bytes, so the same text always gives the same 32-byte digest; a
            // null data throws from GetBytes.
            byte[] sha256Bytes = System.Text.Encoding.UTF8.GetBytes(data);
            byte[] enbytes = SHA256.Create().ComputeHash(sha256Bytes);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < enbytes.Length; i++)
            {
                // X2 writes each byte as two uppercase hex digits, e.g. 10 becomes "0A", giving a
                // 64-character result.
                sb.Append(enbytes[i].ToString("X2"));
            }
            return sb.ToString();
        }
        #endregion


        /// <summary>
        /// Encrypts with Triple DES in ECB mode with PKCS7 padding, and the key must have a valid
        /// Triple DES length. A CryptographicException is printed to the console and becomes a null
        /// return, so callers must check for null; other exception types are not caught.
        /// </summary>
        public static byte[] Des3EncodeECB(byte[] key, byte[] iv, byte[] data)
        {
            try
            {
                MemoryStream mStream = new MemoryStream();
                TripleDESCryptoServiceProvider tdsp = new TripleDESCryptoServiceProvider();
                tdsp.Mode = CipherMode.ECB;
                tdsp.Padding = PaddingMode.PKCS7;
                CryptoStream cStream = new CryptoStream(mStream,
                    tdsp.CreateEncryptor(key, iv),
                    CryptoStreamMode.Write);
                cStream.Write(data, 0, data.Length);
                // FlushFinalBlock writes the last padded block, so reading mStream before it would
                // lose output; e.g. 10 input bytes yield 16 cipher bytes only after this call.
                cStream.FlushFinalBlock();
                byte[] retVal = mStream.ToArray();
                cStream.Close();
                mStream.Close();
                return retVal;
            }
            catch (CryptographicException e)
            {
                Console.WriteLine("A Cryptographic error occurred: {0}", e.Message);
                return null;
            }
        }

        /// <summary>
        /// Reverses Des3EncodeECB with the same key; padding is checked and stripped while reading,
        /// and a failure raised as CryptographicException gives null.
        /// </summary>
        public static byte[] Des3DecodeECB(byte[] key, byte[] iv, byte[] data)
        {
            try
            {
                MemoryStream mStream = new MemoryStream(data);
                TripleDESCryptoServiceProvider tdsp = new TripleDESCryptoServiceProvider();
                tdsp.Mode = CipherMode.ECB;
                tdsp.Padding = PaddingMode.PKCS7;
                CryptoStream cStream = new CryptoStream(mStream,
                    tdsp.CreateDecryptor(key, iv),
                    CryptoStreamMode.Read);
                MemoryStream tmp = new MemoryStream();
                // CopyTo pulls all of the ciphertext through the decryptor; the plain bytes
                // collect in tmp because the source stream only supplies input.
                cStream.CopyTo(tmp);
                return tmp.ToArray();
            }
            catch (CryptographicException e)
            {
                Console.WriteLine("A Cryptographic error occurred: {0}", e.Message);
                return null;
            }
        }

        public static String ByteArrayToHexString(byte[] ba)
        {
            // BitConverter gives uppercase pairs joined by dashes, e.g. {0x0A, 0xFF} becomes
            // "0A-FF" and then "0AFF".
            String hex = BitConverter.ToString(ba);
            return hex.Replace("-", "");
        }

        private static byte[] HexStringToByteArray(string s)
        {
            // Spaces are removed first, so "0A FF" parses as two bytes; the remaining length must
            // be even, otherwise the last Substring call runs past the end and throws.
            s = s.Replace(" ", "").Trim();
            byte[] buffer = new byte[s.Length / 2];
            for (int i = 0; i < s.Length; i += 2)
                buffer[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);
            return buffer;
        }

        public static string byteToHexStr(byte[] bytes)
        {
            // Unlike ByteArrayToHexString, this emits lowercase digits ("0aff") and returns an
            // empty string for null instead of throwing.
            string returnStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    returnStr += bytes[i].ToString("x2");
                }
            }
            return returnStr;
        }

        /// <summary>
        /// DESC 解密
        /// TCP的解密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static String TcpDecode(string data)
        {
            byte[] byKey = System.Text.ASCIIEncoding.ASCII.GetBytes(KEY_64);
            byte[] byIV = System.Text.ASCIIEncoding.ASCII.GetBytes(IV_64);
            byte[] inputByteArray;
            // Only Base64 parsing is guarded: malformed text gives null, while a decryption
            // failure such as bad padding still throws from ReadToEnd.
            try
            {
                inputByteArray = Convert.FromBase64String(data);
            }
            catch
            {
                return null;
            }

            // DES defaults to CBC mode with PKCS7 padding, the same as in TcpEncode, so text
            // encrypted there decrypts here with the same key and IV.
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            MemoryStream ms = new MemoryStream(inputByteArray);
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(byKey, byIV), CryptoStreamMode.Read);
            // StreamReader decodes UTF-8 by default, which is the encoding StreamWriter uses in
            // TcpEncode.
            StreamReader sr = new StreamReader(cs);
            return sr.ReadToEnd();
        }

        /// <summary>
        /// DESC 加密
        /// TCP的加密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static String TcpEncode(string data)
        {
            byte[] byKey = System.Text.ASCIIEncoding.ASCII.GetBytes(KEY_64);
            byte[] byIV = System.Text.ASCIIEncoding.ASCII.GetBytes(IV_64);

            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            int i = des.KeySize;
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(byKey, byIV), CryptoStreamMode.Write);


            StreamWriter sw = new StreamWriter(cs);

            sw.Write(data);
            sw.Flush();
            // The writer flush must come first so that every character reaches the cipher before
            // the padded final block is written.
            cs.FlushFinalBlock();
            sw.Flush();
            // GetBuffer returns the stream's internal array, which can be longer than the data
            // written, so only the first ms.Length bytes are encoded.
            return Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);
        }

        /// <summary>
        /// kdpay 的加密，用于发送请求时
        /// </summary>
        /// <param name="kdKey"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static string KdPayEncrypt(string kdKey, System.Collections.Generic.Dictionary<string, object> param)
        {
            string data = JsonConvert.SerializeObject(param);
            if (String.IsNullOrEmpty(data))
            {
                return null;
            }

            var bytes = System.Text.Encoding.UTF8.GetBytes(data);
            RijndaelManaged rMa = null;
            try
            {
                // RijndaelManaged keeps its default 128-bit block size. Setting Key throws when
                // the UTF-8 key is not 16, 24 or 32 bytes, and that failure is rethrown as a
                // general Exception with a readable message.
                rMa = new RijndaelManaged()
                {
                    Key = System.Text.Encoding.UTF8.GetBytes(kdKey),
                    Mode = CipherMode.ECB,
                    Padding = PaddingMode.PKCS7
                };
            }
            catch (Exception)
            {
                throw new Exception("加密失败，支付Key可能有误");
            }
            ICryptoTransform cTransform = rMa.CreateEncryptor();
            var chTextBytes = cTransform.TransformFinalBlock(bytes, 0, bytes.Length);
            var s64 = Convert.ToBase64String(chTextBytes, 0, chTextBytes.Length);
            // Base64 can contain '+', '/' and '=', so the text is URL-encoded. For example, 20
            // JSON bytes pad to 32 cipher bytes and 44 Base64 characters before encoding.
            return HttpUtility.UrlEncode(s64);
        }


        /// <summary>
        /// kdpay 收到请求的解密
        /// </summary>
        /// <param name="kdKey"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string KdPayRequestDecrypt(string kdKey, string data)
        {
            if (String.IsNullOrEmpty(data))
            {
                return null;
            }

            // data must be plain Base64 that is already URL-decoded; a '%' left from URL encoding
            // is not a Base64 character and makes this throw. Key and padding errors are not
            // caught here.
            var bytes = Convert.FromBase64String(data);
            RijndaelManaged rMa = new RijndaelManaged()
            {
                Key = System.Text.Encoding.UTF8.GetBytes(kdKey),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };
            ICryptoTransform cTransform = rMa.CreateDecryptor();
            var chBytes = cTransform.TransformFinalBlock(bytes, 0, bytes.Length);
            return System.Text.Encoding.UTF8.GetString(chBytes);
        }
    }
}
