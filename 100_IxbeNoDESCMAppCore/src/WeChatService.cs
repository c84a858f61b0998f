/*
 * Serves a WeChat official account (公众号) in two flows: binding the caller's WeChat openId to the
 * logged-in user, and building signed JS-SDK config for a page URL. Both public entry methods
 * first assign the inherited ctx and appId fields, then load the account config through
 * GetWXPublicAccount to get its AppSecret. Binding turns an OAuth code into an openId, or reuses
 * the one kept in the HTTP session, then reads or inserts a row in T_BAS_WXuserMap keyed by user,
 * appId and license module code. Signing gets a jsapi_ticket from CacheUtil or from
 * ExecuteTokenService, then hashes the sorted parameters with SHA-1. Failures travel back as
 * code/msg envelopes from MobileCommonService, except in ExecuteService, which throws.
 */
using Kingdee.BOS.WebApi.ServicesStub;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Data;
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

using IxbeNo.SCM.ServiceHelper;
using IxbeNo.SCM.Contracts;
using IxbeNo.DE.Common;
using IxbeNo.DE.SCM.App.Core.Common;
using IxbeNo.DE.SCM.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.ServiceFacade.KDServiceFx;
using IxbeNo.DE.Common.BusinessEntity;



namespace IxbeNo.DE.SCM.App.Core
{
    /// <summary>
    /// 公众号的沟通，主要用于绑金账户
    /// </summary>
    public class WeChatService : BaseWeChatService, IWeChatBusinessService
    {
        public static string LogSystem = "WeChatService";

        /// <summary>
        /// 将微信绑定到金账户用户
        /// </summary>
        public JSONObject BindToCloudUser(Context ctx, HttpContext httpContext, string appId, string wxCode)
        {
            // ctx is read later by GetWXUserMap, AddWXUserMap and the license service lookup, so
            // it is assigned before any of them run.
            this.ctx = ctx;
            this.appId = appId;

            // 获取公众号的配置
            var wxAccount = GetWXPublicAccount();
            int errorCode = wxAccount.GetInt("code");
            if (errorCode != 0)
            {
                return wxAccount;
            }

            // An openId already in the session is reused, so wxCode is only exchanged once per
            // session; an empty or missing value falls through to the OAuth call.
            object openIdObj = httpContext.Session["openId"];
            string openId = string.Empty;
            if (openIdObj != null && !string.IsNullOrEmpty(openIdObj.ToString()))
            {
                openId = openIdObj.ToString();
            }
            else
            {
                // The secret comes from the "data" object of the account envelope checked just
                // above.
                var appSecret = wxAccount.GetJSONObject("data").GetString("AppSecret");

                // 通过CODE获取网页授权access_token和openId
                var pageAccessToken = GetPageAccessToken(appId, appSecret, wxCode);
                // Only a successful exchange writes wxAppId and openId into the session; on
                // failure its error envelope is returned and the session is left as it was.
                if (pageAccessToken.GetInt("code") == 0)
                {
                    openId = pageAccessToken.GetJSONObject("data").GetString("openid");

                    httpContext.Session["wxAppId"] = appId;
                    httpContext.Session["openId"] = openId;
                }
                else
                {
                    return pageAccessToken;
                }
            }

            // 试用版，就不用绑定了
            if (MobileOrderVerification.IsTrialVersion)
            {
                return MobileCommonService.WrapSuccess(null, 0);
            }

            // The license module code is used as bussId, so a mapping is scoped to the triple of
            // user, appId and module.
            IMobileOrderLicenseService service = IxbeNo.DE.Contracts.ServiceFactory.GetService<IMobileOrderLicenseService>(ctx);

            // 进行绑定
            string bussId = service.GetLicModuleCode(ctx);

            // 如果当前用户已经绑定了，返回提示信息
            DynamicObjectCollection dycWXUserMap = GetWXUserMap(ctx.UserId, appId, bussId);
            // Only the first mapping row is compared: the same openId gives success without a
            // second insert, while a different openId gives a code-1 error naming the user.
            if (dycWXUserMap.Count > 0)
            {
                string fOpenId = dycWXUserMap[0]["FOpenId"].ToString();
                if (openId == fOpenId)
                {
                    return MobileCommonService.WrapSuccess(null, 0);
                }
                else
                {
                    return MobileCommonService.WrapError(string.Format("用户{0}已被其他人绑定，请登录其他的金蝶云星空用户", ctx.UserName), 1,
                                          null);
                }
            }

            // 进行绑定
            AddWXUserMap(openId, ctx.UserId, appId, bussId);

            return MobileCommonService.WrapSuccess(null, 0);
        }

