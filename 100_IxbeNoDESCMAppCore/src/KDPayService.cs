/*
 * Calls a remote payment gateway for payment, order query, refund and refund query requests, and
 * builds a signed link for the Alipay H5 flow. Each public operation picks a relative path;
 * GenQueryUrl prefixes a configured origin and appends the query from GenQuery, which wraps the
 * business data with a fresh nonce and AES-encrypts it with the caller's key. CommonRequest sends
 * the request, decrypts the sign of a code-0 response with the same key, and accepts the inner
 * data only when its nonce matches the outer one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;

using IxbeNo.DE.App.Core.Mobile;
using IxbeNo.DE.SCM.Contracts;

using Newtonsoft.Json;

namespace IxbeNo.DE.SCM.App.Core
{
    using System.Web;

    /// <summary>
    /// Obsolete with the error flag set, so any code that references this class fails to build.
    /// </summary>
    [Obsolete("已弃用，在线支付请使用AbstractPay相关类", true)]
    public class KDPayService : IKDPayService
    {
        private static string LogSystem = "KDPayService";

        /// <summary>
        /// When true, request data and responses also go to the info log; this class never changes
        /// it from false.
        /// </summary>
        private static bool IsTest = false;

        private static readonly string REGEX_URL = @"^((https|http)?:\/\/)[^\s]+";

        /// <summary>
        /// The three WeChat methods post to the same path and differ only in the log title;
        /// aliH5Pay is false, so they use the KDPayOrigin base.
        /// </summary>
        public JSONObject WXH5Pay(Dictionary<string, object> data, string kdAppId, string kdKey)
        {
            string url = "api/kdPay/payOrderBack";
            return CommonRequest(url, data, kdAppId, kdKey, false, "微信H5支付");
        }

        /// <summary>
        /// No request is sent here: the caller gets back the signed URL on the old origin to open,
        /// or an error when that origin is missing or not a URL.
        /// </summary>
        public JSONObject AliH5Pay(Dictionary<string, object> data, string kdAppId, string kdKey)
        {
            string url = "view/alipay/h5pay";
            url = this.GenQueryUrl(url, data, kdAppId, kdKey, true);
            if (url == null)
            {
                return MobileCommonService.WrapError(@"金蝶电子支付的接口地址有误，请检查配置文件KDPayOldOrigin（旧版金蝶支付通道）或KDPayOrigin（金蝶金融支付通道）节点");
            }
            return MobileCommonService.WrapSuccess(url);
        }

        public JSONObject WXPublicPay(Dictionary<string, object> data, string kdAppId, string kdKey)
        {
            string url = "api/kdPay/payOrderBack";
            return CommonRequest(url, data, kdAppId, kdKey, false, "微信公众号支付");
        }

        public JSONObject WXMiniProgramPay(Dictionary<string, object> data, string kdAppId, string kdKey)
        {
            string url = "api/kdPay/payOrderBack";
            return CommonRequest(url, data, kdAppId, kdKey, false, "微信小程序支付");
        }

        /// <summary>
        /// aliH5Pay chooses the origin: true selects KDPayOldOrigin, the origin AliH5Pay builds its
        /// links on, and false selects KDPayOrigin.
        /// </summary>
        public JSONObject QueryOrder(Dictionary<string, object> data, string kdAppId, string kdKey, bool aliH5Pay)
        {
            string url = "api/kdPay/queryOrder";
            return CommonRequest(url, data, kdAppId, kdKey, aliH5Pay, "查询订单支付结果");
        }

        public JSONObject ApplyRefund(Dictionary<string, object> data, string kdAppId, string kdKey, bool aliH5Pay)
        {
            string url = "api/kdPay/unpay";
            return CommonRequest(url, data, kdAppId, kdKey, aliH5Pay, "申请退款");
        }

        public JSONObject QueryRefund(Dictionary<string, object> data, string kdAppId, string kdKey, bool aliH5Pay)
        {
            string url = "api/kdPay/queryRefund";
            return CommonRequest(url, data, kdAppId, kdKey, aliH5Pay, "退款查询");
        }

        /// <summary>
        /// Takes the first entry of X-Forwarded-For, trimmed, so "A, B" gives "A"; without that
        /// header it falls back to REMOTE_ADDR.
        /// </summary>
        public string getClientIp(HttpContext httpContext)
        {
            HttpRequest Request = httpContext.Request;
            string IP = string.Empty;

            if (!string.IsNullOrEmpty(httpContext.Request.ServerVariables["HTTP_X_FORWARDED_FOR"]))
            {
                IP = httpContext.Request.ServerVariables["HTTP_X_FORWARDED_FOR"].Split(',')[0].Trim();
            }
            else
            {
                IP = Request.ServerVariables["REMOTE_ADDR"];
            }
            return IP;
        }

        private string GenQueryUrl(string url, Dictionary<string, object> data, string kdAppId, string kdKey, bool aliH5Pay)
        {
            string urlBasic = string.Empty;
            if (url.IndexOf("https://") == -1 && url.IndexOf("http://") == -1) //非自定义接口url，取配置文件中的
            {
                string orginName = "KDPayOrigin";//金融支付
                if (aliH5Pay)
                {
                    orginName = "KDPayOldOrigin";//旧的在线支付
                }
                urlBasic = KDConfiguration.Current.GetAppSettingItemValue(orginName);
                if (string.IsNullOrEmpty(urlBasic) || !isUrl(urlBasic))
                {
                    return null;
                }
            }
            Dictionary<string, object> queryParams = this.GenQuery(data, kdAppId, kdKey);
            if (queryParams != null && queryParams.Count > 0)
            {
                url = string.Concat(url, '?', string.Join("&", queryParams.Select(s => string.Format("{0}={1}", s.Key, s.Value))));
            }
            return urlBasic + url;
        }

        /// <summary>
        /// GenQueryUrl runs before the try block, so an encryption error from a bad key reaches the
        /// caller instead of becoming an error response; only the HTTP call is wrapped. With
        /// validateResult true, the body must be JSON with an integer code. Code 0 leads to the
        /// signature check; any other code is logged and its msg is returned as the error.
        /// </summary>
        private JSONObject CommonRequest(string url, Dictionary<string, object> data, string kdAppId, string kdKey, bool aliH5Pay,
            string logTitle = "", bool validateResult = true, HttpMethod httpMethod = HttpMethod.Post)
        {
            url = this.GenQueryUrl(url, data, kdAppId, kdKey, aliH5Pay);
            if (url == null)
            {
                return MobileCommonService.WrapError(@"金蝶电子支付的接口地址有误，请检查配置文件KDPayOldOrigin（旧版金蝶支付通道）或KDPayOrigin（金蝶金融支付通道）节点");
            }
            string response = string.Empty;
            try
            {
                if (httpMethod == HttpMethod.Post)
                {
                    response = MobileCommonService.HttpPost(url, null, null);
                }
                else
                {
                    response = MobileCommonService.HttpGet(url, null);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(KDPayService.LogSystem, string.Format("{0}接口调用失败，请求参数data为：{1}", logTitle, Newtonsoft.Json.JsonConvert.SerializeObject(data)), null);
                Logger.Error(KDPayService.LogSystem, ex.Message, ex);
                return MobileCommonService.WrapError(ex.Message);
            }
            if (!validateResult)
            {
                if (IsTest)
                {
                    Logger.Info(KDPayService.LogSystem, string.Format("{0}接口调用，请求参数data为：{1}，响应为：{2}", logTitle, Newtonsoft.Json.JsonConvert.SerializeObject(data), response));
                }

                return MobileCommonService.WrapSuccess(response);
            }
            JSONObject result = JSONObject.Parse(response);
            if (result.GetInt("code") == 0)
            {
                JSONObject responseData = result.GetJSONObject("data");
                // The plain nonce in data must equal the nonce inside the decrypted sign. On a
                // match, the decrypted data object is returned, not the plain response data.
                string responseNonce = responseData.GetString("nonce");
                JSONObject sign = JSONObject.Parse(this.KdPayDecrypt(kdKey, responseData.GetString("sign")));
                string verifyNonce = sign.GetString("nonce");
                if (IsTest)
                {
                    Logger.Info(KDPayService.LogSystem, string.Format("{0}接口调用，请求参数data为：{1}，响应data为：{2}", logTitle, Newtonsoft.Json.JsonConvert.SerializeObject(data), Newtonsoft.Json.JsonConvert.SerializeObject(sign.GetJSONObject("data"))));
                }
                if (responseNonce == verifyNonce)
                {
                    return MobileCommonService.WrapSuccess(sign.GetJSONObject("data"));
                }
                return MobileCommonService.WrapError(logTitle + "接口返回值中，nonce值不一致，签名验证失败");
            }
            else
            {
                Logger.Error(KDPayService.LogSystem, string.Format("{0}接口调用成功，但code不为0，请求参数data为：{1}，响应为：{2}", logTitle, Newtonsoft.Json.JsonConvert.SerializeObject(data), response), null);
                return MobileCommonService.WrapError(result.GetString("msg"));
            }
        }

        /// <summary>
        /// The nonce is a 32-character hex GUID that appears both in plain text in the query and
        /// sealed inside sign. The sealed payload is {nonce, data, version "1.0"} serialized to
        /// JSON.
        /// </summary>
        private Dictionary<string, object> GenQuery(Dictionary<string, object> data, string kdAppId, string kdKey)
        {
            string nonce = this.GenNonce();
            Dictionary<string, object> sign = new Dictionary<string, object>();
            sign.Add("nonce", nonce);
            sign.Add("data", data);
            sign.Add("version", "1.0");
            Dictionary<string, object> query = new Dictionary<string, object>();
            string encryptedSign = this.KdPayEncrypt(kdKey, sign);
            query.Add("kdAppId", kdAppId);
            query.Add("nonce", nonce);
            query.Add("sign", encryptedSign);
            query.Add("signType", "AES");
            return query;
        }

        private string GenNonce()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// The UTF-8 bytes of kdKey are the AES key, so it must be 16, 24 or 32 bytes long; any
        /// other length, or a null key, throws during setup and is reported as a key error. ECB
        /// with PKCS7 pads to 16-byte blocks, so 20 bytes of JSON give 32 cipher bytes. The Base64
        /// text is URL-encoded because it can contain +, / and =.
        /// </summary>
        private string KdPayEncrypt(string kdKey, Dictionary<string, object> param)
        {
            string plainTextStr = Newtonsoft.Json.JsonConvert.SerializeObject(param);
            if (string.IsNullOrEmpty(plainTextStr))
            {
                return null;
            }
            byte[] plainText = Encoding.UTF8.GetBytes(plainTextStr);
            RijndaelManaged aes = null;
            try
            {
                aes = new RijndaelManaged
                {
                    Key = Encoding.UTF8.GetBytes(kdKey),
                    Mode = CipherMode.ECB,
                    Padding = PaddingMode.PKCS7
                };

            }
            catch (Exception)
            {
                throw new Exception("加密失败，支付Key可能有误");
            }
            ICryptoTransform transform = aes.CreateEncryptor();
            byte[] cipherText = transform.TransformFinalBlock(plainText, 0, plainText.Length);
            return HttpUtility.UrlEncode(Convert.ToBase64String(cipherText, 0, cipherText.Length));
        }

        /// <summary>
        /// Reverses KdPayEncrypt with the same key and settings: URL-decode, Base64-decode, AES-ECB
        /// decrypt, then UTF-8 decode. An empty sign returns null, and key errors here surface as
        /// the library's own exception.
        /// </summary>
        private string KdPayDecrypt(string kdKey, string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            data = HttpUtility.UrlDecode(data);
            byte[] cipherText = Convert.FromBase64String(data);
            RijndaelManaged aes = new RijndaelManaged
            {
                Key = Encoding.UTF8.GetBytes(kdKey),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            ICryptoTransform transform = aes.CreateDecryptor();
            byte[] plainText = transform.TransformFinalBlock(cipherText, 0, cipherText.Length);
            return Encoding.UTF8.GetString(plainText);
        }

        private bool isUrl(string urlString)
        {
            return Regex.IsMatch(urlString, REGEX_URL);
        }
    }
}
