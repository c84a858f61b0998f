/*
 * Exposes static entry points for batch rule operations by forwarding each call to an
 * IBatchService obtained from ServiceFactory for the given context. Every method gets a new
 * service for that one call and returns the service's result unchanged. It then closes the service
 * in a finally block, so no instance is shared between calls.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CRM.Contracts;


namespace IxbeNo.DE.CRM.ServiceHelper
{
    public class BatchServiceHelper
    {
        public static int CreateGuestCard(Kingdee.BOS.Context ctx, DynamicObject batchRule, string batch)
        {
            // The service is acquired before the try, so if acquisition itself throws there is
            // nothing to close.
            IBatchService svr = ServiceFactory.GetService<IBatchService>(ctx);
            try
            {
                return svr.CreateGuestCard(ctx, batchRule, batch);
            }
            finally
            {
                ServiceFactory.CloseService(svr);
            }
        }

        /// <summary>
        /// 检查会员卡是否超量
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="batchRule">批量生成规则</param>
        /// <returns>会员卡批量生成的超量数量</returns>
        public static int CheckCardDump(Kingdee.BOS.Context ctx, DynamicObject batchRule)
        {
            IBatchService svr = ServiceFactory.GetService<IBatchService>(ctx);
            try
            {
                return svr.CheckCardDump(ctx, batchRule);
            }
            finally
            {
                ServiceFactory.CloseService(svr);
            }
        }

        /// <summary>
        /// The integer from the service is returned as is; this helper does not turn it into a
        /// bool.
        /// </summary>
        public static int IsCardTypeRuleExists(Context ctx, string cardTypeId, string billNo)
        {
            IBatchService svr = ServiceFactory.GetService<IBatchService>(ctx);
            try
            {
                return svr.IsCardTypeRuleExists(ctx, cardTypeId, billNo);
            }
            finally
            {
                ServiceFactory.CloseService(svr);
            }
        }
    }
}
