// Stand-in for the host platform: flags on an operation's options.
using System;
using Kingdee.BOS.Orm;

namespace Kingdee.BOS.Util
{
    public static class OperateOptionUtils
    {
        public static void SetIgnoreWarning(OperateOption option, bool ignore)
        {
            option.SetVariableValue("IgnoreWarning", ignore);
        }

        public static void SetIgnoreScopeValidateFlag(OperateOption option, bool ignore)
        {
            option.SetVariableValue("IgnoreScopeValidateFlag", ignore);
        }

        public static void SetIsThrowValidationInfo(OperateOption option, bool isThrow)
        {
            option.SetVariableValue("IsThrowValidationInfo", isThrow);
        }

        public static bool GetIsFromImport(OperateOption option)
        {
            bool v;
            return option != null && option.TryGetVariableValue("IsFromImport", out v) && v;
        }
    }
}
