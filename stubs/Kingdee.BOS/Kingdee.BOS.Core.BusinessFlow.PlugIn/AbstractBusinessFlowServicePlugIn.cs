// Stand-in for the host platform: the base of business flow (write-back) service plug-ins. The
// host makes one for a flow's write-back rule; no built plug-in handles one of its events, so it
// holds none.
namespace Kingdee.BOS.Core.BusinessFlow.PlugIn
{
    public abstract class AbstractBusinessFlowServicePlugIn
    {
    }
}
