/*
 * Decides which cloud-mall license edition the current context has and what that edition may use.
 * The edition comes from the light-app or third-party app id in the context, matched against the
 * Base and Standard id lists of OrderLicenseConst. SetVersionByModuleCode writes such an id into
 * the context so later GetVersion calls resolve to that edition. The API and module checks allow
 * the Base lists for Base, and the Standard plus Base lists for Standard. IsAuthorized checks the
 * product license separately: public cloud or an official subscription-controlled license, version
 * 7.7 or later, and the CY_SCM system license plus the named module license.
 */
using System;

using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core;
using IxbeNo.DE.Core;
using IxbeNo.DE.Contracts.Mobile;
using IxbeNo.DE.Core.Mobile;
using Kingdee.BOS.VerificationHelper;
using System.Linq;
using Kingdee.BOS.ProductModel;
using Kingdee.BOS.Security;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm;
using IxbeNo.Core.SCM;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using Kingdee.BOS.App;

namespace IxbeNo.DE.App.Core.Mobile
{
    /// <summary>
    /// 云商城许可相关服务
    /// </summary>
    public class MobileOrderLicenseService : IMobileOrderLicenseService
    {
        /// <summary>
        /// When true, IsAuthorized and GetProductVersion write trace messages through Logger.Error.
        /// Being static, it applies to every instance.
        /// </summary>
        private static bool IsDebug = false;//调试模式
        private static string LogSystem = "MobileOrderLicenseService";//日志异常存储系统定位：无特殊情况用类名

        public OrderLicenseVersion GetVersion(Context ctx)
        {
            string appid = string.Empty;
            // The light-app id wins over the third-party app id; with neither set, appid stays
            // empty.
            if (ctx.LightApp != null && ctx.LightApp.appid != null)
            {
                appid = ctx.LightApp.appid;
            }
            else if (ctx.ThirdApp != null && ctx.ThirdApp.appid != null)
            {
                appid = ctx.ThirdApp.appid;
            }
            // Starts at the enum's zero value, which is returned when appid is in neither list.
            OrderLicenseVersion licVersion = 0;
            if (OrderLicenseConst.Base.Contains(appid))
            {
                licVersion = OrderLicenseVersion.Base;
            }
            else if (OrderLicenseConst.Standard.Contains(appid))
            {
                licVersion = OrderLicenseVersion.Standard;
            }
            return licVersion;
        }

        /// <summary>
        /// 根据模块授权标识码设置APPID
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="moduleCode">模块授权标识码</param>
        public void SetVersionByModuleCode(Context ctx, string moduleCode)
        {
            //云商城基础版授权标识码
            string baseCode = OrderLicenseConst.LicModuleCodes[(int)OrderLicenseVersion.Base];
            //云商城专业版授权标识码
            string standardCode = OrderLicenseConst.LicModuleCodes[(int)OrderLicenseVersion.Standard];
            // Standard is checked first, so a code equal to both resolves to Standard. Any other
            // code leaves the appid unchanged. The write needs ctx.LightApp to be non-null.
            if (moduleCode == standardCode)
            {
                ctx.LightApp.appid = OrderLicenseConst.Standard[0];
            }
            else if (moduleCode == baseCode)
            {
                ctx.LightApp.appid = OrderLicenseConst.Base[0];
            }
        }

        public string GetLicModuleCode(Context ctx)
        {
            OrderLicenseVersion version = GetVersion(ctx);
            // Indexes LicModuleCodes by the edition's numeric value, so the zero edition reads
            // entry 0.
            return OrderLicenseConst.LicModuleCodes[(int)version];
        }

