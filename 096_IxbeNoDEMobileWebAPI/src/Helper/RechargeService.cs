/*
 * Performs a recharge through OnlinePayService.Recharge. Unlike the other delegating handlers, it
 * also passes the HttpContext on to the service.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using System.Web;
using IxbeNo.DE.SCM.App.Core;


namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    /// <summary>
    /// 微客电商订单充值服务
    /// </summary>
    class RechargeService : MobileApiServiceBase
    {
        /// <summary>
        /// 服务入口
        /// </summary>
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            var service = new IxbeNo.DE.SCM.App.Core.OnlinePayService();
            return service.Recharge(posData, BOSContext,context);
        }
    }
}
