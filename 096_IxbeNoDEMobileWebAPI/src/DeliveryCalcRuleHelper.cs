/*
 * Answers the delivery calculation rule query. Select runs DeliveryCalcRuleService.ExecuteService
 * on the posted data with the BOS Context and writes the serialized JSON result to the response.
 * Nothing is caught here, so service exceptions propagate to whoever calls Select.
 */
using Kingdee.BOS.JSON;
using System.Web;
using IxbeNo.DE.SCM.App.Core;
namespace IxbeNo.DE.Mobile.Web.API
{
    internal class DeliveryCalcRuleHelper
    {
        /// <summary>
        /// 退补运算规则查询接口
        /// </summary>
        /// <param name="posData"></param>
        /// <param name="BOSContext"></param>
        /// <param name="context"></param>
        public static void Select(string posData, Kingdee.BOS.Context BOSContext, HttpContext context)
        {
            DeliveryCalcRuleService service = new DeliveryCalcRuleService();
            JSONObject result = service.ExecuteService(posData, BOSContext);
            string returnStr = KDObjectConverter.SerializeObject(result);
            context.Response.ContentType = "application/json";
            context.Response.Write(returnStr);
        }
    }
}
