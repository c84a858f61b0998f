/*
 * Blocks saving an initialization bill when its stock organization has ended stock initialization
 * or ended stock-accounting initialization. The caller sets the bill's stock-organization property
 * name and the bill's localized name before Validate runs. Validate reads each bill's organization
 * id and asks CommonService for the closed organizations in two separate calls. Each bill whose
 * organization appears in a result gets an error naming the organization number, the organization
 * name and the bill name, so a bill caught by both checks gets two errors.
 */
using System;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Resource;
using IxbeNo.Core.SCM.STK;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.Validators
{
    public class InitStockBillSaveValidator : AbstractValidator
    {
        /// <summary>
        /// /单据库存组织属性名称
        /// </summary>
        public string StockOrgDyPropertyName { get; set; }

        /// <summary>
        /// 初始化单据的本地化显示名称
        /// </summary>
        public LocaleValue BillName { get; set; }

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            //初始化单据库存组织属性名称

            string orgIdPropName = StockOrgDyPropertyName + "_Id";
            // "_Id" is appended to read the organization's id value. The LINQ query stays
            // deferred, so both service calls enumerate it again over the same bills.
            var orgIds = dataEntities.Select(p => Convert.ToInt64(p.DataEntity[orgIdPropName]));

            var commondService = new CommonService();
            //1、库存初始化影响开始初化结束
            var stockOrgList = commondService.GetStockOrgInitClosed(this.Context, orgIds);
            // A null or empty result means no organization qualifies, and this check adds no
            // error.
            if (stockOrgList != null && stockOrgList.Count() > 0)
            {
                foreach (ExtendedDataEntity exe in dataEntities)
                {
                    // SingleOrDefault throws if the result holds the same OrgId twice; a bill
                    // whose organization is not in the result gets no error.
                    BillOrgInfo orgInfo = stockOrgList.SingleOrDefault(
                        p => p.OrgId == Convert.ToInt64(exe.DataEntity[orgIdPropName]));
                    if (orgInfo == null) { continue; }
                    // The error uses row index 0 and no field key, so it points at the bill as a
                    // whole. The bill name is picked by the user's LCID.
                    var validateInfo = new ValidationErrorInfo(
                                "",
                                exe.DataEntity["Id"].ToString(),
                                exe.DataEntityIndex,
                                0,
                                "InitStockBillOrgClosed",
                                string.Format(ResManager.LoadKDString("库存组织{0}{1}结束初始化，{2}不允许保存，保存不成功。", "016009000000904", SubSystemType.CDS), orgInfo.OrgNumber, orgInfo.OrgCurCultureName, this.BillName[ctx.UserLocale.LCID]),
                                "",
                                ErrorLevel.Error);
                    validateContext.AddError(exe.DataEntity, validateInfo);
                }
            }
            //2、库存组织库存核算初始化结束
            stockOrgList = commondService.GetStockOrgHSClosed(ctx, orgIds);
            // This second check runs whether or not the first check found errors, and it uses its
            // own result list.
            if (stockOrgList != null && stockOrgList.Count() > 0)
            {
                foreach (ExtendedDataEntity exe in dataEntities)
                {
                    BillOrgInfo orgInfo = stockOrgList.SingleOrDefault(
                        p => p.OrgId == Convert.ToInt64(exe.DataEntity[orgIdPropName]));
                    if (orgInfo == null) { continue; }
                    var validateInfo = new ValidationErrorInfo(
                                "",
                                exe.DataEntity["Id"].ToString(),
                                exe.DataEntityIndex,
                                0,
                                "InitStockBillOrgClosed",
                                string.Format(ResManager.LoadKDString("库存组织{0}{1}结束核算初始化，{2}不允许保存，保存不成功。", "016009000000905", SubSystemType.CDS), orgInfo.OrgNumber, orgInfo.OrgCurCultureName, this.BillName[ctx.UserLocale.LCID]),
                                "",
                                ErrorLevel.Error);
                    validateContext.AddError(exe.DataEntity, validateInfo);
                }
            }
        }
    }
}
