/*
 * Routes settlement-list operations to ISettleListService. Each static method gets the service,
 * forwards the Context and its ids or values, and releases the service in a finally block.
 * Single-bill methods take one long id and return a bool. List variants take a List<long> and
 * return data (DynamicObjectCollection or List<long>) or an IOperationResult. The class keeps no
 * state, so it imposes no call order between checks and audits.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using System.Collections.Generic;

namespace IxbeNo.DE.ServiceHelper
{
    public class SettleListServiceHelper
    {
        /// <summary>
        /// 审核结算入
        /// </summary>
        public static bool AuditSettleIn(Context ctx, long settleOutId)
        {
            var service = ServiceFactory.GetService<ISettleListService>(ctx);

            try
            {
                // The id parameter is named settleOutId; it is forwarded as received and the
                // service's bool is returned.
                return service.AuditSettleIn(ctx, settleOutId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 反审核结算入
        /// </summary>
        public static bool UnAuditSettleIn(Context ctx, long settleOutId)
        {
            var service = ServiceFactory.GetService<ISettleListService>(ctx);

            try
            {
                // Counterpart of AuditSettleIn, taking the same settleOutId and calling
                // UnAuditSettleIn on the service.
                return service.UnAuditSettleIn(ctx, settleOutId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// Calls the service's LoadSettleItem, not a method named GetSettleItem, so searching the
        /// contract for this helper's name will not find it.
        /// </summary>
        public static DynamicObjectCollection GetSettleItem(Context ctx, List<long> settleIds)
        {
            var service = ServiceFactory.GetService<ISettleListService>(ctx);

            try
            {
                return service.LoadSettleItem(ctx, settleIds);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// Takes a list of settle ids and returns the List&lt;long&gt; from the service's
        /// GetSettleId; the helper neither dedupes nor sorts either list.
        /// </summary>
        public static List<long> GetSettleId(Context ctx, List<long> settleIds)
        {
            var service = ServiceFactory.GetService<ISettleListService>(ctx);

            try
            {
                return service.GetSettleId(ctx, settleIds);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// amount is not recomputed from price here; price, amount and currency go to the service
        /// exactly as supplied.
        /// </summary>
        public static bool UpdatePriceForSettleIn(Context ctx, long settle, decimal price, decimal amount, long currency)
        {
            var service = ServiceFactory.GetService<ISettleListService>(ctx);

            try
            {
                return service.UpdatePriceForSettleIn(ctx, settle, price, amount, currency);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// CheckIsAudit and UnAuditCheck take one billId and return a bool; CheckIsAuditLst and
        /// CheckUnAuditLst below are their list forms returning IOperationResult.
        /// </summary>
        public static bool CheckIsAudit(Context ctx, long billId)
        {
            var service = ServiceFactory.GetService<ISettleListService>(ctx);

            try
            {
                return service.CheckIsAudit(ctx, billId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static bool UnAuditCheck(Context ctx, long billId)
        {
            var service = ServiceFactory.GetService<ISettleListService>(ctx);

            try
            {
                return service.UnAuditCheck(ctx, billId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// The service's IOperationResult is returned directly, so whatever it carries reaches the
        /// caller unchanged.
        /// </summary>
        public static IOperationResult DeleteCheck(Context ctx, List<long> settleIds)
        {
            var service = ServiceFactory.GetService<ISettleListService>(ctx);

            try
            {
                return service.DeleteCheck(ctx, settleIds);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static IOperationResult CheckIsAuditLst(Context ctx, List<long> settleIds)
        {
            var service = ServiceFactory.GetService<ISettleListService>(ctx);

            try
            {
                return service.CheckIsAuditLst(ctx, settleIds);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static IOperationResult CheckUnAuditLst(Context ctx, List<long> settleIds)
        {
            var service = ServiceFactory.GetService<ISettleListService>(ctx);

            try
            {
                return service.CheckUnAuditLst(ctx, settleIds);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
