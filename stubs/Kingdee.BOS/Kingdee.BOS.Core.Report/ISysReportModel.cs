// Stand-in for the host platform: a report form's model: the form model and the report's
// description.
using System;
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Core.Report
{
    public interface ISysReportModel : IDynamicFormModel
    {
        ReportProperty ReportProperty { get; }
    }
}
