/*
 * Obtains a WeChat access token for one official account and retries business calls that fail with
 * a specific WeChat error. GetWXPublicAccount reads the account secret from T_BAS_WXOFFICIALACC;
 * both GetBaseAccessToken and RefreshBaseAccessToken pass it to the private fetch, which serves
 * the token from the shared cache or requests it over HTTP and caches it. The cache entry lives
 * under AreaCacheKey and RegionCacheKey with a key from ComputeCacheKey, so reading, writing and
 * clearing must use the same three values. Results travel as code/msg/data envelopes from
 * MobileCommonService with code 0 for success, and ctx and appId must be set, as the two-argument
 * constructor does, before these calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Kingdee.BOS.JSON;
using System.IO;
using Kingdee.BOS.Log;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Util;
using IxbeNo.DE.Contracts.Mobile;
using Kingdee.BOS.Core.Util;

namespace IxbeNo.DE.App.Core.Mobile
{
    /// <summary>
    /// 微信相关的服务
    /// </summary>
    public class BaseWeChatService
    {
        /// <summary>
        /// 日志系统
        /// </summary>
        public static string LogSystem = "WeChatService";

        /// <summary>
        /// 是否开入开发环境
        /// </summary>
        public static bool IsTest = false;

        /// <summary>
        /// Access Token缓存时间（秒）
        /// </summary>
        public static double CacheExpire = 5400;//service.weixin.qq.com的格式为a*b, 其中a=7200, b=时间比例因子(0~1之间),本系统默认取值0.75
        /// <summary>
        /// 缓存区域
        /// </summary>
        public static string AreaCacheKey = "CY_QMBTXJ62RNP";

        /// <summary>
        /// 缓存区域键
        /// </summary>
        public static string RegionCacheKey = "CY_Mobile";


        /// <summary>
        /// 服务上下文
        /// </summary>
        public Context ctx;
        /// <summary>
        /// 微信公众标识
        /// </summary>
        public string appId;
        /// <summary>
        /// 加密因子
        /// </summary>
        public static string Salt = "YOUR_SALT";

        /// <summary>
        /// 微信相关的服务
        /// </summary>
        public BaseWeChatService()
        {

        }
        /// <summary>
        /// 微信相关的服务
        /// </summary>
        /// <param name="ctx">服务上下文</param>
        /// <param name="appId">商户手机端标识</param> 
        public BaseWeChatService(Context ctx, string appId)
        {
            // The parameterless constructor leaves ctx and appId null, and GetWXPublicAccount then
            // throws for the missing appId.
            this.ctx = ctx;
            //微信公众账号标识
            this.appId = appId;
        }


        /// <summary>
        /// 执行可重试的服务
        /// 如果获取微信的AccessToken服务，刷新后，再重试
        /// </summary>
        /// <param name="busiService"></param>
        /// <returns></returns>
        public object ExecuteTokenService(IWeChatBusinessService busiService)
        {
            String message;
            try
            {
                // Any exception from the first run is inspected; its message is parsed as JSON to
                // look for a WeChat errcode.
                return busiService.ExecuteService();
            }
            catch (Exception ex)
            {
                message = ex.Message;
                var msgObj = this.ParseJSON(message);
                // Only errcode 42001 triggers a refresh; any other code, or a message that is not
                // JSON (ParseJSON then yields an empty object), goes straight to the rethrow
                // below.
                if (msgObj.ContainsKey("errcode") && msgObj.GetInt("errcode") == 42001)
                {
                    // Clears the cached token and fetches a new one, so the retry runs with it.
                    var tokenResult = this.RefreshBaseAccessToken();

                    //刷新成功，再重新调用这个服务
                    if (tokenResult.GetInt("code") == 0)
                    {
                        // Retried once only; an exception from this second run is not caught here
                        // and reaches the caller.
                        return busiService.ExecuteService();
                    }
                    else
                    {
                        // A failed refresh replaces the message with the refresh error's msg.
                        message = tokenResult.GetString("msg");
                    }
                }
                // A new Exception carrying only the message is thrown, so the original exception
                // type and stack are not kept.
                throw new Exception(message);
            }
        }
        /// <summary>
        /// 获取基础的accesstoken
        /// </summary>
        /// <returns></returns>
        public JSONObject GetBaseAccessToken()
        {
            var wxAccount = this.GetWXPublicAccount();
            // Account lookup errors are returned as they are, so callers see code 1 and the
            // configuration message rather than an exception.
            if (wxAccount.GetInt("code") != 0)
            {
                return wxAccount;
            }
            string appSecret = wxAccount.GetJSONObject("data").GetString("AppSecret");

            return GetBaseAccessToken(this.appId, appSecret);
        }


        /// <summary>
        /// 刷新AccessToken值
        /// 一旦用户更换公众号配置信息及密钥后，需要手动调用
        /// 更换应该在更新公共账号信息之后
        /// </summary>
        public JSONObject RefreshBaseAccessToken()
        {
            var wxAccount = this.GetWXPublicAccount();
            if (wxAccount.GetInt("code") != 0)
            {
                return wxAccount;
            }
            string appSecret = wxAccount.GetJSONObject("data").GetString("AppSecret");

            var cacheKey = ComputeCacheKey(appId, appSecret);
            // Removing the entry first forces the private GetBaseAccessToken to request a new
            // token instead of returning the cached one.
            CacheUtil.ClearCache(AreaCacheKey, RegionCacheKey, cacheKey);

            return GetBaseAccessToken(this.appId, appSecret);
        }


        /// <summary>
        /// 通用的微信AccessToken获取方式
        /// </summary>
        /// <param name="appId">应用ID</param>
        /// <param name="appSecret">应用密钥</param>
        /// <returns></returns>
        private JSONObject GetBaseAccessToken(string appId, string appSecret)
        {
            var cacheKey = ComputeCacheKey(appId, appSecret);
            var token = CacheUtil.GetCache(AreaCacheKey, RegionCacheKey, cacheKey); //此处区域和资源要与上面写缓存的地方保持一致
            if (token != null)//不为null则说明缓存中有数据
            {
                if (IsTest)
                {
                    Logger.Info(LogSystem, "缓存中获取access_token");
                }
                // A cache hit returns a new object holding only access_token, while a fresh fetch
                // returns WeChat's whole reply; both carry access_token under data.
                JSONObject accessToken = new JSONObject();
                accessToken.Add("access_token", token.ToString());
                return MobileCommonService.WrapSuccess(accessToken);
            }
            else//缓存为空，则从微信端获取
            {
                if (IsTest)
                {
                    Logger.Info(LogSystem, "请求获取access_token");
                }
                var response = string.Empty;
                string requestUrl = "https://api.weixin.qq.com/cgi-bin/token";
                var parameter = new Dictionary<string, object>();
                parameter.Add("appid", appId);
                parameter.Add("secret", appSecret);
                // The secret travels as a query parameter of the GET request.
                parameter.Add("grant_type", "client_credential");
                try
                {
                    response = MobileCommonService.HttpGet(requestUrl, parameter);
                }
                catch (Exception ex)
                {
                    Logger.Info(LogSystem, "获取微信access_token，调用接口失败");
                    Logger.Error(LogSystem, ex.Message, ex);
                    // Network failures are logged and returned as an error envelope rather than
                    // thrown.
                    return MobileCommonService.WrapError(ex.Message);
                }

                var obj = JSONObject.Parse(response);
                // Only a present access_token counts as success; any reply without it is returned
                // as the error message.
                if (obj.GetString("access_token") != null)
                {
                    if (IsTest)
                    {
                        Logger.Info(LogSystem, "获取微信access_token成功");
                    }
                    // Caches only the token string, for CacheExpire seconds: 5400 seconds is 90
                    // minutes.
                    CacheUtil.SetCache(AreaCacheKey, RegionCacheKey, cacheKey, obj.GetString("access_token"), TimeSpan.FromSeconds(CacheExpire)); //此处区域和资源要和上面取缓存的参数保持一致
                    return MobileCommonService.WrapSuccess(obj);
                }
                else
                {
                    Logger.Error(LogSystem, "获取微信access_token，调用接口成功，但是返回错误信息：" + response, null);
                    return MobileCommonService.WrapError(response);
                }
            }
        }

        /// <summary>
        /// 生成AccessToken的缓存键
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="appSecret"></param>
        /// <returns></returns>
        private static string ComputeCacheKey(string appId, string appSecret)
        {
            // Hashes appId, appSecret, Salt and a fixed suffix with SHA-256 over UTF-8 and renders
            // the 32 bytes as 64 lowercase hex characters. A new secret gives a new key, so a
            // token cached for the old secret is no longer found.
            using (var sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(appId + appSecret + Salt + "access_token"));
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }

        /// <summary>
        /// 获取当前微信公众号
        /// </summary>
        /// <returns></returns>
        public JSONObject GetWXPublicAccount()
        {
            // A missing appId throws, unlike the other checks here, which return an error
            // envelope.
            if (string.IsNullOrWhiteSpace(this.appId))
            {
                throw new ArgumentException("appId is NullOrWhiteSpace");
            }
            string sql = @"select FSECRET FSubAppSecret from T_BAS_WXOFFICIALACC where FACCID = @FACCID";
            // appId is passed as an SQL parameter; if several rows match, only the first is used.
            var ds = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text,
                new SqlParam("@FACCID", KDDbType.String, this.appId));
            if (ds.Count <= 0)
            {
                return MobileCommonService.WrapError("请在业务云平台-微信公众号中配置当前公众号的信息");
            }
            else
            {
                string appSecret = ds[0]["FSubAppSecret"].ToString();
                // A database null also ends here, since DBNull's ToString gives an empty string.
                if (string.IsNullOrEmpty(appSecret))
                {
                    return MobileCommonService.WrapError("请在业务云平台-微信公众号中配置当前公众号的秘钥");
                }
                else
                {
                    JSONObject data = new JSONObject();
                    data.Add("AppSecret", appSecret);
                    return MobileCommonService.WrapSuccess(data);
                }
            }
        }

        /// <summary>
        /// 从微信的返回结果中获取错误信息
        /// </summary>
        /// <param name="strJson"></param>
        /// <returns></returns>
        private JSONObject ParseJSON(string strJson)
        {
            var obj = new JSONObject();
            try
            {
                // Parse failures are swallowed, so the caller gets an empty object and its
                // ContainsKey check is simply false.
                obj = JSONObject.Parse(strJson);
            }
            catch (Exception)
            {

            }
            return obj;
        }
    }
}
