/*
 * Answers a credit account query. Select passes the posted data and the BOS Context to
 * CreditAccountInitService.ExecuteService and writes its JSON result as application/json. No
 * exception is caught here, so a failure in the service reaches the caller of Select.
 */
using Kingdee.BOS.JSON;
using System.Web;
using IxbeNo.DE.SCM.App.Core;
namespace IxbeNo.DE.Mobile.Web.API
{
    internal class CreditAccountInitHelper
    {
        /// <summary>
        /// 查询信用数据
        /// </summary>
        /// <param name="posData"></param>
        /// <param name="BOSContext"></param>
        /// <param name="context"></param>
        public static void Select(string posData, Kingdee.BOS.Context BOSContext, HttpContext context)
        {
            CreditAccountInitService service = new CreditAccountInitService();
            JSONObject result = service.ExecuteService(posData, BOSContext);
            string returnStr = KDObjectConverter.SerializeObject(result);
            context.Response.ContentType = "application/json";
            context.Response.Write(returnStr);
        }
    }
}
