// Stand-in for the host platform: the base of report form plug-ins.
using System;
using Kingdee.BOS.Core.DynamicForm.PlugIn;

namespace Kingdee.BOS.Core.Report.PlugIn
{
    [Serializable]
    public abstract class AbstractSysReportPlugIn : AbstractDynamicFormPlugIn
    {
    }
}
