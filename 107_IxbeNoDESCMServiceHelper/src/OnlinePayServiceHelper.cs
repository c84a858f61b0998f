/*
 * Gives callers static entry points for online payment: querying a transaction, applying for a
 * refund and querying a refund. Each method gets an IOnlinePayService for the context and passes
 * that context again with a typed parameter object. It returns the service's JSONObject as is and
 * closes the service in a finally block, so the service is released whether the call returns or
 * throws. Exceptions still reach the caller.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using IxbeNo.DE.SCM.Contracts;

namespace IxbeNo.DE.SCM.ServiceHelper
{
    /// <summary>
    /// 线上支付服务帮助类
    /// </summary>
    public class OnlinePayServiceHelper
    {
        /// <summary>
        /// 查询交易流水信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="queryOrderParm"></param>
        /// <returns></returns>
        public static JSONObject QueryOrder(Context ctx, QueryOrderParameter queryOrderParm)
        {
            IOnlinePayService service = ServiceFactory.GetService<IOnlinePayService>(ctx);
            try
            {
                // Whatever this call returns or throws goes straight back to the caller, and the
                // finally block below runs first.
                return service.QueryOrder(ctx, queryOrderParm);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 根据第三方支付的参数,申请订单退款
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="refundParm">线上退款数据</param>
        /// <returns></returns>
        public static JSONObject ApplyRefund(Context ctx, RefundParameter refundParm)
        {
            IOnlinePayService service = ServiceFactory.GetService<IOnlinePayService>(ctx);
            try
            {
                return service.ApplyRefund(ctx, refundParm);
            }
            finally
            {
                // Because the close is in finally, a refund request that throws still releases the
                // service instance before the exception propagates.
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 查询订单退款
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="queryRefundParm">线上查询退款数据</param>
        /// <returns></returns>
        public static JSONObject QueryRefund(Context ctx, QueryRefundParameter queryRefundParm)
        {
            IOnlinePayService service = ServiceFactory.GetService<IOnlinePayService>(ctx);
            try
            {
                return service.QueryRefund(ctx, queryRefundParm);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
