/*
 * Handles unaudit of stock count scheme templates. OnPreparePropertys loads the template type and
 * backup type. OnAddValidators adds StockCountSchemeTempletToStockCount, which refuses to unaudit
 * any scheme already referenced by a row in T_STK_STKCOUNTINPUT, unless that scheme has template
 * type 4 and backup type CloseDate. After the transaction ends, EndOperationTransaction gathers
 * the ids of the type-4 CloseDate schemes. It passes them with CountSchemeTemplet to
 * StockCountServiceHelper.DelRelateCountBill. The validator and the cleanup test the same pair of
 * conditions, one as the reverse of the other.
 */
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Util;
using System;
using System.Linq;
using IxbeNo.DE.SCM.ServiceHelper;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using IxbeNo.Core.SCM;
using Kingdee.BOS.Orm;

namespace IxbeNo.DE.App.SCM.ServicePlugIn.StockCountInput
{
    /// <summary>
    /// 盘点方案模板反审核校验
    /// </summary>
    [Description("盘点方案模板反审核校验")]
    public class UnAudit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// Passed to DelRelateCountBill. It is the same digit that the filters compare FTempletType
        /// against.
        /// </summary>
        private static readonly string CountSchemeTemplet = "4";

        #region override

        /// <summary>
        /// Without these keys, FTempletType and FBackUpType would not be available to the validator
        /// or to EndOperationTransaction.
        /// </summary>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FId");
            e.FieldKeys.Add("FSchemeID");
            e.FieldKeys.Add("FTempletType");
            e.FieldKeys.Add("FBackUpType");
        }

        /// <summary>
        /// 添加校验方法
        /// </summary>
        /// <param name="e"></param>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            // 盘点方案模板反审核校验
            base.OnAddValidators(e);
            var cloudCountSchemeToCountInput = new StockCountSchemeTempletToStockCount();
            // Runs the check on the bill header, with one error per scheme row.
            cloudCountSchemeToCountInput.AlwaysValidate = true;
            cloudCountSchemeToCountInput.EntityKey = "FBillHead";
            e.Validators.Add(cloudCountSchemeToCountInput);
        }

        /// <summary>
        /// 单据操作事务结束，删除盘点方案和物料盘点作业表对应关系
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            // An entity is selected only if FTempletType is 4 and FBackUpType equals CloseDate,
            // ignoring case. For example, type 4 with "closedate" is kept, while type 4 with any
            // other backup type is dropped. Distinct removes repeated ids.
            List<long> countSchemeIds = e.DataEntitys
                .Where(p => Convert.ToInt32(p["FTempletType"].ToString()) == 4 && StringUtils.EqualsIgnoreCase(Convert.ToString(p["FBackUpType"]), "CloseDate"))
                .Select(p => Convert.ToInt64(p["Id"]))
                .Distinct()
                .ToList();

            // 删除盘点模板生成的物料盘点作业表和盘点方案的对应
            if (countSchemeIds == null || countSchemeIds.Count <= 0)
            {
                // When no entity qualifies, the helper is never called.
                return;
            }

            // Runs after the unaudit transaction has finished, so it acts only on schemes that
            // passed validation.
            StockCountServiceHelper.DelRelateCountBill(this.Context, countSchemeIds, CountSchemeTemplet);
        }

        #endregion
    }

    /// <summary>
    /// 已生成物料盘点作业表的盘点方案模板，除按关账日期备份的模板外不允许反审核
    /// </summary>
    public class StockCountSchemeTempletToStockCount : AbstractValidator
    {
        /// <summary>
        /// Finds which of the submitted schemes already appear as FSchemeID in T_STK_STKCOUNTINPUT,
        /// then raises an error for each one that is not a type-4 CloseDate template.
        /// </summary>
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            var paraIds = dataEntities.Select(p => Convert.ToInt64(p["Id"])).ToArray();
            // The ids are longs from Convert.ToInt64, so the IN list contains only digits and
            // commas.
            string sqlSchemeId = $@"SELECT distinct FSchemeID FROM T_STK_STKCOUNTINPUT where FSchemeID in ({string.Join(",", paraIds)}) ";
            var schemeIds = DBUtils.ExecuteDynamicObject(ctx, sqlSchemeId);
            if (schemeIds != null && schemeIds.Count > 0)
            {
                foreach (DynamicObject item in schemeIds)
                {
                    // The query returns only ids taken from paraIds, so a matching entity is
                    // expected to exist for each row.
                    var scheme = dataEntities.SingleOrDefault(p => Convert.ToInt64(p["Id"]) == Convert.ToInt64(item["FSchemeID"]));
                    // An error is raised if either part fails. For example, type 4 with backup
                    // type Inventory fails, and type 3 with CloseDate also fails.
                    if ((Convert.ToInt32(scheme.DataEntity["FTempletType"].ToString()) != 4 || (!StringUtils.EqualsIgnoreCase(Convert.ToString(scheme.DataEntity["FBackUpType"]), "CloseDate"))))
                    {
                        ValidationErrorInfo error = new ValidationErrorInfo("",
                               item["FSchemeID"].ToString(),
                               scheme.DataEntityIndex,
                               0,
                               "STKACCOUNT001", "盘点方案模板已经生成盘点作业表，不能反审核！",
                               "",
                               ErrorLevel.Error);
                        validateContext.AddError(scheme.DataEntity, error);
                    }
                }
            }
        }
    }
}
