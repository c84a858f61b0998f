/*
 * Extension helpers for decimals and DateTime. The decimal helpers divide and round half away from
 * zero, and they treat a zero divisor as no division at all. The DateTime helpers count time from
 * the Unix epoch.
 */
using System;






namespace IxbeNo.DE.Utils

{
    /// <summary>

    /// 扩展方法

    /// </summary>

    public static class ExtendMethod

    {

        /// <summary>
        /// Example: 10m.RoundDiv(3m, 2) gives 3.33, and 2.5m.RoundDiv(0, 0) rounds d itself, giving
        /// 3.
        /// </summary>
        public static decimal RoundDiv(this decimal d, decimal divisor, int decimals)

        {

            if (divisor == 0)

                return Math.Round(d, decimals, MidpointRounding.AwayFromZero);

            else

                return Math.Round(d / divisor, decimals, MidpointRounding.AwayFromZero);

        }

        /// <summary>
        /// Rounds the quotient to a whole number half away from zero, but a result of 0 is replaced
        /// by the ceiling, so small positive values become 1. For example, 0.3 rounds to 0 and then
        /// takes the ceiling 1, 1.4 gives 1 directly, and -0.3 stays 0 because its ceiling is 0.
        /// </summary>
        public static decimal RoundCeiling(this decimal d, decimal divisor)

        {

            decimal result;

            //只入整数的逻辑修改

            if (divisor == 0)

            {

                result = Math.Round(d, MidpointRounding.AwayFromZero);

            }

            else

            {

                result = Math.Round(d / divisor, MidpointRounding.AwayFromZero);

            }



            if (result == 0)

            {

                if (divisor == 0)

                {

                    result = Math.Ceiling(d);

                }

                else

                {

                    result = Math.Ceiling(d / divisor);

                }

            }

            return result;

        }



        /// <summary>
        /// Local times are converted to UTC first, while Utc and Unspecified values are taken as
        /// UTC already; the long cast truncates the milliseconds toward zero.
        /// </summary>
        public static long TimestampMilliseconds(this DateTime time)

        {

            return (long)((time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;



        }

        /// <summary>
        /// Works like TimestampMilliseconds but in whole seconds, and the cast truncates, so 1.9 s
        /// after the epoch gives 1.
        /// </summary>
        public static long TimestampSeconds(this DateTime time)

        {

            return (long)((time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;



        }

    }

}
