/*
 * Gives callers static access to the machine clearing report service: each method gets an
 * IClearMachine_NewService for the context, forwards its arguments unchanged and closes the
 * service in a finally block, even when the call throws. The query methods share one input, a
 * dictionary of filter values, and return DynamicObjectCollection results; GetBaseData returns a
 * list of them. The last three methods take a long Id instead of a filter and pass it straight
 * through. Nothing here links that Id to the filter queries, so any pairing or order between them
 * is up to the caller.
 */
using System.Collections.Generic;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.ServiceHelper
{
    /// <summary>
    /// 上机与清机管理
    /// </summary>
    public class ClearMachine_NewServiceHelper
    {
        /// <summary>
        /// 获取上机清机基础数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dctFilter"></param>
        /// <returns></returns>
        public static List<DynamicObjectCollection> GetBaseData(Context ctx, Dictionary<string, object> dctFilter)
        {
            // Obtained outside the try, so a failure here leaves nothing to close.
            IClearMachine_NewService service = ServiceFactory.GetService<IClearMachine_NewService>(ctx);
            try
            {
                // The filter dictionary is handed over as is; its expected keys are defined by the
                // service and are not checked here.
                return service.GetBaseData(ctx, dctFilter);
            }
            finally
            {
                // Closing in finally releases the service even if the query throws, and it runs
                // after the return value has been evaluated.
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 结算账汇总
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dctFilter"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetSettleSummaryData(Context ctx, Dictionary<string, object> dctFilter)
        {
            IClearMachine_NewService service = ServiceFactory.GetService<IClearMachine_NewService>(ctx);
            try
            {
                // Same forwarding pattern as GetBaseData, but a single collection is returned here
                // rather than a list of collections.
                return service.GetSettleSummaryData(ctx, dctFilter);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 部门业绩汇总
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dctFilter"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetDeptSummaryData(Context ctx, Dictionary<string, object> dctFilter)
        {
            IClearMachine_NewService service = ServiceFactory.GetService<IClearMachine_NewService>(ctx);
            try
            {
                return service.GetDeptSummaryData(ctx, dctFilter);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 业绩部门菜点类别汇总
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dctFilter"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetDeptSummaryKindData(Context ctx, Dictionary<string, object> dctFilter)
        {
            IClearMachine_NewService service = ServiceFactory.GetService<IClearMachine_NewService>(ctx);
            try
            {
                // Takes the same filter shape as GetDeptSummaryData; the two differ only in which
                // service method the filter reaches.
                return service.GetDeptSummaryKindData(ctx, dctFilter);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 宾客明细
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dctFilter"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetGuestData(Context ctx, Dictionary<string, object> dctFilter)
        {
            IClearMachine_NewService service = ServiceFactory.GetService<IClearMachine_NewService>(ctx);
            try
            {
                // The collection comes back from the service without any check, so a null or empty
                // result reaches the caller as it is.
                return service.GetGuestData(ctx, dctFilter);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 盲送明细
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dctFilter"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetBlindGiveInfoData(Context ctx, Dictionary<string, object> dctFilter)
        {
            IClearMachine_NewService service = ServiceFactory.GetService<IClearMachine_NewService>(ctx);
            try
            {
                return service.GetBlindGiveInfoData(ctx, dctFilter);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 包房用餐明细
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dctFilter"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetSubscriptionInfoData(Context ctx, Dictionary<string, object> dctFilter)
        {
            IClearMachine_NewService service = ServiceFactory.GetService<IClearMachine_NewService>(ctx);
            try
            {
                return service.GetSubscriptionInfoData(ctx, dctFilter);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }


        /// <summary>
        /// 单据来源
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dctFilter"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetBillSourceData(Context ctx, Dictionary<string, object> dctFilter)
        {
            IClearMachine_NewService service = ServiceFactory.GetService<IClearMachine_NewService>(ctx);
            try
            {
                return service.GetBillSourceData(ctx, dctFilter);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 删除临时存储的数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="Id"></param>
        public static void DeleteData(Context ctx, long Id)
        {
            IClearMachine_NewService service = ServiceFactory.GetService<IClearMachine_NewService>(ctx);
            try
            {
                // Void call: the caller sees only normal completion or an exception, which
                // propagates after the finally block has closed the service.
                service.DeleteData(ctx, Id);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }


        /// <summary>
        /// 下载数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="Id"></param>
        public static void SaveExportData(Context ctx, long Id)
        {
            IClearMachine_NewService service = ServiceFactory.GetService<IClearMachine_NewService>(ctx);
            try
            {
                 // Also returns nothing; the Id is the only link between this call and
                 // GetExportData, which takes the same kind of Id.
                 service.SaveExportData(ctx, Id);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 下载数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="Id"></param>
        /// <returns></returns>
        public static DataTable GetExportData(Context ctx, long Id)
        {
            IClearMachine_NewService service = ServiceFactory.GetService<IClearMachine_NewService>(ctx);
            try
            {
                // The DataTable is returned exactly as the service produced it; this helper adds
                // no conversion or null handling.
                return service.GetExportData(ctx, Id);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
