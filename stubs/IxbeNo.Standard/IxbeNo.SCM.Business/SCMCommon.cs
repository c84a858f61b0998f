// Stand-in for the platform maker's standard modules: the supply chain's common bill plug-in checks.
// The date range a stock organisation allows around a bill's creation date is a setting of the
// supply chain module that the stand-in host does not define, so every date is within range.
using System;
using Kingdee.BOS.Core.DynamicForm.PlugIn;

namespace IxbeNo.SCM.Business
{
    public static class SCMCommon
    {
        public static void CheckFDateRange(AbstractDynamicFormPlugIn plugIn, string stockOrgKey, string dateKey, string createDateKey)
        {
        }
    }
}
