/*
 * Reads store recharge settings, meaning headquarters receipt accounts and per-store account
 * settings, through a recharge bill service. Each method gets a fresh service, makes one call, and
 * closes the service in finally. The two GetHQReceiptAccount overloads differ only by an optional
 * settlement type id.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;

using IxbeNo.DE.Mobile.Contracts;

namespace IxbeNo.DE.Mobile.ServiceHelper
{
    /// <summary>
    /// 门店储值服务调用帮助类
    /// </summary>
    public class RechargeBillServiceHelper
    {
        /// <summary>
        /// Overload without a settlement type. It asks for the organization's headquarters receipt
        /// accounts using only orgId.
        /// </summary>
        public static DynamicObjectCollection GetHQReceiptAccount(Context ctx, long orgId)
        {
            var service = ServiceFactory.GetService<IRechargeBillService>(ctx);
            try
            {
                return service.GetHQReceiptAccount(ctx, orgId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 根据结算组织的结算方式，获取该结算方式下，储值账户的设置
        /// </summary>
        public static DynamicObjectCollection GetHQReceiptAccount(Context ctx, long orgId, int settleTypeid)
        {
            // Same pattern as the overload above, with settleTypeid added to narrow the lookup to
            // one settlement type.
            var service = ServiceFactory.GetService<IRechargeBillService>(ctx);
            try
            {
                return service.GetHQReceiptAccount(ctx, orgId, settleTypeid);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// Returns a single DynamicObject rather than a collection, selected by orgId and the
        /// acctType string. Whether it can be null is decided by the service.
        /// </summary>
        public static DynamicObject GetStoreAcctSetting(Context ctx, long orgId, string acctType)
        {
            var service = ServiceFactory.GetService<IRechargeBillService>(ctx);
            try
            {
                return service.GetStoreAcctSetting(ctx, orgId, acctType);
            }
            finally
            {
                // Closing in finally releases the service even when the lookup throws.
                ServiceFactory.CloseService(service);
            }
        }
    }
}
