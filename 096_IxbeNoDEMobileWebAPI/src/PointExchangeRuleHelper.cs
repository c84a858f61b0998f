/*
 * Two thin HTTP endpoints, each passing the posted string and platform context to a service's
 * ExecuteService, then serializing its result with KDObjectConverter and writing it to the
 * response as JSON. Neither method checks its inputs or catches exceptions.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.SCM.App.Core;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API
{
    class PointExchangeRuleHelper
    {
        public static void Select(string posData, Context BOSContext, HttpContext context)
        {
            PointExchangeRuleService rule = new PointExchangeRuleService();
            var result = rule.ExecuteService(posData, BOSContext);
            var json = KDObjectConverter.SerializeObject(result);
            context.Response.ContentType = "application/json";

            context.Response.Write(json);
        }

        public static void PointExchange(string posData, Context BOSContext, HttpContext context)
        {
            PointExchangeService rule = new PointExchangeService();
            var result = rule.ExecuteService(posData, BOSContext);
            var json = KDObjectConverter.SerializeObject(result);
            context.Response.ContentType = "application/json";

            context.Response.Write(json);
        }
    }
}
