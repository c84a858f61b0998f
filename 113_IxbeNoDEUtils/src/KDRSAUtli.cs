/*
 * RSA helpers built on RSACryptoServiceProvider, with keys passed as XML strings. They build a
 * public-key XML from a Base64 modulus and exponent, encrypt with PKCS#1 v1.5 padding either as
 * one block or in chunks, and decrypt in blocks with the private key. They also make and verify
 * MD5-based PKCS#1 signatures and generate new key pairs. Encrypt and Decrypt are a matching pair:
 * Encrypt cuts the encoded text into chunks that fit one RSA block and joins the encrypted blocks,
 * and Decrypt splits the joined bytes again at the key's block size. Sign and VerifySign both hash
 * through GetHash, so both sides hash the same bytes.
 */
using System;


using System.Linq;

using System.Text;

using System.Security.Cryptography;

using System.IO;



namespace IxbeNo.DE.Utils

{
    /// <summary>

    /// RSA取钥测试类

    /// </summary>

    public class KDRSAUtli

    {

        /// <summary>
        /// Builds XML that FromXmlString accepts, with modulus and exponent as Base64 text; the
        /// result is a public key only, usable with RSAEncrypt, Encrypt or VerifySign.
        /// </summary>
        public static string CreateKey(string modulus, string publicExponent)

        {

            //钥指数一般为"AQAB"

            string strKeyValue = string.Format("<RSAKeyValue><Modulus>{0}</Modulus><Exponent>{1}</Exponent></RSAKeyValue>", modulus, publicExponent);

            return strKeyValue;

        }

        #region RSA加密及公私钥加解密



        #region 公钥加密

        /// <summary>

        /// 公钥加密

        /// </summary>

        /// <param name="plainTextBArray"></param>

        /// <param name="publicKey"></param>

        /// <returns></returns>

        public static byte[] RSAEncrypt(byte[] plainTextBArray, string publicKey)

        {

            byte[] result;



            // Each call makes a new provider, and FromXmlString replaces its key with the one
            // given.
            var publicRsa = new RSACryptoServiceProvider();



            publicRsa.FromXmlString(publicKey);



            // With false, PKCS#1 v1.5 padding is used, so the input may be at most KeySize/8 - 11
            // bytes (117 for a 1024-bit key) or Encrypt throws; longer data needs the chunked
            // Encrypt below.
            result = publicRsa.Encrypt(plainTextBArray, false);



            return result;

        }

        #endregion



        #region 公钥分段加密

        /// <summary>

        /// 公钥加密

        /// </summary>

        /// <param name="encryptString">待加密的字符串</param>

        /// <param name="xmlPublicKey">公钥</param>

        /// <param name="encoding">字符编码，如果不传默认值为UTF8</param>

        /// <returns>加密后的Base64字符串</returns>

        public static string Encrypt(string encryptString, string xmlPublicKey, Encoding encoding = null)

        {

            if (encoding == null)

                encoding = Encoding.UTF8;



            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();



            /* loads the key information from the XML encoded key provided */

            rsa.FromXmlString(xmlPublicKey);



            byte[] result;

            byte[] byteArray = encoding.GetBytes(encryptString);



            // PKCS#1 v1.5 padding takes 11 bytes of every block, so a 1024-bit key carries 128 -
            // 11 = 117 plaintext bytes per block and a 2048-bit key carries 245.
            int maxLength = rsa.KeySize / 8 - 11;



            byte[] buffer = new byte[maxLength];



            using (MemoryStream sourceStream = new MemoryStream(byteArray))

            using (MemoryStream targetStream = new MemoryStream())

            {

                // Example: 300 bytes under a 1024-bit key are read as 117, 117 and 66 bytes; each
                // is encrypted to a full 128-byte block, which gives 384 bytes before Base64.
                int readLength = sourceStream.Read(buffer, 0, maxLength);



                while (readLength > 0)

                {

                    // A new array of exactly readLength bytes is needed because the last read may
                    // fill only part of buffer, and bytes left over from the previous read must
                    // not be encrypted.
                    byte[] toEncrypt = new byte[readLength];

                    Array.Copy(buffer, 0, toEncrypt, 0, readLength);

                    byte[] encrypted = rsa.Encrypt(toEncrypt, false);



                    targetStream.Write(encrypted, 0, encrypted.Length);



                    readLength = sourceStream.Read(buffer, 0, maxLength);

                }



                sourceStream.Close();



                result = targetStream.ToArray();



                // Every block is KeySize/8 bytes long, which is what lets Decrypt split the joined
                // bytes without separators.
                return Convert.ToBase64String(result);

            }

        }

        #endregion



        #region 私钥解密

        /// <summary>

        /// 私钥解密

        /// 注:解密数据与加密数据长短有关

        /// </summary>

        /// <param name="decryptString">待解密的字符串</param>

        /// <param name="xmlPrivateKey">私钥</param>

        /// <param name="encoding">字符编码，如果不传默认值为UTF8</param>

        /// <returns>解密后字符串</returns>

        public static string Decrypt(string decryptString, string xmlPrivateKey, Encoding encoding = null)

