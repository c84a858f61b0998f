/*
 * Forwards posData and the BOS context to GetExpectQtyService.ExecuteService and returns its JSON
 * unchanged.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.Mobile.Web.API.Helper;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    class GetExpectQty : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            var service = new SCM.App.Core.GetExpectQtyService();
            return service.ExecuteService(posData, BOSContext);
        }
    }
}
