/*
 * Sends a WeChat H5 payment request and, on success, adds a redirect back to the mobile app to the
 * returned pay URL. Pay loads the headquarters receipt account by id and reads its pay id, secret
 * and sub-app id. It builds the request fields in GetPayRequestData and hands them, with the id
 * and secret, to the inherited GetRequestUrl, SendRequest and PayResultParse in that order.
 * ValidateHQReceiptAccount runs the base checks and then requires the same three account fields to
 * be non-blank.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Mobile.Common.Core;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using IxbeNo.DE.SCM.Common.Core;
using IxbeNo.DE.SCM.Common.Core.Utils;
using System;
using System.Collections.Generic;
using System.Web;

namespace IxbeNo.DE.SCM.App.Core.OnlinePay
{
    public class KDWXH5Pay: BaseKDPay
    {
        public override PayResult Pay(Kingdee.BOS.Context ctx, PayParameter payParm, HttpContext httpContext)
        {
            var orgId = payParm.OrgId;
            var settleTypeId = payParm.SettleTypeId;
            HQReceiptAccountService hqReceiptAccountService = new HQReceiptAccountService();
            var receiptAccount = hqReceiptAccountService.LoadHQReceiptAccount(ctx, payParm.ReceiptAccountId);
            // Pay reads these three fields without checking them itself; the blank checks are in
            // ValidateHQReceiptAccount.
            var payId = receiptAccount["FPayId"].ToString();
            var paySecret = receiptAccount["FPaySecret"].ToString();
            var subAppId = receiptAccount["FSubAppId"].ToString();

            var requestData = this.GetPayRequestData(payParm, subAppId, httpContext);
            var redirectUrl = this.GetRequestUrl(KDPayOriginUrl, PayRelativeUri, requestData, payId, paySecret);
            var payResultObject = this.SendRequest(requestData, redirectUrl, payId, paySecret, "微信H5支付");
            var result = this.PayResultParse(payResultObject);
            if (result.IsSuccess)
            {
                // The redirect is added only when parsing reports success. It is appended as a raw
                // "&redirect_url=" parameter, so the pay URL is expected to already carry a query
                // string.
                var fullRedirectUrl = this.GetRedirectUrl(payParm.MerOrderId, payParm.MobileAppType.ToString(), httpContext, true);
                result.PayUrl = result.PayUrl + "&redirect_url=" + fullRedirectUrl;
            }
            return result;
        }

        /// <summary>
        /// Builds the flat field set for an H5 order. The amount goes from yuan to fen, so 12.34
        /// becomes 1234. reqTime is the server's local time as yyyyMMddHHmmss. The client IP is
        /// sent twice: inside orderTemplate and as spbillCreateIp. kdBankValue "WXH5PAY" is the
        /// value that separates this request from the official-account one.
        /// </summary>
        private Dictionary<string, object> GetPayRequestData(PayParameter payParam, string subAppId, HttpContext httpContext)
        {
            // MobileAppType is converted to int and then cast to the enum, so it must hold a value
            // that fits in an int.
            var appType = (MobileAppType)(System.Convert.ToInt32(payParam.MobileAppType));
            string systemType = GetSystemType(payParam.OperateSystem);
            var appName = this.GetAppName(appType);
            var appId = this.GetAppBundleId(payParam.OperateSystem, appType);
            var clientIP = IPUtils.GetClientIP(httpContext);
            Dictionary<string, object> orderTemplate = new Dictionary<string, object>();
            orderTemplate.Add("ip", clientIP);
            return new Dictionary<string, object>()
            {
                { "merOrderId", payParam.MerOrderId},
                { "transAmt", MoneyConvertUtils.YuanToFen(payParam.PayAmount)},
                {  "reqTime" , DateTime.Now.ToString("yyyyMMddHHmmss") },
                { "payType", "weixinpay" },
                { "orderTemplate", orderTemplate },
                { "kdBankValue", "WXH5PAY" },
                { "orderName", payParam.OrderName },
                { "subAppid", subAppId },
                { "systemType", systemType },
                { "appName", appName },
                { "appId", appId },
                { "spbillCreateIp", clientIP},
                {"noticefyUrl", payParam.NotifyUrl },
                {"attach", payParam.Attach}
            };
        }

        /// <summary>
        /// Runs the base checks first. It then throws a KDException naming the account number for
        /// the first blank field among FPayId, FPaySecret and FSubAppId, in that order.
        /// </summary>
        public override void ValidateHQReceiptAccount(DynamicObject receiptAccount)
        {
            base.ValidateHQReceiptAccount(receiptAccount);
            string number = receiptAccount["FNumber"].ToString();
            if (string.IsNullOrWhiteSpace(System.Convert.ToString(receiptAccount["FPayId"])))
            {
                throw new KDException($"{AbstractPay.LogSystem}", $"总部收款账户{number}没有设置金蝶支付AppId");
            }
            if (string.IsNullOrWhiteSpace(System.Convert.ToString(receiptAccount["FPaySecret"])))
            {
                throw new KDException($"{AbstractPay.LogSystem}", $"总部收款账户{number}没有设置金蝶支付Key");
            }
            if (string.IsNullOrWhiteSpace(System.Convert.ToString(receiptAccount["FSubAppId"])))
            {
                throw new KDException($"{AbstractPay.LogSystem}", $"总部收款账户{number}没有设置微信公众号");
            }
        }
    }
}
