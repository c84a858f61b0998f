/*
 * Fetches the credit account initialization entry rows through a remote service, handling the
 * service object's lifetime so callers only pass a context.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Mobile.Contracts;

namespace IxbeNo.DE.Mobile.ServiceHelper
{
    /// <summary>
    /// 信用账户初始化服务调用帮助类
    /// </summary>
    public class CreditAccountInitServiceHelper
    {
        public static DynamicObjectCollection GetEntryData(Context ctx)
        {
            var service = ServiceFactory.GetService<ICreditAccountInitService>(ctx);
            try
            {
                return service.GetEntryData(ctx);
            }
            finally
            {
                // The finally block closes the service on every path; if the call throws, the
                // exception still reaches the caller after the close.
                ServiceFactory.CloseService(service);
            }
        }
    }
}
