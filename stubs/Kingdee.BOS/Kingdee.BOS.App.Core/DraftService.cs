// Stand-in for the host platform: the draft service: writes each bill's header row as a draft.
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.App.Core
{
    public class DraftService : Kingdee.BOS.Contracts.IDraftService
    {
        public IOperationResult Draft(Context ctx, BusinessInfo info, DynamicObject[] dataObjects, OperateOption option, string operationNumber)
        {
            var result = new OperationResult { IsShowMessage = true, SuccessDataEnity = dataObjects };
            foreach (DynamicObject o in dataObjects) result.OperateResult.AddRange(BusinessDataServiceHelper.Draft(ctx, info, o, option, operationNumber).OperateResult);
            return result;
        }
    }
}