        /// <summary>
        /// 获取微信SDK需要的配置项
        /// </summary>
        public JSONObject GetSDKConfig(Context ctx, long orgId, string appId, string pageUrl)
        {
            this.ctx = ctx;
            // Set before GetWXPublicAccount and GenSign, which rely on the instance state rather
            // than on their arguments for ctx.
            this.appId = appId;

            JSONObject result = new JSONObject();

            // 获取公众号的配置
            var wxAccount = GetWXPublicAccount();
            int errorCode = wxAccount.GetInt("code");
            if (errorCode != 0)
            {
                return wxAccount;
            }
            var appSecret = wxAccount.GetJSONObject("data").GetString("AppSecret");
            string timeStamp = GetTimeStamp();
            string nonceStr = GenNonce();
            // The same timestamp and nonce go into the signature and into the returned config, so
            // the page echoes exactly what was signed.
            var sign = GenSign(appId, appSecret, timeStamp, nonceStr, pageUrl);

            errorCode = sign.GetInt("code");
            if (errorCode == 0)
            {
                string signature = sign.GetString("data");
                result.Add("appId", appId);
                result.Add("timestamp", timeStamp);
                result.Add("nonceStr", nonceStr);
                result.Add("signature", signature);
                result = MobileCommonService.WrapSuccess(result, 0);
            }
            else
            {
                // On failure the caller receives a deep copy of the error envelope from the ticket
                // step.
                result = sign.DeepClone();
            }

            return result;
        }

        /// <summary>
        /// 计算签名
        /// </summary>
        private JSONObject GenSign(string appId, string appSecret, string timestamp, string nonce, string url)
        {
            // A ticket error envelope is returned as is; GetSDKConfig then copies it out.
            var result = GetJsApiTicket(appId, appSecret);
            int errorCode = result.GetInt("code");
            if (errorCode != 0)
            {
                return result;
            }
            var ticket = result.GetJSONObject("data").GetString("ticket");

            var param = new Dictionary<string, string>();
            param.Add("noncestr", nonce);
            param.Add("jsapi_ticket", ticket);
            param.Add("timestamp", timestamp);
            param.Add("url", url);
            // Keys are inserted out of order, so they are sorted ascending to give jsapi_ticket,
            // noncestr, timestamp, url, e.g. "jsapi_ticket=T&noncestr=N&timestamp=1000&url=U";
            // values are joined without URL-encoding.
            var sortedParam = from p in param orderby p.Key ascending select p;
            List<string> keyValues = new List<string>();
            foreach (var kv in sortedParam)
            {
                keyValues.Add(kv.Key + "=" + kv.Value);
            }
            string signString = string.Join("&", keyValues);
            // The digest is 40 upper-case hex characters and is returned as "data".
            signString = Sha1String(signString);
            return MobileCommonService.WrapSuccess(signString, 0);
        }

