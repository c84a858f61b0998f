// Stand-in for the host platform: the service that submits bills (served by
// Kingdee.BOS.Host.PlatformSubmitService).
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;

namespace Kingdee.BOS.Contracts
{
    public interface ISubmitService
    {
        IOperationResult Submit(Context ctx, BusinessInfo info, object[] pkIds, string operationNumber, OperateOption option);
    }
}
