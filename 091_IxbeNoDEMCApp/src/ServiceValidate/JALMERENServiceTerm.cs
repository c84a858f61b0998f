/*
 * Decides whether a patch may be installed under the current service term. A public-cloud
 * deployment always passes. Otherwise it loads the product model and product info, then runs the
 * helper's online check with an offline fallback on 4. The numeric result becomes a
 * ServiceTermResult whose Code is "0" on success and "ServiceTerm" on failure.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.BusinessEntity;

using Kingdee.BOS.ServiceHelper;

using Kingdee.BOS.MC.Contracts;
using Kingdee.BOS.MC.App.ServiceValidate;
using Kingdee.BOS.Resource;
using IxbeNo.DE.MC.App;
using Kingdee.BOS.MC.App;

namespace IxbeNo.DE.MC.App.ServiceValidate
{
    public class JALMERENServiceTerm : AbstractServiceTerm
    {
        private const string ErrorCode = "ServiceTerm";
        public override ServiceTermResult Validate()
        {
            #region 公有云特殊处理
            // 公有云直接返回验证成功
            if (ProductModelManager.IsDeployAsPublicCloud)
            {
                return new ServiceTermResult { IsSuccessfull = true, Code = "0" };
            }
            #endregion

            IProductModelManager manager = ServiceFactory.GetProductModelManagerService(this.MgtCtx);
            // 校验授权
            manager.GetProductModel(this.MgtCtx, null, false);
            // 服务校验
            KDSimpleProduct simpeProduct = DataCenterService.GetSimpleProductInfo(this.MgtCtx);
            // 校验服务期
            // 联网校验
            int result = JALMERENSimpleProductHelper.ServiceDeadlineValidate(this.MgtCtx, simpeProduct, true);
            // 如果联网校验失败则调用本地校验
            if (result == 4)
            {
                result = JALMERENSimpleProductHelper.ServiceDeadlineValidate(this.MgtCtx, simpeProduct);
            }
            string serviceResult = string.Empty;
            bool isServiceTerm = false;
            switch (result)
            {
                case 0: // 服务正常
                    isServiceTerm = true;
                    break;
                // Codes 1 and 2 pass unless ExistsImportRecording with argument 1 succeeds. In
                // that case the check fails with the out-of-service message.
                case 1: // 许可过期
                case 2: // 模板升级，服务过期
                    isServiceTerm = true;
                    // 更新补丁/升级包补丁需要校验是否本次安装的补丁/升级包
                    var importInfo = new LicenseService().ExistsImportRecording(this.MgtCtx, 1);
                    if (importInfo.Successful)
                    {
                        isServiceTerm = false;
                        serviceResult = ResManager.LoadKDString("当前环境已超过服务期，不能安装补丁", "016061000002015", SubSystemType.SM);
                    }
                    break;
                // Code 3 leaves isServiceTerm false, so the check always fails with the message.
                case 3: // 小额高频，服务过期
                    serviceResult = ResManager.LoadKDString("当前环境已超过服务期，不能安装补丁", "016061000002015", SubSystemType.SM);
                    break;
                // Any other code fails with an empty message.
                default:
                    isServiceTerm = false;
                    serviceResult = string.Empty;
                    break;
            }
            return new ServiceTermResult { IsSuccessfull = isServiceTerm, Code = isServiceTerm ? "0" : ErrorCode, Message = serviceResult };
        }
    }
}
