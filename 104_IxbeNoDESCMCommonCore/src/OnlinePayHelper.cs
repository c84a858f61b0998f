/*
 * Classifies pay types as online or not, and builds serial numbers for third-party payment and
 * refund trades. Both serial number methods join a 14-digit local timestamp, a four-letter random
 * string from GenPrefix and the caller's type suffix. Two numbers made in the same second
 * therefore differ only by those letters.
 */
using IxbeNo.DE.SCM.Common.BusinessEntity;
using System;
using System.Security.Cryptography;

namespace IxbeNo.DE.SCM.Common.Core
{
    public static class OnlinePayHelper
    {
        public static bool IsOnlinePay(PayType payType)
        {
            if (payType == PayType.WXMiniProgram || payType == PayType.WXPublic || payType == PayType.AliH5 ||
                payType == PayType.AliPagePay || payType == PayType.WXH5)
            {
                return true;
            }

            return false;
        }

        public static bool IsOnlinePay(string payType)
        {
            if (string.IsNullOrWhiteSpace(payType))
            {
                return false;
            }

            // A non-numeric string makes Convert.ToInt32 throw. A number outside the listed enum
            // values still casts and returns false.
            var pt = (PayType)(Convert.ToInt32(payType));
            return IsOnlinePay(pt);
        }

        /// <summary>
        /// 生成第三方平台交易号
        /// </summary>
        /// <param name="type">业务类型</param>
        /// <returns></returns>
        public static string GetPaySerialNo(string type = "")
        {
            string now = DateTime.Now.ToString("yyyyMMddHHmmss");
            return string.Format("{0}{1}{2}", now, GenPrefix(OutOrderIdPrefixLen), type);
        }

        public static string GetRefundSerialNo(string type = "")
        {
            string now = DateTime.Now.ToString("yyyyMMddHHmmss");
            return string.Format("{0}{1}{2}", now, GenPrefix(OutOrderIdPrefixLen), type);
        }

        private static int OutOrderIdPrefixLen = 4;

        private static string GenPrefix(int length)
        {
            byte[] randomBytes = new byte[4];
            new RNGCryptoServiceProvider().GetBytes(randomBytes);
            // Four bytes from the cryptographic generator seed Random, so instances created in the
            // same tick don't share a sequence.
            Random random = new Random(BitConverter.ToInt32(randomBytes, 0));
            const string allChar = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string outStr = null;
            // Appends one letter per pass, and OutOrderIdPrefixLen sets four passes.
            for (int i = 0; i < length; i++)
            {
                outStr += allChar.Substring(random.Next(0, allChar.Length - 1), 1);
            }

            return outStr;
        }
    }
}
