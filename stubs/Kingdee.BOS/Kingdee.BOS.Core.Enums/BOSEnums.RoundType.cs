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
            RoundType_CN = 2
        }
    }
}
