/*
 * Talks to a CRM service over HTTP with RestSharp for the base Wechat adapter: it gets an OAuth
 * client-credentials token, then calls api/vip and api/offline actions for template messages,
 * card-code lookup, coupon rules, refunds, and company and permit queries. Each public call first
 * checks the shared apToken and calls GetToken when the token is empty or its expires_time has
 * passed. It then passes a resource path that ends in access_token=<token>, plus a JSON body, to
 * GetContent. On an HTTP 401, or a 200 body whose code is 500, GetContent hands off to
 * RefreshTokenAndExecute, which fetches a new token, rewrites the token in the path and sends
 * exactly once more. The public methods turn the returned text into their result types and log
 * elapsed seconds, with HideToken masking the token in logged paths.
 */
using System;
using System.Collections.Generic;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core.CRM;
using IxbeNo.DE.Core.O2O;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace IxbeNo.DE.Core.Wechat
{
    /// <summary>
    /// 微店对接客户端 V2
    /// </summary>
    public class JALMERENCustomAdapter : WechatCustomAdapter
    {
        public JALMERENCustomAdapter(string server, string clientId, string key)
            : base(server, clientId, key)
        {
        }

        /// <summary>
        /// 微信卡券 code 由服务商接口解析（见 DecodeWechatCode），不取微信 access_token。
        /// </summary>
        public override WechatToken GetWechatAccessToken()
        {
            // The empty token has an expires_time of 0, which is below any current Unix time, so
            // any time-based check reads it as already expired.
            return new WechatToken { access_token = string.Empty, expires_time = 0 };
        }

        /// <summary>
        /// 获取token
        /// </summary>
        /// <returns></returns>
        public override AdapterToken GetToken()
        {
            AdapterToken Token = new AdapterToken();

            // The client id and secret go in the query string and the POST is sent with no body.
            // base.Server is joined to the path by plain concatenation, so it must end with a
            // slash.
            string address = string.Format("{0}oauth/token.action?grant_type=client_credentials&client_id={1}&client_secret={2}", base.Server, client, key);
            var restClient = new RestClient(address);
            var request = new RestRequest(Method.POST);
            request.Timeout = TIME_OUT;
            request.AddHeader("cache-control", "no-cache");
            request.AddHeader("content-type", "application/json");
            IRestResponse response = restClient.Execute(request);
            // A transport failure such as a timeout or no reply gives an empty token, and every
            // caller tests for that with IsNullOrEmpty before calling an endpoint.
            if (response.ErrorException != null)
            {
                Logger.Error("CY_JALMERENCustomAdapter", "GetToken", response.ErrorException);
                Token.token = string.Empty;
                return Token;
            }
            // A non-200 status or an empty body falls through and returns the new AdapterToken
            // with nothing assigned to it here.
            if (response.StatusCode == System.Net.HttpStatusCode.OK && !string.IsNullOrEmpty(response.Content))
            {
                try
                {
                    JObject jObj = JsonConvert.DeserializeObject<JObject>(response.Content);
                    Token.token = jObj.Value<string>("access_token");
                    // expires_in is a lifetime in seconds and is turned into an absolute Unix
                    // time. For example, expires_in 7200 read at 10:00:00 local time stores the
                    // Unix time of 12:00:00, which callers compare with the current Unix time.
                    Token.expires_time = CRMCommonHelper.LocalDateTimeToUnixTime(DateTime.Now.AddSeconds(jObj.Value<int>("expires_in")));
                }
                catch (Exception ex)
                {
                    Logger.Error("CY_JALMERENCustomAdapter", "GetToken_error" + response.Content, ex);
                    Token.token = string.Empty;
                }
            }
            return Token;
        }

        /// <summary>
        /// V2模板消息推送接口
        /// </summary>
        /// <returns></returns>
        public override IxbeNo.DE.Core.O2O.WechatContract SendWechatTemplateMsg(WechatTemplateMessage tm)
        {
            DateTime start = DateTime.Now;
            var param = KDObjectConverter.SerializeObject(tm);
            var resource = "";
            WechatContract result = new WechatContract();
            // Logs the current Unix time against the cached expiry, which shows whether the
            // refresh below will run.
            Logger.Info("CY_JALMERENSendMsg", CRMCommonHelper.LocalDateTimeToUnixTime(DateTime.Now).ToString() + "-" + apToken.expires_time);
            // Refreshes when there is no token or the current Unix time is strictly past
            // expires_time; at the exact expiry second the old token is still used.
            if (string.IsNullOrEmpty(apToken.token) || CRMCommonHelper.LocalDateTimeToUnixTime(DateTime.Now) > apToken.expires_time)
            {
                apToken = GetToken();
            }

            // If GetToken also failed, no request is sent and resource stays empty, so the final
            // log shows only the payload and the default result is returned.
            if (!string.IsNullOrEmpty(apToken.token))
            {
                resource = string.Format("api/vip/sendTemplateMessage.action?access_token={0}", apToken.token);
                var content = GetContent(Server, resource, Method.POST, param);
                if (!string.IsNullOrEmpty(content))
                {
                    try
                    {
                        // GetContent has already fetched a new token and sent the payload once
                        // more on a body code of "500", so this is the reply of the last send.
                        result = JsonConvert.DeserializeObject<WechatContract>(content);
                    }
                    catch (Exception ex)
                    {
                        // A reply that is not a WechatContract still returns a result, with the
                        // parser message in error_description, instead of throwing to the caller.
                        Logger.Info("CY_JALMERENCustomAdapter", "SendWechatTemplateMsg_DeserializeObject_error:" + content + ex.Message);
                        result.error_description = ex.Message;
                    }
                }
            }
            // Elapsed time is printed with two decimals (F format), and HideToken masks the token
            // in resource before it reaches the log.
            Logger.Info("CY_JALMERENCustomAdapter", string.Format("SendWechatTemplateMsg:{0}s-{1}-{2}", (DateTime.Now - start).TotalSeconds.ToString("F"), HideToken(resource) + param, result.error));
            return result;
        }


        /// <summary>
        /// 批量发送消息-分期付款
        /// </summary>
        /// <returns></returns>
        public IxbeNo.DE.Core.O2O.WechatContract SendWechatTemplateMsgBatch(object obj)
        {
            DateTime start = DateTime.Now;
            // The caller's object is wrapped in TemplateSendData_Batch before it is serialised, so
            // the body's shape is set by that wrapper rather than by obj alone.
            var dto = new IxbeNo.DE.Core.O2O.TemplateSendData_Batch<object>(obj);
            var param = KDObjectConverter.SerializeObject(dto);
            WechatContract result = new WechatContract();

            if (string.IsNullOrEmpty(apToken.token) || CRMCommonHelper.LocalDateTimeToUnixTime(DateTime.Now) > apToken.expires_time)
            {
                apToken = GetToken();
            }

            if (!string.IsNullOrEmpty(apToken.token))
            {
                // Uses the same token check and send pattern as SendWechatTemplateMsg, but against
                // the installment action.
                var resource = string.Format("api/vip/sendTemplateMessageInstallment.action?access_token={0}", apToken.token);
                var content = GetContent(Server, resource, Method.POST, param);
                if (!string.IsNullOrEmpty(content))
                {
                    try
                    {
                        result = JsonConvert.DeserializeObject<WechatContract>(content);
                    }
                    catch (Exception ex)
                    {
                        Logger.Info("CY_JALMERENCustomAdapter", "ReturnMsgModel_DeserializeObject_error:" + content + ex.Message);
                        result.error_description = ex.Message;
                    }
                }
            }
            Logger.Info("CY_JALMERENCustomAdapter", string.Format("ReturnMsgModel:{0}s-{1}", (DateTime.Now - start).TotalSeconds.ToString("F"), param));
            return result;
        }

        /// <summary>
        /// 微信code解析(微信卡券code解析)
        /// </summary>
        /// <returns></returns>
        public override DecodeEntity DecodeWechatCode(string code, int FOrgId = 0)
        {
            DateTime start = DateTime.Now;
            DecodeEntity result = new DecodeEntity();

            // customerType is set to 1 before the call and is not touched by the reply, so it is 1
            // in every outcome, errors included.
            result.customerType = 1;
            try
            {
                // Uses >= here, so the token is also refreshed at its exact expiry second, unlike
                // the > used by the other methods.
                if (string.IsNullOrEmpty(apToken.token) || CRMCommonHelper.LocalDateTimeToUnixTime(DateTime.Now) >= apToken.expires_time)
                {
                    apToken = GetToken();
                }

                if (!string.IsNullOrEmpty(apToken.token))
                {
                    // The card code is sent together with the organisation id; when the caller
                    // gives none, FOrgId is sent as 0.
                    var param = new { cardcode = code, orgId = FOrgId };

                    string resource = string.Format("api/vip/queryWxCardCode.action?access_token={0}", apToken.token);
                    var content = GetContent(Server, resource, Method.POST, KDObjectConverter.SerializeObject(param));
                    if (!string.IsNullOrEmpty(content))
                    {
                        // Parsing happens inside the outer try, so an unparseable body ends up in
                        // errmsg through the catch below rather than being thrown.
                        JObject jObj = JsonConvert.DeserializeObject<JObject>(content);
                        // The reply's error field becomes errcode, its cardcode field becomes
                        // openid, and error_description becomes errmsg.
                        result.errcode = jObj.Value<int>("error");
                        result.openid = jObj.Value<string>("cardcode");
                        result.errmsg = jObj.Value<string>("error_description");                        
                    }
                }
                else
                {
                    // Without a token, openid is set to empty and errmsg states the reason, so
                    // callers can tell this apart from an error returned by the service.
                    result.openid = string.Empty;
                    result.errmsg = "adaper token is empty.";
                }
            }
            catch (Exception ex)
            {
                result.openid = string.Empty;
                result.errmsg = ex.Message;
                Logger.Error("CY_JALMERENCustomAdapter", "DecodeWechatCode_Exception", ex);
            }

            // Logs the raw code, the elapsed time and the resolved openid.
            Logger.Info("CY_JALMERENCustomAdapter", string.Format("DecodeWechatCode:{0}-{1}s-{2}", code, (DateTime.Now - start).TotalSeconds.ToString("F"), result.openid));
            return result;
        }

        /// <summary>
        /// 内容请求
        /// </summary>
        /// <param name="baseUrl">域名</param>
        /// <param name="resourceUrl">请求资源url</param>
        /// <param name="method">请求方法</param>
        /// <param name="param">参数</param>
        /// <param name="time">毫秒</param>
        /// <returns></returns>
        private string GetContent(string baseUrl, string resourceUrl, Method method, string param = "", int time = 0)
        {
            // Returns the response body, or an empty string on any failure; every caller treats
            // empty as no result.
            try
            {
                var client = new RestClient(baseUrl);
                var request = new RestRequest(resourceUrl, method);
                // time is in milliseconds, and 0 means the class default TIME_OUT is used.
                // RefundCrm passes 20000 to allow 20 seconds.
                if (time == 0)
                {
                    request.Timeout = TIME_OUT;
                }
                else
                {
                    request.Timeout = time;
                }
                request.AddHeader("cache-control", "no-cache");
                request.AddHeader("content-type", "application/json");
                // Only POST sends a body, and param is used as raw JSON text, so it must already
                // be serialised. An empty param still produces a POST with an empty body.
                if (method == Method.POST)
                {
                    request.AddParameter("application/json", param, ParameterType.RequestBody);
                }
                IRestResponse response = client.Execute(request);
                // A transport error is only logged here. Control goes on to the status checks,
                // which fall through to the empty result when neither a 200 nor a 401 arrived.
                if (response.ErrorException != null)
                {
                    Logger.Info("CY_JALMERENCustomAdapter_GetContent_exception", string.Format("{0}: {1}", HideToken(resourceUrl), response.ErrorMessage));
                }
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    
                    if (!string.IsNullOrEmpty(response.Content))
                    {
                        // A 200 body is parsed as a JSON object to look for code 500, which this
                        // code treats like an expired token. A body that is not a JSON object
                        // throws here, and the catch turns that into an empty string.
                        JObject jObj = JsonConvert.DeserializeObject<JObject>(response.Content);
                        if (jObj.Value<int>("code") == 500)
                        {
                            // resourceUrl is passed by ref so the retry can rewrite its
                            // access_token. The rewritten value stays inside this call, so the
                            // caller's own path variable keeps the old token.
                            return RefreshTokenAndExecute(baseUrl, method, ref resourceUrl, param, time);
                        }
                    }
                    // Any other 200 reply, including one with an empty body, is returned
                    // unchanged.
                    return response.Content;
                }
                
                // HTTP 401 also triggers one refresh and retry; every other status ends in an
                // empty string.
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    Logger.Info("CY_GetContent", string.Format("Unauthorized：{0}", response.Content));
                    return RefreshTokenAndExecute(baseUrl, method, ref resourceUrl, param, time);
                }
            }
            catch (Exception ex)
            {
                // The log masks the token but includes the full request body.
                Logger.Error("CY_JALMERENCustomAdapter", string.Format("GetContent: url:{0}, method:{1}, params:{2}.", HideToken(resourceUrl), method, param), ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// 刷新Token并重试
        /// </summary>
        /// <param name="baseUrl"></param>
        /// <param name="method"></param>
        /// <param name="resourceUrl"></param>
        /// <param name="param"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        private string RefreshTokenAndExecute(string baseUrl, Method method, ref string resourceUrl, string param = "", int time = 0)
        {
            // The old token is kept only to log whether the refresh actually produced a different
            // token.
            string oldToken = apToken.token;
            // apToken is replaced unconditionally, so every later call on this adapter uses the
            // new token, even when GetToken failed and returned an empty one.
            apToken = GetToken();
            Logger.Info("CY_JALMERENCustomAdapter", string.Format("Refresh Token:changed-{0}", oldToken != apToken.token));

            // Swaps the token in the query. For example, api/vip/refund.action?access_token=old
            // becomes api/vip/refund.action?access_token=new.
            resourceUrl = GetUrlAfterRefreshToken(resourceUrl);

            // The request is rebuilt with the same timeout, headers and body as in GetContent.
            var client = new RestClient(baseUrl);
            var request = new RestRequest(resourceUrl, method);
            if (time == 0)
            {
                request.Timeout = TIME_OUT;
            }
            else
            {
                request.Timeout = time;
            }
            request.AddHeader("cache-control", "no-cache");
            request.AddHeader("content-type", "application/json");
            if (method == Method.POST)
            {
                request.AddParameter("application/json", param, ParameterType.RequestBody);
            }
            IRestResponse response = client.Execute(request);
            // Only one retry is made. This reply's body is not checked for code 500 again, and any
            // non-200 status, including another 401, is logged and gives an empty string.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return response.Content;
            }
            Logger.Info("CY_JALMERENCustomAdapter", string.Format("GetContent retry failed: code:{0}, content: {1}", response.StatusCode, response.Content));
            return string.Empty;
        }

        /// <summary>
        /// Keeps everything before the first access_token and appends access_token= with the
        /// current token, so any text after the token is dropped. Every resource path in this class
        /// ends with the token, so nothing is lost; a path without access_token is returned
        /// unchanged.
        /// </summary>
        private string GetUrlAfterRefreshToken(string url)
        {
            var idx = url.IndexOf("access_token");
            if (idx > -1)
            {
                return string.Format("{0}access_token={1}", url.Substring(0, idx), apToken.token);
            }
            return url;
        }

        /// <summary>
        /// Makes the same cut as GetUrlAfterRefreshToken but appends ***, so
        /// api/vip/x.action?access_token=abc is logged as api/vip/x.action?access_token=***. Null
        /// or empty input is returned as is.
        /// </summary>
        private static string HideToken(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }
            var idx = url.IndexOf("access_token");
            return idx > -1 ? url.Substring(0, idx) + "access_token=***" : url;
        }

        /// <summary>
        /// 创建卡券规则
        /// </summary>
        /// <returns></returns>
        public override IxbeNo.DE.Core.O2O.WechatContract CreateWxCouponRule(IxbeNo.DE.Core.Wechat.Entity.WechatCouponEntity entity)
        {
            DateTime start = DateTime.Now;
            // Only the date parts are sent, formatted yyyy-MM-dd, so any time of day on FBeginDate
            // and FEndDate is dropped.
            var param = new
            {
                FCouponId = entity.FCouponId,
                FCouponType = entity.FCouponType,
                FCouponName = entity.FCouponName,
                FBeginDate = entity.FBeginDate.Date.ToString("yyyy-MM-dd"),
                FEndDate = entity.FEndDate.Date.ToString("yyyy-MM-dd"),
                FDiscRate = entity.FDiscRate,
                FDiscAmt = entity.FDiscAmt,
                FPublicId = entity.FPublicId
            };
            var strParam = KDObjectConverter.SerializeObject(param);
            WechatContract result = new WechatContract();
            if (string.IsNullOrEmpty(apToken.token) || CRMCommonHelper.LocalDateTimeToUnixTime(DateTime.Now) > apToken.expires_time)
            {
                apToken = GetToken();
            }
            if (!string.IsNullOrEmpty(apToken.token))
            {
                // This path starts with a slash, unlike the template-message paths, and is passed
                // to RestRequest exactly as written.
                var resource = string.Format("/api/vip/createWXCoupon.action?access_token={0}", apToken.token);
                var content = GetContent(Server, resource, Method.POST, strParam);
                if (!string.IsNullOrEmpty(content))
                {
                    try
                    {
                        result = JsonConvert.DeserializeObject<WechatContract>(content);
                    }
                    catch (Exception ex)
                    {
                        Logger.Info("CY_JALMERENCustomAdapter", "SendWechatTemplateMsg_DeserializeObject_error:" + content + ex.Message);
                        result.error_description = ex.Message;
                    }
                }
            }
            // Only the elapsed time and the payload are logged here, not the result's error
            // fields.
            Logger.Info("CY_JALMERENCustomAdapter", string.Format("CreateWxCouponRule:{0}s-{1}", (DateTime.Now - start).TotalSeconds.ToString("F"), strParam));
            return result;
        }

        /// <summary>
        /// 让卡券失效
        /// </summary>
        /// <param name="ruleId"></param>
        /// <param name="type">失效类型，1指定规则，2失效某个具体优惠券，3失效微信批价卡</param>
        /// <returns></returns>
        public override IxbeNo.DE.Core.O2O.WechatContract DeleteWxCouponRule(int ruleId, int type)
        {
            DateTime start = DateTime.Now;
            // type selects what is invalidated, as described in the parameter doc, while ruleId is
            // sent as FCouponID for every type.
            var param = new
            {
                FCouponID = ruleId,
                FType = type
            };
            var strParam = KDObjectConverter.SerializeObject(param);
            WechatContract result = new WechatContract();
            if (string.IsNullOrEmpty(apToken.token) || CRMCommonHelper.LocalDateTimeToUnixTime(DateTime.Now) > apToken.expires_time)
            {
                apToken = GetToken();
            }
            if (!string.IsNullOrEmpty(apToken.token))
            {
                var resource = string.Format("/api/vip/deleteWXCoupon.action?access_token={0}", apToken.token);
                var content = GetContent(Server, resource, Method.POST, strParam);
                if (!string.IsNullOrEmpty(content))
                {
                    try
                    {
                        result = JsonConvert.DeserializeObject<WechatContract>(content);
                    }
                    catch (Exception ex)
                    {
                        Logger.Info("CY_JALMERENCustomAdapter", "SendWechatTemplateMsg_DeserializeObject_error:" + content + ex.Message);
                        result.error_description = ex.Message;
                    }
                }
            }
            Logger.Info("CY_JALMERENCustomAdapter", string.Format("DeleteWxCouponRule:{0}s-{1}", (DateTime.Now - start).TotalSeconds.ToString("F"), strParam));
            return result;
        }

        /// <summary>
        /// 核销卡券
        /// </summary>
        /// <returns></returns>
        public override IxbeNo.DE.Core.O2O.WechatContract ConsumeWxCoupon(int ruleId, int type, string code, string activeId = "", decimal publishDate = 0, decimal endTime = 0, string prizeString = "")
        {
            DateTime start = DateTime.Now;
            // Optional values are sent even when left at their defaults, as empty strings and 0.
            // publishDate and endTime are sent as FBeginTime and FEndTime without any conversion.
            var param = new
            {
                FCouponID = ruleId,
                FType = type,
                FWxCardCode = code,
                FActiveId = activeId,
                FBeginTime = publishDate,
                FEndTime = endTime,
                strPrizeInfoJson = prizeString
            };
            var strParam = KDObjectConverter.SerializeObject(param);
            WechatContract result = new WechatContract();
            if (string.IsNullOrEmpty(apToken.token) || CRMCommonHelper.LocalDateTimeToUnixTime(DateTime.Now) > apToken.expires_time)
            {
                apToken = GetToken();
            }
            if (!string.IsNullOrEmpty(apToken.token))
            {
                var resource = string.Format("/api/vip/consumeWXCoupon.action?access_token={0}", apToken.token);
                var content = GetContent(Server, resource, Method.POST, strParam);
                if (!string.IsNullOrEmpty(content))
                {
                    try
                    {
                        result = JsonConvert.DeserializeObject<WechatContract>(content);
                    }
                    catch (Exception ex)
                    {
                        Logger.Info("CY_JALMERENCustomAdapter", "SendWechatTemplateMsg_DeserializeObject_error:" + content + ex.Message);
                        result.error_description = ex.Message;
                    }
                }
            }
            Logger.Info("CY_JALMERENCustomAdapter", string.Format("consumeWXCoupon:{0}s-{1}", (DateTime.Now - start).TotalSeconds.ToString("F"), strParam));
            return result;
        }


        public WechatRefoundContract RefundCrm(string flowId, string fthirdPartyId)
        {
            DateTime start = DateTime.Now;
            // refundStatus is always sent as the string 1; this method has no way to send any
            // other status.
            var param = new
            {
                fflowId = flowId,
                fthirdPartyId = fthirdPartyId,
                refundStatus = "1",
            };
            var strParam = KDObjectConverter.SerializeObject(param);
            WechatRefoundContract result = new WechatRefoundContract();
            if (string.IsNullOrEmpty(apToken.token) || CRMCommonHelper.LocalDateTimeToUnixTime(DateTime.Now) > apToken.expires_time)
            {
                apToken = GetToken();
            }
            if (!string.IsNullOrEmpty(apToken.token))
            {
                var resource = string.Format("/api/vip/refund.action?access_token={0}", apToken.token);
                // A 20000 ms timeout replaces TIME_OUT for this call only.
                var content = GetContent(Server, resource, Method.POST, strParam, 20000);
                if (!string.IsNullOrEmpty(content))
                {
                    try
                    {
                        result = JsonConvert.DeserializeObject<WechatRefoundContract>(content);
                    }
                    catch (Exception ex)
                    {
                        Logger.Info("CY_Refund", "SendWechatTemplateMsg_DeserializeObject_error:" + content + ex.Message);
                        // A reply that fails to deserialise still returns a result, with the
                        // parser message in errmsg.
                        result.errmsg = ex.Message;
                    }
                }
            }
            // The log joins errcode, errmsg and refundId with no separator and then appends the
            // third-party id.
            Logger.Info("CY_Refund", string.Format("Refund:{0}s-{1}", (DateTime.Now - start).TotalSeconds.ToString("F"), result.errcode + result.errmsg + result.refundId) + "-ThirdId:" + fthirdPartyId);
            return result;
        }

        /// <summary>
        /// CRM券、活动校验
        /// </summary>
        /// <returns></returns>
        public IxbeNo.DE.Core.O2O.CRMQuoteResult CrmQuoteResult(string couponRuleId)
        {
            DateTime start = DateTime.Now;
            // The rule id is sent as couponRuleID. The answer is read into CRMQuoteResult, and its
            // errcode and status are logged.
            var param = new
            {
                couponRuleID = couponRuleId
            };
            var strParam = KDObjectConverter.SerializeObject(param);
            CRMQuoteResult result = new CRMQuoteResult();
            if (string.IsNullOrEmpty(apToken.token) || CRMCommonHelper.LocalDateTimeToUnixTime(DateTime.Now) > apToken.expires_time)
            {
                apToken = GetToken();
            }
            if (!string.IsNullOrEmpty(apToken.token))
            {
                var resource = string.Format("/api/vip/checkActivityByCouponRuleID.action?access_token={0}", apToken.token);
                var content = GetContent(Server, resource, Method.POST, strParam);
                if (!string.IsNullOrEmpty(content))
                {
                    try
                    {
                        result = JsonConvert.DeserializeObject<CRMQuoteResult>(content);
                    }
                    catch (Exception ex)
                    {
                        Logger.Info("CY_CrmQuoteResult", "CRMQuoteMsg_DeserializeObject_error:" + content + ex.Message);
                        result.errmsg = ex.Message;
                    }
                }
            }
            Logger.Info("CY_CrmQuote", string.Format("CrmQuote:{0}s-{1}:{2}-{3}", (DateTime.Now - start).TotalSeconds.ToString("F"), strParam, result.errcode, result.status));
            return result;
        }

        /// <summary>
        /// 用户公司信息
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetCompanyInfo()
        {
            // Maps FWechatAppID to FWechatName for each entry in data_info. The dictionary stays
            // empty when there is no token, no reply or an error before the loop.
            Dictionary<string, string> dic = new Dictionary<string, string>();

            JObject jObj = new JObject();

            if (string.IsNullOrEmpty(apToken.token) || CRMCommonHelper.LocalDateTimeToUnixTime(DateTime.Now) > apToken.expires_time)
            {
                apToken = GetToken();
            }

            if (!string.IsNullOrEmpty(apToken.token))
            {
                var resource = string.Format("/api/vip/getCompanyFromGroupID.action?access_token={0}", apToken.token);
                // Called with no param, so the POST carries an empty body.
                var content = GetContent(Server, resource, Method.POST);
                if (!string.IsNullOrEmpty(content))
                {
                    try
                    {
                        Logger.Info("CY_GetCompanyInfo", "内容:" + content);
                        jObj = JsonConvert.DeserializeObject<JObject>(content);
                        // An error value of ok marks success. Any other value is thrown with
                        // error_description and caught just below, so callers only ever see an
                        // empty dictionary for it.
                        if (jObj.Value<string>("error") == "ok")
                        {
                            List<JObject> lstData = jObj["data_info"].ToObject<List<JObject>>();
                            foreach (var item in lstData)
                            {
                                // For a repeated FWechatAppID, the first name is kept and later
                                // ones are skipped. An entry without FWechatAppID makes
                                // ContainsKey throw; the catch logs it, and the entries added so
                                // far are kept.
                                if (!dic.ContainsKey(item.Value<string>("FWechatAppID")))
                                {
                                    dic.Add(item.Value<string>("FWechatAppID"), item.Value<string>("FWechatName"));
                                }
                            }
                        }
                        else
                        {
                            throw new Exception(jObj.Value<string>("error_description"));
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Info("CY_GetCompanyInfo", "Error:" + content + ex.Message);
                    }
                }
            }
            return dic;
        }

        /// <summary>
        /// 两层接口封装
        /// 获取提供服务公司列表信息
        /// </summary>
        /// <returns></returns>
        public CompanyInfoList GetCompanyList()
        {
            // Calls the same endpoint as GetCompanyInfo, but the whole reply is deserialised into
            // CompanyInfoList and failures are thrown to the caller instead of being swallowed.
            if (string.IsNullOrEmpty(apToken.token) || CRMCommonHelper.LocalDateTimeToUnixTime(DateTime.Now) > apToken.expires_time)
            {
                apToken = GetToken();
            }
            CompanyInfoList result = new CompanyInfoList();
            if (!string.IsNullOrEmpty(apToken.token))
            {
                var resource = string.Format("api/vip/getCompanyFromGroupID.action?access_token={0}", apToken.token);
                var content = string.Empty;
                var reason = string.Empty;
                try
                {
                    content = GetContent(Server, resource, Method.POST);
                    if (string.IsNullOrEmpty(content))
                    {
                        // GetContent reports all of its failures as an empty string, so this line
                        // turns them into an exception that the catch wraps in the localised
                        // call-error message.
                        throw new Exception("empty response");
                    }
                    
                    Logger.Info("CY_GetCompanyInfo", content);
                } 
                catch (Exception e)
                {
                    reason = string.Format(ResManager.LoadKDString("调用接口错误，详细错误：{0}", "002016072914360", (SubSystemType)13, new object[0]), e.Message);
                    throw new Exception(reason);
                }
                // Deserialisation sits outside the try, so a malformed reply throws the JSON
                // exception without that wrapping.
                result = JsonConvert.DeserializeObject<CompanyInfoList>(content);
            }
            // With no token, the new empty CompanyInfoList is returned and no exception is raised.
            return result;
        }

        /// <summary>
        /// 组织展示数量获取
        /// </summary>
        /// <param name="moduleCode"></param>
        /// <returns></returns>
        public Wechat.Entity.OrgIdInfoPermit GetOrgIdInfoPermit(string moduleCode)
        {
            if (string.IsNullOrEmpty(apToken.token) || CRMCommonHelper.LocalDateTimeToUnixTime(DateTime.Now) > apToken.expires_time)
            {
                apToken = GetToken();
            }
            Wechat.Entity.OrgIdInfoPermit result = new Wechat.Entity.OrgIdInfoPermit();
            if (!string.IsNullOrEmpty(apToken.token))
            {
                // Reads offline site-use data for one application code, which is sent as
                // applicationCode.
                var resource = string.Format("api/offline/auth/siteUseInfo.action?access_token={0}", apToken.token);
                var content = string.Empty;
                var reason = string.Empty;
                var param = new { 
                    applicationCode = moduleCode
                };
              
                try
                {
                    content = GetContent(Server, resource, Method.POST, Kingdee.BOS.JSON.KDObjectConverter.SerializeObject(param));
                    
                    Logger.Info("CY_GetOrgIdInfoPermit", content);
                }
                catch (Exception e)
                {
                    reason = "调用CRM获取组织接口错误，详细错误!";
                    // The rethrown message appends the full exception text, stack trace included,
                    // to the fixed message.
                    throw new Exception(reason + e.ToString());
                }
                // Unlike GetCompanyList, an empty reply is not turned into an exception here; it
                // goes straight to the deserializer.
                result = JsonConvert.DeserializeObject<Wechat.Entity.OrgIdInfoPermit>(content);
            }
            return result;
        }
    }
}
