/*
 * Receives payment result notices posted to the PayCallBack path. It looks up the key cached for
 * kdAppId, decrypts the sign field, checks that the nonce inside matches the outer one, and
 * recovers the BOS Context cached under the ctxKey carried in the payment's attach data. The order
 * id and payment status then go to the fixed helper PayCallBackSercive, and a successful result is
 * answered with an encrypted acknowledgment built with the same key. Missing cache entries also
 * get that encrypted reply and are logged. A nonce mismatch, a helper error or a nonzero result
 * uses the plain BaseFunc failure reply.
 */
using Kingdee.BOS.JSON;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Web;
using System.Reflection;
using IxbeNo.DE.SCM.App.Core;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.Mobile;
using IxbeNo.DE.Mobile.Common.Core;
using IxbeNo.DE.Mobile.Web.API.MobileApiFactory;
using IxbeNo.DE.Mobile.Web.API.MobileApiInterface;
using Kingdee.BOS.Log;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using IxbeNo.DE.App.Core.Mobile;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;
using Kingdee.BOS;namespace IxbeNo.DE.Mobile.Web.API
{
    /// <summary>
    /// 移动接口主Handler
    /// </summary>
    public class GalvivioMobileCallBackHandler : HttpAsyncHandler
    {
        private JSONObject _param { get; set; }

        public GalvivioMobileCallBackHandler(JSONObject param)
        {
            this._param = param;
        }

        public override void BeginProcess(HttpContext context)
        {
            Request(context);
            EndProcess();
        }

        public void Request(HttpContext context)
        {
            string kdAppId = string.Empty;  //获取加密秘钥ID
            string nonce = string.Empty;
            try
            {
                var bdebug = BaseFunc.bDebug;
                Stopwatch sw = new Stopwatch();
                int key = 0;
                if (bdebug)
                {
                    Random random = new Random();
                    key = random.Next();
                    sw.Start();
                }
                string requestPath = context.Request.Path;
                // Removes /mobile.cymapi in any letter case and keeps the last path segment. For
                // example, /x/mobile.cymapi/PayCallBack becomes /x/PayCallBack, and PayCallBack,
                // compared ignoring case, is the only name accepted.
                string mobileApiName = Regex.Replace(requestPath, @"/mobile.cymapi", "", RegexOptions.IgnoreCase).Split(new char[] { '/' }).Last();
                if (!mobileApiName.EqualsIgnoreCase("PayCallBack"))
                {
                    BaseFunc.HandlerFailRespone(context, ResponseEnum.UNDEFINE_API, "接口不存在。");
                    return;
                }
                // The action is fixed, so the helper class is always
                // IxbeNo.DE.Mobile.Web.API.Helper.PayCallBackSercive, spelled as written here.
                string action = "PayCallBackSercive";
                JSONObject jsonMsg = this._param;
                if (ObjectUtils.IsNullOrEmpty(jsonMsg))
                {
                    BaseFunc.HandlerFailRespone(context, ResponseEnum.ERROR_PARAM, "参数错误，请检查。");
                    return;
                }

                // 判断post的参数是否存在
                if (!jsonMsg.ContainsKey("kdAppId") || !jsonMsg.ContainsKey("nonce") || !jsonMsg.ContainsKey("sign"))
                {
                    BaseFunc.HandlerFailRespone(context, ResponseEnum.ERROR_PARAM, "参数错误，请检查。");
                    return;
                }

                kdAppId = jsonMsg.GetString("kdAppId");
                // The key used both for decrypting and for the reply is cached per kdAppId.
                // Without it, the handler answers through HandlerEndRespone with an empty key and
                // order id.
                object oKDKey = CacheUtil.GetCache(BaseWeChatService.AreaCacheKey,
                                                BaseWeChatService.RegionCacheKey, kdAppId);
                if (oKDKey == null)
                {
                    HandlerEndRespone(context, "", "", 0, "支付缓存数据错误，无法获取到tocken");
                    return;
                }
                string kdKey = oKDKey.ToString();
                nonce = jsonMsg.GetString("nonce");
                //内部解密
                string strPaycallBackJson = EncryptHelper.KdPayRequestDecrypt(kdKey, jsonMsg.GetString("sign"));
                // 格式化并验证数据
                JSONObject jsonPaycallBack = JSONObject.Parse(strPaycallBackJson);
                string snonce = jsonPaycallBack.GetString("nonce");
                // The nonce posted in clear must equal the one inside the decrypted payload. A
                // sign whose content carries a different nonce is refused before any order is
                // touched.
                if (nonce != snonce)
                {
                    BaseFunc.HandlerFailRespone(context, ResponseEnum.ERROR_PARAM, "接口返回值中，nonce值不一致，签名验证失败");
                    return;
                }

                JSONObject returnjsonData = jsonPaycallBack.Get("data") as JSONObject;
                string merOrderId = returnjsonData.GetString("merOrderId");
                // attach is itself a JSON string inside data. Its formId is passed to the helper,
                // and its ctxKey names the cache entry that holds the BOS Context.
                JSONObject attach = JSONObject.Parse(returnjsonData.Get("attach").ToString());
                string formId = attach.GetString("formId");
                string ctxkey = attach.GetString("ctxKey");
                object oMobileCtx = CacheUtil.GetCache(BaseWeChatService.AreaCacheKey,
                                               BaseWeChatService.RegionCacheKey, ctxkey);
                // A missing entry and an entry that is not a Context are reported separately. Both
                // are answered through the encrypted reply with the known key and order id.
                if (oMobileCtx == null)
                {
                    HandlerEndRespone(context, kdKey, merOrderId, 0, "支付缓存数据错误，无上下文");
                    return;
                }
                Context ctx = oMobileCtx as Context;
                if (ctx == null)
                {
                    HandlerEndRespone(context, kdKey, merOrderId, 0, "上下文为空！");
                    return;
                }
                else
                {
                    //传递参数格式转换成json字符串
                    JSONObject payResultParams = new JSONObject();
                    payResultParams.Add("merOrderId", merOrderId);
                    payResultParams.Add("payStatus", returnjsonData.GetString("kdTransStatus"));
                    string jsonStr = payResultParams.ToString();
                    if (bdebug)
                    {
                        BaseFunc.DebugLog(string.Format("开始业务逻辑之前的耗时，key:{0}，action:{1}，time：{2}", key, action, sw.ElapsedMilliseconds));
                        sw.Restart();
                    }
                    JSONObject result = new JSONObject();
                    string className = string.Format("IxbeNo.DE.Mobile.Web.API.Helper.{0}", action);


                    string assemblyName = "IxbeNo.DE.Mobile.Web.API";
                    IApiServiceExecute obj = null;
                    try
                    {
                        // Unlike the business handler, both creation and execution failures are
                        // reported here as ERROR_PARAM.
                        obj = MobileApiFactory.ApiServiceFactory.CreateInstance<IApiServiceExecute>(
                            className, assemblyName);
                        
                    }
                    catch (Exception ex)
                    {
                        BaseFunc.HandlerFailRespone(context, ResponseEnum.ERROR_PARAM, string.Format("参数错误，无法处理该请求。详细错误：{0}", ex.Message));
                        return;
                    }
                    try
                    {
                        result = obj.Execute(formId, jsonStr, ctx, context);
                    }
                    catch (Exception ex)
                    {
                        BaseFunc.HandlerFailRespone(context, ResponseEnum.ERROR_PARAM, string.Format("服务端处理异常。详细错误：{0}", ex.Message), ex);
                        return;
                    }
                    if (bdebug)
                    {
                        BaseFunc.DebugLog(string.Format("业务逻辑完成的耗时，key:{0}，action:{1}，time：{2}", key, action, sw.ElapsedMilliseconds));
                        sw.Stop();
                    }
                    if (result != null)
                    {
                        string msg = result.GetString("msg");
                        // Only code 0 from the helper earns the encrypted acknowledgment. Any
                        // other code gets a plain OTHER_ERROR reply carrying the helper's msg, and
                        // a null result writes nothing.
                        if (result.GetInt("code") == 0)
                        {
                            HandlerSuccesRespone(context, kdKey, merOrderId, 0, msg);
                        }
                        else
                        {
                            BaseFunc.HandlerFailRespone(context, ResponseEnum.OTHER_ERROR, string.Format("服务端处理异常。详细错误：{0}", msg));
                        }
                    }
                }

            }
            catch (Exception exp)
            {
                BaseFunc.HandlerFailRespone(context, ResponseEnum.OTHER_ERROR, exp.Message);
            }
        }

        #region   回调结果数据处理
        /// <summary>
        /// 统一处理失败返回
        /// </summary>
        /// <param name="context"></param>
        /// <param name="kdKey"></param>
        /// <param name="merOrderId"></param>
        /// <param name="code"></param>
        /// <param name="msg"></param>
        private void HandlerEndRespone(HttpContext context, string kdKey, string merOrderId, int code, string msg)
        {
            // Logs msg on a background task, then sends the same encrypted acknowledgment as
            // success with the given code and msg. Every call in this class passes code 0.
            Task.Factory.StartNew(() =>
            {
                Logger.Error(MethodBase.GetCurrentMethod().DeclaringType.Namespace, "", new Exception(msg));
            });
            HandlerSuccesRespone(context, kdKey, merOrderId, code, msg);
        }

        private void HandlerSuccesRespone(HttpContext context, string kdKey, string merOrderId, int code, string msg)
        {
            var data = new Dictionary<string, object>();
            data.Add("merOrderId", merOrderId);
            data.Add("kdNoticefyStatus", "01");
            // A fresh 32-hex-digit nonce (a GUID in N format) is placed both inside the encrypted
            // payload and beside it, mirroring the check made on the incoming notice.
            string nonce = Guid.NewGuid().ToString("N");
            var strData = new Dictionary<string, object>();
            strData.Add("nonce", nonce);
            strData.Add("data", data);
            // The payload {nonce, data} is encrypted with kdKey, then URL-encoded before it is
            // placed in sign.
            var strText = EncryptHelper.KdPayEncrypt(kdKey, strData);
            strText = HttpUtility.UrlEncode(strText);

            var signData = new Dictionary<string, object>();
            signData.Add("nonce", nonce);
            signData.Add("sign", strText);

            // The final reply is {code, msg, data: {nonce, sign}}. merOrderId and the fixed
            // kdNoticefyStatus appear only inside the encrypted sign.
            var bodyData = new Dictionary<string, object>();
            bodyData.Add("code", code);
            bodyData.Add("msg", msg);
            bodyData.Add("data", signData);

            string returnStr = KDObjectConverter.SerializeObject(bodyData);

            context.Response.ContentType = "application/json";
            context.Response.Write(returnStr);
        }
        #endregion
    }
}
