/*
 * Wraps the remote IPermissionControlService for callers. Every static method asks ServiceFactory
 * for the service with the caller's Context, forwards its own arguments unchanged along with that
 * Context, and returns whatever the service returns. Nothing is cached or shared between calls:
 * each method gets its service reference on entry and releases it through
 * ServiceFactory.CloseService in a finally block. The GetService/CloseService pairing is the only
 * ordering the helpers keep. Results and exceptions from the service reach the caller untouched.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using System.Collections.Generic;

namespace IxbeNo.DE.ServiceHelper
{
    /// <summary>
    /// Holds no fields, so its methods are independent of each other and need no setup call first.
    /// </summary>
    public class PermissionControlServiceHelper
    {
        /// <summary>
        /// 初始化数据，只需执行一次
        /// <para />
        /// 构建映射的菜单数据进数据库
        /// </summary>
        public static bool IntiData(Context ctx, long lRoleID)
        {
            // GetService is called before the try, so if getting the service throws, CloseService
            // is skipped and the exception goes straight to the caller; once the service is
            // obtained, the finally below releases it.
            var service = ServiceFactory.GetService<IPermissionControlService>(ctx);

            try
            {
                // The service's bool is returned as-is; the helper adds no guard against being run
                // more than once.
                return service.IntiData(ctx, lRoleID);
            }
            finally
            {
                // Runs on normal return and on exception alike, so a failed IntiData still
                // releases the service before the exception leaves this method.
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 根据登陆方名称取得权限
        /// </summary>
        public static DynamicObjectCollection GetEntryData(Context ctx, string entity, long roleID, long nodeID, string orgIDs)
        {
            var service = ServiceFactory.GetService<IPermissionControlService>(ctx);

            try
            {
                // orgIDs travels as one string and is neither split nor validated here; its format
                // is whatever the service expects.
                return service.GetEntryData(ctx, entity, roleID, nodeID, orgIDs);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 获取树形结构数据
        /// </summary>
        public static DynamicObjectCollection GetTreeData(Context ctx, string tableName, long parentID)
        {
            var service = ServiceFactory.GetService<IPermissionControlService>(ctx);

            try
            {
                // tableName and parentID are forwarded verbatim, and whatever collection the
                // service builds, empty or not, is returned directly.
                return service.GetTreeData(ctx, tableName, parentID);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 菜品控制-保存权限
        /// </summary>
        public static bool SaveFoodPermission(Context ctx, long roleID, DynamicObjectCollection obj, List<List<string>> oldFoodStatusList)
        {
            var service = ServiceFactory.GetService<IPermissionControlService>(ctx);

            try
            {
                // The Save...Permission helpers share this shape: roleID, the edited rows in obj
                // and the previous states as List<List<string>> are handed over as the same
                // objects, and the service's bool becomes the result.
                return service.SaveFoodPermission(ctx, roleID, obj, oldFoodStatusList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// POS权限控制
        /// </summary>
        public static bool SavePOSPermission(Context ctx, long roleID, DynamicObjectCollection obj, List<List<string>> oldPOSStatusList)
        {
            var service = ServiceFactory.GetService<IPermissionControlService>(ctx);

            try
            {
                return service.SavePOSPermission(ctx, roleID, obj, oldPOSStatusList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 退菜原因权限控制
        /// </summary>
        public static bool SaveCancelReasonPermission(Context ctx, long roleID, DynamicObjectCollection obj, List<List<string>> oldReasonStatusList)
        {
            var service = ServiceFactory.GetService<IPermissionControlService>(ctx);

            try
            {
                return service.SaveCancelReasonPermission(ctx, roleID, obj, oldReasonStatusList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }           
        }

        /// <summary>
        /// 付款方式权限
        /// </summary>
        public static bool SavePayTypePermission(Context ctx, long roleID, DynamicObjectCollection obj, List<List<string>> oldPayTypeStatusList)
        {
            var service = ServiceFactory.GetService<IPermissionControlService>(ctx);

            try
            {
                return service.SavePayTypePermission(ctx, roleID, obj, oldPayTypeStatusList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 平板POS权限控制
        /// </summary>
        public static bool SaveMobilePOSPermission(Context ctx, long roleID, DynamicObjectCollection obj, List<List<string>> oldPOSStatusList)
        {
            var service = ServiceFactory.GetService<IPermissionControlService>(ctx);

            try
            {
                // Differs from SavePOSPermission only in the service method it calls; the argument
                // list is identical.
                return service.SaveMobilePOSPermission(ctx, roleID, obj, oldPOSStatusList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        //刷新RowVersion
        public static bool ResetRowversion(Context ctx, string selOrgId, DynamicObjectCollection obj)
        {
            var service = ServiceFactory.GetService<IPermissionControlService>(ctx);

            try
            {
                // selOrgId is a string here, unlike the long organization ids elsewhere in this
                // class, and reaches the service unparsed.
                return service.ResetRowversion(ctx, selOrgId, obj);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 1.检查纪录是否已存在
        /// 2.检查该记录是否有跨组织使用
        /// </summary>
        public static bool Check(Context ctx, long lUseOrgId, string selBaseDataId)
        {
            var service = ServiceFactory.GetService<IPermissionControlService>(ctx);

            try
            {
                // Both checks in the summary run inside the service; this helper returns only its
                // single bool, so the result alone does not say which check failed.
                return service.Check(ctx, lUseOrgId, selBaseDataId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
 
        }

        /// <summary>
        /// 展示诊断权限结果
        /// </summary>
        public static DynamicObjectCollection ShowResult(Context ctx)
        {
            var service = ServiceFactory.GetService<IPermissionControlService>(ctx);

            try
            {
                // Takes nothing but the Context, so the returned collection depends only on what
                // the service reads for that context.
                return service.ShowResult(ctx);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
 
        }
    }
}
