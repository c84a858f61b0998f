/*
 * Fetches a form's data through WebApiServiceCall.View, running on a copy of the BOS context made
 * by ObjectUtils.CreateCopy. It hands the result to BaseFunc.HandlerCommonResponse and returns
 * null.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Util;
using Kingdee.BOS.WebApi.FormService;
using System.Web;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    class CommonView : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            Context newCtx = ObjectUtils.CreateCopy(BOSContext) as Context;
            object data = WebApiServiceCall.View(newCtx, formId, posData);
            BaseFunc.HandlerCommonResponse(context, data, posData);
            return null;
        }
    }
}
