/*
 * Hands posData to MessageCenterService.HandleMessage and wraps whatever it returns with
 * MobileCommonService.WrapSuccess, passing 0 as the second argument. Exceptions are not caught
 * here.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.App.Core.Mobile;
using IxbeNo.DE.Common;
using IxbeNo.DE.Mobile.Web.API;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    //消息中心
    internal class SendToMessageCenter : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            var msgCenter = new MessageCenterService();
            var jo = msgCenter.HandleMessage(BOSContext, posData);
            return MobileCommonService.WrapSuccess(jo, 0);
        }
    }
}
