/*
 * Relays reservation order requests to IReservationOrderService. These cover creating a record,
 * creating or updating guest data, looking up a guest id by phone, checking room status, sending a
 * message and processing a ContactInfo. Each method gets the service from the TALNOVEL
 * ServiceFactory for the Context and passes its arguments unchanged. It returns the service's
 * result and closes the service in a finally block on both return and exception.
 */
using IxbeNo.DE.Contracts;
using Kingdee.BOS;
using IxbeNo.DE.TALNOVEL.Contracts;
using ServiceFactory = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
    public class ReservationOrderServiceHelper
    {
        /// <summary>
        /// 自动预订客户方法作为接口被调用 
        /// </summary>
        public static OperateResult CreateMDSPXSYG(Context ctx, DynamicObject dynamicObject)
        {
            var service = ServiceFactory.GetService<IReservationOrderService>(ctx);
            try
            {
                // The OperateResult comes straight from the service, so the caller has to inspect
                // it for the outcome.
                return service.CreateMDSPXSYG(ctx, dynamicObject);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 保存预订订单上新建/修改会员信息
        /// </summary>
        public static OperateResult CreateOrUpdateCRMGuest(Context ctx, DynamicObject dynamicObject)
        {
            var service = ServiceFactory.GetService<IReservationOrderService>(ctx);
            try
            {
                // Uses the same single DynamicObject input as CreateMDSPXSYG, sent to a different
                // service method.
                return service.CreateOrUpdateCRMGuest(ctx, dynamicObject);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 根据peoneCall获取会员id
        /// </summary>
        public static long GetGuestFidByPhone(Context ctx, string phone)
        {
            var service = ServiceFactory.GetService<IReservationOrderService>(ctx);
            try
            {
                // The phone string is passed without trimming or format checks, and the long the
                // service returns is relayed as is.
                return service.GetGuestFidByPhone(ctx, phone);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static OperateResult CheckReserveRoomStatus(Context ctx, DynamicObject dynamicObject)
        {
            var service = ServiceFactory.GetService<IReservationOrderService>(ctx);
            try
            {
                // The room status result is whatever OperateResult the service builds from
                // dynamicObject.
                return service.CheckReserveRoomStatus(ctx, dynamicObject);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

		public static OperateResult SendWechatMsg(Context ctx, DynamicObject dynamicObject)
        {
            var service = ServiceFactory.GetService<IReservationOrderService>(ctx);
            try
            {
                // Like the other OperateResult methods, it returns the service's result and then
                // closes the service.
                return service.SendWechatMsg(ctx, dynamicObject);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static ResponseInfo Process(Context ctx,ContactInfo contact)
        {
            var service = ServiceFactory.GetService<IReservationOrderService>(ctx);
            try
            {
                // The ContactInfo goes through unchanged, and the ResponseInfo is the service's
                // own.
                return service.Process(ctx, contact);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