        public bool IsApiCanUse(Context ctx, string actionName)
        {
            string[] apis = new string[0];
            // Standard gets its own APIs plus every Base API. Any other edition keeps the empty
            // array, so every action is refused.
            OrderLicenseVersion version = GetVersion(ctx);
            switch (version)
            {
                case OrderLicenseVersion.Base:
                    apis = OrderLicenseConst.BaseApis;
                    break;
                case OrderLicenseVersion.Standard:
                    apis = OrderLicenseConst.StandardApis.Concat(
                           OrderLicenseConst.BaseApis).ToArray();
                    break;
                default:
                    break;
            }
            return apis.Contains(actionName);
        }

        public bool IsModuleCanUse(Context ctx, string module)
        {
            string[] modules = new string[0];
            // Uses the same edition rule as IsApiCanUse, applied to module names.
            OrderLicenseVersion version = GetVersion(ctx);
            switch (version)
            {
                case OrderLicenseVersion.Base:
                    modules = OrderLicenseConst.BaseModules;
                    break;
                case OrderLicenseVersion.Standard:
                    modules = OrderLicenseConst.StandardModules.Concat(
                           OrderLicenseConst.BaseModules).ToArray();
                    break;
                default:
                    break;
            }
            return modules.Contains(module);
        }

        /// <summary>
        /// 判断是否可以开通商城的产品授权校验，没授权的用户是不能使用的
        /// 新增通用注册用户的校验
        /// CYBUG-22397餐饮通用应用保存审核报错通用应用注册用户数超出限制
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public bool IsAuthorized(Context ctx)
        {
            bool isRightLicense = false;
            KDProduct kdProduct = ProductModelContainerFactory.TryGetCurrent(ctx).KDProduct;
            // No product information means not authorized.
            if (kdProduct == null)
            {
                return isRightLicense;
            }
            bool isPublicCloud = kdProduct.IsPublicCloud;
            // An official license alone is not enough; the subscription registration control
            // policy must also be on.
            bool isNormalLic = kdProduct.BOS.IsOfficialLic && kdProduct.IsSubscriptionRegControlPolicy;//正式版且订阅注册控制策略
            decimal productVersion = GetProductVersion(kdProduct);

            if (isPublicCloud || isNormalLic)
            {
                // Only version 7.7 or later reaches the registration check. Older products, and
                // demo products whose version reads as 0, stay unauthorized even on public cloud.
                if (productVersion >= (decimal)7.7)
                {
                    isRightLicense = IsCYRegUser(ctx); //7.7版本的通用云应用注册用户校验
                }
                if (IsDebug) Logger.Error(LogSystem, string.Format("许可版本为7.7及以后：{0}", productVersion >= (decimal)7.7), null);
            }

            return isRightLicense;
        }


        /// <summary>
        /// 是否有云应用注册
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private bool IsCYRegUser(Context ctx)
        {
            string systemName = "CY_SCM";
            // The module license is checked only when the CY_SCM system license exists; otherwise
            // the result is false.
            bool isHaveSystemLicense = LicenseVerifier.IsHaveSystemLicense(ctx, systemName);
            if (isHaveSystemLicense)
            {
                LicenseVerifierArgs verifierArgs = new LicenseVerifierArgs("K3Cloud_ERP_CY", "DE_SCMS_ApplyGools");
                return LicenseVerifier.IsHaveLicense(ctx, verifierArgs);
            }
            return false;
        }

        private decimal GetProductVersion(KDProduct kdProduct)
        {
            decimal productVersion = 0.0m;
            // Demo products, and non-demo products with a blank name, keep version 0.
            if (!kdProduct.BOS.IsDemoVersion)
            {
                string productName = kdProduct.BOS.ProductName;
                if (!string.IsNullOrWhiteSpace(productName))
                {
                    productVersion = (decimal)ProductVersion.GetVersion(productName).Version;
                }
                if (IsDebug) Logger.Error(LogSystem, string.Format("productName：{0}，productVersion：{1}", productName, productVersion), null);
            }
            return productVersion;
        }

        public bool IsViewOnlyUser(Context ctx)
        {
            return LicenseVerifier.IsViewOnlyUser(ctx);
        }
    }
}
