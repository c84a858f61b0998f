/*
 * Places a WeChat mini-program order through the gateway. Pay takes the user's openId and the
 * mini-program app id from the third-party app context and loads the receipt account's app id and
 * key. It then sends the order fields through the inherited GetRequestUrl and SendRequest to the
 * base payOrderBack path on the KDPayOrigin setting. The verified reply becomes a PayResult
 * through PayResultParse, including payUrl and the wexinJsapi field.
 */
using Kingdee.BOS;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using IxbeNo.DE.SCM.Common.Core.Utils;
using IxbeNo.DE.SCM.Common.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Web;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.SCM.App.Core.OnlinePay
{
    public class KDWXMiniProgramPay : BaseKDPay
    {
        public override PayResult Pay(Context ctx, PayParameter payParm, HttpContext httpContext)
        {
            // thirdUserId serves as the openId and suiteid as the sub app id; both must be
            // non-blank before anything is loaded or sent, otherwise KDException asks the user to
            // re-enter the app.
            string openId = ctx.ThirdApp.thirdUserId;
            string subAppId = ctx.ThirdApp.suiteid;
            if (string.IsNullOrWhiteSpace(openId) || string.IsNullOrWhiteSpace(subAppId))
            {
                throw new KDException(LogSystem, "缺少openId，无法进行支付，请重新进入本应用");
            }

            #region 根据总部收款账户获取支付AppId和支付Key
            var receiptAccountService = new HQReceiptAccountService();
            var hqReceiptAccount = receiptAccountService.LoadHQReceiptAccount(ctx, payParm.ReceiptAccountId);
            // Both values are used as stored; blank ones are rejected by ValidateHQReceiptAccount
            // where that is called.
            var kdAppId = hqReceiptAccount["FPayId"].ToString();
            var kdKey = hqReceiptAccount["FPaySecret"].ToString();
            #endregion

            //加密数据
            var dicData = GetPayRequestData(httpContext, payParm, subAppId, openId);

            var url = this.GetRequestUrl(KDPayOriginUrl, PayRelativeUri, dicData, kdAppId, kdKey);
            // Unlike the H5 flow, this posts the signed URL and returns data only after the
            // reply's nonce check; PayResultParse then maps code, msg and the data fields.
            var resultJObject = this.SendRequest(dicData, url, kdAppId, kdKey, "微信小程序支付");
            var payResult = this.PayResultParse(resultJObject);

            return payResult;
        }

        /// <summary>
        /// 组织下单请求参数
        /// </summary>
        /// <param name="payParam"></param>
        /// <returns></returns>
        private Dictionary<string, object> GetPayRequestData(HttpContext httpContext, PayParameter payParam, string subAppId, string openId)
        {
            // The client IP is the only orderTemplate field. As with every request here, the
            // dictionary is serialized into the encrypted sign rather than sent as plain fields.
            var clientIp = IPUtils.GetClientIP(httpContext);
            var orderTemplate = new Dictionary<string, object>();
            orderTemplate.Add("ip", clientIp);
            var dic = new Dictionary<string, object>
            {
                //智慧店铺自己的支付订单号，不传该字段会生成
                { "merOrderId", payParam.MerOrderId},
                //支付订单金额为元，所以要转换成分
                { "transAmt", MoneyConvertUtils.YuanToFen(payParam.PayAmount) },
                { "reqTime", DateTime.Now.ToString("yyyyMMddHHmmss") },//String(20, 必填），请求渠道时间，格式为yyyyMMddHHmmss。
                { "payType", "weixinpay"},//String(20, 必填），weixinpay（微信扫码)
                { "orderTemplate", orderTemplate },//对象（必填），支付模版
                { "kdBankValue", "WXXCXPAY" }, //String(20，必填，金蝶支付渠道标识：微信小程序支付：WXXCXPAY
                { "orderName", payParam.OrderName },//String(64，必填)，订单标题(名称)
                { "subAppid", subAppId },//String(20，必填），对应于微信开放平台中的小程序AppId
                { "userId", openId },//String(16, 必填），微信服务端返回的用户唯一标识
                { "limitCreditPay", false },//Boolean(必填），禁止使用微信信用卡支付：若上送false，则不禁止信用卡；若上送true，则禁止信用卡
                { "noticefyUrl", payParam.NotifyUrl },//String(255，必填），支付成功通知回调url
                { "attach", payParam.Attach} //String(255, 必填），用于回调数据携带
            };

            return dic;
        }

        /// <summary>
        /// 验证总部收款账户，微信小程序方式需要AppId和Key
        /// </summary>
        /// <param name="receiptAccount"></param>
        public override void ValidateHQReceiptAccount(DynamicObject receiptAccount)
        {
            // Runs the base checks, then requires a non-blank FPayId and FPaySecret, since both
            // sign the order request; each KDException names the account by its FNumber.
            base.ValidateHQReceiptAccount(receiptAccount);
            var number = receiptAccount["FNumber"].ToString();
            if (string.IsNullOrWhiteSpace(Convert.ToString(receiptAccount["FPayId"])))
            {
                throw new KDException(LogSystem, string.Format("总部收款账户{0}没有设置金蝶支付AppId", number));
            }


            if (string.IsNullOrWhiteSpace(Convert.ToString(receiptAccount["FPaySecret"])))
            {
                throw new KDException(LogSystem, string.Format("总部收款账户{0}没有设置金蝶支付Key", number));
            }
        }
    }
}
