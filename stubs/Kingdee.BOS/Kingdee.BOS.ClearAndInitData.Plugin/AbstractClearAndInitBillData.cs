// Stand-in for the host platform: the base of a bill's data clear plug-in, which the host's data
// clear and reset raises for the bills of the chosen organisations up to the cutoff date.
using Kingdee.BOS.ClearAndInitData.Plugin.Args;

namespace Kingdee.BOS.ClearAndInitData.Plugin
{
    public abstract class AbstractClearAndInitBillData
    {
        /// <summary>The cutoff date: bills up to and including it are cleared.</summary>
        public System.DateTime DeadLine { get; set; }

        public virtual void EndClearAndInitData(Context ctx, ClearAndInitArgs clearAndInitArgs) { }
    }
}
