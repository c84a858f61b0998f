// Stand-in for the host platform: raised when a write-back has ended.
using System;

namespace Kingdee.BOS.Core.BusinessFlow.PlugIn.Args
{
    public class FinishWriteBackEventArgs : EventArgs
    {
    }
}
