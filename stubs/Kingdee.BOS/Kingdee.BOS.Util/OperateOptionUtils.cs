// Stand-in for the host platform: flags on an operation's options.
using System;
using Kingdee.BOS.Orm;

namespace Kingdee.BOS.Util
{
    public static class OperateOptionUtils
    {
        public static void SetIgnoreWarning(this OperateOption option, bool ignore)
        {
            option.SetVariableValue("IgnoreWarning", ignore);
        }

        public static void SetNotShowConfirmInfo(this OperateOption option, bool notShow)
        {
            option.SetVariableValue("NotShowConfirmInfo", notShow);
        }

        public static void SetIsThrowValidationInfo(OperateOption option, bool isThrow)
        {
            option.SetVariableValue("IsThrowValidationInfo", isThrow);
        }

        /// <summary>Whether the operation runs on imported data.</summary>
        public static bool GetIsFromImport(OperateOption option)
        {
            return option.GetVariableValue<bool>("IsFromImport");
        }

        public static void SetIgnoreScopeValidateFlag(OperateOption option, bool ignore)
        {
            option.SetVariableValue("IgnoreScopeValidateFlag", ignore);
        }
    }
}
