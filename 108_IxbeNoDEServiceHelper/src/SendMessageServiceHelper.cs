/*
 * Sends a message through ISendMessageService: Process gets the service, passes the ContactInfo
 * along, returns the service's ResponseInfo and closes the service in finally.
 */
using Kingdee.BOS;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.ServiceHelper
{
    /// <summary>
    /// 消息推送服务帮助类
    /// </summary>
    public class SendMessageServiceHelper
    {
        /// <summary>
        /// 发送消息
        /// </summary>
        public static ResponseInfo Process(Context ctx, ContactInfo contactInfo)
        {
            var service = ServiceFactory.GetService<ISendMessageService>(ctx);

            try
            {
                return service.Process(ctx, contactInfo);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
