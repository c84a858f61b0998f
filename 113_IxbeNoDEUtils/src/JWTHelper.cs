/*
 * Creates and reads HS256-signed JWTs with the jose-jwt library, using one HMAC key held in static
 * fields for both directions. Decode returns the payload as JSON text. When checking the signature
 * or parsing fails, it logs the error and returns an empty string. Decode<T> builds on Decode and
 * deserializes the payload through JSONHelper.
 */
using System;



using System.Text;

using Jose;



namespace IxbeNo.DE.Utils

{
    /// <summary>

    /// JWT 编码工具类

    /// https://github.com/dvsekhvalnov/jose-jwt

    /// 该类在平台K3.DE.Utils层中

    /// </summary>

    public class JWTHelper

    {

        private static string key = "YOUR_JWT_SECRET";



        /// <summary>
        /// The UTF-8 bytes of key, computed once when the type is initialized; Encode and Decode
        /// both use this array, so a token only verifies against the same key text.
        /// </summary>
        private static byte[] secretKey = Encoding.UTF8.GetBytes(key);



        #region 403改造

        /// <summary>

        /// 使用jose-jwt编码

        /// https://github.com/dvsekhvalnov/jose-jwt

        /// </summary>

        /// <param name="payload"></param>

        /// <returns></returns>

        public static string Encode(object payload)

        {

            //编码

            string token = Jose.JWT.Encode(payload, secretKey, JwsAlgorithm.HS256);



            // jose-jwt serializes payload to JSON and signs it; no expiry or other claim is added
            // here, so a lifetime has to be part of the payload.
            return token;

        }



        /// <summary>

        /// 使用jose-jwt解密

        /// https://github.com/dvsekhvalnov/jose-jwt

        /// </summary>

        /// <param name="token"></param>

        /// <returns></returns>

        public static string Decode(string token)

        {

            try

            {

                // Jose.JWT.Decode checks the signature with secretKey and throws on a mismatch or
                // malformed token, which the catch turns into an empty string after logging.
                var payload = Jose.JWT.Decode(token, secretKey);



                return payload;

            }

            catch (Exception ex)

            {

                LogHelper.WriteErrorEx("JWTHelper", ex);



                return string.Empty;

            }

        }



        /// <summary>

        /// 将加密的字符串解密并反序列化为T对象

        /// </summary>

        /// <typeparam name="T">指定的对象</typeparam>

        /// <param name="token"></param>

        /// <returns></returns>

        public static T Decode<T>(string token)

        {

            string decodeStr = Decode(token);



            // An empty string stands for a failed decode, so a bad token yields default(T), which
            // is null for a class.
            if (string.IsNullOrEmpty(decodeStr)) { return default(T); }



            return JSONHelper.DeserializeObject<T>(decodeStr);

        }

        #endregion

    }

}
