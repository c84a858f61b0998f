/*
 * Blocks an undo-type operation on initialization bills when the bill's stock organization has
 * already finished inventory initialization or finished accounting initialization. The host sets
 * the table, key field, org field, filter, bill name and operation name through the properties.
 * Validate packs them with the entity Ids into one BillOrgReadArgs, asks CommonService twice for
 * the bills whose org is closed, and adds one error per matching entity for each check, so a bill
 * whose org is closed both ways can get two errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Resource;
using IxbeNo.Core.SCM.STK;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.Validators
{
    /// <summary>
    /// 初始化反操作校验器
    /// </summary>
    public class InitStkBillUnDoValidator : AbstractValidator
    {
        /// <summary>
        /// 初始化单据表名
        /// </summary>
        public string TableName { get; set; }
        /// <summary>
        /// 主键字段名
        /// </summary>
        public string PKFieldName { get; set; }
        /// <summary>
        /// 库存组织字段名
        /// </summary>
        public string StockOrgFieldName { get; set; }
        /// <summary>
        /// 过滤条件
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// 初始化单据名称
        /// </summary>
        public LocaleValue BillName { get; set; }
        /// <summary>
        /// 操作名称
        /// </summary>
        public string OperationName { get; set; }

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            BillOrgReadArgs args = new BillOrgReadArgs();
            // Select is lazy, so IdList is a query that re-reads the entities each time it is
            // enumerated; a null Id converts to 0.
            args.IdList = dataEntities.Select(p => Convert.ToInt64(p.DataEntity["Id"]));
            args.TableName = this.TableName;
            args.IdFieldName = this.PKFieldName;
            args.OrgFieldName = this.StockOrgFieldName;
            args.Filter = this.Filter;

            CommonService service = new CommonService();
            // A null or empty result means no bill's org has finished initialization, so this
            // check adds no errors.
            IEnumerable<BillOrgInfo> orgList = service.GetBillStockOrgInitClosed(this.Context, args);
            BillOrgInfo orgInfo;
            if (orgList != null && orgList.Count() > 0)
            {
                ValidationErrorInfo errInfo;
                foreach (ExtendedDataEntity dataEntity in dataEntities)
                {
                    // SingleOrDefault throws if the result holds more than one row with this bill
                    // Id; no row means the entity passes this check.
                    orgInfo = orgList.SingleOrDefault(p => p.BillId == Convert.ToInt64(dataEntity.DataEntity["Id"]));
                    if (orgInfo != null)
                    {
                        // Row index 0 ties the error to the bill header. The text gets the org
                        // number, the org name, the bill name in the user's locale and the
                        // operation name, used twice.
                        errInfo = new ValidationErrorInfo("",
                            dataEntity.DataEntity["Id"].ToString(), dataEntity.DataEntityIndex, 0,
                            "InitStockBillOrgClosed",
                            string.Format(ResManager.LoadKDString("库存组织{0}{1}结束初始化，{2}不允许{3}，{3}不成功。", "016009000000906", Kingdee.BOS.Resource.SubSystemType.SCM),
                            orgInfo.OrgNumber, orgInfo.OrgCurCultureName,
                            this.BillName[ctx.UserLocale.LCID],
                            this.OperationName), "",
                            ErrorLevel.Error);
                        validateContext.AddError(dataEntity.DataEntity, errInfo);
                    }
                }
            }

            // The second check reuses the same arguments for the accounting initialization state
            // and runs whatever the first check found.
            orgList = service.GetBillStockOrgHSClosed(ctx, args);
            if (orgList != null && orgList.Count() > 0)
            {
                ValidationErrorInfo errInfo;
                foreach (ExtendedDataEntity dataEntity in dataEntities)
                {
                    orgInfo = orgList.SingleOrDefault(p => p.BillId == Convert.ToInt64(dataEntity.DataEntity["Id"]));
                    if (orgInfo != null)
                    {
                        errInfo = new ValidationErrorInfo("",
                            dataEntity.DataEntity["Id"].ToString(), dataEntity.DataEntityIndex, 0,
                            "InitStockBillOrgClosed",
                            string.Format(ResManager.LoadKDString("库存组织{0}{1}结束核算初始化，{2}不允许{3}，{3}不成功。", "016009000000907", Kingdee.BOS.Resource.SubSystemType.SCM),
                            orgInfo.OrgNumber, orgInfo.OrgCurCultureName,
                            this.BillName[ctx.UserLocale.LCID],
                            this.OperationName), "",
                            ErrorLevel.Error);
                        validateContext.AddError(dataEntity.DataEntity, errInfo);
                    }
                }
            }
        }
    }
}
