/*
 * Base for provider adapters. It stores the provider address, client id and key, holds the cached
 * provider token (apToken) and WeChat token that subclasses refresh, and declares the abstract
 * token, message and coupon operations. IsSendMsgOptionOpened reads a system option from the
 * database at most once per five-minute window and returns the cached answer in between.
 * DecodeWechatCode uses the subclass's GetWechatAccessToken to keep wechatToken current, posts the
 * code to WeChat's card code query, retries once on an access-token error, and returns the openid
 * when errcode is 0.
 */
using System;
using System.Net;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.Wechat.Entity;
using RestSharp;
using Kingdee.BOS;
using Kingdee.BOS.Log;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Security.Cryptography;
using IxbeNo.DE.Core.CRM;
using IxbeNo.DE.Core.O2O;
namespace IxbeNo.DE.Core.Wechat
{
    /// <summary>
    /// 所有服务来源商的抽象类
    /// </summary>
    public abstract class WechatCustomAdapter: IWechatCoupon
        
    {
        /// <summary>
        /// Request timeout in milliseconds (10 seconds) applied to each RestSharp request here and
        /// in subclasses.
        /// </summary>
        protected int TIME_OUT = 10000;
        private const int queryDBSettingPerMins = 5;

        /// <summary>
        /// Starts at MinValue so the first IsSendMsgOptionOpened call always queries the database.
        /// </summary>
        private DateTime nextQueryDBSettingTime = DateTime.MinValue;
        /// <summary>
        /// 服务商提供api服务地址
        /// </summary>
        protected string server;
        /// <summary>
        /// 对接账套
        /// </summary>
        protected string client;
        protected string key;

        /// <summary>
        /// Cached result of the last option query, returned unchanged until nextQueryDBSettingTime
        /// has passed.
        /// </summary>
        private bool needSendWechatMsg = false;

        /// <summary>
        /// Starts with an empty token and expiry 0, so a subclass's first use always calls
        /// GetToken.
        /// </summary>
        protected AdapterToken apToken = new AdapterToken { token = string.Empty, expires_time = 0 };

        protected WechatToken wechatToken;

        /// <summary>
        /// 无参数版构造函数
        /// </summary>
        public WechatCustomAdapter() { }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="server">服务商地址</param>
        public WechatCustomAdapter(string server, string clientId, string key)
        {
            this.server = server;
            this.client = clientId;
            this.key = key;
        }
        /// <summary>
        /// 服务商地址
        /// </summary>
        public string Server
        {
            // Appends a trailing slash when it is missing and returns an empty string for null or
            // empty. The setter stores the value exactly as given.
            get
            {
                if (!string.IsNullOrEmpty(server))
                {
                    if (!server.EndsWith("/"))
                    { 
                        return server + "/";
                    } else
                        return server;
                }
                return string.Empty;
            }
            set
            {
                server = value;
            }
        }

        private bool IsNeedSendWechatMsg(Context ctx)
        {
            // Reads STRVALUE of option OptGuestsSendWxMsg, limited to rows with document status C
            // and forbid status A. The value is converted to bool, with false passed as the
            // default.
            string sqlSting = "select STRVALUE" +
                        " from SYS_OPTION where FDOCUMENTSTATUS='C' and FFORBIDSTATUS='A' AND "+
                        " FNUMBER='OptGuestsSendWxMsg'";
            return DBUtils.ExecuteScalar<bool>(ctx, sqlSting, false);
        }
        /// <summary>
        /// 微信消息服务商选项是否打开
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public bool IsSendMsgOptionOpened(Context ctx)
        {
            // 每五分钟别查询一次选项，否则数据库会很快挂掉
            if (DateTime.Now > this.nextQueryDBSettingTime) {
                // The next window is set before the query runs. If the query throws, the exception
                // propagates, the old cached value stays, and no new query happens for five
                // minutes.
                this.nextQueryDBSettingTime = DateTime.Now.AddMinutes(queryDBSettingPerMins);
                needSendWechatMsg = this.IsNeedSendWechatMsg(ctx);
            }
            return needSendWechatMsg;
        }

