/*
 * Passes posData and the BOS context to CreditAccountInitService.ExecuteService and returns its
 * JSON unchanged; formId and the HTTP context are not read.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.SCM.App.Core;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    internal class SelCreditAccountInit : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            var StoreSelOrderService = new CreditAccountInitService();
            return StoreSelOrderService.ExecuteService(posData, BOSContext);
        }
    }
}
