// Stand-in for the host platform: rounding a value to a field's digits.
using System;
using Kingdee.BOS.Core.Enums;

namespace Kingdee.BOS.Core.Util
{
    public static class FieldFormatterUtil
    {
        public static decimal MathRound(decimal value, BOSEnums.Enu_RoundType roundType, int digits)
        {
            decimal scale = (decimal)Math.Pow(10, digits);
            switch (roundType)
            {
                case BOSEnums.Enu_RoundType.Up:
                    return (value < 0 ? Math.Floor(value * scale) : Math.Ceiling(value * scale)) / scale;
                case BOSEnums.Enu_RoundType.roundDown:
                    return Math.Truncate(value * scale) / scale;
                default:
                    return Math.Round(value, digits, MidpointRounding.AwayFromZero);
            }
        }
    }
}
