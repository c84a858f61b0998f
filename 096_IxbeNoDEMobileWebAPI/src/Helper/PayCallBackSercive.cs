/*
 * Routes a payment callback by formId to the core OnlinePayService. "DE_SCMS_ApplyGools" goes to
 * CallBackHandOrder and "JALMEREN_Mobile_RechargeBill" to CallBackHandRechargeOrder.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.SCM.App.Core;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    //支付回调
    internal class PayCallBackSercive : MobileApiServiceBase
    {
        public override JSONObject  Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            var onlinePayService = new IxbeNo.DE.SCM.App.Core.OnlinePayService();
            // Any other formId matches no case, so this empty JSONObject is what gets returned.
            JSONObject jo = new JSONObject();

            switch (formId)
            {
                case ("DE_SCMS_ApplyGools"):
                    jo = onlinePayService.CallBackHandOrder(posData, BOSContext);
                    break;
                case ("JALMEREN_Mobile_RechargeBill"):
                    jo = onlinePayService.CallBackHandRechargeOrder(posData, BOSContext);
                    break;
            }
            return jo;
        }
    }
}
