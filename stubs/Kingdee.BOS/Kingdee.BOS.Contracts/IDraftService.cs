// Stand-in for the host platform: the draft service contract (served by Kingdee.BOS.App.Core.DraftService).
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Contracts
{
    public interface IDraftService
    {
        IOperationResult Draft(Context ctx, BusinessInfo info, DynamicObject[] dataObjects, OperateOption option, string operationNumber);
    }
}
