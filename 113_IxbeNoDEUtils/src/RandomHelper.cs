/*
 * Gives random numbers and strings from one shared System.Random instance. GetIdentity builds an
 * identifier from the current local time followed by a number of up to five digits taken from the
 * cryptographic generator. The string methods pick each character independently from a fixed set,
 * so characters can repeat within a result.
 */
using System;


using System.Linq;

using System.Text;

using System.Security.Cryptography;



namespace IxbeNo.DE.Utils

{
    /// <summary>

    /// 随机数

    /// </summary>

    public class RandomHelper

    {

        /// <summary>

        /// 随机类

        /// </summary>

        static Random _random = new Random();



        /// <summary>

        /// 随机数字

        /// </summary>

        static string RandomNumString = "0123456789";



        /// <summary>

        /// 随机字符串

        /// </summary>

        static string RandomString = "0123456789ABCDEFGHIJKMLNOPQRSTUVWXYZ";



        #region 随机函数



        /// <summary>

        /// 

        /// </summary>

        /// <param name="minNum"></param>

        /// <param name="maxNum"></param>

        /// <returns></returns>

        public static int GetRandomInt(int minNum, int maxNum)

        {

            // minNum is included and maxNum is excluded, so GetRandomInt(1, 7) gives 1 to 6; a
            // minNum greater than maxNum throws.
            return _random.Next(minNum, maxNum);

        }



        /// <summary>

        /// 

        /// </summary>

        /// <param name="maxNum"></param>

        /// <returns></returns>

        public static int GetRandomInt(int maxNum)

        {

            // Gives 0 to maxNum - 1; a maxNum of 0 returns 0, and a negative maxNum throws.
            return _random.Next(maxNum);

        }



        /// <summary>

        /// 

        /// </summary>

        /// <returns></returns>

        public static double GetRandomDouble()

        {

            // The result lies from 0.0 inclusive to 1.0 exclusive.
            return _random.NextDouble();

        }



        /// <summary>

        ///

        /// 随机位数字

        /// </summary>

        /// <param name="length">数字长度</param>

        /// <returns></returns>

        public static string GetRandomNumStr(int length)

        {

            // A length of zero or less gives an empty string, and leading zeros are kept, so
            // length 4 can give "0071".
            if (length <= 0) return string.Empty;



            StringBuilder result = new StringBuilder();



            for (int i = 0; i < length; i++)

                result.Append(RandomNumString[_random.Next(RandomNumString.Length)]);



            return result.ToString();

        }



        /// <summary>

        /// 随机字符串

        /// </summary>

        /// <param name="length"></param>

        /// <returns></returns>

        public static string GetRandomStr(int length)

        {

            // A length of zero or less gives an empty string.
            if (length <= 0) return string.Empty;



            StringBuilder result = new StringBuilder();



            // Each character comes from a set of 36 digits and uppercase letters, so a length of 8
            // has 36^8 possible results.
            for (int i = 0; i < length; i++)

                result.Append(RandomString[_random.Next(RandomString.Length)]);



            return result.ToString();

        }





        /// <summary>

        ///

        /// 时间+随机数

        /// </summary>

        /// <returns></returns>

        public static string GetIdentity()

        {

            // 15 time characters (two-digit year down to milliseconds) followed by NextRandom(5),
            // which is not zero-padded, so the length varies: a random part of 42 gives 17
            // characters.
            return DateTime.Now.ToString("yyMMddHHmmssfff") + NextRandom(5);

        }



        /// <summary>

        /// 

        /// </summary>

        /// <param name="num">随机长度</param>

        /// <returns></returns>

        public static int NextRandom(int num)

        {

            //10的次方

            var p = Convert.ToInt32(Math.Pow(10, (int)num));

            // num must be 9 or less, since 10^10 does not fit in an Int32 and Convert.ToInt32
            // throws. The four random bytes form a signed Int32, and % keeps the sign of the
            // dividend, so Math.Abs is needed: -123456789 % 100000 = -56789, which becomes 56789,
            // always within 0 to p - 1.
            byte[] bytes = new byte[4];

            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();

            rng.GetBytes(bytes);//用加密的方法生成随机种子

            return Math.Abs(BitConverter.ToInt32(bytes, 0) % p);

        }

        #endregion

    }

}
