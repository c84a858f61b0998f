// Stand-in for the host platform: raised before the host makes a link (articulation) row.
using System;

namespace Kingdee.BOS.Core.BusinessFlow.PlugIn.Args
{
    public class BeforeCreateArticulationRowEventArgs : EventArgs
    {
    }
}
