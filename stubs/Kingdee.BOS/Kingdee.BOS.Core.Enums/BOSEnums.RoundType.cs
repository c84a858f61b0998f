// Stand-in for the host platform: how a value is rounded to its digits.
using System;

namespace Kingdee.BOS.Core.Enums
{
    public partial class BOSEnums
    {
        public enum Enu_RoundType
        {
            /// <summary>Half away from zero.</summary>
            Common = 1,
            /// <summary>Half away from zero, the Chinese rule.</summary>
            RoundType_CN = 2,
            /// <summary>Half away from zero (a material unit's rounding "1").</summary>
            Round = 1,
            /// <summary>Any remainder rounds away from zero (a material unit's rounding "2").</summary>
            Up = 2,
            /// <summary>Any remainder is dropped (a material unit's rounding "3").</summary>
            roundDown = 3
        }
    }
}
