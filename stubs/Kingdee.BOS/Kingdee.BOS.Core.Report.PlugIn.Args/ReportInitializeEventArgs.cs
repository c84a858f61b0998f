// Stand-in for the host platform: raised when a report form is initialised.
using System;

namespace Kingdee.BOS.Core.Report.PlugIn.Args
{
    public class ReportInitializeEventArgs : EventArgs
    {
    }
}
