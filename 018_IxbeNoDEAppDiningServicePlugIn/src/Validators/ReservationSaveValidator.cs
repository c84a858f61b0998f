/*
 * Rejects a reservation bill when ReservationOrderServiceHelper.CheckReserveRoomStatus reports a
 * failure for it, and passes the service's message on as a header-level error at row 0.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Validation;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using System;

namespace IxbeNo.DE.App.Dining.ServicePlugIn.Validators
{
    /// <summary>
    /// 预定单保存校验
    /// </summary>
    public class ReservationSaveValidator : AbstractValidator
    {
        public override string EntityKey
        {
            get
            {
                return "FBillHead";
            }
        }

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (var item in dataEntities)
            {
                // Each bill gets its own service call, and errors are added rather than thrown, so
                // the rest of the batch is still checked.
                OperateResult operateResult = ReservationOrderServiceHelper.CheckReserveRoomStatus(ctx, item.DataEntity);
                if (!operateResult.SuccessStatus)
                {
                    validateContext.AddError(item.DataEntity, new ValidationErrorInfo("", Convert.ToString(item.DataEntity[0]), item.DataEntityIndex, 0, "Default", operateResult.Message, "就餐时间+房台唯一性校验", ErrorLevel.Error));
                }
            }
        }
    }
}
