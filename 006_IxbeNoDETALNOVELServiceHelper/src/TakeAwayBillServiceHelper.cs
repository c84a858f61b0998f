/*
 * Passes takeaway bill, order, account record, account difference and recorded-takeout writes from
 * callers to an ITakeAwayBillService, which is obtained from the contracts ServiceFactory for the
 * caller's Context. Each method follows one pattern. It fetches a fresh service for that single
 * call, passes the context and input through untouched, returns the service's ResponseInfo as is,
 * and hands the service to CloseService in a finally block. No state is kept between calls, so the
 * methods need no particular order. Exceptions from the service are not caught here; they reach
 * the caller after the close has run.
 */
using Kingdee.BOS;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.TALNOVEL.Contracts;
using ServiceFactory = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory;
using System.Collections.Generic;

using Kingdee.BOS.Orm.DataEntity; 
namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
    public class TakeAwayBillServiceHelper
    {
        /// <summary>
        /// The return expression is evaluated before the finally block runs, so CloseService runs
        /// after the service call has produced its ResponseInfo and before the caller receives it.
        /// If GetService itself throws, there is no service yet and no close is attempted, because
        /// the acquisition sits outside the try.
        /// </summary>
        public static ResponseInfo AddMTTakeAwayBill(Context ctx, List<MTBill> billList)
        {
            ITakeAwayBillService service = ServiceFactory.GetService<ITakeAwayBillService>(ctx);
            try
            {
                return service.AddMTTakeAwayBill(ctx, billList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// Has the same shape as AddMTTakeAwayBill but takes ELMBill entries. The list, whether
        /// empty or not, goes to the service unchanged, and any validation of its contents happens
        /// there.
        /// </summary>
        public static ResponseInfo AddELMTakeAwayBill(Context ctx, List<ELMBill> billList)
        {
            ITakeAwayBillService service = ServiceFactory.GetService<ITakeAwayBillService>(ctx);
            try
            {
                return service.AddELMTakeAwayBill(ctx, billList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// The MT order writes come in three methods. This one and the CXJ variant take
        /// TakeAwayOrder lists, while the ZL variant takes TakeoutOrder, so a caller must pick the
        /// method that matches the entity type it already holds.
        /// </summary>
        public static ResponseInfo AddMTTakeAwayOrder(Context ctx, List<TakeAwayOrder> orderList)
        {
            ITakeAwayBillService service = ServiceFactory.GetService<ITakeAwayBillService>(ctx);
            try
            {
                return service.AddMTTakeAwayOrder(ctx, orderList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        public static ResponseInfo AddMTTakeAwayOrderForCXJ(Context ctx, List<TakeAwayOrder> orderList)
        {
            ITakeAwayBillService service = ServiceFactory.GetService<ITakeAwayBillService>(ctx);
            try
            {
                return service.AddMTTakeAwayOrderForCXJ(ctx, orderList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// This is the only MT order method that accepts TakeoutOrder instead of TakeAwayOrder.
        /// Apart from the entity type and the service method it calls, the acquire, call and close
        /// sequence is identical.
        /// </summary>
        public static ResponseInfo AddMTTakeAwayOrderForZL(Context ctx, List<TakeoutOrder> orderList)
        {
            ITakeAwayBillService service = ServiceFactory.GetService<ITakeAwayBillService>(ctx);
            try
            {
                return service.AddMTTakeAwayOrderForZL(ctx, orderList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }



        /// <summary>
        /// The ELM order methods mirror the MT ones one for one: the plain and CXJ forms take
        /// TakeAwayOrder, and the ZL form takes TakeoutOrder.
        /// </summary>
        public static ResponseInfo AddELMTakeAwayOrder(Context ctx, List<TakeAwayOrder> orderList)
        {
            ITakeAwayBillService service = ServiceFactory.GetService<ITakeAwayBillService>(ctx);
            try
            {
                return service.AddELMTakeAwayOrder(ctx, orderList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static ResponseInfo AddELMTakeAwayOrderForCXJ(Context ctx, List<TakeAwayOrder> orderList)
        {
            ITakeAwayBillService service = ServiceFactory.GetService<ITakeAwayBillService>(ctx);
            try
            {
                return service.AddELMTakeAwayOrderForCXJ(ctx, orderList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static ResponseInfo AddELMTakeAwayOrderForZL(Context ctx, List<TakeoutOrder> orderList)
        {
            ITakeAwayBillService service = ServiceFactory.GetService<ITakeAwayBillService>(ctx);
            try
            {
                return service.AddELMTakeAwayOrderForZL(ctx, orderList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// Account record entities are forwarded as a single list, so the whole batch goes through
        /// one service instance and one service call.
        /// </summary>
        public static ResponseInfo AddTakeAwayOrderAccountRecord(Context ctx, List<TakeAwayOrderAccountRecordEntity> accountRecordList)
        {
            ITakeAwayBillService service = ServiceFactory.GetService<ITakeAwayBillService>(ctx);
            try
            {
                return service.AddTakeAwayOrderAccountRecord(ctx, accountRecordList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static ResponseInfo AddTakeAwayOrderAccountDiff(Context ctx, List<TakeAwayOrderAccountDiffEntity> accountDiffList)
        {
            ITakeAwayBillService service = ServiceFactory.GetService<ITakeAwayBillService>(ctx);
            try
            {
                return service.AddTakeAwayOrderAccountDiff(ctx, accountDiffList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// The three string lists are passed to the service side by side. This helper neither
        /// checks that their lengths match nor pairs their elements; how idList, entryIdList and
        /// sourceBillList combine is decided inside the service.
        /// </summary>
        public static ResponseInfo DeleteTakeAwayOrderAccountRecord(Context ctx, List<string> idList, List<string> entryIdList, List<string> sourceBillList)
        {
            ITakeAwayBillService service = ServiceFactory.GetService<ITakeAwayBillService>(ctx);
            try
            {
                return service.DeleteTakeAwayOrderAccountRecord(ctx, idList, entryIdList, sourceBillList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// Takes the same three-list parameter shape as DeleteTakeAwayOrderAccountRecord but calls
        /// the difference-side delete.
        /// </summary>
        public static ResponseInfo DeleteTakeAwayOrderAccountDiff(Context ctx, List<string> idList, List<string> entryIdList, List<string> sourceBillList)
        {
            ITakeAwayBillService service = ServiceFactory.GetService<ITakeAwayBillService>(ctx);
            try
            {
                return service.DeleteTakeAwayOrderAccountDiff(ctx, idList, entryIdList, sourceBillList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// Unlike the other write methods, this one accepts an untyped DynamicObjectCollection
        /// rather than a typed entity list, so the helper applies no field structure of its own.
        /// </summary>
        public static ResponseInfo AddTakeoutRecorded(Context ctx, DynamicObjectCollection orderList)
        {
            ITakeAwayBillService service = ServiceFactory.GetService<ITakeAwayBillService>(ctx);
            try
            {
                return service.AddTakeoutRecorded(ctx, orderList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
