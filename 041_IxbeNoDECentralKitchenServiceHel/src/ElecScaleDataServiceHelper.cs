/*
 * Static pass-through helpers for the electronic-scale data service. Each method asks
 * ServiceFactory for an IElecScaleDataService bound to the caller's Context, forwards its
 * arguments unchanged, and closes the service in a finally block. The helper keeps no state
 * between calls, so the methods can be called in any order. The bill ids in the query methods
 * default to empty strings and are passed through as given, so any filtering on them is decided by
 * the service.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralKitchen.Contracts;

namespace IxbeNo.DE.CentralKitchen.ServiceHelper
{
    public class ElecScaleDataServiceHelper
    {
        /// <summary>
        /// 创建单据
        /// </summary>
        public static OperateResultCollection CreateBill(Context ctx, DynamicObject obj)
        {
            // GetService sits outside the try, so if acquiring the service throws, there is
            // nothing to close and the exception goes straight to the caller.
            IElecScaleDataService service = ServiceFactory.GetService<IElecScaleDataService>(ctx);
            try
            {
                return service.CreateBill(ctx, obj);
            }
            finally
            {
                // Runs after CreateBill returns or throws; an exception from CreateBill still
                // propagates once CloseService has run.
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// 获取电子秤参数
        /// </summary>
        public static bool GetElecScaleParameter(Context ctx, string field)
        {
            IElecScaleDataService service = ServiceFactory.GetService<IElecScaleDataService>(ctx);
            try
            {
                return service.GetElecScaleParameter(ctx, field);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 获取电子秤数据
        /// </summary>
        public static DynamicObjectCollection GetEleScaleData(Context ctx, string sourceBillId = "", string targetBillId = "")
        {
            IElecScaleDataService service = ServiceFactory.GetService<IElecScaleDataService>(ctx);
            try
            {
                return service.GetEleScaleData(ctx, sourceBillId, targetBillId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        
        /// <summary>
        /// 获取列表电子秤数据
        /// </summary>
        public static DynamicObjectCollection GetElecScaleDataDetail(Context ctx, string sourceBillId = "", string targetBillId = "")
        {
            IElecScaleDataService service = ServiceFactory.GetService<IElecScaleDataService>(ctx);
            try
            {
                return service.GetElecScaleDataDetail(ctx, sourceBillId, targetBillId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 电子秤当前单据是否判断是否存在推单状态为&.正在推单的数据
        /// </summary>
        public static bool HasElecScaleDataExecuting(Context ctx, string sourceBillId = "", string targetBillId = "")
        {
            IElecScaleDataService service = ServiceFactory.GetService<IElecScaleDataService>(ctx);
            try
            {
                // The boolean comes straight from the service with no caching in the helper, so
                // every check makes a fresh service call.
                return service.HasElecScaleDataExecuting(ctx, sourceBillId, targetBillId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 更新执行状态
        /// </summary>
        public static void UpdateExecuteStatus(Context ctx, string id, string status)
        {
            IElecScaleDataService service = ServiceFactory.GetService<IElecScaleDataService>(ctx);
            try
            {
                // The method is void, so the helper hands back no status of its own; any exception
                // from the service call propagates after the finally block closes the service.
                service.UpdateExecuteStatus(ctx, id, status);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
