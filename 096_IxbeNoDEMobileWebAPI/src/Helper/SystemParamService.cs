/*
 * Forwards posData and the BOS context to the core SystemParamService.ExecuteService, fully
 * qualified because this class has the same name.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.SCM.App.Core;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    internal class SystemParamService : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            var sysParamService = new IxbeNo.DE.SCM.App.Core.SystemParamService();
            return sysParamService.ExecuteService(posData, BOSContext);
        }
    }
}
