/*
 * Forwards a ContactInfo request to IPosV1Service.Process and returns its ResponseInfo, releasing
 * the service in a finally block even when processing throws.
 */
using Kingdee.BOS;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.ServiceHelper
{
    /// <summary>
    /// 【POS-POS统一接口处理】(生成销售单)
    /// </summary>
    public class PosV1ServiceHelper
    {
        #region PosV1ServiceHelper
        /// <summary>
        /// 【POS统一接口处理】(生成销售单)
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="contactInfo">数据</param>
        /// <returns>返回值</returns>
        public static ResponseInfo Process(Context ctx, ContactInfo contactInfo)
        {
            var service = ServiceFactory.GetService<IPosV1Service>(ctx);
            try
            {
                // No validation or wrapping happens here; an exception from Process propagates
                // after CloseService runs.
                return service.Process(ctx, contactInfo);
            }
            finally { ServiceFactory.CloseService(service); }
        }

        #endregion
    }
}
