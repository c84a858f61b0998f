// Stand-in for the host platform: rounding a value to a field's digits.
using System;
using Kingdee.BOS.Core.Enums;

namespace Kingdee.BOS.Core.Util
{
    public static class FieldFormatterUtil
    {
        public static decimal MathRound(decimal value, BOSEnums.Enu_RoundType roundType, int digits)
        {
            return Math.Round(value, digits, MidpointRounding.AwayFromZero);
        }
    }
}
