// Stand-in for the host platform: raised after the written-back source rows were saved.
using System;

namespace Kingdee.BOS.Core.BusinessFlow.PlugIn.Args
{
    public class AfterSaveWriteBackDataEventArgs : EventArgs
    {
    }
}
