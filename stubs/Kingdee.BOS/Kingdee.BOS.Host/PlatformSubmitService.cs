// Stand-in for the host platform: submits bills (their status to B) as BusinessDataServiceHelper.Submit.
using System;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.Host
{
    public class PlatformSubmitService : ISubmitService
    {
        public IOperationResult Submit(Context ctx, BusinessInfo info, object[] pkIds, string operationNumber, OperateOption option)
        {
            return BusinessDataServiceHelper.Submit(ctx, info, pkIds, operationNumber, option);
        }
    }
}
