// Stand-in for the host platform: the rows chosen in a report.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.Report
{
    [Serializable]
    public class ReportSelectedRowCollection : List<ReportSelectedRow>
    {
    }
}
