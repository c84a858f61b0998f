/*
 * Talks to a service provider's HTTP API to get a provider token, then a WeChat access token, and
 * to send WeChat template messages; coupon operations are rejected. GetToken signs its request
 * with an MD5 digest of the nonce, client id, timestamp and key. The result is kept in the base
 * class's apToken field, which is refreshed when it is empty or past its expiry.
 * GetWechatAccessToken and SendWechatTemplateMsg both send apToken.token in the axkml body field,
 * and both retry once with a fresh provider token when the reply code is 98. Each Send...Request
 * helper returns the raw response body on HTTP 200 and an empty string on any other status or
 * exception; callers treat the empty string as failure.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using IxbeNo.DE.Core.CRM;
using IxbeNo.DE.Core.O2O;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using RestSharp;
using System.Threading;
using IxbeNo.DE.Core.Wechat.Entity;
using IxbeNo.DE.Core.Wechat;
using System.Dynamic;

namespace IxbeNo.DE.Core.Wechat
{
    /// <summary>
    /// 好饿鼠服务商
    /// </summary>
    public class HCQCustomAdapter : WechatCustomAdapter
    {
        /// <summary>
        /// Secret used as the key term of the signature string; it is also passed to the base
        /// constructor, which stores it as key.
        /// </summary>
        private string signKey;
        private string serverUrl;
        /// <summary>
        /// Client id: sent as the psm_id header and body field, and included in the signature.
        /// </summary>
        private string psm_id;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="server"></param>
        public HCQCustomAdapter(string server, string clientId, string key):base(server, clientId, key)
        {
            // These are copies kept apart from the base fields. The request helpers read serverUrl
            // directly, so the base Server property's trailing-slash handling does not apply here.
            serverUrl = server;
            psm_id = clientId;
            signKey = key;
        }

        /// <summary>
        /// 获取对接账套的服务商令牌
        /// </summary>
        /// <returns></returns>
        public override AdapterToken GetToken()
        {
            // An empty token is the failure signal. Any path that does not see code 100 returns it
            // unchanged, and callers check it with IsNullOrEmpty.
            AdapterToken token = new AdapterToken();
            token.token = string.Empty;
            //获取服务商token
            string resultJson = SendHaoCaiQiTokenRequest();
            //检查
            if (!string.IsNullOrEmpty(resultJson))
            {
                JObject resultObj = JsonConvert.DeserializeObject<JObject>(resultJson);
                if(resultObj != null)
                {
                    int code = resultObj.Value<int>("code");
                    // Only code 100 counts as success. The expiry is not read from the response
                    // but set locally to 30 minutes from now as Unix time, so the cached token is
                    // fetched again after that whatever lifetime the server intended.
                    if(code == 100)
                    {
                        token.token = resultObj.Value<string>("token");
                        token.expires_time = CRMCommonHelper.LocalDateTimeToUnixTime(DateTime.Now.AddMinutes(30));
                    }
                }
            }

            return token;
        }

        private string SendHaoCaiQiTokenRequest()
        {
            string rlt = string.Empty; 

            // A new client and request are built on every call. The POST goes to the server URL
            // itself, and action_name selects the operation rather than the path.
            var client = new RestClient(serverUrl);
            var request = new RestRequest(RestSharp.Method.POST);
            request.Timeout = TIME_OUT;

            string action_name = "get_api_token";  //请求apitoken 
            const string nonce_str = "ScarlettJohansson";
            // The current local time, converted to Unix time by the shared helper. It goes into
            // the signature and the body, but not into a header.
            long tmp = CRMCommonHelper.LocalDateTimeToUnixTime(DateTime.Now);
            string timestamp = tmp.ToString();//时间戳  
            // The signature covers nonce, psm_id and timestamp together with the key, so the
            // values sent below must be exactly the ones that were signed.
            string sign = GetSignKeyForToken(nonce_str, psm_id, timestamp, signKey);    //秘钥

            // The same values are sent twice: as headers (without the timestamp) and in the JSON
            // body. Any change to one value has to be made in both places.
            request.AddHeader("action_name", action_name);
            request.AddHeader("nonce_str", nonce_str);
            request.AddHeader("psm_id", psm_id);
            request.AddHeader("signature", sign);

            var getBodyObj = new
            {
                action_name = action_name,
                nonce_str = nonce_str,
                psm_id = psm_id,
                timestamp = timestamp,
                signature = sign,
            };
            string getBodyJson = JsonConvert.SerializeObject(getBodyObj);
            request.AddParameter("application/json", getBodyJson, ParameterType.RequestBody);
            // Exceptions are logged and swallowed, so the caller gets an empty string, the same as
            // for a non-200 status.
            try
            {
                IRestResponse response = client.Execute(request);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    rlt = response.Content;
                }
                else
                {
                    Logger.Info("CY_HaoCaiQi", "HttpStatusCode.NO: " + response.Content);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("CY_HaoCaiQi", "occurs exception:", ex);
            }
            return rlt;
        }

   
        /// <summary>
        /// Ensures a provider token exists, requests get_access_token, and on code 98 fetches a new
        /// provider token and retries once. On any failure it returns an empty access_token with
        /// expires_time 0; on code 100 both values come from the response's data object.
        /// </summary>
        public override WechatToken GetWechatAccessToken()
        {
            WechatToken token = new WechatToken();
            token.access_token = string.Empty;
            token.expires_time = 0;
            // Refreshes when the token is empty or the current time has reached the stored expiry.
            // For example, a token fetched at 10:00 is given an expiry of 10:30, so any call from
            // 10:30 on triggers GetToken.
            if (string.IsNullOrEmpty(apToken.token) || CRMCommonHelper.LocalDateTimeToUnixTime(DateTime.Now) >= apToken.expires_time)
            {
                apToken = this.GetToken();
            }

            //如果还为null
            if (string.IsNullOrEmpty(apToken.token))
            {
                return token;
            }
            
            JObject resultObj = new JObject();

            string resultJson = SendGetWechatAccessTokenRequest(apToken.token);

            if (!string.IsNullOrEmpty(resultJson))
            {
                resultObj = JsonConvert.DeserializeObject<JObject>(resultJson);

                if (resultObj != null)
                {
                    int code = resultObj.Value<int>("code");
                    //token失效则重新请求一次
                    if(code == 98)
                    {
                        apToken = this.GetToken();

                        resultJson = SendGetWechatAccessTokenRequest(apToken.token);
                    }
                }
            }

            // The reply is parsed again here because the retry above may have replaced resultJson.
            if (!string.IsNullOrEmpty(resultJson))
            {
                resultObj = JsonConvert.DeserializeObject<JObject>(resultJson);

                if (resultObj != null)
                {
                    int code = resultObj.Value<int>("code");

                    if(code == 100)
                    {
                        JObject dataObj = resultObj.Value<JObject>("data");
                        token.access_token = dataObj.Value<string>("access_token");
                        token.expires_time = dataObj.Value<Int64>("expires_time");
                    }
                }
            }

            return token;
        }

        /// <summary>
        /// Unlike the token request, this call carries no signature; the provider token in axkml is
        /// its only credential.
        /// </summary>
        private string SendGetWechatAccessTokenRequest(string token)
        {
            string rlt = string.Empty;

            var client = new RestClient(serverUrl);
            var request = new RestRequest(RestSharp.Method.POST);

            request.Timeout = TIME_OUT;

            var getBodyObj = new
            {
                axkml = token,
                action_name = "get_access_token",
            };
            string getBodyJson = JsonConvert.SerializeObject(getBodyObj);
            request.AddParameter("application/json", getBodyJson, ParameterType.RequestBody);
            try
            {
                IRestResponse response = client.Execute(request);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    rlt = response.Content;
                }
                else
                {
                    Logger.Info("CY_SendGetWechatAccessTokenRequest", string.Format(" HttpStatusCode.NO: {0}", response.Content));
                }
            }
            catch (Exception ex)
            {
                Logger.Error("CY_SendGetWechatAccessTokenRequest", "occurs exception", ex);
            }
           

            return rlt;
        }

        /// <summary>
        /// 发送微信模板消息接口
        /// </summary>
        /// <returns></returns>
        public override IxbeNo.DE.Core.O2O.WechatContract SendWechatTemplateMsg(WechatTemplateMessage tm)
        {
            IxbeNo.DE.Core.O2O.WechatContract result =
                new IxbeNo.DE.Core.O2O.WechatContract();

            //token为空或者过期
            if (string.IsNullOrEmpty(apToken.token)
                || CRMCommonHelper.LocalDateTimeToUnixTime(DateTime.Now) > apToken.expires_time)
            {
                apToken = this.GetToken();
            }
            // With no provider token available, the method returns the contract as it was created,
            // with error and error_description unset, and never contacts the provider.
            if (string.IsNullOrEmpty(apToken.token))
            {
                return result;
            }

            // The whole message is serialized to the log before it is sent.
            Logger.Info("CY_HCQCusomAdapter_SendMsg",
                KDObjectConverter.SerializeObject(tm));

            try
            {
                JObject resultObj = new JObject();
                //调用服务商发送消息接口
                string resultJson = this.SendWechatTemplateMsgRequest(tm);
                //失效重发
                if (!string.IsNullOrEmpty(resultJson))
                {
                    resultObj = JsonConvert.DeserializeObject<JObject>(resultJson);

                    if (resultObj != null)
                    {
                        int errorCode = resultObj.Value<int>("code");

                        // Same single retry as in GetWechatAccessToken. The helper reads
                        // apToken.token each time, so the resend carries the refreshed token.
                        if (errorCode == 98)
                        {
                            this.apToken = this.GetToken();

                            resultJson = this.SendWechatTemplateMsgRequest(tm);
                        }
                    }

                }
                //解析请求结果
                if (!string.IsNullOrEmpty(resultJson))
                {
                    resultObj = JsonConvert.DeserializeObject<JObject>(resultJson);

                    if (resultObj != null)
                    {
                        // The numeric code is copied as a string into error, and err_msg into
                        // error_description. No code is treated as success here; the caller has to
                        // interpret it.
                        result.error = resultObj.Value<string>("code");
                        result.error_description = resultObj.Value<string>("err_msg");
                    }
                }   
                
            }
            catch (Exception ex)
            {
                Logger.Error("CY_HCQCustomAdapter", string.Format("SendWechatTemplateMsg: {0}",KDObjectConverter.SerializeObject(tm)), ex);
            }
            return result;
        }

        /// <summary>
        /// Builds the body from the message fields plus the current apToken.token, so the provider
        /// token must already be refreshed before this is called. Replies with HTTP 200 are also
        /// logged.
        /// </summary>
        private string SendWechatTemplateMsgRequest(WechatTemplateMessage tm)
        {
            string json = string.Empty;

            var client = new RestClient(this.serverUrl);
            var request = new RestRequest(RestSharp.Method.POST);
            request.Timeout = TIME_OUT;

            var getBodyObj = new
            {
                axkml = apToken.token,
                fposflowid = tm.fposflowid,
                shopid = tm.shopid,//门店ID
                incode = tm.incode,//会员code
                itype = tm.itype,//服务类型
                ntype = tm.ntype,//通知类型
                value = tm.value,//异动金额
                score = tm.score,//异动积分
                curvalue = tm.curvalue,//会员余额
                curscore = tm.curscore,//目前积分
                shopname = tm.shopname,//消费门店
                action_name = tm.action_name,///row/WechatMsgTrigger
                event_tag = tm.event_tag,
            };

            string getBodyJson = JsonConvert.SerializeObject(getBodyObj);

            request.AddParameter("application/json", getBodyJson, ParameterType.RequestBody);
            try
            {
                IRestResponse response = client.Execute(request);
            
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    json = response.Content;
                    Logger.Info("ReceiveWechatMsg", json);
                }
                else
                {
                    Logger.Info("SendWechatTemplateMsgRequest", string.Format(" HttpStatusCode.NO: {0}", response.Content));
                }
            }catch(Exception ex)
            {
                Logger.Error("SendWechatTemplateMsgRequest", "occurs exception", ex);
            }
            return json;
        }


        /// <summary>
        /// Joins the values in the fixed order nonce_str, psm_id, timestamp, key as key=value pairs
        /// separated by &amp;, and returns the hex MD5 digest of that string. Changing the order or
        /// the separators changes the signature.
        /// </summary>
        private string GetSignKeyForToken(string nonce_str, string psm_id, string timestamp, string key)
        {
            string string_sign_temp = $"nonce_str={nonce_str}&psm_id={psm_id}&timestamp={timestamp}&key={key}";

            string return_value = string.Empty;

            using (MD5 md5Hash = MD5.Create())
            {
                return_value = GetMd5Hash(md5Hash, string_sign_temp);
            }

            return return_value;
        }

        /// <summary>
        /// The 16-byte MD5 digest becomes a 32-character lowercase hex string, because x2 writes
        /// each byte as two digits.
        /// </summary>
        private static string GetMd5Hash(MD5 md5Hash, string input)
        {

            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        /// <summary>
        /// This adapter supports no coupon operations. All three coupon overrides throw
        /// NotSupportedException, so coupon work must not be routed to it.
        /// </summary>
        public override WechatContract CreateWxCouponRule(WechatCouponEntity entity)
        {
            throw new NotSupportedException();
        }

        public override WechatContract DeleteWxCouponRule(int ruleId,int type)
        {
            throw new NotSupportedException();
        }

        public override WechatContract ConsumeWxCoupon(int ruleId, int type, string code, string activeId = "", decimal publishDate = 0, decimal endTime = 0, string prizeString = "")
        {
            throw new NotSupportedException();
        }

        //好猫腻不提供卡券服务
    }
}
