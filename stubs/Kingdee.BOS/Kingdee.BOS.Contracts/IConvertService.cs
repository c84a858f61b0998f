// Stand-in for the host platform: the bill conversion (push) service (served by
// Kingdee.BOS.Host.PlatformConvertService over the form descriptions' conversion rules).
using System;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Orm;

namespace Kingdee.BOS.Contracts
{
    public interface IConvertService
    {
        ConvertOperationResult Push(Context ctx, PushArgs args, OperateOption option, bool isDraft = false);
        ConvertOperationResult Push(Context ctx, IConvertPushArgs args, OperateOption option);
        decimal GetDestUnitQtyByBaseQty(Context ctx, long materialId, long destUnitId, decimal baseQty);
        /// <summary>A quantity of the material in one unit as a quantity in another.</summary>
        decimal GetUnitTransQty(Context ctx, long materialId, long srcUnitId, long destUnitId, decimal qty);
    }
}
