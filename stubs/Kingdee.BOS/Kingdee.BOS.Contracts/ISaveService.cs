// Stand-in for the host platform: the bill save service.
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Contracts
{
    public interface ISaveService : IOperationService
    {
        IOperationResult Save(Context ctx, BusinessInfo info, DynamicObject[] dataObjects, OperateOption option = null, string operationNumber = "");
        DynamicObject[] Save(Context ctx, DynamicObject[] dataObjects, OperateOption option = null);
    }
}
