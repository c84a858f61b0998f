/*
 * Forwards posData and the BOS context to MaterialService.GetMaterials and returns the material
 * JSON unchanged.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.Mobile.Web.API.Helper;
using IxbeNo.DE.SCM.App.Core;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    class GetMaterial : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            var service = new SCM.App.Core.MaterialService();
            return service.GetMaterials(posData, BOSContext);
        }
    }
}
