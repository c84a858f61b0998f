/*
 * Converts between DateTime and Unix seconds. Local values are converted through the machine's
 * time zone, while Utc and Unspecified values are counted directly from the epoch.
 */
using System;






namespace IxbeNo.DE.Utils

{
    public class TimeHelper

    {

        /// <summary>

        /// 时间转时间戳(秒)

        /// </summary>

        /// <param name="dateTime"></param>

        /// <returns></returns>

        public static long DateTimeToUnixTimestamp(System.DateTime dateTime)

        {

            System.DateTime start = new System.DateTime(1970, 1, 1, 0, 0, 0, dateTime.Kind == DateTimeKind.Local ? DateTimeKind.Utc : dateTime.Kind);

            // Convert.ToInt64 rounds the seconds to the nearest whole number, with ties going to
            // even, so 1.6 s gives 2, while TimestampSeconds truncates the same value to 1.
            return Convert.ToInt64(((dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime) - start).TotalSeconds);

        }



        /// <summary>

        /// 时间戳(秒)转时间

        /// </summary>

        /// <param name="target"></param>

        /// <param name="timestamp"></param>

        /// <returns></returns>

        public static DateTime UnixTimestampToDateTime(System.DateTime target, long timestamp)

        {

            var dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, target.Kind == DateTimeKind.Local ? DateTimeKind.Utc : target.Kind);

            var result = dateTime.AddSeconds(timestamp);

            // target only supplies the Kind: Local turns the UTC result into local time, and any
            // other Kind is kept as it is.
            return target.Kind == DateTimeKind.Local ? result.ToLocalTime() : result;

        }

    }

}
