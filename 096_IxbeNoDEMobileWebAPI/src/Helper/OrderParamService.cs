/*
 * Returns the purchase-parameter JSON built by the SCM core OrderParamService from posData and the
 * context, ignoring formId and the HttpContext.
 */
using IxbeNo.DE.SCM.App.Core;
using Kingdee.BOS.JSON;
using Kingdee.BOS;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    /// <summary>
    /// 取得采购参数。
    /// </summary>
    class OrderParamService : MobileApiServiceBase
    {
        /// <summary>
        /// 服务响应的方法。
        /// </summary>
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            // Qualified because this class shares the name.
            var service = new SCM.App.Core.OrderParamService();
            return service.ExecuteService(posData, BOSContext);
        }
    }

}
