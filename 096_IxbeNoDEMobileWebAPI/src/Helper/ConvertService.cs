/*
 * Runs the SCM core ConvertService on posData and the context and returns its JSON as is; formId
 * and the HttpContext are not used.
 */
using IxbeNo.DE.SCM.App.Core;
using Kingdee.BOS.JSON;
using Kingdee.BOS;
using System.Web;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.SCM.ServiceHelper;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    /// <summary>
    /// 转换服务入口
    /// </summary>
    class ConvertService : MobileApiServiceBase
    {
        /// <summary>
        /// 服务入口
        /// </summary>
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            //调用具体的服务执行
            var service = new SCM.App.Core.ConvertService();
            // Written with the SCM.App.Core prefix because an unqualified ConvertService would
            // resolve to this handler class.
            var result = service.ExecuteService(posData, BOSContext);

            return result;
        }
    }
}
