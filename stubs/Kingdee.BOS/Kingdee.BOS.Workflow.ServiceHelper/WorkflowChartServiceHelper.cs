// Stand-in for the host platform: the workflow chart service. The stand-in host runs no workflow, so
// no bill has a process instance.
using System;

namespace Kingdee.BOS.Workflow.ServiceHelper
{
    public static class WorkflowChartServiceHelper
    {
        /// <summary>The bill's process instance id; null when it has none.</summary>
        public static string GetProcInstIdByBillInst(Context ctx, string formId, string billId)
        {
            return null;
        }
    }
}
