/*
 * Calls OnlinePay on the core OnlinePayService with posData and both contexts; the full namespace
 * keeps the call from resolving to this same-named class.
 */
using System.Web;
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.SCM.App.Core;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    public class OnlinePayService : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            var onlinePayService = new IxbeNo.DE.SCM.App.Core.OnlinePayService();
            return onlinePayService.OnlinePay(posData, BOSContext,context);
        }
    }
}
