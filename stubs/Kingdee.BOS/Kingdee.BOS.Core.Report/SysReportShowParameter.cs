// Stand-in for the host platform: what a plug-in asks the host to show when it opens a report.
using System;
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Core.Report
{
    [Serializable]
    public class SysReportShowParameter : DynamicFormShowParameter
    {
        public bool IsShowFilter { get; set; } = true;
        public bool IsConnDetail { get; set; }
        /// <summary>The filter the report opens with.</summary>
        public ReportFilterParameter ReportFilterParameter { get; set; } = new ReportFilterParameter();
    }
}
