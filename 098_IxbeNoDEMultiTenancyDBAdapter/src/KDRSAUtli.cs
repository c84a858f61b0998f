/*
 * Provides RSA helpers on RSACryptoServiceProvider using its XML key format: key generation,
 * building a public key from modulus and exponent, PKCS#1 v1.5 encryption and decryption, and
 * MD5-based signing and verification. Encrypt splits the encoded text into chunks that each fit
 * one RSA block, and it joins the ciphertext blocks before converting to Base64. Decrypt reverses
 * this by reading key-sized blocks. RSAKey produces the pair the other methods consume: the
 * private XML for Decrypt and Sign, and the public XML for Encrypt and VerifySign.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace IxbeNo.DE.MultiTenancy.DBAdapter
{
    public class KDRSAUtli
    {
        #region  .NET OpenSSH公私钥加密RSA

        /// <summary>
        /// 由模数和指数创建xml公钥
        /// </summary>
        public static string CreateKey(string modulus, string publicExponent)
        {
            // Values are inserted as given, so modulus and exponent must already be Base64
            // strings, the form FromXmlString parses.
            return string.Format("<RSAKeyValue><Modulus>{0}</Modulus><Exponent>{1}</Exponent></RSAKeyValue>", modulus, publicExponent);
        }

        /// <summary>
        /// RSA加密
        /// </summary>
        /// <param name="plainTextBArray">需要加密的字节</param>
        /// <param name="publicKey">公钥</param>
        /// <returns></returns>
        public static byte[] RSAEncrypt(byte[] plainTextBArray, string publicKey)
        {
            byte[] cipherbytes;
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(publicKey);
            // This is a single call with PKCS#1 v1.5 padding, so the input can be at most the key
            // size in bytes minus 11, and longer input makes Encrypt throw. The chunking
            // Encrypt(string, ...) handles longer data.
            cipherbytes = rsa.Encrypt(plainTextBArray, false);
            return cipherbytes;
        }
        #endregion

        #region 微软RSA加密(C#对应Java OpenSSH公私钥加密)

        /// <summary>
        /// RSA加密
        /// </summary>
        /// <param name="encryptString">加密字符串</param>
        /// <param name="xmlPublicKey">xml公钥</param>
        /// <returns></returns>
        public static string Encrypt(string encryptString, string xmlPublicKey, Encoding encoding = null)
        {
            // A null encoding falls back to UTF-8, as it does in Decrypt and GetHash, so both
            // sides agree when neither passes one.
            if (encoding == null)
            {
                encoding = Encoding.UTF8;
            }

            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(xmlPublicKey);
            byte[] data = encoding.GetBytes(encryptString);

            // PKCS#1 v1.5 padding takes 11 bytes per block. With a 1024-bit key, each 128-byte
            // ciphertext block carries 128 - 11 = 117 plaintext bytes. So 300 input bytes become
            // chunks of 117, 117 and 66, which give 384 ciphertext bytes.
            int keySize = rsa.KeySize / 8;
            int bufferSize = keySize - 11;
            byte[] buffer = new byte[bufferSize];
            using (MemoryStream msInput = new MemoryStream(data))
            {
                using (MemoryStream msOutput = new MemoryStream())
                {
                    int readLen = msInput.Read(buffer, 0, bufferSize);
                    byte[] bufferEncrypt;
                    while (readLen > 0)
                    {
                        // The last read can be shorter than the buffer, so only readLen bytes are
                        // copied. Encrypting the whole buffer would include stale bytes from the
                        // previous chunk.
                        bufferEncrypt = new byte[readLen];
                        Array.Copy(buffer, 0, bufferEncrypt, 0, readLen);
                        var dataToEnc = bufferEncrypt;
                        var encryptedData = rsa.Encrypt(dataToEnc, false);
                        msOutput.Write(encryptedData, 0, encryptedData.Length);
                        readLen = msInput.Read(buffer, 0, bufferSize);
                    }
                    msInput.Close();
                    // Empty input skips the loop and yields an empty Base64 string.
                    byte[] result = msOutput.ToArray();
                    return Convert.ToBase64String(result);
                }
            }
        }

        /// <summary>
        /// RSA解密
        /// </summary>
        /// <param name="decryptString">解密字符串</param>
        /// <param name="xmlPrivateKey">xml私钥</param>
        /// <returns></returns>
        public static string Decrypt(string decryptString, string xmlPrivateKey, Encoding encoding = null)
        {
            if (encoding == null)
            {
                encoding = Encoding.UTF8;
            }

            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            byte[] buffer = Convert.FromBase64String(decryptString);
            rsa.FromXmlString(xmlPrivateKey);
            // Every ciphertext block is exactly keySize bytes, so reading keySize bytes at a time
            // recovers the blocks Encrypt wrote. For example, 384 bytes under a 1024-bit key are
            // three 128-byte blocks. The XML must include the private part, or rsa.Decrypt throws.
            int keySize = rsa.KeySize / 8;
            byte[] bufferResult = new byte[keySize];
            using (MemoryStream msInput = new MemoryStream(buffer))
            {
                using (MemoryStream msOutput = new MemoryStream())
                {
                    int readLen = msInput.Read(bufferResult, 0, keySize);
                    byte[] bufferDecrypt;
                    while (readLen > 0)
                    {
                        bufferDecrypt = new byte[readLen];
                        Array.Copy(bufferResult, 0, bufferDecrypt, 0, readLen);
                        var resultData = rsa.Decrypt(bufferDecrypt, false);
                        msOutput.Write(resultData, 0, resultData.Length);
                        readLen = msInput.Read(bufferResult, 0, keySize);
                    }
                    msInput.Close();
                    byte[] result = msOutput.ToArray();
                    // Decoding happens only after all blocks are joined, so a multi-byte character
                    // that Encrypt split across two chunks comes back whole.
                    return encoding.GetString(result);
                }
            }
        }


        /// <summary>
        /// RSA签名
        /// </summary>
        /// <param name="content">签名内容</param>
        /// <param name="xmlPrivateKey">xml私钥</param>
        /// <returns></returns>
        public static string Sign(string content, string xmlPrivateKey, Encoding encoding = null)
        {
            try
            {
                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                rsa.FromXmlString(xmlPrivateKey);
                // The digest from GetHash is signed with PKCS#1 v1.5. The algorithm set here must
                // match the digest that is passed in, and VerifySign sets the same one.
                var formatter = new RSAPKCS1SignatureFormatter(rsa);
                formatter.SetHashAlgorithm("MD5");
                byte[] data = GetHash(content, encoding);
                byte[] buffer = formatter.CreateSignature(data);
                return Convert.ToBase64String(buffer);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// RSA签名验证
        /// </summary>
        /// <param name="publicKey">xml公钥</param>
        /// <param name="content">待验签数据，注意没有验签的key</param>
        /// <param name="signData">签名数据</param>
        /// <returns></returns>
        public static bool VerifySign(string publicKey, string content, string signData, Encoding encoding = null)
        {
            try
            {
                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                rsa.FromXmlString(publicKey);
                var deformatter = new RSAPKCS1SignatureDeformatter(rsa);
                deformatter.SetHashAlgorithm("MD5");
                // Content and encoding must match what Sign hashed, or the digests differ and
                // verification fails.
                byte[] data = GetHash(content, encoding);
                byte[] buffer = Convert.FromBase64String(signData);
                return deformatter.VerifySignature(data, buffer);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>  
        /// 获取字符串的哈希散列  
        /// </summary>  
        /// <param name="strSource">原字符串</param>  
        /// <returns></returns>  
        public static byte[] GetHash(string strSource, Encoding encoding = null)
        {
            if (encoding == null)
            {
                encoding = Encoding.UTF8;
            }

            byte[] bytesIn = encoding.GetBytes(strSource);
            // MD5 gives a 16-byte digest, and the same text and encoding always give the same
            // bytes, which Sign and VerifySign rely on.
            HashAlgorithm ha = HashAlgorithm.Create("MD5");
            return ha.ComputeHash(bytesIn);
        }

        /// <summary>
        /// 创建RSA公钥和私钥
        /// </summary>
        public static string[] RSAKey()
        {
            // Each call creates a fresh key pair of the provider's default size. Index 0 holds the
            // private XML, which also contains the public values, and index 1 holds only the
            // modulus and exponent.
            var result = new string[2];
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            result[0] = rsa.ToXmlString(true);
            result[1] = rsa.ToXmlString(false);
            return result;
        }
        #endregion

    }
}
