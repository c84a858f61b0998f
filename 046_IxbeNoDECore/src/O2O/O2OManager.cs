/*
 * Client for the O2O platform's HTTP API. The constructor reads the URL, client ID and key from
 * developer parameters, then obtains an OAuth client-credentials token. That token is cached in
 * static fields under a lock, so later instances with the same settings reuse it. Each public call
 * runs CheckUrl, builds an endpoint URL carrying a token, sends JSON through HttpHelper with a
 * five-minute timeout, and deserializes the reply. Most calls request a fresh token each time;
 * only PostWechatMessage uses the cached token, and it refreshes that token once when the reply
 * reports invalid_token.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Log;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace IxbeNo.DE.Core.O2O
{
    /// <summary>
    /// O2O基础资料同步管理类
    /// </summary>
    public class SyncO2OManager
    {
        /// <summary>
        /// 300000 ms is 5 minutes, applied to every HTTP call in this class, token requests
        /// included.
        /// </summary>
        private const int TIME_OUT = 300000;  //超时时间,ms,5min

        #region 参数配置
        private string server;

        /// <summary>
        /// O2O平台URL
        /// </summary>
        public string Server
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(server))
                {
                    // A trailing slash is added so endpoint paths can be appended directly; for
                    // example, a value ending in "o2o" becomes "o2o/", and one already ending in
                    // "/" is kept.
                    return server.EndsWith("/") ? server : server + "/";
                }
                else
                {
                    // An unset or blank URL reads as empty, which CheckUrl treats as missing
                    // configuration.
                    return string.Empty;
                }
            }
            private set { server = value; }
        }

        /// <summary>
        /// Kept for the parameter lookups and for the organization-name query.
        /// </summary>
        Context ctx;
        /// <summary>
        /// ClientId
        /// </summary>
        public string ClientId { get; private set; }
        /// <summary>
        /// Key
        /// </summary>
        public string Key { get; private set; }

        #endregion

        public SyncO2OManager(Context ctx)
        {
            this.ctx = ctx;
            SetAccessParameter();

            // The three settings are joined with '|' so the static cache can tell in one
            // comparison whether the cached token belongs to this configuration.
            tokenKey = Server + "|" + ClientId + "|" + Key;
            lock (tokenLock)
            {
                // In "thirdparty" mode the configured key itself serves as the token and no
                // request is made, unless the key is empty, in which case the check below still
                // calls GetToken.
                if (ClientId == "thirdparty")
                {
                    token = Key;
                    tokenOwner = tokenKey;
                }

                // The token is static, so once fetched it is shared by every later instance with
                // the same URL, ClientID and key, and requested again when those differ.
                if (string.IsNullOrEmpty(token) || tokenOwner != tokenKey)
                {
                    token = GetToken();
                    tokenOwner = tokenKey;
                }
                // Instance copy of the shared token, used only by PostWechatMessage; any exception
                // from GetToken propagates out of the constructor.
                accessToken = token;
            }
        }

        /// <summary>
        /// 设置接口访问参数
        /// </summary>
        void SetAccessParameter()
        {
            // Each setting is assigned only when its parameter exists; otherwise server, ClientId
            // or Key stays null, which CheckUrl later rejects.
            var o2oUrl = SystemParameterServiceHelper.GetParamter(ctx, 0, 0, "JALMEREN_DevelopParameters", "FO2OUrl");
            if (o2oUrl != null)
            {
                this.server = o2oUrl.ToString();
            }

            var clientId = SystemParameterServiceHelper.GetParamter(ctx, 0, 0, "JALMEREN_DevelopParameters", "FO2OClientID");
            if (clientId != null)
            {
                this.ClientId = clientId.ToString();
            }

            var key = SystemParameterServiceHelper.GetParamter(ctx, 0, 0, "JALMEREN_DevelopParameters", "FO2OToken");
            if (key != null)
            {
                this.Key = key.ToString();
            }
        }

        /// <summary>
        /// Static, so one token is shared by every instance in the process; it is read and written
        /// only under tokenLock.
        /// </summary>
        private static string token = string.Empty;

        /// <summary>
        /// Records which tokenKey the shared token was issued for, so a differing configuration
        /// triggers a new request.
        /// </summary>
        private static string tokenOwner = string.Empty;

        /// <summary>
        /// Guards token and tokenOwner together so the token and its owner are never updated
        /// separately.
        /// </summary>
        private static readonly object tokenLock = new object();

        private string tokenKey;

        /// <summary>
        /// Starts as the cached token at construction and is replaced on an invalid_token retry.
        /// </summary>
        private string accessToken;

        #region 同步菜品档案
        /// <summary>
        /// 基础资料同步
        /// </summary>
        /// <param name="syncContract">同步合约</param>
        /// <param name="clientID">指定ClientID时为多账户模式，不指定时为单账户模式</param>
        /// <param name="key">指定key</param>
        /// <returns></returns>
        public SyncResult Post(SyncContract syncContract, string clientID = "", string key = "")
        {
            // Throws before any network call if the URL, client ID or key is blank.
            CheckUrl();
            // A new token is requested on every call; a non-blank clientID or key overrides the
            // configured one for this request only.
            string token = GetToken(clientID, key);
            string url = string.Format(this.Server + "api/base/recBaseData.action?access_token={0}", token);
            string strResult = string.Empty;
            SyncResult syncResult = new SyncResult();
            string errer = string.Empty;

            try
            {
                string postData = JsonConvert.SerializeObject(syncContract);
                strResult = HttpHelper.PostGetString(url, postData, "application/json", TIME_OUT);
            }
            catch (Exception ex)
            {
                errer = string.Format(ResManager.LoadKDString("调用接口错误，详细错误：{0}", "002016072914360", SubSystemType.INV), ex.Message);
                throw new Exception(errer);
            }

            // Deserialization sits outside the try, so a malformed reply surfaces as the JSON
            // library's own exception rather than the localized message.
            syncResult = JsonConvert.DeserializeObject<SyncResult>(strResult);

            return syncResult;
        }

        /// <summary>
        /// 发送数据到
        /// </summary>
        /// <param name="syncContract"></param>
        /// <param name="clientID"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public SyncResult PostRoomInfo(SyncContract syncContract, string clientID = "", string key = "")
        {
            CheckUrl();
            string token = GetToken(clientID, key);
            string url = string.Format(this.Server + "api/base/deskGoods.action?access_token={0}", token);
            string strResult = string.Empty;
            SyncResult syncResult = new SyncResult();
            string errer = string.Empty;

            try
            {
                string postData = JsonConvert.SerializeObject(syncContract);
                strResult = HttpHelper.PostGetString(url, postData, "application/json", TIME_OUT);
                // Unlike Post, parsing is inside the try, so parse errors are also wrapped in the
                // localized message.
                syncResult = JsonConvert.DeserializeObject<SyncResult>(strResult);
            }
            catch (Exception ex)
            {
                errer = string.Format(ResManager.LoadKDString("调用接口错误，详细错误：{0}", "002016072914360", SubSystemType.INV), ex.Message);
                throw new Exception(errer);
            }

            return syncResult;
        }
        #endregion

        #region 上架与下架（弃用）
        /// <summary>
        /// O2O 菜品上架或者下架
        /// </summary>
        /// <param name="syncContract"></param>
        /// <param name="action">资源名（菜品或者子类）</param>
        /// <param name="clientID"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        SyncResult PostO2OUnuse(SyncContract syncContract, string action, string clientID = "", string key = "")
        {
            CheckUrl();
            string token = GetToken(clientID, key);
            // action is a relative path appended to Server, such as the two StandUpAndDown paths
            // used by the wrappers below.
            string url = string.Format(this.Server + "{0}?access_token={1}", action, token);
            string strResult = string.Empty;
            SyncResult syncResult = new SyncResult();
            string errer = string.Empty;

            try
            {
                string postData = JsonConvert.SerializeObject(syncContract);
                strResult = HttpHelper.PostGetString(url, postData, "application/json", TIME_OUT);
                
                // These endpoints reply with error and error_description fields, which are mapped
                // onto SyncResult's status and description so callers read one shape. A null reply
                // raises an exception here that the catch wraps.
                var syncUnFoodResult = JsonConvert.DeserializeObject<SyncUnuseFoodResult>(strResult);

                //转换为SyncResult
                syncResult.description = syncUnFoodResult.error_description;
                syncResult.status = syncUnFoodResult.error;
            }
            catch (Exception ex)
            {
                errer = string.Format(ResManager.LoadKDString("调用接口错误，详细错误：{0}", "002016072914360", SubSystemType.INV), ex.Message);
                throw new Exception(errer);
            }

            return syncResult;
        }

        /// <summary>
        /// 菜品上架或者下架
        /// </summary>
        /// <param name="syncContract"></param>
        /// <param name="clientID"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public SyncResult PostO2OUnuseFood(SyncContract syncContract, string clientID = "", string key = "")
        {
            // Selects the dish endpoint for PostO2OUnuse.
            return PostO2OUnuse(syncContract, "api/base/goods/StandUpAndDown.action", clientID, key);
        }

        /// <summary>
        /// 菜品大分类上下架
        /// </summary>
        /// <param name="syncContract"></param>
        /// <param name="clientID"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public SyncResult PostO2OUnuseFoodKind(SyncContract syncContract, string clientID = "", string key = "")
        {
            // Selects the category endpoint for PostO2OUnuse.
            return PostO2OUnuse(syncContract, "api/base/category/StandUpAndDown.action", clientID, key);
        }
        #endregion

        #region 微信消息通知
        /// <summary>
        /// 发送微信消息
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public WechatContract PostWechatMessage(string msg)
        {
            CheckUrl();
            // In "thirdparty" mode the configured URL itself is the endpoint and no token is
            // appended; otherwise the cached accessToken is sent.
            string url = ClientId == "thirdparty" ? Server : string.Format(this.Server + "api/vip/sendTemplateMessage.action?access_token={0}", accessToken);

            string strResult = string.Empty;
            WechatContract wechatResult = new WechatContract();
            string error = string.Empty;

            try
            {
                strResult = HttpHelper.PostGetString(url, msg, "application/json", TIME_OUT);
                wechatResult = JsonConvert.DeserializeObject<WechatContract>(strResult);
                
                // On invalid_token a new token is fetched, stored in the shared cache under this
                // instance's key so other instances reuse it, and the message is posted once more.
                // The second reply is returned as is, and this retry always uses the
                // sendTemplateMessage path.
                if (wechatResult != null && wechatResult.error == "invalid_token")
                {
                    accessToken = GetToken();
                    lock (tokenLock)
                    {
                        token = accessToken;
                        tokenOwner = tokenKey;
                    }
                    url = string.Format(this.Server + "api/vip/sendTemplateMessage.action?access_token={0}", accessToken);
                    strResult = HttpHelper.PostGetString(url, msg, "application/json", TIME_OUT);
                    wechatResult = JsonConvert.DeserializeObject<WechatContract>(strResult);
                }
            }
            catch (Exception ex)
            {
                // The message body is logged with the exception before it is rethrown as a
                // localized error.
                Logger.Error("PostWechatMessageError", msg, ex);

                error = string.Format(ResManager.LoadKDString("调用接口错误，详细错误：{0}", "002016072914360", SubSystemType.INV), ex.Message);
                throw new Exception(error);
            }

            return wechatResult;
        }
        #endregion

        #region 连锁管理
        /// <summary>
        /// 获取公司列表
        /// </summary>
        /// <returns></returns>
        public CompanyInfoList GetCompanyList()
        {
            CheckUrl();
            string token = GetToken();
            string url = string.Format(this.Server + "api/vip/getCompanyFromGroupID.action?access_token={0}", token);
            string strResult = string.Empty;
            CompanyInfoList companyInfoResult = new CompanyInfoList();
            string errer = string.Empty;

            try
            {
                // Uses GET, unlike the other calls; as in Post, the reply is parsed outside the
                // try.
                strResult = HttpHelper.HttpGetString(url, "application/json", TIME_OUT);
            }
            catch (Exception ex)
            {
                errer = string.Format(ResManager.LoadKDString("调用接口错误，详细错误：{0}", "002016072914360", SubSystemType.INV), ex.Message);
                throw new Exception(errer);
            }

            companyInfoResult = JsonConvert.DeserializeObject<CompanyInfoList>(strResult);
            return companyInfoResult;
        }
        #endregion

        #region 统一收款下发结算方式（折扣类型）
        /// <summary>
        /// 统一收款下发结算方式（折扣类型）
        /// </summary>
        /// <param name="settleType"></param>
        /// <returns></returns>
        public SettleTypeResult PostSettleType(SettleType settleType)
        {
            CheckUrl();
            // GetToken runs while the URL is built, before the try, so token failures escape with
            // GetToken's own message.
            string url = $"{Server}api/base/sync/shopPayments.action?access_token={GetToken()}";
            string postData = JsonConvert.SerializeObject(settleType);
            try
            {
                var res = HttpHelper.PostGetString(url, postData, "application/json", TIME_OUT);
                return JsonConvert.DeserializeObject<SettleTypeResult>(res);
            }
            catch (Exception ex)
            {
                // This message is not localized and embeds the full URL and the posted JSON for
                // diagnosis.
                var error = $"调用接口错误，详细错误：{ex.Message};URL:{url};postData:{postData}";
                throw new Exception(error);
            }
        }
        #endregion

        /// <summary>
        /// ClientID 和 ClientKey
        /// </summary>
        /// <param name="clientID">指定ClientID时为多账户模式，不指定时为单账户模式</param>
        /// <param name="key">指定key</param>
        /// <returns></returns>
        string GetToken(string clientID = "", string key = "")
        {
            string warnInfo = string.Empty;
            string tokenStr = string.Empty;
            string strID_Key = string.Empty;
            string strResult = string.Empty;
            string url = Server + "oauth/token.action";

            try
            {
                // The credentials are sent as query-string parameters on the token URL with an
                // empty body and content type. Blank arguments fall back to the configured
                // ClientId and Key.
                string postData = string.Format("?grant_type=client_credentials&client_id={0}&client_secret={1}",
                string.IsNullOrWhiteSpace(clientID) ? ClientId : clientID,
                string.IsNullOrWhiteSpace(key) ? Key : key);
                strResult = HttpHelper.PostGetString(url + postData, "", "", TIME_OUT);
                JObject jsonResult = JsonConvert.DeserializeObject<JObject>(strResult);
                tokenStr = jsonResult.Value<string>("access_token");
            }
            catch (Exception ex)
            {
                // Any request or parse failure is logged and rethrown with a localized message
                // that includes the original error text.
                Logger.Error("Wechat", "获取access_token错误", ex);

                warnInfo = string.Format(ResManager.LoadKDString("获取access_token错误：{0}",
                "002016072914361", SubSystemType.INV), ex.Message);
                throw new Exception(warnInfo);
            }

            return tokenStr;
        }

        /// <summary>
        /// 连接 Id Key 检查
        /// </summary>
        void CheckUrl()
        {
            // Reads the Server property, so a whitespace-only URL counts as missing just like an
            // empty one.
            if (string.IsNullOrWhiteSpace(Server) || string.IsNullOrWhiteSpace(ClientId) || string.IsNullOrWhiteSpace(Key))
            {
                var warnInfo = ResManager.LoadKDString("请联系管理员配置示例食神开发者参数",
                "002016072914362", SubSystemType.INV);

                throw new Exception(warnInfo);
            }
        } 

        /// <summary>
        /// 项目主体组织名称
        /// </summary>
        /// <returns></returns>
        string GetGroupOrgName()
        {
            // Looks up the name of the organization whose FORGID is 1, in the current user's
            // locale.
            string strSQL = string.Format(@"SELECT FNAME FROM T_ORG_ORGANIZATIONS org 
 INNER JOIN T_ORG_ORGANIZATIONS_L orgl ON org.FORGID = orgl.FORGID AND orgl.FLOCALEID = {0} WHERE org.FORGID = 1"
                       , this.ctx.UserLocale.LCID);

            // Returns the given default, an empty string, when no row matches.
            return DBUtils.ExecuteScalar<string>(ctx, strSQL, string.Empty);
        }
    }

    /// <summary>
    /// 返回结果
    /// </summary>
    public class SyncResult
    {
        /// <summary>
        /// 错误描述
        /// </summary>
        public string description { get; set; }
        /// <summary>
        /// 错误代码
        /// </summary>
        public string status { get; set; }
    }

    /// <summary>
    /// Reply shape of the StandUpAndDown endpoints, converted to SyncResult inside PostO2OUnuse.
    /// </summary>
    public class SyncUnuseFoodResult
    {
        public string error_description { get; set; }
        public string error { get; set; }
    }
}
