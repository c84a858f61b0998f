// Stand-in for the host platform: sets bills' status by operation: Submit to B, Audit (or SetBillStatus
// with the first parameter "1") to C.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.Host
{
    public class PlatformSetStatusService : ISetStatusService
    {
        public IOperationResult SetBillStatus(Context ctx, BusinessInfo info, List<KeyValuePair<object, object>> billKeys, List<object> parameters, string operationNumber, OperateOption option)
        {
            object[] pks = billKeys.Select(k => k.Key).ToArray();
            if (string.Equals(operationNumber, "Audit", StringComparison.OrdinalIgnoreCase)) return BusinessDataServiceHelper.Audit(ctx, info, pks, option);
            if (string.Equals(operationNumber, "Submit", StringComparison.OrdinalIgnoreCase)) return BusinessDataServiceHelper.Submit(ctx, info, pks, operationNumber, option);
            if (string.Equals(operationNumber, "SetBillStatus", StringComparison.OrdinalIgnoreCase) && parameters != null && parameters.Count > 0 && Convert.ToString(parameters[0]) == "1") return BusinessDataServiceHelper.Audit(ctx, info, pks, option);
            throw new KDException("SetStatusService", "the host stand-in sets no status by operation " + operationNumber);
        }
    }
}
