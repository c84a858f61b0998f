/*
 * Wraps two remote payment queries, one for transaction records and one for refund records, as
 * static calls. Each call gets an IKDPayService for the given context, forwards the caller's
 * parameter dictionary with the app id and key, and returns the service's JSONObject unchanged.
 * The class and both methods carry Obsolete with the error flag set to true, so any code that
 * references them fails to compile.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.SCM.Contracts;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.SCM.ServiceHelper
{
    /// <summary>
    /// 已弃用，业务不应该直接调用第三方接口
    /// </summary>
    [Obsolete("已弃用，业务不应该直接调用第三方接口", true)]
    public class KDPayServiceHelper
    {
        /// <summary>
        /// 根据第三方支付的参数,查询交易流水记录
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="data">第三方需要的参数</param>
        /// <param name="kdAppId">第三方支付平台赋予的唯一标识访问适配器的appId</param>
        /// <param name="kdKey">第三方支付平台赋予的唯一标识访问适配器的Key</param>
        /// <returns></returns>
        [Obsolete(@"方法已弃用，如需进行订单查询请调用OnlinePayServiceHelper.QueryOrder方法", true)]
        public static JSONObject QueryOrder(Context ctx, Dictionary<string, object> data, string kdAppId, string kdKey)
        {
            // The service is obtained before the try block, so the finally block only closes an
            // instance that was actually acquired.
            IKDPayService service = ServiceFactory.GetService<IKDPayService>(ctx);
            try
            {
                // The fourth argument is fixed to false for both queries, and callers have no way
                // to change it.
                return service.QueryOrder(data, kdAppId, kdKey, false);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 根据第三方支付的参数,查询退款流水记录
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="data">第三方需要的参数</param>
        /// <param name="kdAppId">第三方支付平台赋予的唯一标识访问适配器的appId</param>
        /// <param name="kdKey">第三方支付平台赋予的唯一标识访问适配器的Key</param>
        /// <returns></returns>
        [Obsolete(@"方法已弃用，如需进行订单退款查询请调用OnlinePayServiceHelper.QueryRefund方法", true)]
        public static JSONObject QueryRefund(Context ctx, Dictionary<string, object> data, string kdAppId, string kdKey)
        {
            IKDPayService service = ServiceFactory.GetService<IKDPayService>(ctx);
            try
            {
                return service.QueryRefund(data, kdAppId, kdKey, false);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