        /// <summary>
        /// 解析二维码ticket
        /// </summary>
        /// <param name="code">微信code</param>
        /// <returns></returns>
        public virtual DecodeEntity DecodeWechatCode(string code, int FOrgId = 0)
        {
            Logger.Info("CY_WechatCustomAdapter_Decode", code);
            DecodeEntity entity = new DecodeEntity();
            try
            {
                // Refreshes when the token is empty or strictly past expires_time. A failed
                // refresh leaves access_token empty, and the next check then returns an empty
                // entity.
                if (string.IsNullOrEmpty(wechatToken.access_token) || CRMCommonHelper.LocalDateTimeToUnixTime(DateTime.Now) > wechatToken.expires_time)
                {
                    wechatToken = this.GetWechatAccessToken();
                }
                //如果还为null
                if (string.IsNullOrEmpty(wechatToken.access_token))
                {
                    return entity;
                }
                JObject resultObj = new JObject();

                string resultJson = SendDecodeQRCodeRequest(wechatToken.access_token, code);

                //如果失效则立即重新请求一次
                if (!string.IsNullOrEmpty(resultJson))
                {
                    resultObj = JsonConvert.DeserializeObject<JObject>(resultJson);

                    if (resultObj != null)
                    {
                        int errorcode = resultObj.Value<int>("errcode");

                        // Any of the listed access-token errors triggers one refetch and one
                        // resend. Other non-success codes are only logged, and that reply is still
                        // parsed below.
                        if (IsInValidAccessToken(errorcode))
                        {
                            this.wechatToken = GetWechatAccessToken();
                            resultJson = SendDecodeQRCodeRequest(wechatToken.access_token, code);
                        }else if (errorcode != WechatErrorCode.SUCCESS)
                        {
                            Logger.Info("CY_DecodeWechatCode_decode_error",resultJson);
                        }
                    }

                }

                if (!string.IsNullOrEmpty(resultJson))
                {
                    resultObj = JsonConvert.DeserializeObject<JObject>(resultJson);

                    if (resultObj != null)
                    {
                        int errorcode = resultObj.Value<int>("errcode");
                        // Only errcode 0 fills openid; otherwise the entity comes back without it.
                        // Exceptions anywhere in the method are logged and the same entity is
                        // returned.
                        if (errorcode == 0)
                        {
                            entity.openid = resultObj.Value<string>("openid");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("CY_WechatCustomAdapter", "DecodeWechatCode", ex);
            }
            return entity;
        }

        private string SendDecodeQRCodeRequest(string access_token, string code)
        {
            string rlt = string.Empty;

            // The access token goes in the query string of WeChat's card code query endpoint. The
            // body carries the code with check_consume set to false.
            var client = new RestClient($"https://api.weixin.qq.com/card/code/get?access_token={access_token}");
            var request = new RestRequest(RestSharp.Method.POST);

            request.Timeout = TIME_OUT;
            request.AddHeader("postman-token", "e7d8f267-a257-27a8-218a-fce07b46c02f");
            request.AddHeader("cache-control", "no-cache");
            request.AddHeader("content-type", "application/json");

            var getBodyObj = new
            {
                code = code,
                check_consume = false
            };
            string getBodyJson = JsonConvert.SerializeObject(getBodyObj);
            request.AddParameter("application/json", getBodyJson, ParameterType.RequestBody);
            // There is no try/catch here. Transport errors reported in ErrorException are logged,
            // and then the status check decides the result; anything Execute throws reaches
            // DecodeWechatCode's catch.
            IRestResponse response = client.Execute(request);
            if (response.ErrorException != null)
            {
                Logger.Error("CY_WechatCustomAdapter", "SendDecodeQRCodeRequest", response.ErrorException);
            }

            if (response.StatusCode == HttpStatusCode.OK)
            {
                rlt = response.Content;
            }
            else
            {
                Logger.Info("CY_HaoCaiQi_Wechat", "HttpStatusCode.NO: " + response.Content);
            }

            return rlt;
        }

        /// <summary>
        /// True when the code is one of six WeChat errors: expired or invalid access or refresh
        /// tokens, bad credentials, or a changed user password. Only these codes trigger the
        /// one-time retry.
        /// </summary>
        private bool IsInValidAccessToken(int code)
        {
            return ( code == WechatErrorCode.ERROR_ACCESS_TOKEN_EXPIRED
                || code == WechatErrorCode.ERROR_ACCESS_TOKEN_OR_APPSECRET
                || code == WechatErrorCode.ERROR_INVALID_ACCESS_TOKEN
                || code == WechatErrorCode.ERROR_INVALID_REFRESH_TOKEN
                || code == WechatErrorCode.ERROR_REFRESH_TOKEN_EXPIRED
                || code == WechatErrorCode.ERROR_USER_PASSWORD_CHANGED);

        }

        /// <summary>
        /// 获取对接账套的服务商令牌
        /// </summary>
        /// <returns></returns>
        public abstract AdapterToken GetToken();
        /// <summary>
        /// 发送微信模板消息接口
        /// </summary>
        /// <returns></returns>
        public abstract WechatContract SendWechatTemplateMsg(WechatTemplateMessage tm);

        /// <summary>
        /// 从服务商获取微信原始AccessToken
        /// </summary>
        /// <returns></returns>
        public abstract WechatToken GetWechatAccessToken();

        /// <summary>
        /// 创建微信卡券规则
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public abstract WechatContract CreateWxCouponRule(WechatCouponEntity entity);

        /// <summary>
        /// 删除微信卡券规则
        /// </summary>
        /// <param name="ruleId"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public abstract WechatContract DeleteWxCouponRule(int ruleId, int type);

        /// <summary>
        /// 消耗卡券
        /// </summary>
        /// <param name="ruleId"></param>
        /// <param name="type">1 兑换券 2 抽奖刮卡 3 大转盘 4 砸金蛋</param>
        /// <param name="code"></param>
        /// <param name="activeId"></param>
        /// <param name="publishDate"></param>
        /// <param name="endTime"></param>
        /// <param name="prizeString"></param>
        /// <returns></returns>
        public abstract WechatContract ConsumeWxCoupon(int ruleId, int type, string code, string activeId = "", decimal publishDate = 0, decimal endTime = 0, string prizeString = "");

   }
}
