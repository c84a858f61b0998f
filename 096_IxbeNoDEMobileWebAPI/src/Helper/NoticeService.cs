/*
 * Forwards posData and the BOS context to the core NoticeService.ExecuteService; the full
 * namespace is required because this class has the same name.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.SCM.App.Core;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    //获得公告
    internal class NoticeService : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            var notice = new IxbeNo.DE.SCM.App.Core.NoticeService();
            return notice.ExecuteService(posData, BOSContext);
        }
    }
}
