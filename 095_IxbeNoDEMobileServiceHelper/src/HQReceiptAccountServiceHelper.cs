/*
 * Looks up headquarters receipt account settings for a settlement type through a remote service,
 * which is obtained per call and always closed afterwards.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Mobile.Contracts;

namespace IxbeNo.DE.Mobile.ServiceHelper
{
    /// <summary>
    /// 总部收款账户设置服务调用帮助类
    /// </summary>
    public class HQReceiptAccountServiceHelper
    {
        public static DynamicObjectCollection GetSamePayWayOrgId(Context ctx, int settleTypeId)
        {
            var service = ServiceFactory.GetService<IHQReceiptAccountService>(ctx);
            try
            {
                // The helper is named GetSamePayWayOrgId but forwards to GetSamePayWayOrg, passing
                // settleTypeId through unchanged.
                return service.GetSamePayWayOrg(ctx, settleTypeId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
