// Stand-in for the host platform: a report form as its plug-ins see it: the rows they may act on,
// the rows of its grid the user selected and the report model.
using System;
using System.Data;
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Core.Report
{
    public interface ISysReportView : IDynamicFormView
    {
        ReportSelectedRowCollection CanDealWithRows { get; }
        new ISysReportModel Model { get; }
        DataRow[] SelectedDataRows { get; }
    }
}