        {

            if (encoding == null)

                encoding = Encoding.UTF8;



            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();

            byte[] encryptedByteArray = Convert.FromBase64String(decryptString);



            // The XML must include the private parameters, as in RSAKey()[0]; with a public-only
            // key, rsa.Decrypt throws.
            rsa.FromXmlString(xmlPrivateKey);



            // Ciphertext blocks are a full KeySize/8 bytes, 128 for a 1024-bit key, so the input
            // must be a whole number of blocks or the short last block makes Decrypt throw.
            int maxLength = rsa.KeySize / 8;



            byte[] buffer = new byte[maxLength];



            using (MemoryStream sourceStream = new MemoryStream(encryptedByteArray))

            using (MemoryStream targetStream = new MemoryStream())

            {

                int readLength = sourceStream.Read(buffer, 0, maxLength);



                while (readLength > 0)

                {

                    byte[] toDecrypt = new byte[readLength];

                    Array.Copy(buffer, 0, toDecrypt, 0, readLength);

                    byte[] encrypted = rsa.Decrypt(toDecrypt, false);



                    targetStream.Write(encrypted, 0, encrypted.Length);



                    readLength = sourceStream.Read(buffer, 0, maxLength);

                }



                sourceStream.Close();



                byte[] result = targetStream.ToArray();

                // Decoding runs once on the joined bytes, because decoding block by block could
                // split a multi-byte UTF-8 character across two chunks.
                return encoding.GetString(result);

            }

        }

        #endregion

        #region 私钥加密

        /// <summary>

        /// 私钥加密

        /// </summary>

        /// <param name="content"></param>

        /// <param name="xmlPrivateKey"></param>

        /// <param name="encoding"></param>

        /// <returns></returns>

        public static string Sign(string content, string xmlPrivateKey, Encoding encoding = null)

        {

            // When encoding is null, GetHash falls back to UTF-8, so the text is hashed as UTF-8.
            try

            {



                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();

                rsa.FromXmlString(xmlPrivateKey);

                RSAPKCS1SignatureFormatter rsaFormatter = new RSAPKCS1SignatureFormatter(rsa);

                //设置签名的算法为MD5  

                rsaFormatter.SetHashAlgorithm("MD5");

                //执行签名  

                byte[] data = GetHash(content, encoding);

                // CreateSignature takes the MD5 digest, not the raw text, which is why GetHash
                // runs first; the KeySize/8-byte signature is returned as Base64.
                byte[] sign = rsaFormatter.CreateSignature(data);

                return Convert.ToBase64String(sign);

            }

            catch (Exception ex)

            {

                throw ex;

            }



        }

        #endregion

        #endregion RSA加密及公私钥加解密



        #region 数字签名



        /// <summary>

        /// 公钥校验：  验证签名

        /// </summary>

        /// <param name="encoding">编码。若为Null则使用UTF8</param>

        /// <param name="PublicKey">  公钥</param>

        /// <param name="content">  签名前的原始数据 </param>

        /// <param name="signData">  签名之后的数据 </param>

        /// <returns></returns>



        public static bool VerifySign(String publicKey, String content, String signData, Encoding encoding = null)

        {

            try

            {

                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();

                rsa.FromXmlString(publicKey);

                RSAPKCS1SignatureDeformatter rsaDeformatter = new RSAPKCS1SignatureDeformatter(rsa);

                //指定解密的时候HASH算法为MD5   

                rsaDeformatter.SetHashAlgorithm("MD5");



                // The text must be hashed with the same GetHash and encoding as in Sign, because
                // another encoding changes the digest of non-ASCII text and verification fails.
                byte[] data = GetHash(content, encoding);

                // Bad Base64, a malformed key or any other exception is caught below and reported
                // as false, the same result as a signature that does not match.
                byte[] rgbSignature = Convert.FromBase64String(signData);



                return rsaDeformatter.VerifySignature(data, rgbSignature);

            }

            catch

            {

                return false;

            }

        }



        #endregion



        #region 摘要及XML格式公私钥对



        /// <summary>  

        ///

        ///  获取文本HASH摘要值  

        ///  

        /// </summary>

        /// <param name="strSource">待获取Hash的文本</param>

        /// <param name="encoding">编码。若为Null则使用UTF8</param>

        /// <returns>获得的Hash值</returns>

        public static byte[] GetHash(string strSource, Encoding encoding = null)

        {

            if (encoding == null)

                encoding = Encoding.UTF8;



            byte[] bytesIn = encoding.GetBytes(strSource);

            // MD5 gives a 16-byte digest, which matches the MD5 algorithm set on the signature
            // formatter and deformatter.
            HashAlgorithm Algorithm = HashAlgorithm.Create("MD5");

            return Algorithm.ComputeHash(bytesIn);

        }



        /// <summary>

        /// 获取XML类型的RSA公私钥

        /// </summary>

        /// <returns></returns>

        public static string[] RSAKey()

        {

            // Index 0 holds the full key pair XML, private parameters included, and index 1 holds
            // the public part only; the provider's default key size of 1024 bits is used.
            string[] str = new string[2];



            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();

            str[0] = rsa.ToXmlString(true);          //私钥   

            str[1] = rsa.ToXmlString(false);            //公钥  

            return str;

        }

        #endregion

    }

}
