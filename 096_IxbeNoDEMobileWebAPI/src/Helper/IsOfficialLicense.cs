/*
 * Returns whatever LicenseService.IsOfficialLicense builds from the BOS and HTTP contexts,
 * unchanged; formId and posData are not read.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.SCM.App.Core;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    //是否正版
    internal class IsOfficialLicense : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            var notice = new LicenseService();
            var jo = notice.IsOfficialLicense(BOSContext, context);
            return jo;
        }
    }
}
