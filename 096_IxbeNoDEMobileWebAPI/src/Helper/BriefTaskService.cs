/*
 * Passes posData and the context to SCM.App.Core.BriefTaskService and returns its result. The
 * qualifier is needed because this class has the same name.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    class BriefTaskService : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            var service = new SCM.App.Core.BriefTaskService();
            return service.ExecuteService(posData, BOSContext);
        }
    }

}
