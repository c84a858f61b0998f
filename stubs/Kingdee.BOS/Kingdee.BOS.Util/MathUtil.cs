// Stand-in for the host platform: rounding of quantities to a unit's precision: half away from
// zero, or up (away from zero) or down (toward zero).
using System;

namespace Kingdee.BOS.Util
{
    public enum RoundMode
    {
        RoundUP = 1,
        RoundDown = 2,
    }

    public static class MathUtil
    {
        public static decimal Round(decimal value, int precision)
        {
            return Math.Round(value, precision, MidpointRounding.AwayFromZero);
        }

        public static decimal Round(decimal value, int precision, RoundMode mode)
        {
            decimal factor = (decimal)Math.Pow(10, precision);
            return mode == RoundMode.RoundUP ? Math.Sign(value) * Math.Ceiling(Math.Abs(value) * factor) / factor
                : Math.Truncate(value * factor) / factor;
        }
    }
}
