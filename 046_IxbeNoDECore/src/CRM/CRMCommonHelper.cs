/*
 * Stateless CRM helpers: Unix time conversion, MD5 text hashing, phone and card password format
 * checks, and database lookups on the CRM guest, card and network-control tables. Phone lookups
 * compare against ciphertext made by CRMPhoneEncrypt, so they rely on that class's
 * position-by-position mapping. Each query is parameterised and runs through DBUtils with the
 * caller's Context.
 */
using System;
using System.Collections.Generic;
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
        /// <summary>
        /// Held as UTC so that subtracting a UTC time gives the true elapsed seconds.
        /// </summary>
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// 本地时间转 Unix 时间戳（秒）。
        /// </summary>
        public static long LocalDateTimeToUnixTime(DateTime localTime)
        {
            // ToUniversalTime treats an Unspecified kind as local. The cast truncates toward zero,
            // so 1.9 s becomes 1, and times before 1970 give negative values.
            return (long)(localTime.ToUniversalTime() - UnixEpoch).TotalSeconds;
        }
            /// <summary>
        /// 字符串的 MD5（UTF-8，32位小写十六进制）。
        /// </summary>
        public static string GetMD5Hash(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Null is hashed as the empty string, so null and "" give the same digest.
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                // Lowercase "x2" per byte turns the 16 bytes into a 32-character hex string.
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// 手机号格式：1开头的11位数字。
        /// </summary>
        public static bool IsValidPhoneFormat(string phone)
        {
            // Anchored pattern: exactly 11 digits starting with 1; spaces, a plus sign or a
            // country code fail.
            return !string.IsNullOrEmpty(phone) && Regex.IsMatch(phone, @"^1\d{10}$");
        }

        /// <summary>
        /// 会员卡密码：6位数字。
        /// </summary>
        public static bool IsValidCardPassword(string password)
        {
            // Exactly six digits; letters or a seventh digit fail.
            return !string.IsNullOrEmpty(password) && Regex.IsMatch(password, @"^\d{6}$");
        }

        /// <summary>
        /// 手机号是否已被其他客户（编码不为 number 的）使用；库中手机号为密文，按其号码段比较。
        /// </summary>
        public static bool IsExistPhoneNumber(Context ctx, string phone, string number = "")
        {
            // SUBSTRING is 1-based, so it starts right after the 9-character prefix Encrypt adds
            // and takes the 11 body characters. That body depends only on each digit and its
            // position, so an equal body means an equal number.
            const string sql = "select count(1) from T_CRM_GUEST where SUBSTRING(FMOBILE, 10, 11) = @FMobile and FNUMBER <> @FNumber";
            // number excludes the guest being edited. The default "" excludes none, as long as
            // numbers are non-empty.
            return DBUtils.ExecuteScalar<int>(ctx, sql, 0,
                new SqlParam("@FMobile", KDDbType.String, CRMPhoneEncrypt.Encrypt(phone, false)),
                new SqlParam("@FNumber", KDDbType.String, number ?? string.Empty)) > 0;
        }

        /// <summary>
        /// 文本能否读作数字（double）。
        /// </summary>
        public static bool IsNumericFromTryParseDouble(string text)
        {
            double value;
            // Uses the current culture, so the decimal separator follows the server settings.
            return double.TryParse(text, out value);
        }

        /// <summary>
        /// 会员卡是否已有卡务流水（T_CRM_CARDJOURNALACCOUNT 中有该卡的行）。
        /// </summary>
        public static bool HasJournalOccurred(Context ctx, long guestCardId)
        {
            const string sql = "select count(1) from T_CRM_CARDJOURNALACCOUNT where FGUESTCARDID = @FGuestCardId";
            // One journal row is enough to return true.
            return DBUtils.ExecuteScalar<int>(ctx, sql, 0, new SqlParam("@FGuestCardId", KDDbType.Int64, guestCardId)) > 0;
        }

        /// <summary>
        /// 会员卡是否已绑定第三方电子会员（卡上有第三方标识）。
        /// </summary>
        public static bool HasBindThirdPartyCard(Context ctx, long guestCardId)
        {
            const string sql = "select FTHIRDPARTYID from T_CRM_GUESTCARD where FID = @FID";
            // No card row gives a null scalar, so a missing card counts as not bound, just like a
            // blank identifier.
            return !string.IsNullOrWhiteSpace(DBUtils.ExecuteScalar<string>(ctx, sql, null, new SqlParam("@FID", KDDbType.Int64, guestCardId)));
        }

        /// <summary>
        /// 被业务单据锁住的会员卡（网控记录中“锁卡”的单据标识）。
        /// </summary>
        public static List<int> GetLockedCardIds(Context ctx)
        {
            const string sql = "select FINTERID from T_BAS_NETWORKCTRLRECORDS where FDETAILFUNCID = @FDetailFuncId";
            var ids = new List<int>();
            // Rows of every business object that hold a network-control lock with this detail
            // function are returned.
            foreach (var row in DBUtils.ExecuteDynamicObject(ctx, sql, null, null, System.Data.CommandType.Text, new SqlParam("@FDetailFuncId", KDDbType.String, "锁卡")))
            {
                int id;
                // Identifiers that are not 32-bit integers are skipped, and duplicates from
                // several lock rows are kept once.
                if (int.TryParse(Convert.ToString(row["FINTERID"]), out id) && !ids.Contains(id)) ids.Add(id);
            }
            return ids;
        }

        /// <summary>
        /// 用户在组织下的角色是否要求手机号加密显示（角色的 FISPHONEENCRYPT 为 1）。
        /// </summary>
        public static bool IsRolePhoneNeedEncryted(Context ctx, long orgId, long userId)
        {
            // Goes from user-in-org to its role map to the roles; one role with the flag set in
            // that organisation is enough to require masking.
            const string sql = @"select count(1) from t_sec_userorg uo
                inner join t_sec_userrolemap rm on rm.FENTITYID = uo.FENTITYID
                inner join T_SEC_ROLE r on r.FROLEID = rm.FROLEID
                where uo.FUSERID = @FUserId and uo.FORGID = @FOrgId and r.FISPHONEENCRYPT = '1'";
            return DBUtils.ExecuteScalar<int>(ctx, sql, 0,
                new SqlParam("@FUserId", KDDbType.Int64, userId),
                new SqlParam("@FOrgId", KDDbType.Int64, orgId)) > 0;
        }

        /// <summary>
        /// 记一条信息日志。
        /// </summary>
        public static void LogInfoToFile(string title, string content)
        {
            // Passes straight to the platform logger at info level; nothing is written here
            // directly.
            Logger.Info(title, content);
        }
    }
}
