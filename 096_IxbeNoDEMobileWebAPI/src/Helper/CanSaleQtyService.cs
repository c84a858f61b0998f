/*
 * Returns the saleable-quantity JSON produced by the SCM core CanSaleQtyService from posData and
 * the context; formId and the HttpContext are ignored.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    /// <summary>
    /// 可销售数量
    /// </summary>
    class CanSaleQtyService : MobileApiServiceBase
    {
        /// <summary>
        /// 服务响应的方法
        /// </summary>
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            // Qualified, since unqualified CanSaleQtyService would mean this handler class.
            var service = new SCM.App.Core.CanSaleQtyService();
            return service.ExecuteService(posData, BOSContext);
        }
    }
}
