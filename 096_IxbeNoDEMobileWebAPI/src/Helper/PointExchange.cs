/*
 * Delegates to PointExchangeService.ExecuteService with posData and the BOS context and returns
 * its JSON; formId and HTTP context are ignored.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.SCM.App.Core;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    internal class PointExchange : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            var areaService = new PointExchangeService();
            return areaService.ExecuteService(posData, BOSContext);
        }
    }
}
