// Stand-in for the host platform: the interaction flag of an operation's options (run without
// asking the user).
using Kingdee.BOS.Orm;

namespace Kingdee.BOS.Core.Interaction
{
    public static class OperateOptionExt
    {
        public static void SetIgnoreInteractionFlag(OperateOption option, bool ignore)
        {
            option.SetVariableValue("IgnoreInteractionFlag", ignore);
        }
    }
}
