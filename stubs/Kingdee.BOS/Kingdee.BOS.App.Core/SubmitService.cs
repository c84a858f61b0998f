// Stand-in for the host platform: the submit service: sets the bills' status to submitted.
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.App.Core
{
    public class SubmitService
    {
        public IOperationResult Submit(Context ctx, BusinessInfo info, object[] pkValues, string operationNumber, OperateOption option)
        {
            return BusinessDataServiceHelper.Submit(ctx, info, pkValues, operationNumber, option);
        }
    }
}
