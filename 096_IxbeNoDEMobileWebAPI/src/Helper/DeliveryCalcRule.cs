/*
 * Hands posData and the context to SCM.App.Core.DeliveryCalcRuleService and returns its JSON
 * unchanged. formId and the HttpContext are not used, and unlike most handlers here, this class is
 * public.
 */
using Kingdee.BOS.JSON;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    public class DeliveryCalcRule : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {

            var service = new SCM.App.Core.DeliveryCalcRuleService();
            return service.ExecuteService(posData, BOSContext);
        }
    }
}
