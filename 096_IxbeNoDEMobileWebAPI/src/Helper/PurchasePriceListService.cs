/*
 * Returns the JSON that PriceService.GetDefaultPurchasePriceList builds from posData and the BOS
 * context; formId and the HTTP context play no part.
 */
using System.Web;
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.SCM.App.Core;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    internal class PurchasePriceListService : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            var priceService = new PriceService();
            return priceService.GetDefaultPurchasePriceList(posData, BOSContext);
        }
    }
}
