/*
 * Exposes IClearMachine_StaticService operations as static methods. The set is smaller than the
 * IClearMachineService helper's: base data, settlement and department summaries, guest data, and
 * delete, save and fetch of export data by id. Every method gets its own service instance from
 * ServiceFactory, forwards the context and arguments unchanged, and closes the instance in a
 * finally block, whether the call returns or throws. The methods share no state and their order is
 * not enforced here.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using System.Collections.Generic;
using System.Data;

namespace IxbeNo.DE.ServiceHelper
{
    public class ClearMachine_StaticServiceHelper
    {
        /// <summary>
        /// This returns a List of DynamicObjectCollection, while the other getters each return one
        /// collection. The filter dictionary is forwarded by reference rather than copied.
        /// </summary>
        public static List<DynamicObjectCollection> GetBaseData(Context ctx, Dictionary<string, object> dctFilter)
        {
            IClearMachine_StaticService clearMachine_StaticService = ServiceFactory.GetService<IClearMachine_StaticService>(ctx);
            try
            {
                return clearMachine_StaticService.GetBaseData(ctx, dctFilter);
            }
            finally
            {
                ServiceFactory.CloseService(clearMachine_StaticService);
            }
        }
        /// <summary>
        /// The settlement, department and guest getters below take the same filter dictionary. Each
        /// opens its own service instance, so querying all three creates three instances.
        /// </summary>
        public static DynamicObjectCollection GetSettleSummaryData(Context ctx, Dictionary<string, object> dctFilter)
        {
            IClearMachine_StaticService clearMachine_StaticService = ServiceFactory.GetService<IClearMachine_StaticService>(ctx);
            try
            {
                return clearMachine_StaticService.GetSettleSummaryData(ctx, dctFilter);
            }
            finally
            {
                ServiceFactory.CloseService(clearMachine_StaticService);
            }
        }
        public static DynamicObjectCollection GetDeptSummaryData(Context ctx, Dictionary<string, object> dctFilter)
        {
            IClearMachine_StaticService clearMachine_StaticService = ServiceFactory.GetService<IClearMachine_StaticService>(ctx);
            try
            {
                return clearMachine_StaticService.GetDeptSummaryData(ctx, dctFilter);
            }
            finally
            {
                ServiceFactory.CloseService(clearMachine_StaticService);
            }
        }
        public static DynamicObjectCollection GetGuestData(Context ctx, Dictionary<string, object> dctFilter)
        {
            IClearMachine_StaticService clearMachine_StaticService = ServiceFactory.GetService<IClearMachine_StaticService>(ctx);
            try
            {
                return clearMachine_StaticService.GetGuestData(ctx, dctFilter);
            }
            finally
            {
                ServiceFactory.CloseService(clearMachine_StaticService);
            }
        }


        /// <summary>
        /// A void call, so failures surface only as exceptions. These still propagate after
        /// CloseService runs in the finally block.
        /// </summary>
        public static void DeleteData(Context ctx, long Id)
        {
            IClearMachine_StaticService Service = ServiceFactory.GetService<IClearMachine_StaticService>(ctx);
            try
            {
                Service.DeleteData(ctx, Id);
            }
            finally
            {
                ServiceFactory.CloseService(Service);
            }
        }

        public static void SaveExportData(Context ctx, long Id)
        {
            IClearMachine_StaticService Service = ServiceFactory.GetService<IClearMachine_StaticService>(ctx);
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
        /// The DataTable is obtained inside the try and returned to the caller only after the
        /// finally block has closed the service.
        /// </summary>
        public static DataTable GetExportData(Context ctx ,long Id)
        {
            IClearMachine_StaticService Service = ServiceFactory.GetService<IClearMachine_StaticService>(ctx);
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
