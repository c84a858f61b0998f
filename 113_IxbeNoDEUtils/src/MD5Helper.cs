/*
 * Produces salted MD5 digests as 32-character uppercase hex. StringEncrypt appends the class's key
 * string to the text, encodes the result as UTF-8 and hashes it through ByteEncrypt. ByteEncrypt
 * hashes raw bytes as given, with no suffix.
 */
using System;



using System.Text;

using System.Security.Cryptography;



namespace IxbeNo.DE.Utils

{
    /// <summary>

    /// MD5加密

    /// </summary>

    public class MD5Helper

    {

        private static readonly string key = "YOUR_MD5_SALT";



        /// <summary>

        /// MD5加密字符串

        /// </summary>

        /// <param name="encryptString">待加密字符串</param>

        /// <returns></returns>

        public static string StringEncrypt(string encryptString)

        {

            // Null or empty input returns an empty string and does not hash the key on its own.
            if (string.IsNullOrEmpty(encryptString)) { return string.Empty; }



            var bs = Encoding.UTF8.GetBytes(encryptString + key);



            return ByteEncrypt(bs);

        }





        /// <summary>

        /// MD5加密字符串

        /// </summary>

        /// <param name="encryptBytes">待加密字节</param>

        /// <returns></returns>

        public static string ByteEncrypt(byte[] encryptBytes)

        {

            // BitConverter writes dash-separated pairs such as 0A-FF, so removing the dashes
            // leaves two hex digits per byte, and the 16 bytes become 32 characters.
            if (encryptBytes == null) { return string.Empty; }



            //使用了新的MD5工具类，原工具类仅支持ASCII字符串

            MD5 md5 = MD5.Create();



            //格式化为大写的十六进制字符串，注：删除了“-”

            return BitConverter.ToString(md5.ComputeHash(encryptBytes)).Replace("-", "").ToUpper();

        }

    }

}
