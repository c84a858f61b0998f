// Stand-in for the host platform: a report form's model: the form model, the report's description,
// the filter the report was built with, its rows and title lines.
using System;
using System.Data;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Core.Report
{
    public interface ISysReportModel : IDynamicFormModel
    {
        ReportProperty ReportProperty { get; }
        FilterParameter FilterParameter { get; }
        DataTable DataSource { get; }
        ReportTitles ReportTitles { get; }
        ReportTitles GetReportTitles();
    }
}
