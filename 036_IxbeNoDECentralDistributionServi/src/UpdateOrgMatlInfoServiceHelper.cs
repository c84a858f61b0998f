/*
 * Provides static wrappers over IUpdateOrgMatlInfoService. Each method resolves the service
 * through ServiceFactory.GetService, forwards the context and arguments, returns the result and
 * closes the service in a finally block, so the instance is released even when the call throws.
 * The class keeps no state. Save and UpdateMatl return the service's OperateResultCollection for
 * the caller to inspect.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using System.Data;
using System.Collections.Generic;
using IxbeNo.DE.CentralDistribution.Contracts;
using Kingdee.BOS.Core.DynamicForm;

namespace IxbeNo.DE.CentralDistribution.ServiceHelper
{
    public static class UpdateOrgMatlInfoServiceHelper
    {
        public static DataTable GetJALMERENUpdateOrgMatlInfo(Context ctx)
        {
            var service = ServiceFactory.GetService<IUpdateOrgMatlInfoService>(ctx);
            try
            {
                return service.GetJALMERENUpdateOrgMatlInfo(ctx);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// 获取基础资料仓库信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="stockNo"></param>
        /// <param name="orgIds"></param>
        /// <returns></returns>
        public static DataTable GetBDStock(Context ctx, string stockNo, List<int> orgIds)
        {
            var service = ServiceFactory.GetService<IUpdateOrgMatlInfoService>(ctx);
            try
            {
                // orgIds is a List of int, so organization ids held as long must be narrowed
                // before calling.
                return service.GetBDStock(ctx, stockNo, orgIds);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        public static OperateResultCollection Save(Context ctx, DynamicObject dy)
        {
            var service = ServiceFactory.GetService<IUpdateOrgMatlInfoService>(ctx);
            try
            {
                // The outcome of Save is in the returned collection. A thrown exception still
                // escapes, but only after the service is closed.
                return service.Save(ctx, dy);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static OperateResultCollection UpdateMatl(Context ctx)
        {
            var service = ServiceFactory.GetService<IUpdateOrgMatlInfoService>(ctx);
            try
            {
                return service.UpdateMatl(ctx);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
