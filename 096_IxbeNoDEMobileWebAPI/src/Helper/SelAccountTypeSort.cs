/*
 * Calls SelectService on a new ShopAccTypeSortService with posData and the context and returns its
 * JSON. UpdAccountTypeSort uses the same service's UpdateService.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using System.Web;
using IxbeNo.DE.SCM.App.Core;


namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    class SelAccountTypeSort : MobileApiServiceBase
    {
        /// <summary>
        /// 服务入口
        /// </summary>
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            var service = new ShopAccTypeSortService();
            return service.SelectService(posData, BOSContext);
        }
    }
}
