/*
 * Decides whether the current user may use mobile store ordering and returns a wrapped success or
 * error JSON object. CheckAndGrantAuth checks a sequence of sources: the licensed module code, a
 * per-user grant cached for one day, view-only status, direct authorization, a whitelist, and an
 * employee license lookup. One branch of that lookup, like IsOfficialLicense, falls back to
 * CheckTrialDataRow. CheckTrialDataRow caps trial use at 200 rows in each of three document
 * tables. Only successful grants are written to the cache, under a per-database key, so failed
 * checks rerun the full sequence on every call.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.Core.Mobile;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.Mobile;
using IxbeNo.DE.Core;
using System;
using System.Web;

namespace IxbeNo.DE.SCM.App.Core
{
    

    public class LicenseService
    {
        private static string LogSystem = "LicenseService";
        /// <summary>
        /// 缓存管理器key，用于存储指定领域的缓存信息
        /// </summary>
        private static string MobileLicenseCacheManagerKey = "_MOBILE_LICENSE_CACHEMANAGER_";
        /// <summary>
        /// 1天
        /// </summary>
        private static double CacheExpire = 60 * 60 * 24;
        public JSONObject CheckAndGrantAuth(Context ctx)
        {
            var licenseService = ServiceFactory.GetService<IMobileOrderLicenseService>(ctx);
            var licMenuID = licenseService.GetLicModuleCode(ctx);
            // An empty module code stops everything; the app id from the light app or third-party
            // app context is logged only to help diagnose the version problem.
            if (string.IsNullOrEmpty(licMenuID))
            {
                var appId = string.Empty;
                if (ctx.LightApp != null && ctx.LightApp.appid != null)
                {
                    appId = ctx.LightApp.appid;
                }
                else if (ctx.ThirdApp != null && ctx.ThirdApp.appid != null)
                {
                    appId = ctx.ThirdApp.appid;
                }
                Logger.Error(LogSystem, string.Format("版本信息有误，无法占用许可。AppId：{0}", appId), null);

                return MobileCommonService.WrapError("版本信息有误，无法占用许可");
            }
            // For module "M1" and user 100 the entry key is "M1_100_auth", stored under
            // "{DBId}__MOBILE_LICENSE_CACHEMANAGER_" within the context's area key.
            var licCacheKey = string.Format("{0}_{1}_auth", licMenuID, ctx.UserId);//添加缓存
            var cacheKey = string.Format("{0}_{1}", ctx.DBId, MobileLicenseCacheManagerKey);
            var cachedAuth = CacheUtil.GetCache(ctx.GetAreaCacheKey(), cacheKey, licCacheKey);
            // Only a cached true skips the remaining checks, including the view-only check below.
            if (cachedAuth != null && (bool)cachedAuth)
            {
                return MobileCommonService.WrapSuccess(null);
            }

            // View-only users are rejected before authorization is consulted, so they fail even if
            // IsAuthorized would pass.
            var isViewOnly = licenseService.IsViewOnlyUser(ctx);
            if (isViewOnly)
            {
                return MobileCommonService.WrapError("当前用户为仅查询许可用户，不能使用门店移动订货");
            }

            var result = licenseService.IsAuthorized(ctx);
            if (result)
            {
                // Each success path stores the same true entry, so later calls within a day return
                // at the cache check.
                CacheUtil.SetCache(ctx.GetAreaCacheKey(), cacheKey, licCacheKey, true, TimeSpan.FromSeconds(CacheExpire));
                return MobileCommonService.WrapSuccess(null);
            }

            var permitListResult = "";
            /*-------------判断用户是否在白名单里面---------------*/
            ICyPermitListService cyPermitListService = ServiceFactory.GetService<ICyPermitListService>(ctx);
            // The whitelist entry is the module code followed directly by the user's phone, with
            // no separator.
            bool isPermit = cyPermitListService.isPermitted(ctx, "cloudMobileOrder", $"{licMenuID}{ctx.UserPhone}", ref permitListResult);
            if (isPermit)
            {
                CacheUtil.SetCache(ctx.GetAreaCacheKey(), cacheKey, licCacheKey, true, TimeSpan.FromSeconds(CacheExpire));
                return MobileCommonService.WrapSuccess(null);
            }
            Logger.Error(LogSystem, string.Format("白名单校验失败，返回结果：{0}", permitListResult), null);

            /*---------------------判断用户是否为内部员工-----------------------*/
            var yddhOrderInfomation = new UpdateYddhOrderInformation();
            var data = yddhOrderInfomation.GetYddhlicenseData(ctx, licMenuID, Convert.ToInt32(ctx.UserId));
            // Code 1001 hands the decision to the trial row check, whose result is not cached.
            if (data.errcode == 1001)
            {
                return CheckTrialDataRow(ctx);
            }
            if (data.errcode == 200)
            {
                CacheUtil.SetCache(ctx.GetAreaCacheKey(), cacheKey, licCacheKey, true, TimeSpan.FromSeconds(CacheExpire));
                return MobileCommonService.WrapSuccess(null);
            }
            // Any code other than 1001 or 200 returns the lookup's own description as the error.
            return MobileCommonService.WrapError(data.description);
        }

        public JSONObject IsModuleCanUse(string parameter, Context ctx)
        {
            // The parameter is JSON for LicenseArg; only its Module value is used.
            var licenseArg = KDObjectConverter.DeserializeObject<LicenseArg>(parameter);

            var licenseService = ServiceFactory.GetService<IMobileOrderLicenseService>(ctx);
            bool result = licenseService.IsModuleCanUse(ctx, licenseArg.Module);
            if (result)
            {
                return MobileCommonService.WrapSuccess(null);
            }
            return MobileCommonService.WrapError("当前购买的版本不包含该功能");
        }

        public JSONObject IsOfficialLicense(Context ctx, HttpContext httpContext)
        {
            
            object o = httpContext.Session["mobileLicIsTrial"];
            // A missing or false session flag counts as an official license, with no database
            // check.
            if (o == null || ((bool)o) == false)
            {
                return MobileCommonService.WrapSuccess(null, 0, "当前使用的是正式版");
            }


            var result = CheckTrialDataRow(ctx);
            // Code 5 is what CheckTrialDataRow returns while trial limits are not reached. For any
            // other result, the "mobileLicAuth" session entry is removed and the result is passed
            // through.
            if (result.GetInt("code") == 5)
            {
                return MobileCommonService.WrapError("当前使用的是试用版");
            }
            else 
            {
                httpContext.Session.Remove("mobileLicAuth");
                return result;
            }
           
        }

        /// <summary>
        /// 检查试用版数据执行条数
        /// </summary>
        private JSONObject CheckTrialDataRow(Context ctx)
        {
            // The UNION ALL gives one row per table with the count in its own column, and the
            // outer SUM collapses them into a single row of three counts.
            string sql = @"SELECT SUM(t.pddcount) AS pddcount,SUM(t.yhsqdcount) AS yhsqdcount,SUM(t.mdshdcount) AS mdshdcount FROM (
                                SELECT COUNT(1) AS pddcount,0 AS yhsqdcount,0 AS mdshdcount  FROM T_STK_STKCOUNTINPUT
                                UNION ALL 
                                SELECT 0,COUNT(1),0 FROM T_SCMS_ApplyGools
                                UNION ALL 
                                SELECT 0,0,COUNT(1) FROM T_SCMS_ALLOTRECEIPT )t";
            DynamicObjectCollection trialData = DBUtils.ExecuteDynamicObject(ctx, sql);
            if (trialData != null && trialData.Count == 1)
            {
                bool isCanUse = true;
                string msg = "";
                // The limit is inclusive: a table that already holds 200 rows blocks use.
                if (Convert.ToInt32(trialData[0]["pddcount"]) >= 200)
                {
                    isCanUse = false;
                    msg = "物料盘点作业列表";
                }
                if (Convert.ToInt32(trialData[0]["yhsqdcount"]) >= 200)
                {
                    isCanUse = false;
                    msg += "、门店要货申请单列表";
                }
                if (Convert.ToInt32(trialData[0]["mdshdcount"]) >= 200)
                {
                    isCanUse = false;
                    msg += "、门店收货单列表";
                }

                if (isCanUse)
                {
                    return MobileCommonService.WrapSuccess(null, 5, "试用版");
                }
                else
                {
                    // Each later label is prefixed with "、". If only the receipt table is over,
                    // msg is "、门店收货单列表", and TrimStart strips the leading separator.
                    return MobileCommonService.WrapError(string.Format("试用版超过条数限制：{0}{1}", msg.TrimStart('、'), "超过200条限制！"));
                }
            }
            else
            {
                // Any row count other than one is treated as a failed check; the raw result is
                // logged as JSON.
                Logger.Error(LogSystem, string.Format("试用版使用条件检测失败，sql查询结果为：{0}", KDObjectConverter.SerializeObject(trialData)), null);
                return MobileCommonService.WrapError("试用版使用条件检测失败，无法继续使用");
            }
        }
    }

    /// <summary>
    /// Deserialization target for IsModuleCanUse's parameter string.
    /// </summary>
    public class LicenseArg
    {
        public string Module { get; set; }
    }

   
}
