/*
 * Static wrappers around IMobileOrderLicenseService that answer licensing questions for the mobile
 * API: the licensed version, its module code, and whether a given API action or module may be
 * used. Each method resolves the service from the context, returns the service's answer unchanged
 * and releases the service in a finally block. The helpers keep no state, so they can be called in
 * any order.
 */
using Kingdee.BOS.Util;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.Mobile;
using Kingdee.BOS;
using IxbeNo.DE.Core.Mobile;

namespace IxbeNo.DE.ServiceHelper.Mobile
{
    /// <summary>
    /// 移动服务接口授权
    /// </summary>
    public class MobileOrderLicenseServiceHelper
    {
        #region MobileOrderLicenseServiceHelper
        /// <summary>
        /// 获取当前授权的版本
        /// </summary>
        public static OrderLicenseVersion GetVersion(Context ctx)
        {
            var service = ServiceFactory.GetService<IMobileOrderLicenseService>(ctx);
            try
            {
                return service.GetVersion(ctx);
            }
            finally { ServiceFactory.CloseService(service); }
        }
        /// <summary>
        /// 获取该版本绑定的模块
        /// </summary>
        public static string GetLicModuleCode(Context ctx)
        {
            var service = ServiceFactory.GetService<IMobileOrderLicenseService>(ctx);
            try
            {
                return service.GetLicModuleCode(ctx);
            }
            finally { ServiceFactory.CloseService(service); }
        }
        /// <summary>
        /// 接口是否可使用
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="actionName"></param>
        /// <returns></returns>
        public static bool IsApiCanUse(Context ctx, string actionName)
        {
            // actionName is passed through as given. The boolean comes straight from the service,
            // with no caching here, so each check makes a fresh service call.
            var service = ServiceFactory.GetService<IMobileOrderLicenseService>(ctx);
            try
            {
                return service.IsApiCanUse(ctx, actionName);
            }
            finally { ServiceFactory.CloseService(service); }
        }
        /// <summary>
        /// 某模块是否可使用
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="module"></param>
        /// <returns></returns>
        public static bool IsModuleCanUse(Context ctx, string module)
        {
            // Same pattern as IsApiCanUse, keyed by a module string instead of an action name.
            var service = ServiceFactory.GetService<IMobileOrderLicenseService>(ctx);
            try
            {
                return service.IsModuleCanUse(ctx, module);
            }
            finally { ServiceFactory.CloseService(service); }
        }

        #endregion
    }

}
