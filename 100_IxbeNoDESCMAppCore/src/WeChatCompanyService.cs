/*
 * Produces the WeChat Work JS-SDK config (corp id, timestamp, nonce, signature) for a page URL,
 * getting the jsapi_ticket and corp access_token it needs on the way. Control runs GetSDKConfig →
 * GenSign → GetJsApiTicket → GetBaseAccessToken, and each step hands the callee's error envelope
 * back up unchanged when its "code" is not 0. Ticket and token are cached through CacheUtil under
 * AreaCacheKey/RegionCacheKey, keyed by an MD5 of corp id, suite id, Salt and the kind of value,
 * so a cache hit skips every HTTP call. The ctx field is shared state: the public methods assign
 * it first, and the private helpers read it from there. A missing ThirdApp or corp id surfaces as
 * a thrown exception, while HTTP failures and WeChat errors come back as code-1 envelopes.
 */
using Kingdee.BOS.WebApi.ServicesStub;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Log;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.Core.Mobile;
using IxbeNo.DE.Contracts.Mobile;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Mobile.Common.Core;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.BD.Contracts;
using IxbeNo.SCM.ServiceHelper;
using IxbeNo.SCM.Contracts;
using IxbeNo.DE.Common;
using IxbeNo.DE.SCM.ServiceHelper;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.SCM.App.Core
{
    /// <summary>
    /// 企业微信的沟通，主要用于获取SDK配置和access_token
    /// </summary>
    public class WeChatCompanyService
    {
        /// <summary>
        /// Assigned by GetSDKConfig and GetBaseAccessToken before anything else runs; GetCorpid,
        /// GetSuiteid, GenSign and GetJsApiTicket read it, so those private helpers need one of the
        /// public methods to have set it first.
        /// </summary>
        Context ctx;

        private static string LogSystem = "WeChatCompanyService";

        // 是否为测试，如果是，大量输出日志
        private static bool IsTest = true;

        // 过期时长，jsapi_ticket和Aaccess_token的过期时长是7200秒，这为比官方的文档提早30分钟过期，只是确保缓存和刷新新数据的机率
        private static double CacheExpire = 5400;

        // jsapi_ticket和access_token被缓存的地方
        private static string AreaCacheKey = "CY_QMBTXJ62RNP";

        /// <summary>
        /// Used together with AreaCacheKey on every CacheUtil get and set; the ticket and token
        /// entries differ only in the cacheKey passed alongside.
        /// </summary>
        private static string RegionCacheKey = "CY_Mobile";

        // 生成缓存键使用的盐，目的在于适当打乱，以防止被推算出来
        private static string Salt = "ZECU6N13PXJ8ZQ4QL3QBQP";

        #region 公开的方法


        /// <summary>
        /// 获取企业微信SDK需要的配置项
        /// </summary>
        public JSONObject GetSDKConfig(Context ctx, string pageUrl)
        {
            // Set first because GetCorpid, GetSuiteid and GenSign all read the field rather than
            // taking the context as an argument.
            this.ctx = ctx;
            JSONObject result = new JSONObject();

            // The timestamp and nonce are created once and used both in the signed string and in
            // the returned config, so the page reports exactly the values that were signed.
            string timeStamp = GetTimeStamp();
            string nonceStr = GenNonce();
            var sign = GenSign(timeStamp, nonceStr, pageUrl);

            // Code 0 is the success marker written by MobileCommonService.WrapSuccess; any other
            // value means an error envelope came back from somewhere down the chain.
            int erroCode = sign.GetInt("code");
            if (erroCode == 0)
            {
                string signature = sign.GetString("data");
                // appId here is ThirdApp.eid; GetCorpid throws rather than returning an envelope
                // when it is missing.
                result.Add("appId", GetCorpid());
                result.Add("timestamp", timeStamp);
                result.Add("nonceStr", nonceStr);
                result.Add("signature", signature);
                result = MobileCommonService.WrapSuccess(result, 0);
            }
            else
            {
                // Returns a deep copy of the failing envelope, carrying whichever error the ticket
                // or token step reported.
                result = sign.DeepClone();
            }

            return result;
        }

        /// <summary>
        /// 计算签名
        /// </summary>
        private JSONObject GenSign(string timestamp, string nonce, string url)
        {
            // A failed ticket lookup is passed straight back so GetSDKConfig can return it.
            var result = GetJsApiTicket();
            int errorCode = result.GetInt("code");
            if (errorCode != 0)
            {
                return result;
            }
            // Both the cache-hit envelope and the freshly fetched response expose "ticket"
            // directly under "data", so this read works on either path.
            var ticket = result.GetJSONObject("data").GetString("ticket");

            Logger.Info(LogSystem, "当前ThirdApp：" + (ctx.ThirdApp == null ? string.Empty : ctx.ThirdApp.eid));

            // Keys are added already in ascending order and joined as enumerated without
            // URL-encoding, e.g. ticket T, nonce N, timestamp 1000, url U gives
            // "jsapi_ticket=T&noncestr=N&timestamp=1000&url=U".
            var param = new Dictionary<string, string>();
            param.Add("jsapi_ticket", ticket);
            param.Add("noncestr", nonce);
            param.Add("timestamp", timestamp);
            param.Add("url", url);

            List<string> keyValues = new List<string>();
            foreach (var kv in param)
            {
                keyValues.Add(kv.Key + "=" + kv.Value);
            }
            string signString = string.Join("&", keyValues);
            // The joined string is hashed to 40 upper-case hex characters, and that digest is what
            // comes back as "data".
            signString = Sha1String(signString);
            return MobileCommonService.WrapSuccess(signString, 0);
        }

        /// <summary>
        /// 获取jsapi_ticket
        /// </summary>
        private JSONObject GetJsApiTicket()
        {
            // Lower-cased MD5 of corp id + suite id + Salt + "jsapi_ticket"; the "access_token"
            // suffix in GetBaseAccessToken keeps the two values in separate entries for the same
            // corp.
            string cacheKey = MD5Compute.GetMD5String(GetCorpid() + GetSuiteid() + Salt + "jsapi_ticket").ToLower();
            var cache = CacheUtil.GetCache(AreaCacheKey, RegionCacheKey, cacheKey);

            JSONObject reslut;

            // A hit holds only the ticket string, so it is rewrapped as {ticket} to match the
            // shape of a fresh response.
            if (cache != null)
            {
                if (IsTest)
                {
                    Logger.Info(LogSystem, "缓存中获取企业微信jsapi_ticket" + cache.ToString());
                }
                
                reslut = new JSONObject();
                reslut.Add("ticket", cache.ToString());
                return MobileCommonService.WrapSuccess(reslut, 0);
            }

            if (IsTest)
            {
                Logger.Info(LogSystem, "请求获取企业微信jsapi_ticket");
            }

            // On a miss the corp access_token is fetched first; it is cached separately, so often
            // only this ticket request goes over the network.
            var access = GetBaseAccessToken(ctx);
            int errorCode = access.GetInt("code");
            if (errorCode != 0)
            {
                return access;
            }
            string accessToken = access.GetJSONObject("data").GetString("access_token");

            // https://qyapi.weixin.qq.com/cgi-bin/get_jsapi_ticket?access_token=TOKEN
            string url = "https://qyapi.weixin.qq.com/cgi-bin/get_jsapi_ticket";
            Dictionary<string, object> query = new Dictionary<string, object>();

            query.Add("access_token", accessToken);

            // In test mode debug=1 is appended to the query string of the outgoing request.
            if (IsTest)
            {
                query.Add("debug", 1);
            }

            string resultStr = string.Empty;
            try
            {
                // A transport exception is logged and turned into a code-1 envelope; nothing is
                // cached, so the next call tries again.
                resultStr = MobileCommonService.HttpGet(url, query);
            }
            catch (Exception ex)
            {
                Logger.Info(LogSystem, "获取企业微信jsapi_ticket，调用接口失败");
                Logger.Error(LogSystem, ex.Message, ex);
                return MobileCommonService.WrapError(ex.Message, 1, null);
            }
            JSONObject resultJson = JSONObject.Parse(resultStr);
            // WeChat reports success as errcode 0.
            int resultCode = resultJson.GetInt("errcode");
            if (resultCode == 0)
            {
                if (IsTest)
                {
                    Logger.Info(LogSystem, "获取企业微信jsapi_ticket，响应为：" + resultStr);
                }
                // Only the ticket string is cached, for CacheExpire seconds; the caller still gets
                // the whole response object as "data".
                CacheUtil.SetCache(AreaCacheKey, RegionCacheKey, cacheKey, resultJson.GetString("ticket"), TimeSpan.FromSeconds(CacheExpire));
                return MobileCommonService.WrapSuccess(resultJson, 0);
            }
            else
            {
                Logger.Error(LogSystem, "获取企业微信jsapi_ticket，调用接口成功，但是返回错误信息：" + resultStr);
                // The WeChat errmsg becomes the message with code 1, and the failure is not
                // cached.
                return MobileCommonService.WrapError(resultJson.GetString("errmsg"), 1, null);
            }
        }

        /// <summary>
        /// ISV获取企业微信的基础access_token,给ISV内部使用
        /// </summary>
        public JSONObject GetBaseAccessToken(Context ctx)
        {
            // Public entry, so it sets ctx itself; GetJsApiTicket reaches it with the same context
            // it already holds.
            this.ctx = ctx;
            string cacheKey = MD5Compute.GetMD5String(GetCorpid() + GetSuiteid() + Salt + "access_token").ToLower();
            var cache = CacheUtil.GetCache(AreaCacheKey, RegionCacheKey, cacheKey);
            JSONObject reslut;

            // A cached token is returned before the suite_access_token check below, so a cache hit
            // succeeds even when ThirdApp has no access token.
            if (cache != null)
            {
                if (IsTest)
                {
                    Logger.Info(LogSystem, "缓存中获取企业微信access_token");
                }
               
                reslut = new JSONObject();
                reslut.Add("access_token", cache.ToString());
                return MobileCommonService.WrapSuccess(reslut, 0);
            }

            if (IsTest)
            {
                Logger.Info(LogSystem, "请求获取企业微信access_token");
            }

            // 如果suite_access_token为空，不再调用getBaseAccessToken
            if (ctx.ThirdApp == null || string.IsNullOrEmpty(ctx.ThirdApp.accesstoken))
            {
                throw new Exception("企业微信suite_access_token不存在或者为空字符串");
            }

            // POST https://qyapi.weixin.qq.com/cgi-bin/service/get_corp_token?suite_access_token=SUITE_ACCESS_TOKEN
            string url = "https://qyapi.weixin.qq.com/cgi-bin/service/get_corp_token";

            // 这里授权的时候需要
            string permanentCode = "YOUR_PERMANENT_CODE";

            // suite_access_token goes in the query string, while auth_corpid and permanent_code
            // form the POST body passed to HttpPost.
            Dictionary<string, object> query = new Dictionary<string, object>();
            query.Add("suite_access_token", ctx.ThirdApp.accesstoken);

            if (IsTest)
            {
                query.Add("debug", 1);
            }

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("auth_corpid", GetCorpid());
            param.Add("permanent_code", permanentCode);

            string resultStr = string.Empty;
            try
            {
                // Any exception from the POST becomes a code-1 envelope carrying the exception
                // message.
                resultStr = MobileCommonService.HttpPost(url, query, param);
            }
            catch(Exception ex)
            {
                Logger.Info(LogSystem, "获取企业微信access_token，调用接口失败");
                Logger.Error(LogSystem, ex.Message, ex);
                return MobileCommonService.WrapError(ex.Message, 1, null);
            }
            JSONObject resultJson = JSONObject.Parse(resultStr);
            int resultCode = resultJson.GetInt("errcode");
            if (resultCode == 0)
            {
                if (IsTest)
                {
                    Logger.Info(LogSystem, "获取企业微信access_token成功");
                }
                // Caches just the access_token string for CacheExpire seconds, under the key built
                // above.
                CacheUtil.SetCache(AreaCacheKey, RegionCacheKey, cacheKey, resultJson.GetString("access_token"), TimeSpan.FromSeconds(CacheExpire));
                return MobileCommonService.WrapSuccess(resultJson, 0);
            }
            else
            {
                Logger.Error(LogSystem, "获取企业微信access_token，调用接口成功，但是返回错误信息：" + resultStr);
                // A non-zero errcode is logged with the raw body and returned as code 1 with
                // WeChat's errmsg; it is not cached.
                return MobileCommonService.WrapError(resultJson.GetString("errmsg"), 1, null);
            }
        }

        #endregion


        #region 私有方法      

        /// <summary>
        /// ThirdApp此处代表企业信息
        /// 获取企业ID
        /// 如果不存在或者为空字符串抛出异常
        /// </summary>
        /// <returns></returns>
        private string GetCorpid()
        {
            if (ctx.ThirdApp == null || string.IsNullOrEmpty(ctx.ThirdApp.eid))
            {
                throw new Exception("企业id不存在或者为空字符串");
            }
            return ctx.ThirdApp.eid;
        }

        /// <summary>
        /// ThirdApp此处代表企业信息
        /// 获取企业微信suiteid
        /// 如果企业信息不存在或者企业id为空字符串抛出异常
        /// </summary>
        /// <returns></returns>
        private string GetSuiteid()
        {
           if (ctx.ThirdApp == null || string.IsNullOrEmpty(ctx.ThirdApp.eid))
            {
                throw new Exception("企业微信应用的suiteid不存在或者为空字符串");
            } 
            return ctx.ThirdApp.suiteid;
        }

        /// <summary>
        /// 生成表示使用的nonce
        /// </summary>
        /// <returns></returns>
        private string GenNonce()
        {
            // Format "N" gives 32 hex digits with no hyphens, a fresh random value on each call.
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// 获取表示使用的timestamp
        /// </summary>
        /// <returns></returns>
        private string GetTimeStamp()
        {
            // Seconds since 1970 measured from UTC, the Unix time.
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
        }

        /// <summary>
        /// 字符串的SHA1算法
        /// </summary>
        private string Sha1String(string str)
        {
            // SHA1，得到byte
            byte[] by = Encoding.UTF8.GetBytes(str);
            // SHA-1 always yields 20 bytes, so the hex string is always 40 characters long.
            byte[] data = System.Security.Cryptography.SHA1.Create().ComputeHash(by);

            // byte转16进制
            StringBuilder sb = new StringBuilder();
            foreach (byte item in data)
            {
                // "X2" writes each byte as two upper-case hex digits, e.g. byte 10 becomes "0A",
                // which keeps the length fixed.
                sb.Append(item.ToString("X2"));
            }
            return sb.ToString();
        }

        #endregion
    }
}
