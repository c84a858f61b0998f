/*
 * Forwards posData and the current context to the SCM core BalanceAccountService and returns its
 * JSON unchanged. formId and the HttpContext are unused.
 */
using IxbeNo.DE.SCM.App.Core;
using Kingdee.BOS.JSON;
using Kingdee.BOS;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    /// <summary>
    /// 取得用户会计制度信息的方案
    /// </summary>
    class BalanceAccountService : MobileApiServiceBase
    {
        /// <summary>
        /// 服务响应的方法
        /// </summary>
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            // The namespace qualifier is required: unqualified, the name would bind to this
            // handler class itself.
            var service = new SCM.App.Core.BalanceAccountService();
            return service.ExecuteService(posData, BOSContext);
        }

    }

}
