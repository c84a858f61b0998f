// Stand-in for the host platform: raised before the host follows a bill's business flow.
using System;

namespace Kingdee.BOS.Core.BusinessFlow.PlugIn.Args
{
    public class BeforeTrackBusinessFlowEventArgs : EventArgs
    {
    }
}
