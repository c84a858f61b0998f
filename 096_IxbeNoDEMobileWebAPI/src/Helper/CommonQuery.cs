/*
 * Runs a bill query for posData with WebApiServiceCall.ExecuteBillQuery and writes the rows as a
 * JSON array into the HTTP response. Unlike the write handlers, it passes BOSContext itself rather
 * than a copy, and it ignores formId.
 */
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using System.Web;
using Kingdee.BOS.WebApi.FormService;
using Kingdee.BOS.Util;


namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    /// <summary>
    /// 列表查询来自云之家
    /// </summary>
    class CommonQuery : MobileApiServiceBase
    {
        /// <summary>
        /// 服务入口
        /// </summary>
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
              var result = WebApiServiceCall.ExecuteBillQuery(BOSContext, posData);
                // 返回结果拼接
                var json = KDObjectConverter.SerializeObject(result.ToArray());
                // The content type is set before the body is written. Execute then returns null,
                // since the body is already in the response.
                context.Response.ContentType = "application/json";
                context.Response.Write(json);

                return null;
        }
    }
}