        /// <summary>
        /// 获取jsapi_ticket
        /// </summary>
        private JSONObject GetJsApiTicket(string appId, string appSecret)
        {
            // The key mixes appId and appSecret with Salt, so a changed secret produces a new key
            // and the old cached ticket is simply not found.
            string cacheKey = MD5Compute.GetMD5String(appId + appSecret + Salt + "jsapi_ticket").ToLower();
            var cache = CacheUtil.GetCache(AreaCacheKey, RegionCacheKey, cacheKey);

            JSONObject reslut;

            // A hit holds only the ticket string and is rewrapped as {ticket}, the same shape
            // GenSign reads from a fresh response.
            if (cache != null)
            {
                if (IsTest)
                {
                    Logger.Info(LogSystem, "缓存中获取ticket" + cache.ToString());
                }
                
                reslut = new JSONObject();
                reslut.Add("ticket", cache.ToString());

                return MobileCommonService.WrapSuccess(reslut, 0);
            }

            if (IsTest)
            {
                Logger.Info(LogSystem, "请求获取ticket");
            }

            // 调用接口获取
            string resultStr = string.Empty;
            // The ticket request is delegated to ExecuteTokenService with this instance; its
            // result is read with "as string", and any exception becomes a code-1 envelope
            // carrying the message.
            try
            {
                // 调用重写接口：获取jsapi_ticket
                resultStr = ExecuteTokenService(this) as string;        
            }
            catch (Exception ex)
            {
                Logger.Info(LogSystem, "获取微信jsapi_ticket，调用接口失败");
                Logger.Error(LogSystem, ex.Message, ex);
                return MobileCommonService.WrapError(ex.Message, 1, null);
            }
            JSONObject resultJson = JSONObject.Parse(resultStr);
            int resultCode = resultJson.GetInt("errcode");
            // errcode 0 marks success; only then is the ticket cached for CacheExpire seconds.
            if (resultCode == 0)
            {
                if (IsTest)
                {
                    Logger.Info(LogSystem, "获取微信jsapi_ticket，响应为：" + resultStr);
                }
                CacheUtil.SetCache(AreaCacheKey, RegionCacheKey, cacheKey, resultJson.GetString("ticket"), TimeSpan.FromSeconds(CacheExpire));
                return MobileCommonService.WrapSuccess(resultJson, 0);
            }
            else
            {
                Logger.Error(LogSystem, "获取微信jsapi_ticket，调用接口成功，但是返回错误信息：" + resultStr);

                // A WeChat error is logged with the raw body and returned as code 1 with errmsg;
                // it is not cached, so the next call retries.
                return MobileCommonService.WrapError(resultJson.GetString("errmsg"), 1, null);
            }
        }

        /// <summary>
        /// 通过授权token获取网页授权access_token和openId，
        /// access_token用于过期时获得刷新，如果作用域为snsapi_userinfo时，可以用此token获取用户的详细信息
        /// 这里暂不需要此token，但还是获取此token
        /// </summary>
        private JSONObject GetPageAccessToken(string appId, string appSecret, string wxCode)
        {
            // Exchanges the one-time OAuth code by GET, sending appid, secret, code and
            // grant_type=authorization_code as query parameters.
            string url = "https://api.weixin.qq.com/sns/oauth2/access_token";
            Dictionary<string, object> query = new Dictionary<string, object>();

            query.Add("appid", appId);
            query.Add("secret", appSecret);
            query.Add("code", wxCode);
            query.Add("grant_type", "authorization_code");

            string resultStr = string.Empty;
            try
            {
                resultStr = MobileCommonService.HttpGet(url, query);
            }
            catch (Exception ex)
            {
                Logger.Info(LogSystem, "获取微信网页授权access_token，调用接口失败");
                Logger.Error(LogSystem, ex.Message, ex);
                return MobileCommonService.WrapError(ex.Message, 1, null);
            }
            JSONObject resultJson = JSONObject.Parse(resultStr);
            // Success is judged by the presence of "openid" rather than by errcode; any other body
            // goes through ConvertWXError.
            if (resultJson.GetString("openid") != null)
            {
                return MobileCommonService.WrapSuccess(resultJson, 0);
            }
            else
            {
                Logger.Error(LogSystem, "获取微信网页授权access_token，调用接口成功，但是返回错误信息：" + resultStr);

                return ConvertWXError(resultJson);
            }
        }

        /// <summary>
        /// 通过全局AccessToken获取jsapi_ticket
        /// </summary>
        public object ExecuteService()
        {
            // Failure to get the account's global access token is raised as an exception carrying
            // its msg, not returned as an envelope.
            var cloudBase = GetBaseAccessToken();
            int errorCode = cloudBase.GetInt("code");
            if (errorCode != 0)
            {
                throw new Exception(cloudBase.GetString("msg"));
            }
            string accesstoken = cloudBase.GetJSONObject("data").GetString("access_token");

            string url = "https://api.weixin.qq.com/cgi-bin/ticket/getticket";
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("access_token", accesstoken);
            param.Add("type", "jsapi");

            // Requests a ticket of type jsapi, passing the access token as a query parameter.
            var result = MobileCommonService.HttpGet(url, param);

            JSONObject res = JSONObject.Parse(result);
            // A non-zero errcode throws with the raw response body as the message; on success the
            // raw JSON text is returned unparsed.
            if (res.GetInt("errcode") != 0)
            {
                throw new Exception(result);
            }
            return result;
        }

