// Stand-in for the host platform: raised before a source row is closed by the write-back.
using System;

namespace Kingdee.BOS.Core.BusinessFlow.PlugIn.Args
{
    public class BeforeCloseRowEventArgs : EventArgs
    {
    }
}
