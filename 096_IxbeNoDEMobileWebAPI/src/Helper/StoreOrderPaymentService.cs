/*
 * Forwards posData and the BOS context to the core StoreOrderPaymentService.ExecuteService, named
 * in full since this class shares its name.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.SCM.App.Core;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    internal class StoreOrderPaymentService : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            var orderService = new IxbeNo.DE.SCM.App.Core.StoreOrderPaymentService();
            return orderService.ExecuteService(posData, BOSContext);
        }
    }
}
