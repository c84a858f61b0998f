using System;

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
    }
}
