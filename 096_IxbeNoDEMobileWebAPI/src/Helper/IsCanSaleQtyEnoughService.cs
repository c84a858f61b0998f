/*
 * Forwards posData and the BOS context to CanSaleQtyService.CheckIsEnough and returns its JSON
 * unchanged.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.Mobile.Web.API.Helper;
using IxbeNo.DE.SCM.App.Core;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    class IsCanSaleQtyEnoughService : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            var service = new SCM.App.Core.CanSaleQtyService();
            return service.CheckIsEnough(posData, BOSContext);
        }
    }
}
