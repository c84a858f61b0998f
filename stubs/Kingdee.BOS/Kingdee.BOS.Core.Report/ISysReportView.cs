// Stand-in for the host platform: a report form as its plug-ins see it: the rows they may act on and
// the report model.
using System;
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Core.Report
{
    public interface ISysReportView : IDynamicFormView
    {
        ReportSelectedRowCollection CanDealWithRows { get; }
        new ISysReportModel Model { get; }
    }
}
