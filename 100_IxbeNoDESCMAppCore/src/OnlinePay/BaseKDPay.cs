/*
 * Talks to the Kingdee payment gateway to query orders, request refunds and query refunds, and
 * supplies the request, crypto and parsing steps that the concrete pay classes reuse. Each
 * operation loads the headquarters receipt account, takes its app id and key, and puts the
 * business fields in a dictionary. GetRequestUrl wraps that dictionary with a fresh nonce and a
 * version, AES-encrypts it under the account key into a sign parameter, and appends it to the
 * configured origin plus a per-operation relative path. SendRequest posts that URL, decrypts the
 * sign in the reply, checks its nonce against the reply's plain nonce and wraps the inner data. A
 * matching parse method then turns the wrapped data into a typed result, and subclasses change
 * endpoints by overriding the virtual origin and relative-path properties.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.Core.Mobile;
using IxbeNo.DE.Mobile.Common.Core;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using IxbeNo.DE.SCM.Common.Core;
using IxbeNo.DE.SCM.Common.Core.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using Kingdee.BOS.Orm.DataEntity;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace IxbeNo.DE.SCM.App.Core.OnlinePay
{
    public class BaseKDPay : AbstractPay
    {
        #region 电子支付测试
        /// <summary>
        /// Process-wide switch shared by every instance; when true, SendRequest logs each request's
        /// data and the decrypted response data at Info level after a zero code.
        /// </summary>
        static bool IsTest = false;
        #endregion

        /// <summary>
        /// 金蝶支付源地址配置节点
        /// </summary>
        static readonly string KDPayOriginConfigKey = "KDPayOrigin";

        /// <summary>
        /// 金蝶支付源地址
        /// </summary>
        protected virtual string KDPayOriginUrl
        {
            get
            {
                // GetRequestUrl concatenates this value directly with a relative path such as
                // api/kdPay/queryOrder and inserts no separator, so the configured origin has to
                // end with its own slash; an empty value makes GetRequestUrl throw.
                return KDConfiguration.Current.GetAppSettingItemValue(KDPayOriginConfigKey);
            }
        }

        /// <summary>
        /// 下单支付url
        /// </summary>
        protected virtual String PayRelativeUri
        {
            // Read by subclasses' Pay methods; the mini-program class keeps this path, while the
            // Alipay H5 class overrides it with its own page path.
            get
            {
                //小程序方式
                return "api/kdPay/payOrderBack";
            }
        }

        /// <summary>
        /// 查单url
        /// </summary>
        protected virtual string QueryOrderRelativeUri
        {
            get
            {
                // Each relative path is virtual so a subclass can point the same pipeline at a
                // different endpoint; QueryOrder, Refund and QueryRefund each read one of them.
                return "api/kdPay/queryOrder";
            }
        }

        /// <summary>
        /// 调用金蝶退款接口url
        /// </summary>
        protected virtual string RefundRelativeUri
        {
            get
            {
                return "api/kdPay/unpay";
            }
        }

        /// <summary>
        /// 调用金蝶退款查询接口url
        /// </summary>
        protected virtual string QueryRefundRelativeUri
        {
            get
            {
                return "api/kdPay/queryRefund";
            }
        }

        /// <summary>
        /// Asks the gateway for the payment state of one merchant order. Only merOrderId goes into
        /// the encrypted payload, and the transfer amount in the reply comes back as integer fen
        /// that QueryOrderResultParse converts to yuan.
        /// </summary>
        public override QueryOrderResult QueryOrder(Context ctx, QueryOrderParameter queryParm, HttpContext httpContext)
        {
            var receiptAccountService = new HQReceiptAccountService();
            var hqReceiptAccount = receiptAccountService.LoadHQReceiptAccount(ctx, queryParm.ReceiptAccountId);
            string kdAppId = string.Empty;
            string kdKey = string.Empty;
            // Throws KDException when the account lacks an app id or key, before any URL or
            // request is built; on return kdAppId and kdKey hold the account's stored values.
            ValidateHQReceiptAccount(hqReceiptAccount, ref kdAppId, ref kdKey);


            //加密数据
            var dicData = new Dictionary<string, object>();
            dicData.Add("merOrderId", queryParm.MerOrderId);

            // The payload never travels as plain fields: GetRequestUrl seals dicData inside the
            // sign query value, and dicData is passed to SendRequest only so failures can be
            // logged with it.
            var url = GetRequestUrl(KDPayOriginUrl, QueryOrderRelativeUri, dicData, kdAppId, kdKey);
            var resultJObject = SendRequest(dicData, url, kdAppId, kdKey, "查询订单支付结果");
            // SendRequest turns transport errors, non-zero gateway codes and nonce mismatches into
            // its error wrapper rather than throwing, while a malformed URL or a sign that fails
            // to decrypt raise exceptions.
            return QueryOrderResultParse(resultJObject);
        }

        /// <summary>
        /// Requests a refund against merOrderId; the refundOrderId sent here is the same key that
        /// QueryRefund later sends, together with merOrderId, to ask for this refund's status.
        /// </summary>
        public override RefundResult Refund(Context ctx, RefundParameter refundParm, HttpContext httpContext)
        {
            var receiptAccountService = new HQReceiptAccountService();
            var hqReceiptAccount = receiptAccountService.LoadHQReceiptAccount(ctx, refundParm.ReceiptAccountId);
            string kdAppId = string.Empty;
            string kdKey = string.Empty;
            ValidateHQReceiptAccount(hqReceiptAccount, ref kdAppId, ref kdKey);

            //加密数据
            var dicData = new Dictionary<string, object>();
            dicData.Add("merOrderId", refundParm.MerOrderId);
            dicData.Add("refundOrderId", refundParm.RefundOrderId);
            //退款金额需要进行转换，从元转成分，单位统一
            dicData.Add("refundAmt", MoneyConvertUtils.YuanToFen(refundParm.RefundAmt));
            dicData.Add("refundReason", refundParm.RefundReason);

            var url = GetRequestUrl(KDPayOriginUrl, RefundRelativeUri, dicData, kdAppId, kdKey);
            var resultJObject = SendRequest(dicData, url, kdAppId, kdKey, "申请退款");

            //构造对象返回值
            return RefundResultParse(resultJObject);
        }

        /// <summary>
        /// Checks the status of a refund started by Refund, identified by merOrderId together with
        /// refundOrderId; QueryRefundResultParse converts both the refund and the transfer amount
        /// from fen back to yuan.
        /// </summary>
        public override QueryRefundResult QueryRefund(Context ctx, QueryRefundParameter queryParm, HttpContext httpContext)
        {
            var receiptAccountService = new HQReceiptAccountService();
            var hqReceiptAccount = receiptAccountService.LoadHQReceiptAccount(ctx, queryParm.ReceiptAccountId);
            string kdAppId = string.Empty;
            string kdKey = string.Empty;
            ValidateHQReceiptAccount(hqReceiptAccount, ref kdAppId, ref kdKey);

            //加密数据
            var dicData = new Dictionary<string, object>();
            dicData.Add("merOrderId", queryParm.MerOrderId);
            dicData.Add("refundOrderId", queryParm.RefundOrderId);

            var url = GetRequestUrl(KDPayOriginUrl, QueryRefundRelativeUri, dicData, kdAppId, kdKey);
            var resultJObject = SendRequest(dicData, url, kdAppId, kdKey, "退款查询");

            //构造对象返回值
            return QueryRefundResultParse(resultJObject);
        }

        /// <summary>
        /// 拼接请求url
        /// </summary>
        protected virtual string GetRequestUrl(string originUrl, string relativeUri, Dictionary<string, object> data, string kdAppId, string kdKey)
        {
            // originUrl comes from configuration, so null or empty means the setting is missing;
            // the message names both config keys because subclasses may read either one.
            if (string.IsNullOrEmpty(originUrl))
            {
                throw new ArgumentNullException("金蝶电子支付的接口地址有误，请检查配置文件KDPayOldOrigin（旧版金蝶支付通道）或KDPayOrigin（金蝶金融支付通道）节点!");
            }

            // GenQuery returns the four entries kdAppId, nonce, sign and signType, so a query
            // string is appended whenever it is used.
            var querys = this.GenQuery(data, kdAppId, kdKey);
            var queryStr = string.Empty;
            if (querys != null && querys.Count > 0)
            {
                // Values are joined without further encoding. This relies on the nonce being plain
                // hex, signType being fixed and sign having been URL-encoded already by
                // KdPayEncrypt, while kdAppId is inserted verbatim. Resulting shape: origin +
                // relative path + ?kdAppId=..&nonce=..&sign=..&signType=AES.
                queryStr = '?' + string.Join("&", querys.Select(s => string.Format("{0}={1}", s.Key, s.Value)));
            }

            return originUrl + relativeUri + queryStr;
        }

        /// <summary>
        /// 发送查询请求
        /// </summary>
        /// <param name="data">请求参数，在签名前的参数</param>
        /// <param name="url">请求金蝶支付的url</param>
        /// <param name="opName">请求的操作名称，用于提示或日志记录</param>
        /// <returns></returns>
        protected virtual JSONObject SendRequest(Dictionary<string, object> data, string url, string kdAppId, string kdKey, string opName)
        {
            PayResult result = new PayResult();

            // The URL is validated before any call. A malformed one is logged and thrown as
            // KDException rather than wrapped, so the caller sees an exception instead of an error
            // result.
            if (!URLUtils.IsURL(url))
            {
                Logger.Info(LogSystem, String.Format("金蝶电子支付的接口地址有误!Url:{0}", url));
                throw new KDException(LogSystem, "金蝶电子支付的接口地址有误!");
            }


            string responseStr = string.Empty;
            // HttpPost receives only the URL, so the whole request, including the encrypted sign,
            // travels in the query string.
            try
            {
                //调用金蝶电子支付系统地址
                responseStr = MobileCommonService.HttpPost(url);
            }
            catch (Exception ex)
            {
                // Any exception from the HTTP call is logged with the plain request data and
                // converted into an error wrapper carrying the exception message, so transport
                // failures do not escape this method.
                var msg = string.Format("{0}接口调用失败，请求参数data为：{1}", opName, JsonConvert.SerializeObject(data));
                Logger.Error(LogSystem, msg, ex);
                return MobileCommonService.WrapError(ex.Message);
            }

            // The reply envelope is read for code, msg and data; on success, data carries a plain
            // nonce and an encrypted sign.
            JSONObject response = JSONObject.Parse(responseStr);
            if (response.GetInt("code") == 0)//请求成功，再进行验签判断
            {
                // The sign is URL-decoded, base64-decoded and AES-decrypted with the same account
                // key, and the resulting JSON must contain the same nonce as the envelope's data.
                // A wrong key or a corrupt sign throws from KdPayDecrypt and is not caught here.
                var dataJObject = response.GetJSONObject("data");
                var nonce = dataJObject.GetString("nonce");
                var signJObject = JSONObject.Parse(this.KdPayDecrypt(kdKey, dataJObject.GetString("sign")));
                var verifyNonce = signJObject.GetString("nonce");

                #region 电子支付测试
                if (IsTest)
                {
                    Logger.Info(LogSystem, String.Format("{0}接口调用，请求参数data为：{1}，响应data为：{2}", opName, JsonConvert.SerializeObject(data), JsonConvert.SerializeObject(signJObject.GetJSONObject("data"))));
                }
                #endregion

                // Only when both nonces match is the decrypted inner data returned as success;
                // callers never see the outer envelope's data object.
                if (nonce == verifyNonce)
                {
                    return MobileCommonService.WrapSuccess(signJObject.GetJSONObject("data"));
                }
                else
                {
                    return MobileCommonService.WrapError(string.Format("{0}接口返回值中，nonce值不一致，签名验证失败", opName));
                }

            }
            else
            {
                // A non-zero code is logged with the request data and the raw response, and the
                // gateway's msg becomes the error text.
                Logger.Error(LogSystem, String.Format("{0}接口调用成功，但code不为0，请求参数data为：{1}，响应为：{2}", opName, JsonConvert.SerializeObject(data), responseStr));
                return MobileCommonService.WrapError(response.GetString("msg"));//请求失败
            }
        }

        /// <summary>
        /// 生成请求的query对象
        /// </summary>
        /// <param name="data">请求的data</param>
        /// <param name="kdAppId">金蝶支付appId</param>
        /// <param name="kdKey">金蝶支付key</param>
        /// <returns></returns>
        protected Dictionary<string, object> GenQuery(Dictionary<string, object> data, string kdAppId, string kdKey)
        {
            // The same nonce is placed both in the plain query and inside the encrypted body, so
            // the two copies can be compared after decryption, mirroring the check SendRequest
            // applies to replies.
            var nonce = GenNonce();
            Dictionary<string, object> param = new Dictionary<string, object>();

            param.Add("nonce", nonce);
            // The serialized body has the shape {"nonce":…,"data":{business
            // fields},"version":"1.0"}; nested dictionaries such as orderTemplate serialize as
            // nested JSON objects.
            param.Add("data", data);
            param.Add("version", "1.0");

            var querys = new Dictionary<string, object>();
            // kdKey serves directly as the AES key for the sign, while kdAppId travels in clear
            // beside it.
            var sign = this.KdPayEncrypt(kdKey, param);
            querys.Add("kdAppId", kdAppId);
            querys.Add("nonce", nonce);
            querys.Add("sign", sign);
            querys.Add("signType", "AES");

            return querys;
        }

        /// <summary>
        /// 生成随机数
        /// </summary>
        /// <returns></returns>
        protected string GenNonce()
        {
            // Format N gives 32 lowercase hex digits with no hyphens, so the value needs no URL
            // encoding in the query.
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// 金蝶支付加密
        /// </summary>
        /// <param name="kdKey">金蝶支付帐户key</param>
        /// <param name="param">待加密参数</param>
        /// <returns></returns>
        protected string KdPayEncrypt(string kdKey, Dictionary<string, object> param)
        {
            // The steps run JSON, then UTF-8 bytes, AES, base64 and URL encoding; KdPayDecrypt
            // runs the same steps in reverse.
            var dataPrivate = JsonConvert.SerializeObject(param);
            if (string.IsNullOrEmpty(dataPrivate))
            {
                return null;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(dataPrivate);
            RijndaelManaged rijndaelManaged = null;
            try
            {
                // The key is the UTF-8 bytes of kdKey with no derivation, so it must come to 16,
                // 24 or 32 bytes (for ASCII, that many characters). Other lengths make the Key
                // setter throw, which surfaces as the key-may-be-wrong exception. No IV is set
                // because ECB mode does not use one.
                rijndaelManaged = new RijndaelManaged
                {
                    Key = Encoding.UTF8.GetBytes(kdKey),
                    Mode = CipherMode.ECB,
                    Padding = PaddingMode.PKCS7
                };
            }
            catch (Exception ex)
            {
                throw new Exception("加密失败，支付Key可能有误");
            }

            ICryptoTransform cryptoTransform = rijndaelManaged.CreateEncryptor();
            // PKCS7 pads to whole 16-byte blocks and always adds at least one byte: a 40-byte JSON
            // body becomes 48 bytes of ciphertext and 64 base64 characters.
            byte[] inArray = cryptoTransform.TransformFinalBlock(bytes, 0, bytes.Length);
            var resultStr = Convert.ToBase64String(inArray, 0, inArray.Length);
            // Base64 output can contain +, / and =, which would break a query string, so the text
            // is URL-encoded before it becomes the sign value; GetRequestUrl depends on this.
            return HttpUtility.UrlEncode(resultStr);
        }

        /// <summary>
        /// 金蝶支付解密
        /// </summary>
        /// <param name="kdKey">金蝶支付Key</param>
        /// <param name="data">待解密数据</param>
        /// <returns></returns>
        protected string KdPayDecrypt(string kdKey, string data)
        {
            // Returns null for a missing sign. Otherwise it mirrors KdPayEncrypt, and a wrong key,
            // bad base64 or bad padding throws instead of returning null.
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            // The URL encoding is undone first because base64 decoding rejects percent escapes.
            data = HttpUtility.UrlDecode(data);
            byte[] cipherBytes = Convert.FromBase64String(data);
            RijndaelManaged rijndaelManaged;

            rijndaelManaged = new RijndaelManaged
            {
                Key = Encoding.UTF8.GetBytes(kdKey),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            ICryptoTransform cryptoTransform = rijndaelManaged.CreateDecryptor();
            byte[] buffer = cryptoTransform.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
            return Encoding.UTF8.GetString(buffer);
        }

        /// <summary>
        /// 生成指定长度的随机字符串
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        protected string GenPrefix(int length)
        {
            // Four bytes from the cryptographic generator seed a System.Random, which then picks
            // one letter from the template per position. A length of zero or less leaves str null,
            // so null is returned rather than an empty string.
            var rnd = new byte[4];
            new RNGCryptoServiceProvider().GetBytes(rnd);
            var t = new Random(BitConverter.ToInt32(rnd, 0));
            var template = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string str = null;
            for (int i = 0; i < length; i++)
            {
                str += template.Substring(t.Next(0, template.Length - 1), 1);
            }

            return str;
        }

        /// <summary>
        /// 获取操作系统类型
        /// </summary>
        /// <param name="os"></param>
        /// <returns></returns>
        protected string GetSystemType(string os)
        {
            // os is compared after ToUpper, so any casing of android or ios matches; other values
            // give an empty string, and os must not be null since ToUpper is called on it.
            string strSystemType = string.Empty;
            if (os.ToUpper() == "ANDROID")
            {
                strSystemType = "Android";
            }
            else if (os.ToUpper() == "IOS")
            {
                strSystemType = "IOS";
            }

            return strSystemType;
        }

        /// <summary>
        /// 获取应用名称
        /// </summary>
        /// <param name="mobileAppType"></param>
        /// <returns></returns>
        protected string GetAppName(MobileAppType mobileAppType)
        {
            // Maps three MobileAppType values to display names; any other value yields an empty
            // string.
            string appName = string.Empty;
            if (mobileAppType == MobileAppType.CloudHub)
            {
                appName = "云之家";
            }
            else if (mobileAppType == MobileAppType.CompanyWeChat)
            {
                appName = "企业微信";
            }
            else if (mobileAppType == MobileAppType.DingTalk)
            {
                appName = "钉钉";
            }

            return appName;
        }

        /// <summary>
        /// 获取应用包名
        /// </summary>
        /// <param name="os"></param>
        /// <param name="mobileAppType"></param>
        /// <returns></returns>
        protected string GetAppBundleId(string os, MobileAppType mobileAppType)
        {
            // The package or bundle id depends on both the OS and the host app: the CloudHub value
            // uses one id on both platforms, while the other two app types differ per platform. An
            // unknown OS or app type returns an empty string, and os must be non-null.
            string appId = string.Empty;
            if (os.ToUpper() == "ANDROID")
            {
                if (mobileAppType == MobileAppType.CloudHub)
                {
                    appId = "com.kdweibo.client";
                }
                else if (mobileAppType == MobileAppType.CompanyWeChat)
                {
                    appId = "com.tencent.wework";
                }
                else if (mobileAppType == MobileAppType.DingTalk)
                {
                    appId = "com.alibaba.android.rimet";
                }
            }
            else if (os.ToUpper() == "IOS")
            {
                if (mobileAppType == MobileAppType.CloudHub)
                {
                    appId = "com.kdweibo.client";
                }
                else if (mobileAppType == MobileAppType.CompanyWeChat)
                {
                    appId = "com.tencent.ww";
                }
                else if (mobileAppType == MobileAppType.DingTalk)
                {
                    appId = "com.laiwang.DingTalk";
                }
            }

            return appId;
        }

        /// <summary>
        /// 获取跳转url
        /// </summary>
        /// <param name="merOrderId"></param>
        /// <param name="strMobileAppType"></param>
        /// <param name="httpContext"></param>
        /// <param name="needsEncode"></param>
        /// <returns></returns>
        protected string GetRedirectUrl(string merOrderId, string strMobileAppType, HttpContext httpContext, bool needsEncode = true)
        {
            // The referring page becomes the base, and a hash route pay_result carrying the order
            // id and app type is appended: referer page P, order A1 and app type X give
            // P#/pay_result?merOrderId=A1&mobileAppType=X. A missing Referer formats as empty,
            // leaving only the hash route.
            var referer = httpContext.Request.ServerVariables["HTTP_REFERER"];
            var redirectUrl = string.Format("{0}#/pay_result?merOrderId={1}&mobileAppType={2}", referer, merOrderId, strMobileAppType);
            // Encode when the result is placed directly in a query string; pass false when it is
            // embedded in data that KdPayEncrypt will encrypt and URL-encode as a whole.
            if (needsEncode)
            {
                return HttpUtility.UrlEncode(redirectUrl);
            }

            return redirectUrl;
        }
        /// <summary>
        /// 支付基本参数解析
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        protected virtual PayResult PayResultParse(JSONObject result)
        {
            // The argument is the object SendRequest returned, so code, msg and data are read from
            // its success or error wrapper rather than from the raw gateway reply.
            var payResult = new PayResult();

            #region 验参
            if (result == null)
            {
                throw new ArgumentNullException("参数result为空！");
            }
            #endregion

            if (result.GetInt("code") == 0)//支付操作返回的code有三种值，0代表请求成功，-3代表金蝶电子支付系统内部存储失败	，-4代表请求渠道系统超时（仅会有这三种常量），暂不做细分处理
            {
                payResult.IsSuccess = true;
                payResult.Message = result.GetString("msg");

                // data is optional even on success; when it is absent the result stays successful
                // with only Message filled.
                var dataJSONObject = result.GetJSONObject("data");
                if (dataJSONObject != null)
                {
                    payResult.MerOrderId = dataJSONObject.GetString("merOrderId");
                    payResult.PayUrl = dataJSONObject.GetString("payUrl");
                    payResult.TransStatus = dataJSONObject.GetString("kdTransStatus");
                    payResult.WeixinJsapi = dataJSONObject.GetString("wexinJsapi");
                }
            }
            else
            {
                payResult.IsSuccess = false;
                payResult.Message = result.GetString("msg");
            }

            return payResult;
        }

        /// <summary>
        /// 查询订单结果解析
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        protected QueryOrderResult QueryOrderResultParse(JSONObject result)
        {
            var bizResult = new QueryOrderResult();
            #region 验参
            if (result == null)
            {
                throw new ArgumentNullException("参数result为空！");
            }
            #endregion

            if (result.GetInt("code") == 0)
            {
                bizResult.IsSuccess = true;
                bizResult.Message = result.GetString("msg");

                // Success carries the decrypted order fields: organizeOrderId maps to TradeOrderId
                // and payType to PayChannel. transAmt is read as integer fen, so 1250 becomes
                // 12.50 yuan.
                var dataJSONObject = result.GetJSONObject("data");
                if (dataJSONObject != null)
                {
                    bizResult.Attach = dataJSONObject.GetString("attach");
                    bizResult.ChannelName = dataJSONObject.GetString("channelName");
                    bizResult.TransDate = dataJSONObject.GetString("kdTransDate");
                    bizResult.TransStatus = dataJSONObject.GetString("kdTransStatus");
                    bizResult.MerOrderId = dataJSONObject.GetString("merOrderId");
                    bizResult.TradeOrderId = dataJSONObject.GetString("organizeOrderId");
                    bizResult.PayChannel = dataJSONObject.GetString("payType");
                    //金额转换，从分转换成元
                    bizResult.TransAmt = MoneyConvertUtils.FenToYuan(dataJSONObject.GetInt("transAmt"));
                }
            }
            else
            {
                bizResult.IsSuccess = false;
                bizResult.Message = result.GetString("msg");
            }

            return bizResult;
        }

        /// <summary>
        /// 退款查询结果解析
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        protected QueryRefundResult QueryRefundResultParse(JSONObject result)
        {
            var bizResult = new QueryRefundResult();
            #region 验参
            if (result == null)
            {
                throw new ArgumentNullException("参数result为空！");
            }
            #endregion

            if (result.GetInt("code") == 0)
            {
                bizResult.IsSuccess = true;
                bizResult.Message = result.GetString("msg");

                var dataJSONObject = result.GetJSONObject("data");
                if (dataJSONObject != null)
                {
                    //渠道名称
                    //退款状态，10：退款成功，30：退款失败，21：退款处理中
                    //商户订单号
                    //退款订单号
                    //退款金额
                    //退款返回的退款单号
                    //已支付的订单金额
                    bizResult.ChannelName = dataJSONObject.GetString("channelName");
                    // The status is kept as the raw code string, with no mapping to an enum, so
                    // callers compare against the values listed above.
                    bizResult.TransStatus = dataJSONObject.GetString("kdTransStatus");
                    bizResult.MerOrderId = dataJSONObject.GetString("merOrderId");
                    // Both amounts in this block are integer fen converted to yuan: refundAmt is
                    // this refund's amount and transAmt the paid order's amount.
                    bizResult.TradeOrderId = dataJSONObject.GetString("organizeOrderId");
                    //金额转换，从分转换成元
                    bizResult.RefundAmt = MoneyConvertUtils.FenToYuan(dataJSONObject.GetInt("refundAmt"));

                    bizResult.RefundOrerId = dataJSONObject.GetString("refundOrerId");

                    //金额转换，从分转换成元
                    bizResult.TransAmt = MoneyConvertUtils.FenToYuan(dataJSONObject.GetInt("transAmt"));
                }
            }
            else
            {
                bizResult.IsSuccess = false;
                bizResult.Message = result.GetString("msg");
            }

            return bizResult;
        }

        /// <summary>
        /// 退款结果解析
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        protected RefundResult RefundResultParse(JSONObject result)
        {
            var bizResult = new RefundResult();
            #region 验参
            if (result == null)
            {
                throw new ArgumentNullException("参数result为空！");
            }
            #endregion

            if (result.GetInt("code") == 0)
            {
                bizResult.IsSuccess = true;
                bizResult.Message = result.GetString("msg");

                // Same envelope handling as the query parsers: when data is absent, only IsSuccess
                // and Message are set.
                var dataJSONObject = result.GetJSONObject("data");
                if (dataJSONObject != null)
                {
                    bizResult.TransStatus = dataJSONObject.GetString("kdTransStatus");
                    bizResult.MerOrderId = dataJSONObject.GetString("merOrderId");
                    //金额转换，从分转换成元
                    bizResult.RefundAmt = MoneyConvertUtils.FenToYuan(dataJSONObject.GetInt("refundAmt"));
                    bizResult.RefundOrerId = dataJSONObject.GetString("refundOrerId");
                    //金额转换，从分转换成元
                    bizResult.TransAmt = MoneyConvertUtils.FenToYuan(dataJSONObject.GetInt("transAmt"));
                }
            }
            else
            {
                bizResult.IsSuccess = false;
                bizResult.Message = result.GetString("msg");
            }

            return bizResult;
        }

        /// <summary>
        /// Copies the account's FPayId and FPaySecret out through the ref parameters and rejects
        /// blank ones with KDException naming the account's FNumber. Convert.ToString turns a null
        /// field into an empty string, which the whitespace checks then reject, whereas FNumber is
        /// read with ToString and must be present.
        /// </summary>
        private void ValidateHQReceiptAccount(DynamicObject receiptAccount, ref string kdAppId, ref string kdKey)
        {
            kdAppId = Convert.ToString(receiptAccount["FPayId"]);
            kdKey = Convert.ToString(receiptAccount["FPaySecret"]);
            string number = receiptAccount["FNumber"].ToString();
            if (string.IsNullOrWhiteSpace(kdAppId))
            {
                throw new KDException(LogSystem, string.Format("总部收款账户{0}没有设置金蝶支付AppId", number));
            }

            if (string.IsNullOrWhiteSpace(kdKey))
            {
                throw new KDException(LogSystem, string.Format("总部收款账户{0}没有设置金蝶支付Key", number));
            }
        }
    }
}
