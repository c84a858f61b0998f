/*
 * Cancels an order by calling the "CancelOrder" operation on the DE_SCMS_ApplyGools form through
 * WebApiServiceCall.Execute, whatever formId is passed in.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Util;
using IxbeNo.DE.Mobile.Web.API.Helper;
using System.Web;
using Kingdee.BOS.WebApi.FormService;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    class CancelOrder : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            // The call runs on a copy made by ObjectUtils.CreateCopy, not on the caller's context
            // object.
            Context newCtx = ObjectUtils.CreateCopy(BOSContext) as Context;
            object data = WebApiServiceCall.Execute(newCtx, "DE_SCMS_ApplyGools", "CancelOrder", posData);
            BaseFunc.HandlerCommonResponse(context, data, posData);
            // The result goes to BaseFunc.HandlerCommonResponse together with the HTTP context,
            // and null is returned instead of a JSONObject.
            return null;
        }
    }
}
