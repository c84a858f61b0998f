// Stand-in for the host platform: raised before the written-back source rows are saved.
using System;

namespace Kingdee.BOS.Core.BusinessFlow.PlugIn.Args
{
    public class BeforeSaveWriteBackDataEventArgs : EventArgs
    {
    }
}
