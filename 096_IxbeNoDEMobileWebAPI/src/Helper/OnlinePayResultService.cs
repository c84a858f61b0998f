/*
 * Hands posData plus the BOS and HTTP contexts to the core OnlinePayService.QueryOrder and returns
 * its JSON unchanged; formId is not read here.
 */
using System.Web;
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.SCM.App.Core;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    public class OnlinePayResultService : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            var onlinePayService = new IxbeNo.DE.SCM.App.Core.OnlinePayService();
            return onlinePayService.QueryOrder(posData, BOSContext, context);
        }
    }
}
