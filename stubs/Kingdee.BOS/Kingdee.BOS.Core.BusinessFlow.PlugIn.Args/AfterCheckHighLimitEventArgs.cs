// Stand-in for the host platform: raised after the write-back checked a source row's upper limit.
using System;

namespace Kingdee.BOS.Core.BusinessFlow.PlugIn.Args
{
    public class AfterCheckHighLimitEventArgs : EventArgs
    {
    }
}
