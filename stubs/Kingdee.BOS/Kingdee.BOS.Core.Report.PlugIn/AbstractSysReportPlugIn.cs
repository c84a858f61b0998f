// Stand-in for the host platform: the base of report form plug-ins: the events of a report's grid
// (a cell's text, a row's colours, a double-click on a cell).
using System;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Report.PlugIn.Args;

namespace Kingdee.BOS.Core.Report.PlugIn
{
    [Serializable]
    public abstract class AbstractSysReportPlugIn : AbstractDynamicFormPlugIn
    {
        /// <summary>The report form and its model (the view as a report).</summary>
        public ISysReportView SysReportView { get { return View as ISysReportView; } }
        public ISysReportModel SysReportModel { get { return SysReportView == null ? null : SysReportView.Model; } }

        public virtual void ReportInitialize(ReportInitializeEventArgs e) { }
        public virtual void FormatCellValue(FormatCellValueArgs args) { }
        public virtual void OnFormatRowConditions(ReportFormatConditionArgs args) { }
        public virtual void CellDbClick(CellEventArgs e) { }
    }
}
