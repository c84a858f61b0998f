/*
 * Exposes two static HTTP handlers that hand the posted data and BOS context to a new
 * ShopAccTypeSortService, one for selecting and one for updating. Each handler serializes the
 * returned JSONObject and writes it to the response.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.SCM.App.Core;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API
{
    class ShopAccTypeSortHelper
    {
        public static void Select(string posData, Context BOSContext, HttpContext context)
        {
            ShopAccTypeSortService sortService = new ShopAccTypeSortService();

            JSONObject result = sortService.SelectService(posData, BOSContext);
            string data = KDObjectConverter.SerializeObject(result);

            // The content type is set before writing so clients read the body as JSON.
            context.Response.ContentType = "application/json";
            context.Response.Write(data);
        }

        public static void Update(string posData, Context BOSContext, HttpContext context)
        {
            ShopAccTypeSortService sortService = new ShopAccTypeSortService();

            JSONObject result = sortService.UpdateService(posData, BOSContext);
            string data = KDObjectConverter.SerializeObject(result);

            context.Response.ContentType = "application/json";
            context.Response.Write(data);
        }
    }
}
