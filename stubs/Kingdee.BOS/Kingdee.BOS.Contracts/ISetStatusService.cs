// Stand-in for the host platform: the service that sets bills' status by an operation (audit...).
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;

namespace Kingdee.BOS.Contracts
{
    public interface ISetStatusService
    {
        IOperationResult SetBillStatus(Context ctx, BusinessInfo info, List<KeyValuePair<object, object>> billKeys, List<object> parameters, string operationNumber, OperateOption option);
    }
}
