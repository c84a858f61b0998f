/*
 * Looks up and submits contact data by handing a ContactInfo to an IContactService from
 * ServiceFactory, closing the service in a finally block after each call. Both helpers return the
 * service's ResponseInfo unchanged and keep no state, so they can be called in any order.
 */
using Kingdee.BOS;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.ServiceHelper
{
    /// <summary>
    /// 联系人服务帮助类
    /// </summary>
    public class ContactServiceHelper
    {
        /// <summary>
        /// 根据传入的参数查询相关信息
        /// </summary>
        /// <param name="ctx">上下文信息</param>
        /// <param name="contactInfo">信息载体</param>
        /// <returns></returns>
        public static ResponseInfo GetData(Context ctx, ContactInfo contactInfo)
        {
            // The service is fetched outside the try block, so a failure to get it skips the
            // finally block and closes nothing.
            IContactService service = ServiceFactory.GetService<IContactService>(ctx);
            try
            {
                // The whole ContactInfo carrier is passed on, and its contents decide what is
                // looked up.
                return service.GetData(ctx, contactInfo);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 根据传入的参数提交相关数据信息
        /// </summary>
        /// <param name="ctx">上下文信息</param>
        /// <param name="contactInfo">信息载体</param>
        /// <returns></returns>
        public static ResponseInfo PostData(Context ctx, ContactInfo contactInfo)
        {
            IContactService service = ServiceFactory.GetService<IContactService>(ctx);
            try
            {
                // PostData uses the same carrier type as GetData, and the finally block closes the
                // service even if posting throws.
                return service.PostData(ctx, contactInfo);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
