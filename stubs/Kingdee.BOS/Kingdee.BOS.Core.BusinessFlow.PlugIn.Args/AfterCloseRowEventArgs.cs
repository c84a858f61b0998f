// Stand-in for the host platform: raised after a source row was closed by the write-back.
using System;

namespace Kingdee.BOS.Core.BusinessFlow.PlugIn.Args
{
    public class AfterCloseRowEventArgs : EventArgs
    {
    }
}
