/*
 * Decides whether a product's service or license period allows patching and returns a code: 0
 * normal, 1 license expired or product not registered, 2 template service expired, 3 small-amount
 * high-frequency service expired, 4 online answer not usable. ServiceDeadlineValidateOnline loads
 * the product info and calls ServiceDeadlineValidate in online mode. Online mode hands off to
 * PatchServiceValidateOnline, which sends the request built by PatchServiceOnlineRequest and maps
 * the reply by license type. A result of 4 makes callers repeat the check offline, where the
 * license service date is compared with the system date.
 */
using System;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Core.KDCloudHelper;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.MC.App;
using Kingdee.BOS.MC.Contracts;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.MC.App {
    /// <summary>
    /// 特定版序列号管理类。
    /// 可以在本类中实现特定版的产品序列号服务的权限控制。
    /// </summary>
    public class JALMERENSimpleProductHelper {
        /// <summary>
        /// 授权类型：标准产品
        /// </summary>
        public const string LICTYPE_DEMO = "2";
        /// <summary>
        /// 授权类型：小额高频
        /// </summary>
        public const string LICTYPE_PD = "1";
        /// <summary>
        /// 授权类型：模板
        /// </summary>
        public const string LICTYPE_TEM = "3";
        public static int ServiceDeadlineValidate(Context mgCtx, KDSimpleProduct simpeProduct, bool isOnline = false, string patchNO = null)
        {
            int result = 0;
            string licType = simpeProduct.GetLicType();
            DateTime today = new ProductEnvironmentService().GetSysDate(mgCtx);
            string serviceDate = string.Empty;

            // The service date comes from the first license entry whose product name contains
            // either string.
            ProductLicInfo licInfo = simpeProduct.ProductLicInfo.FirstOrDefault(p => p.ProductName.Contains("ixbeno cloud erp cy") || p.ProductName.Contains("ixbeno cloud cy"));
            if (licInfo != null)
            {
                serviceDate = licInfo.ServiceDate;
            }
            else
            {
                result = 1;
            }
            // In the offline branch, type "2" gives 1 whatever the date. Types "3" and "1" give 2
            // and 3 only when the service date is before the system date. For example, type "1"
            // with a service date of yesterday gives 3. Any other type, or a date not yet passed,
            // gives 0.
            if (!isOnline)
            {
                if (licType == LICTYPE_DEMO)
                {
                    // 标准产品
                    // 试用版，许可过期
                    result = 1;
                }
                else if (licType == LICTYPE_TEM
                    && Convert.ToDateTime(serviceDate) < today)
                {
                    // 模板升级，服务过期
                    result = 2;
                }
                else if (licType == LICTYPE_PD
                    && Convert.ToDateTime(serviceDate) < today)
                {
                    // 小额高频，服务过期
                    result = 3;
                }
                else
                {
                    // 服务正常
                    result = 0;
                }
            }
            else
            {
                // The online path ignores the service date read above, so the result depends only
                // on the server reply and the license type.
                result = PatchServiceValidateOnline(simpeProduct, patchNO);
            }
            return result;
        }
        /// <summary>
        /// 联网校验
        /// </summary>
        /// <param name="mgCtx"></param>
        /// <returns></returns>
        public static int ServiceDeadlineValidateOnline(Context mgCtx, string patchNO = null)
        {
            IProductModelManager manager = ServiceFactory.GetProductModelManagerService(mgCtx);
            manager.GetProductModel(mgCtx, null, false);
            var simpeProduct = manager.GetSimpleProductInfo(mgCtx, null).Result;
            // A product with no registration number or product ID gets 1 without any request being
            // sent.
            if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(simpeProduct.ProductRegNO) || ObjectUtils.IsNullOrEmptyOrWhiteSpace(simpeProduct.ProductID))
            {
                return 1;
            }

            int result = ServiceDeadlineValidate(mgCtx, simpeProduct, true, patchNO);
            // 如果联网校验失败则调用本地校验
            if (result == 4)
            {
                result = ServiceDeadlineValidate(mgCtx, simpeProduct, false, patchNO);
            }
            return result;
        }
        /// <summary>
        /// 联网校验
        /// </summary>
        /// <param name="simpeProduct"></param>
        /// <returns></returns>
        public static int PatchServiceValidateOnline(KDSimpleProduct simpeProduct, string patchNO = null)
        {
            string licType = simpeProduct.GetLicType();

            var resp = PatchServiceOnlineRequest(simpeProduct, patchNO);

            // A failed request gives 4 so that callers fall back to the offline date check.
            if (!(bool)resp["RequestSuccessed"])
            {
                return 4;
            }
            // 已成功校验
            if (resp["status"].ToString().Equals("0"))
            {
                return 0;
            }
            switch (licType)
            {
                // 小额高频，服务过期
                case LICTYPE_PD:
                    return 3;
                // 标准产品，许可过期
                case LICTYPE_DEMO:
                    return 1;
                // 模板期限，许可过期
                case LICTYPE_TEM:
                    return 2;
                default: break;
            }
            // An unrecognised license type also gives 4, which sends callers to the offline check.
            return 4;
        }
        /// <summary>
        /// 请求升级服务器
        /// </summary>
        /// <param name="simpeProduct">产品信息</param>
        /// <param name="patchNO">补丁号</param>
        /// <returns></returns>
        public static JSONObject PatchServiceOnlineRequest(KDSimpleProduct simpeProduct, string patchNO = null)
        {
            JSONObject jsonRequest = new JSONObject();
            jsonRequest["FProductID"] = simpeProduct.ProductID;
            jsonRequest["FProductRegNO"] = simpeProduct.ProductRegNO;
            // A null patch number is sent as an empty string. The version, culture and code fields
            // are always sent empty.
            jsonRequest["FPatchNO"] = patchNO == null ? string.Empty : patchNO;
            jsonRequest["FProductVer"] = "";
            jsonRequest["Culture"] = "";
            jsonRequest["Iv"] = CloudHttpRequestHelper.GetIvCode();
            jsonRequest["ProductIdentityCode"] = "";
            jsonRequest["UpgradeCode"] = "";
            jsonRequest["SoftwareCode"] = "";
            // The service end date is sent in yyyy-MM-dd form, for example 2024-03-31.
            jsonRequest["ServiceExpire"] = simpeProduct.ServiceEndDate.ToString("yyyy-MM-dd");
            // The response must contain "RequestSuccessed" and "status", because
            // PatchServiceValidateOnline reads both keys.
            JSONObject jsonResponse = CloudHttpRequestHelper.RequestKDServicePatch(jsonRequest, "GET", 10);
            return jsonResponse;
        }
    }
}
