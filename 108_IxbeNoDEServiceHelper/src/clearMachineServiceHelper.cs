/*
 * Exposes IClearMachineService operations as static methods. Most of them take a Context plus a
 * filter dictionary and return query results. The rest take a record id to delete data, save
 * export data, or fetch it as a DataTable. Every method gets its own service instance from
 * ServiceFactory, forwards the arguments unchanged, and closes the instance in a finally block, so
 * cleanup happens whether the call returns or throws. No state is shared between methods. Calling
 * several methods in a row creates and closes one service instance per call.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using System.Collections.Generic;
using System.Data;

namespace IxbeNo.DE.ServiceHelper
{
    public class ClearMachineServiceHelper
    {
        /// <summary>
        /// Unlike the other getters, this one returns a List of DynamicObjectCollection rather than
        /// a single collection. The filter dictionary is forwarded as the same reference, so any
        /// entries the service adds or changes are visible to the caller afterwards.
        /// </summary>
        public static List<DynamicObjectCollection> GetBaseData(Context ctx, Dictionary<string, object> dctFilter) {
            IClearMachineService clearMachineService = ServiceFactory.GetService<IClearMachineService>(ctx);
            try
            {
                return clearMachineService.GetBaseData(ctx, dctFilter);
            }
            finally
            {
                ServiceFactory.CloseService(clearMachineService);
            }
        }
        /// <summary>
        /// Each filtered getter from here through GetBillSourceData takes the same
        /// Dictionary&lt;string, object&gt; filter. They differ only in which service method they
        /// forward to. A caller can build one dictionary and pass it to several of them, each in
        /// its own service instance.
        /// </summary>
        public static DynamicObjectCollection GetSettleSummaryData(Context ctx, Dictionary<string, object> dctFilter) {
            IClearMachineService clearMachineService = ServiceFactory.GetService<IClearMachineService>(ctx);
            try
            {
                return clearMachineService.GetSettleSummaryData(ctx, dctFilter);
            }
            finally
            {
                ServiceFactory.CloseService(clearMachineService);
            }
        }
        public static DynamicObjectCollection GetDeptSummaryData(Context ctx, Dictionary<string, object> dctFilter)
        {
            IClearMachineService clearMachineService = ServiceFactory.GetService<IClearMachineService>(ctx);
            try
            {
                return clearMachineService.GetDeptSummaryData(ctx, dctFilter);
            }
            finally
            {
                ServiceFactory.CloseService(clearMachineService);
            }
        }
        /// <summary>
        /// GetDeptSummaryKindData has the same signature as GetDeptSummaryData but forwards to a
        /// different service method, so the two are not interchangeable despite identical
        /// parameters.
        /// </summary>
        public static DynamicObjectCollection GetDeptSummaryKindData(Context ctx, Dictionary<string, object> dctFilter)
        {
            IClearMachineService clearMachineService = ServiceFactory.GetService<IClearMachineService>(ctx);
            try
            {
                return clearMachineService.GetDeptSummaryKindData(ctx, dctFilter);
            }
            finally
            {
                ServiceFactory.CloseService(clearMachineService);
            }
        }
        public static DynamicObjectCollection GetGuestData(Context ctx, Dictionary<string, object> dctFilter)
        {
            IClearMachineService clearMachineService = ServiceFactory.GetService<IClearMachineService>(ctx);
            try
            {
                return clearMachineService.GetGuestData(ctx, dctFilter);
            }
            finally
            {
                ServiceFactory.CloseService(clearMachineService);
            }
        }
        public static DynamicObjectCollection GetBlindGiveInfoData(Context ctx, Dictionary<string, object> dctFilter)
        {
            IClearMachineService clearMachineService = ServiceFactory.GetService<IClearMachineService>(ctx);
            try
            {
                return clearMachineService.GetBlindGiveInfoData(ctx, dctFilter);
            }
            finally
            {
                ServiceFactory.CloseService(clearMachineService);
            }
        }
        public static DynamicObjectCollection GetSubscriptionInfoData(Context ctx, Dictionary<string, object> dctFilter)
        {
            IClearMachineService clearMachineService = ServiceFactory.GetService<IClearMachineService>(ctx);
            try
            {
                return clearMachineService.GetSubscriptionInfoData(ctx, dctFilter);
            }
            finally
            {
                ServiceFactory.CloseService(clearMachineService);
            }
        }
        public static DynamicObjectCollection GetBillSourceData(Context ctx, Dictionary<string, object> dctFilter)
        {
            IClearMachineService clearMachineService = ServiceFactory.GetService<IClearMachineService>(ctx);
            try
            {
                return clearMachineService.GetBillSourceData(ctx, dctFilter);
            }
            finally
            {
                ServiceFactory.CloseService(clearMachineService);
            }
        }

        /// <summary>
        /// DeleteData and SaveExportData return nothing. The only failure signal that reaches the
        /// caller is an exception, which still propagates after the finally block has closed the
        /// service.
        /// </summary>
        public static void DeleteData(Context ctx, long Id)
        {
            IClearMachineService Service = ServiceFactory.GetService<IClearMachineService>(ctx);
            try
            {
                Service.DeleteData(ctx, Id);
            }
            finally
            {
                ServiceFactory.CloseService(Service);
            }
        }

        /// <summary>
        /// Id is passed straight through as a long. This helper performs no check on its value,
        /// zero or negative included, before the service receives it.
        /// </summary>
        public  static void SaveExportData(Context ctx, long Id)
        {
            IClearMachineService Service = ServiceFactory.GetService<IClearMachineService>(ctx);
            try
            {
                Service.SaveExportData(ctx, Id);
            }
            finally
            {
                ServiceFactory.CloseService(Service);
            }
        }

        /// <summary>
        /// Returns the service's DataTable as is. The table is produced inside the try and handed
        /// back after CloseService has run.
        /// </summary>
        public static DataTable GetExportData(Context ctx ,long Id)
        {
            IClearMachineService Service = ServiceFactory.GetService<IClearMachineService>(ctx);
            try
            {
                return Service.GetExportData(ctx, Id);
            }
            finally
            {
                ServiceFactory.CloseService(Service);
            }
        }
    }
}
