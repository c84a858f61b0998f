// Stand-in for the host platform: raised before a write-back rule runs.
using System;

namespace Kingdee.BOS.Core.BusinessFlow.PlugIn.Args
{
    public class BeforeWriteBackEventArgs : EventArgs
    {
        public WriteBackRuleElement Rule { get; set; }
    }
}
