/*
 * Serves takeaway reconciliation queries and bill creation by forwarding each call to an
 * ITakeOutRecService obtained per call from the contracts ServiceFactory and closed in finally.
 * The methods form two parallel groups. One covers takeaway detail, POS bill detail,
 * reconciliation records, new bills and ZD differences. The other mirrors it for orders, through
 * the TakeOutOrder, PosOrder, TakeOrderRecRecord, AddNewOrderBill and OrderDifferRecords methods.
 * Within each group, detail queries take a single int orgid and sum or record queries take a
 * List<string> of org ids. Difference queries take a HashSet<int>, so callers switching between
 * them must convert the organization identifiers.
 */
using Kingdee.BOS;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.TALNOVEL.Contracts;
using ServiceFactory = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory;
using System;
using System.Collections.Generic;
using System.ComponentModel;

 
using Kingdee.BOS.Orm.DataEntity;
namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
    /// <summary>
    /// 外卖账单对账服务Helper
    /// </summary>
    [Description("外卖账单对账服务Helper")]
    public class TakeOutRecServiceHelper
    {
        /// <summary>
        /// Queries one organization for the given begin and end dates and returns the service's
        /// DynamicObjectCollection as is. The date bounds are not checked or reordered here.
        /// </summary>
        public static DynamicObjectCollection GetTakeOutDetail(Context ctx, DateTime beginDate, DateTime endDate, int orgid)
        {
            ITakeOutRecService service = ServiceFactory.GetService<ITakeOutRecService>(ctx);
            try
            {
                return service.GetTakeOutDetail(ctx, beginDate, endDate, orgid);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// Is the multi-organization counterpart of GetTakeOutDetail. The org ids arrive as
        /// strings, so a caller holding the int orgid of the detail query must convert it before
        /// calling.
        /// </summary>
        public static DynamicObjectCollection GetTakeOutDetailSum(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList)
        {
            ITakeOutRecService service = ServiceFactory.GetService<ITakeOutRecService>(ctx);
            try
            {
                return service.GetTakeOutDetailSum(ctx, beginDate, endDate, orgidList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }


        /// <summary>
        /// The takeawayparame flag is passed straight through. Its effect on which POS bills come
        /// back is decided inside the service, not here.
        /// </summary>
        public static DynamicObjectCollection GetPosBilLDetail(Context ctx, DateTime beginDate, DateTime endDate, int orgid,bool takeawayparame)
        {
            ITakeOutRecService service = ServiceFactory.GetService<ITakeOutRecService>(ctx);
            try
            {
                return service.GetPosBilLDetail(ctx, beginDate, endDate, orgid, takeawayparame);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// Takes the same flag as GetPosBilLDetail, applied to a list of organizations.
        /// </summary>
        public static DynamicObjectCollection GetPosBilLDetailSum(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList, bool takeawayparame)
        {
            ITakeOutRecService service = ServiceFactory.GetService<ITakeOutRecService>(ctx);
            try
            {
                return service.GetPosBilLDetailSum(ctx, beginDate, endDate, orgidList, takeawayparame);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// Reads existing reconciliation records over the date range for the listed organizations.
        /// It takes the same parameter shape as the Sum queries.
        /// </summary>
        public static DynamicObjectCollection GetTakeOutRecRecord(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList)
        {
            ITakeOutRecService service = ServiceFactory.GetService<ITakeOutRecService>(ctx);
            try
            {
                return service.GetTakeOutRecRecord(ctx, beginDate, endDate, orgidList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// Returns DynamicObject[] rather than a collection, and passes the TakeOutRecInfo list
        /// through unchanged. The service is still closed after the call whether it succeeds or
        /// throws.
        /// </summary>
        public static DynamicObject[] AddNewBill(Context ctx, List<TakeOutRecInfo> TakeOutRecInfoList)
        {
            ITakeOutRecService service = ServiceFactory.GetService<ITakeOutRecService>(ctx);
            try
            {
                return service.AddNewBill(ctx, TakeOutRecInfoList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// Takes organization ids as a HashSet&lt;int&gt;, so duplicates are collapsed before the
        /// call. This differs from the List&lt;string&gt; used by the record and sum queries.
        /// </summary>
        public static DynamicObjectCollection GetZdDifferRecords(Context ctx, DateTime beginDate, DateTime endDate, HashSet<int> orgidList)
        {
            ITakeOutRecService service = ServiceFactory.GetService<ITakeOutRecService>(ctx);
            try
            {
                return service.GetZdDifferRecords(ctx, beginDate, endDate, orgidList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// Is the order-side counterpart of GetTakeOutDetail and uses the same single int orgid.
        /// </summary>
        public static DynamicObjectCollection GetTakeOutOrderDetail(Context ctx, DateTime beginDate, DateTime endDate, int orgid)
        {
            ITakeOutRecService service = ServiceFactory.GetService<ITakeOutRecService>(ctx);
            try
            {
                return service.GetTakeOutOrderDetail(ctx, beginDate, endDate, orgid);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static DynamicObjectCollection GetTakeOutOrderDetailSum(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList)
        {
            ITakeOutRecService service = ServiceFactory.GetService<ITakeOutRecService>(ctx);
            try
            {
                return service.GetTakeOutOrderDetailSum(ctx, beginDate, endDate, orgidList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }


        /// <summary>
        /// Unlike GetPosBilLDetail, this order-side POS query takes no takeawayparame flag.
        /// </summary>
        public static DynamicObjectCollection GetPosOrderBilLDetail(Context ctx, DateTime beginDate, DateTime endDate, int orgid )
        {
            ITakeOutRecService service = ServiceFactory.GetService<ITakeOutRecService>(ctx);
            try
            {
                return service.GetPosOrderBilLDetail(ctx, beginDate, endDate, orgid);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static DynamicObjectCollection GetPosOrderBilLDetailSum(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList)
        {
            ITakeOutRecService service = ServiceFactory.GetService<ITakeOutRecService>(ctx);
            try
            {
                return service.GetPosOrderBilLDetailSum(ctx, beginDate, endDate, orgidList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static DynamicObjectCollection GetTakeOrderRecRecord(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList)
        {
            ITakeOutRecService service = ServiceFactory.GetService<ITakeOutRecService>(ctx);
            try
            {
                return service.GetTakeOrderRecRecord(ctx, beginDate, endDate, orgidList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// Creates order reconciliation bills from the same TakeOutRecInfo type that AddNewBill
        /// uses, so one list shape serves both groups.
        /// </summary>
        public static DynamicObject[] AddNewOrderBill(Context ctx, List<TakeOutRecInfo> TakeOutRecInfoList)
        {
            ITakeOutRecService service = ServiceFactory.GetService<ITakeOutRecService>(ctx);
            try
            {
                return service.AddNewOrderBill(ctx, TakeOutRecInfoList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// Uses a HashSet&lt;int&gt; of organizations, matching GetZdDifferRecords on the order
        /// side.
        /// </summary>
        public static DynamicObjectCollection GetOrderDifferRecords(Context ctx, DateTime beginDate, DateTime endDate, HashSet<int> orgidList)
        {
            ITakeOutRecService service = ServiceFactory.GetService<ITakeOutRecService>(ctx);
            try
            {
                return service.GetOrderDifferRecords(ctx, beginDate, endDate, orgidList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
