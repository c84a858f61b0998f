/*
 * Starts an Alipay H5 payment by building a signed gateway page URL instead of calling the
 * gateway. Pay loads the receipt account's app id and key, assembles the order fields, and lets
 * the inherited GetRequestUrl encrypt them into the query of a URL on the origin read from the
 * KDPayOldOrigin setting. That URL is only checked for shape and returned as PayUrl for the client
 * to open, so no HTTP request or reply verification happens here.
 */
using Kingdee.BOS;
using Kingdee.BOS.Log;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using IxbeNo.DE.SCM.Common.Core;
using IxbeNo.DE.SCM.Common.Core.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Web;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.SCM.App.Core.OnlinePay
{
    /// <summary>
    /// 金蝶支付宝H5
    /// </summary>
    public class KDAliH5Pay : BaseKDPay
    {
        /// <summary>
        /// 旧金蝶支付源地址配置节点
        /// </summary>
        static readonly string KDPayOldOriginConfigKey = "KDPayOldOrigin";

        protected override string KDPayOriginUrl
        {
            get
            {
                return KDConfiguration.Current.GetAppSettingItemValue(KDPayOldOriginConfigKey);
            }
        }

        protected override String PayRelativeUri
        {
            get
            {
                return "view/alipay/h5pay";
            }
        }

        public override PayResult Pay(Context ctx, PayParameter payParm, HttpContext httpContext)
        {
            #region 根据总部收款账户获取支付AppId和支付Key
            var receiptAccountService = new HQReceiptAccountService();
            var hqReceiptAccount = receiptAccountService.LoadHQReceiptAccount(ctx, payParm.ReceiptAccountId);
            // Both values are used as stored; blank ones are rejected by ValidateHQReceiptAccount
            // where that is called.
            var kdAppId = hqReceiptAccount["FPayId"].ToString();
            var kdKey = hqReceiptAccount["FPaySecret"].ToString();
            #endregion

            //加密数据
            var dicData = this.GetPayRequestData(httpContext, payParm);

            var url = this.GetRequestUrl(KDPayOriginUrl, PayRelativeUri, dicData, kdAppId, kdKey);

            #region 验证url
            // The same shape check SendRequest applies, done here because this flow never calls
            // SendRequest.
            if (!URLUtils.IsURL(url))
            {
                Logger.Info(LogSystem, String.Format("金蝶电子支付的接口地址有误!Url:{0}", url));
                throw new KDException(LogSystem, "金蝶电子支付的接口地址有误!");
            }
            #endregion

            // IsSuccess reflects only that the URL was built; nothing has been sent to the gateway
            // yet.
            var res = new PayResult();
            res.IsSuccess = true;
            res.PayUrl = url;
            res.MerOrderId = payParm.MerOrderId;

            return res;
        }

        #region 支付宝H5请求数据生成
        private Dictionary<string, object> GetPayRequestData(HttpContext httpContext, PayParameter payParm)
        {
            // The client IP is sent twice: inside orderTemplate and as spbillCreateIp.
            var clientIp = IPUtils.GetClientIP(httpContext);
            var orderTemplate = new Dictionary<string, object>();
            orderTemplate.Add("ip", clientIp);

            // reqTime uses server local time. The whole dictionary is serialized into the
            // encrypted sign, so quitUrl and redirectUrl are built unencoded and are encoded
            // together with it.
            return new Dictionary<string, object>
            {
                //智慧店铺自己的支付订单号，不传该字段会生成
                {"merOrderId", payParm.MerOrderId},
                //支付订单金额为元，所以要转换成分
                {"transAmt", MoneyConvertUtils.YuanToFen(payParm.PayAmount)},
                //请求时间
                {"reqTime", DateTime.Now.ToString("yyyyMMddHHmmss")},
                //支付方式，支付宝扫码：alipay2
                {"payType", "alipay2"},
                //支付网关模板信息，商户必须上送			
                {"orderTemplate", orderTemplate},
                //金蝶支付渠道值
                {"kdBankValue", "WXH5PAY"},
                //商品名称
                {"orderName", payParm.OrderName},
                //退出支付登录请求url
                {"quitUrl", this.GetRedirectUrl(payParm.MerOrderId, payParm.MobileAppType.ToString(), httpContext, false)},//金蝶那边需要加码
                //支付成功或取消或失败跳转的url
                {"redirectUrl", this.GetRedirectUrl(payParm.MerOrderId, payParm.MobileAppType.ToString(), httpContext, false)},//金蝶那边需要加码
                //浏览器ip
                {"spbillCreateIp", clientIp},
                //支付成功通知回调url
                {"noticefyUrl", payParm.NotifyUrl},
                //用于回调数据携带
                {"attach", payParm.Attach}
            };
        }
        #endregion

        /// <summary>
        /// 验证总部收款账户，支付宝H5方式需要AppId和Key
        /// </summary>
        /// <param name="receiptAccount"></param>
        public override void ValidateHQReceiptAccount(DynamicObject receiptAccount)
        {
            // Runs the base checks first, then requires a non-blank FPayId and FPaySecret, because
            // both are needed to sign the URL; each error names the account by its FNumber.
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
