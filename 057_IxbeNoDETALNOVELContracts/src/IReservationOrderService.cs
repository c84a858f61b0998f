/*
 * Declares reservation-order steps that take a data object and return an OperateResult. It also
 * declares a guest lookup by phone that returns a long ID, and a generic Process call.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    public interface IReservationOrderService
    {
        OperateResult CreateMDSPXSYG(Context ctx, DynamicObject dynamicObject);

        OperateResult CheckReserveRoomStatus(Context ctx, DynamicObject dynamicObject);

        OperateResult CreateOrUpdateCRMGuest(Context ctx, DynamicObject dynamicObject);

        long GetGuestFidByPhone(Context ctx,string phone);

        OperateResult SendWechatMsg(Context ctx, DynamicObject dynamicObject);
        ResponseInfo Process(Context ctx, ContactInfo contact);
    }
}
