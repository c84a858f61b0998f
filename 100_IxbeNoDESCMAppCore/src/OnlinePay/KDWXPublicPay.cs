/*
 * Handles WeChat official-account payment for users who came in through that account. Pay requires
 * openId and wxAppId in the session and loads the headquarters receipt account. It rejects the
 * payment when the session app id differs from the account's sub-app id. It then sends an order
 * that carries the openId as userId, using the same URL, send and parse steps as the other Kingdee
 * pay classes. Its own PayResultParse takes the pay URL from data.payUrlPublic. On success Pay
 * appends a redirect URL and a URL-encoded iframe URL built from the request's Referer.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using IxbeNo.DE.SCM.Common.Core;
using System;
using System.Collections.Generic;
using System.Web;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.SCM.Common.Core.Utils;

namespace IxbeNo.DE.SCM.App.Core.OnlinePay
{
    public class KDWXPublicPay : BaseKDPay
    {
        public override PayResult Pay(Context ctx, PayParameter payParm, HttpContext httpContext)
        {
            // The session must already hold the openId from entering the app. A missing or
            // whitespace-only value stops the payment before anything is loaded.
            object openIdValue = httpContext.Session["openId"];
            string openId = openIdValue != null ? openIdValue.ToString() : string.Empty;
            if (string.IsNullOrWhiteSpace(openId))
                throw new Kingdee.BOS.KDException(LogSystem, "缺少openId，无法进行支付，请重新进入本应用");
           
            string wxAppId = System.Convert.ToString(httpContext.Session["wxAppId"]);
            if(string.IsNullOrWhiteSpace(wxAppId))
                throw new Kingdee.BOS.KDException(LogSystem, "缺少wxAppId，无法进行支付，请重新进入本应用");

            var orgId = payParm.OrgId;
            var settleTypeId = payParm.SettleTypeId;
            HQReceiptAccountService hqReceiptAccountService = new HQReceiptAccountService();
            var receiptAccount = hqReceiptAccountService.LoadHQReceiptAccount(ctx,payParm.ReceiptAccountId);
            var payId = receiptAccount["FPayId"].ToString();
            var paySecret = receiptAccount["FPaySecret"].ToString();
            var subAppId = receiptAccount["FSubAppId"].ToString();
            // Ordinal comparison, so case matters. The check runs before any request is built, so
            // a mismatched account never reaches the pay service.
            if(!wxAppId.Equals(subAppId,StringComparison.Ordinal))
                throw new Kingdee.BOS.KDException(LogSystem, "总部收款账户配置的微信公众号与登录的微信公众号不一致");

            var requestData = this.GetPayRequestData(httpContext, payParm, subAppId, openId);
            var redirectUrl = this.GetRequestUrl(KDPayOriginUrl, PayRelativeUri, requestData, payId, paySecret);
            var payResultObject = this.SendRequest(requestData, redirectUrl, payId, paySecret, "微信公众号支付");
            PayResult result = this.PayResultParse(payResultObject);
            if (result.IsSuccess)
            {
                var fullRedirectUrl = this.GetRedirectUrl(payParm.MerOrderId, payParm.MobileAppType.ToString(), httpContext, true);
                var iframeUrl = HttpUtility.UrlEncode(this.GetIframeUrl(httpContext));
                // The parameter here is "redirectUrl", not the H5 class's "redirect_url". Only the
                // iframe URL is URL-encoded; the redirect URL is appended as GetRedirectUrl
                // returns it.
                result.PayUrl = result.PayUrl + "&redirectUrl=" + fullRedirectUrl + "&iframeUrl=" + iframeUrl;
            }
            return result;
        }

        /// <summary>
        /// Compared with the H5 request, this sends the openId as userId and sets limitCreditPay to
        /// false. It uses kdBankValue "WXPUBLICPAY" and leaves out the system type, app name, app
        /// id and spbillCreateIp fields. The amount is still converted from yuan to fen.
        /// </summary>
        private Dictionary<string, object> GetPayRequestData(HttpContext httpContext,
            PayParameter payParam, string subAppId, string openId)
        {
            var clientIP = IPUtils.GetClientIP(httpContext);
            var orderTemplate = new Dictionary<string, object>();
            orderTemplate.Add("ip", clientIP);
            return new Dictionary<string, object>()
            {
                { "merOrderId", payParam.MerOrderId},
                { "transAmt", MoneyConvertUtils.YuanToFen(payParam.PayAmount)},
                {  "reqTime" , DateTime.Now.ToString("yyyyMMddHHmmss") },
                { "payType", "weixinpay" },
                { "orderTemplate", orderTemplate },
                { "kdBankValue", "WXPUBLICPAY" },
                { "orderName", payParam.OrderName },
                { "subAppid", subAppId },
                { "userId", openId },
                { "limitCreditPay", false },
                {"noticefyUrl", payParam.NotifyUrl },
                { "attach", payParam.Attach }
            };
        }

        /// <summary>
        /// Same order of checks as the H5 class. The base validation runs first, then the first
        /// blank field among FPayId, FPaySecret and FSubAppId throws with the account number.
        /// </summary>
        public override void ValidateHQReceiptAccount(DynamicObject receiptAccount)
        {
            base.ValidateHQReceiptAccount(receiptAccount);
            string number = receiptAccount["FNumber"].ToString();
            if (string.IsNullOrWhiteSpace(Convert.ToString(receiptAccount["FPayId"])))
            {
                throw new Kingdee.BOS.KDException(LogSystem, $"总部收款账户{number}没有设置金蝶支付AppId");
            }
            if (string.IsNullOrWhiteSpace(Convert.ToString(receiptAccount["FPaySecret"])))
            {
                throw new Kingdee.BOS.KDException(LogSystem, $"总部收款账户{number}没有设置金蝶支付Key");
            }
            if (string.IsNullOrWhiteSpace(Convert.ToString(receiptAccount["FSubAppId"])))
            {
                throw new Kingdee.BOS.KDException(LogSystem, $"总部收款账户{number}没有设置微信公众号");
            }
        }

        /// <summary>
        /// Takes the Referer of the current request and adds a hash route to it. If there is no
        /// Referer, string concatenation yields just "#/wx_public_pay_bg".
        /// </summary>
        private string GetIframeUrl(HttpContext httpContext)
        {
            var path = httpContext.Request.ServerVariables["HTTP_REFERER"];
            return path + "#/wx_public_pay_bg";
        }

        /// <summary>
        /// A code of 0 means success. The message, order id, pay URL (from payUrlPublic) and
        /// kdTransStatus are copied only when a data object is present. Any other code gives a
        /// failed result that carries just the msg text.
        /// </summary>
        protected override PayResult PayResultParse(JSONObject result)
        {
            PayResult payResult = new PayResult();
            if (result == null)
            {
                throw new ArgumentNullException("参数result为空！");
            }
            if (result.GetInt("code") == 0)
            {
                payResult.IsSuccess = true;
                payResult.Message = result.GetString("msg");
                JSONObject data = result.GetJSONObject("data");
                if (data != null)
                {
                    payResult.MerOrderId = data.GetString("merOrderId");
                    payResult.PayUrl = data.GetString("payUrlPublic");
                    payResult.TransStatus = data.GetString("kdTransStatus");
                }
            }
            else
            {
                payResult.IsSuccess = false;
                payResult.Message = result.GetString("msg");
            }
            return payResult;
        }
    }
}