        /// <summary>
        /// 从微信错误代码和错误信息转化为对应的响应代码和响应信息
        /// </summary>
        public JSONObject ConvertWXError(JSONObject wxRes)
        {
            // Only errcode 40029 maps to the dedicated WXCodeInvalid code and message; any other
            // errcode, or none at all, falls through to errmsg with code 1.
            if (wxRes.ContainsKey("errcode"))
            {
                int errCode = wxRes.GetInt("errcode");
                switch (errCode)
                {
                    case 40029:
                        return MobileCommonService.WrapError(ResponseMessage.WXCodeInvalid, ResponseCode.WXCodeInvalid, null);
                    default:
                        break;
                }
            }
            return MobileCommonService.WrapError(wxRes.GetString("errmsg"), 1, null);
        }
        #region 微信用户处理

        /// <summary>
        /// 获取微信用户与金账户用户的映射关系
        /// </summary>
        private DynamicObjectCollection GetWXUserMap(long userId, string appId, string bussId)
        {
            // FOPENID is aliased to FOpenId, the column name BindToCloudUser reads; an empty
            // collection means the user has no mapping for this appId and bussId.
            string executeSql = "select FOPENID FOpenId from T_BAS_WXuserMap where FUSERID = @FUSERID and FACCID = @FACCID and FBUSSID = @FBUSSID";
            var openIdResult = DBUtils.ExecuteDynamicObject(ctx, executeSql, null, null, CommandType.Text,
                                               new SqlParam("@FUSERID", KDDbType.Int64, userId),
                                               new SqlParam("@FACCID", KDDbType.String, appId),
                                               new SqlParam("@FBUSSID", KDDbType.String, bussId));

            return openIdResult;
        }

        /// <summary>
        /// 添加微信用户与金账户用户的映射关系
        /// </summary>
        private void AddWXUserMap(string openId, long userId, string appId, string bussId)
        {
            IDBService idbService = Kingdee.BOS.Contracts.ServiceFactory.GetService<IDBService>(ctx);
            //根据实体名获取顺序ids
            List<long> ids = idbService.GetSequenceInt64(ctx, "T_BAS_WXuserMap", 1).ToList();
            string executeSql = "insert into T_BAS_WXuserMap (FID, FOPENID, FUSERID, FACCID, FBUSSID) values (@FID, @FOPENID, @FUSERID, @FACCID, @FBUSSID)";
            List<SqlParam> paramList = new List<SqlParam>();
            paramList.Add(new SqlParam("@FID", KDDbType.Int64, ids[0]));
            paramList.Add(new SqlParam("@FOPENID", KDDbType.String, openId));
            paramList.Add(new SqlParam("@FUSERID", KDDbType.Int64, userId));
            paramList.Add(new SqlParam("@FACCID", KDDbType.String, appId));
            paramList.Add(new SqlParam("@FBUSSID", KDDbType.String, bussId));

            // Writes the row through parameters, with appId stored as FACCID and the module code
            // as FBUSSID, the same columns GetWXUserMap filters on.
            DBUtils.Execute(ctx, executeSql, paramList);
        }

        #endregion

        #region 工具方法

        /// <summary>
        /// 生成表示使用的nonce
        /// </summary>
        private string GenNonce()
        {
            // Format "N" gives 32 hex digits with no hyphens, new on every call.
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// 获取表示使用的timestamp
        /// </summary>
        private string GetTimeStamp()
        {
            // Whole seconds since 1970-01-01 UTC; Convert.ToInt64 rounds the double to the nearest
            // integer, so 1.6 seconds past the epoch gives "2".
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
        }

        /// <summary>
        /// 字符串的SHA1算法
        /// </summary>
        private string Sha1String(string str)
        {
            // SHA1，得到byte
            byte[] by = Encoding.UTF8.GetBytes(str);
            // SHA-1 always produces 20 bytes, so the hex output is always 40 characters.
            byte[] data = System.Security.Cryptography.SHA1.Create().ComputeHash(by);

            // byte转16进制
            StringBuilder sb = new StringBuilder();
            foreach (byte item in data)
            {
                // "X2" gives two upper-case hex digits per byte, e.g. byte 10 becomes "0A", which
                // keeps every byte the same width.
                sb.Append(item.ToString("X2"));
            }
            return sb.ToString();
        }
        #endregion
    }
}
