// Stand-in for the host platform: the workflow template service.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Workflow.Models.Template;

namespace Kingdee.BOS.Workflow.Contracts
{
    public interface IWorkflowTemplateService
    {
        List<FindPrcResult> GetPrcListByFormID(string formId, string[] pkValues, Context ctx, OperateOption option);
    }
}
