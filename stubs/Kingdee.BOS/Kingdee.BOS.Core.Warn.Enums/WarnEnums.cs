// Stand-in for the host platform: the early warning framework's enums.
using System;

namespace Kingdee.BOS.Core.Warn.Enums
{
    public class WarnEnums
    {
        /// <summary>How a warning run was started.</summary>
        public enum ExecuteType
        {
            Schedule = 0, Manual = 1
        }

        /// <summary>The ways a warning message is sent (a set).</summary>
        [Flags]
        public enum SendModes
        {
            None = 0, Message = 1, Mail = 2, Sms = 4
        }
    }
}
