using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Log;

namespace IxbeNo.DE.Core.CRM
{
    /// <summary>
    /// CRM 公共方法。
    /// </summary>
    public static class CRMCommonHelper
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// 本地时间转 Unix 时间戳（秒）。
        /// </summary>
        public static long LocalDateTimeToUnixTime(DateTime localTime)
        {
            return (long)(localTime.ToUniversalTime() - UnixEpoch).TotalSeconds;
        }
            /// <summary>
        /// 字符串的 MD5（UTF-8，32位小写十六进制）。
        /// </summary>
        public static string GetMD5Hash(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// 手机号格式：1开头的11位数字。
        /// </summary>
        public static bool IsValidPhoneFormat(string phone)
        {
            return !string.IsNullOrEmpty(phone) && Regex.IsMatch(phone, @"^1\d{10}$");
        }

        /// <summary>
        /// 会员卡密码：6位数字。
        /// </summary>
        public static bool IsValidCardPassword(string password)
        {
            return !string.IsNullOrEmpty(password) && Regex.IsMatch(password, @"^\d{6}$");
        }

        /// <summary>
        /// 手机号是否已被其他客户（编码不为 number 的）使用；库中手机号为密文，按其号码段比较。
        /// </summary>
        public static bool IsExistPhoneNumber(Context ctx, string phone, string number = "")
        {
            const string sql = "select count(1) from T_CRM_GUEST where SUBSTRING(FMOBILE, 10, 11) = @FMobile and FNUMBER <> @FNumber";
            return DBUtils.ExecuteScalar<int>(ctx, sql, 0,
                new SqlParam("@FMobile", KDDbType.String, CRMPhoneEncrypt.Encrypt(phone, false)),
                new SqlParam("@FNumber", KDDbType.String, number ?? string.Empty)) > 0;
        }

        /// <summary>
        /// 记一条信息日志。
        /// </summary>
        public static void LogInfoToFile(string title, string content)
        {
            Logger.Info(title, content);
        }
    }
}
