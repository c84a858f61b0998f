/*
 * Gets delivery organizations by calling GetDeliveryOrg on a BizRelationshipService with posData
 * and the context, and returns its JSON as is; formId and the HttpContext are unused.
 */
using IxbeNo.DE.SCM.App.Core;
using Kingdee.BOS.JSON;
using Kingdee.BOS;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    /// <summary>
    /// 手机码表-DeliveryOrgService
    /// </summary>
    class DeliveryOrgService : MobileApiServiceBase
    {
        /// <summary>
        /// 服务响应的方法
        /// </summary>
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            var service = new BizRelationshipService();
            return service.GetDeliveryOrg(posData, BOSContext);
        }

    }

}
