// Stand-in for the host platform: how the organisations share a kind of base data.
using System;

namespace Kingdee.BOS.Core.Enums
{
    public partial class BOSEnums
    {
        public enum Enu_BaseDataPolicyType
        {
            /// <summary>One set for every organisation.</summary>
            SharedConManage = 1,
            /// <summary>Each organisation uses the data its control policy assigns it.</summary>
            AssignConManage = 2
        }
    }
}
