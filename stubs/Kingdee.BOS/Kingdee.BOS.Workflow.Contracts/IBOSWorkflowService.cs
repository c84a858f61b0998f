// Stand-in for the host platform: the workflow service that submits bills into their workflows.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Workflow.Models.Template;

namespace Kingdee.BOS.Workflow.Contracts
{
    public interface IBOSWorkflowService
    {
        IOperationResult ListSubmit(Context ctx, BusinessInfo info, long procDefId, object[] pkValues, List<FindPrcResult> prcList, OperateOption option);
    }
}
