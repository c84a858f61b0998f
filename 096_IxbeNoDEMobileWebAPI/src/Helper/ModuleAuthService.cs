/*
 * Answers whether a module is subscribed or usable by passing posData and the context to
 * LicenseService.IsModuleCanUse. Its JSON is returned unchanged.
 */
using IxbeNo.DE.SCM.App.Core;
using Kingdee.BOS.JSON;
using Kingdee.BOS;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    /// <summary>
    /// API接口：查询模块是否已订阅或使用。
    /// </summary>
    class ModuleAuthService : MobileApiServiceBase
    {
        /// <summary>
        /// 服务响应的方法。
        /// </summary>
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            var service = new LicenseService();
            var result = service.IsModuleCanUse(posData, BOSContext);
            return result;
        }

    }

}
