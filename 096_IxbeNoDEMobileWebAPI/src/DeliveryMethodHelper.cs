/*
 * Answers the delivery method query. Select hands the posted data and BOS Context to
 * DeliveryMethodService.ExecuteService and writes the JSON it returns as application/json.
 * Exceptions are not caught here and pass up to the caller of Select.
 */
using Kingdee.BOS.JSON;
using System.Web;
using IxbeNo.DE.SCM.App.Core;
namespace IxbeNo.DE.Mobile.Web.API
{
    internal class DeliveryMethodHelper
    {
        /// <summary>
        /// 查询配送方式
        /// </summary>
        /// <param name="posData"></param>
        /// <param name="BOSContext"></param>
        /// <param name="context"></param>
        public static void Select(string posData, Kingdee.BOS.Context BOSContext, HttpContext context)
        {
            DeliveryMethodService Service = new DeliveryMethodService();
            JSONObject result = Service.ExecuteService(posData, BOSContext);
            string returnStr = KDObjectConverter.SerializeObject(result);
            context.Response.ContentType = "application/json";
            context.Response.Write(returnStr);
        }
    }
}
