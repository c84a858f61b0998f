/*
 * Pushes the source bills in posData for formId to a target via WebApiServiceCall.Push. It uses a
 * copy of BOSContext and lets BaseFunc.HandlerCommonResponse build the reply.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using System.Web;
using Kingdee.BOS.WebApi.FormService;
using Kingdee.BOS.Util;


namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    /// <summary>
    /// 下推来自云之家
    /// </summary>
    class CommonPush : MobileApiServiceBase
    {
        /// <summary>
        /// 服务入口
        /// </summary>
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {

            //因集成调用有IsWebApi

            Context newBOSContext = ObjectUtils.CreateCopy(BOSContext) as Context;
            var result = WebApiServiceCall.Push(newBOSContext, formId, posData);

            //这里面会自动处理  返回结果
            BaseFunc.HandlerCommonResponse(context, result, posData);
           // The reply is handed over with the HttpContext, so null is returned.
           return null;
        }
    }
}
