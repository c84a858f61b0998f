/*
 * Passes posData and the BOS context to MarketSaleQtyControlService.ExecuteService and returns its
 * JSON as is; formId and HTTP context are unused.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.SCM.App.Core;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    internal class MarketSaleQtyControl : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            var control = new MarketSaleQtyControlService();
            return control.ExecuteService(posData, BOSContext);
        }
    }
}
