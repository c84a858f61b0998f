/*
 * Answers whether an account may draw cash. The posted string and platform context go to
 * ShopOrderDrawCashService.IsAllowDrawCashService, and its result is serialized with
 * KDObjectConverter and written to the response as JSON.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.SCM.App.Core;
using System.Web;


namespace IxbeNo.DE.Mobile.Web.API
{
    public class ShopOrderDrawCashHelper
    {
        /// <summary> 
        /// check account whether can draw cash
        /// </summary>
        /// <param name="posData"></param>
        /// <param name="BOSContext"></param>
        /// <param name="context"></param>
        public static void IsAllowDrawCash(string posData, Context BOSContext, HttpContext context)
        {
            ShopOrderDrawCashService rule = new ShopOrderDrawCashService();
            var result = rule.IsAllowDrawCashService(posData, BOSContext);
            var json = KDObjectConverter.SerializeObject(result);
            // The content type is set before the write, so the body goes out labeled as JSON.
            context.Response.ContentType = "application/json";

            context.Response.Write(json);
        }
    }
}
