/*
 * Checks food cost cards in two passes. The first pass covers every card and requires each
 * replacement group in the material list to have exactly one row flagged OrderGoods. The second
 * pass runs only when a system parameter, read for the first card's use organization, is on. It
 * checks the standard portion weight against the rows flagged both OrderGoods and FCanCalc: the
 * weight must be nonzero, such rows must exist, their converted net quantities must sum to the
 * weight, and their ratios must sum to 100. Errors are collected rather than thrown, so one card
 * can receive several.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Common;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.CentralKitchen.ServiceHelper;

namespace IxbeNo.DE.App.Dining.ServicePlugIn.Validators
{
    /// <summary>
    /// 食品成本卡保存校验
    /// </summary>
    public class FoodCostCardSaveValidator : AbstractValidator
    {
        public override string EntityKey
        {
            get
            {
                return "FBillHead";
            }
        }

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            string sValidateMsg = string.Empty;

            foreach (var item in dataEntities)
            {
                var MaterialListEntry = item["TALNOVEL_MaterialList"] as DynamicObjectCollection;
                // Rows with no ReplaceGroup value read as 0, so they all fall into one group.
                var change = MaterialListEntry.GroupBy(x => x.GetDynamicValue<long>("ReplaceGroup", 0)).ToList();//替换组
                List<long> errSeq = new List<long>();
                // A group fails with zero OrderGoods rows or with two or more; e.g. group 1 with
                // two flagged rows and group 2 with none give errSeq [1, 2], shown as "1,2".
                errSeq = change.Where(s => s.Where(m => m.GetDynamicValue<bool>("OrderGoods", false)).Count() != 1)
                      .Select(q => q.Key).ToList();
                if (errSeq.Count > 0)
                {
                    string sNum = item["Number"].ToString();
                    string seq = string.Join(",", errSeq);
                    sValidateMsg = string.Format(ResManager.LoadKDString("版本号为{0}的食品成本卡，明细项次{1}不满足订货标签各项次有且仅有一个条件！", "016061000001258", SubSystemType.BASE), sNum, seq);
                    validateContext.AddError(
                        item.DataEntity,
                        new ValidationErrorInfo(
                            "FOrderGoods",
                            Convert.ToString(item.DataEntity[0]),
                            item.DataEntityIndex,
                            item.RowIndex,
                            "FOrderGoods",
                            sValidateMsg,
                            sValidateMsg,
                            ErrorLevel.Error));
                }
            }
            // The second pass runs after every card has been through the first, whatever the first
            // pass found.
            FoodCostSaveForGM(dataEntities, validateContext, ctx);
        }

        private void FoodCostSaveForGM(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            // GM下食品成本卡保存校验
            if (dataEntities == null || dataEntities.Length == 0)
            {
                return;
            }

            // 参数控制，是否计算标准份量
            bool isCalc = Convert.ToBoolean(SystemParameterServiceHelper.GetParamter(ctx, Convert.ToInt64(dataEntities[0]["UseOrgId_Id"]), 0, "JALMEREN_GroupMealSystemParameter", "FFoodCostCardRateAndProfitIsCalc"));
            // The parameter is read once, for the first card's use organization, and applies to
            // the whole batch; when it is off, no card gets the second pass.
            if (!isCalc)
            {
                return;
            }

            string message = string.Empty;
            foreach (var item in dataEntities)
            {
                decimal foodWeight = Convert.ToDecimal(item["FFoodWeight"]);
                // A zero weight adds an error at row 0, but checking goes on, so the same card can
                // also fail the sum checks.
                if (foodWeight == 0)
                {
                    // 标准份量为0，不能保存
                    message = "标准份量为0，不能保存，请检查！";
                    validateContext.AddError(item.DataEntity, new ValidationErrorInfo("", item.DataEntity["Id"].ToString(), item.DataEntityIndex, 0, "FoodMaterialList", message, "保存时检验", ErrorLevel.Error));
                }
                var materialListEntry = item["TALNOVEL_MaterialList"] as DynamicObjectCollection;

                // 不存在参与计算的物料或有物料<要货标签>/<可用于标准份量计算>两个条件都没选，则提示不满足
                var canCalcMaterialList = materialListEntry.Where(p => Convert.ToBoolean(p["OrderGoods"]) && Convert.ToBoolean(p["FCanCalc"]));
                if (canCalcMaterialList.FirstOrDefault() == null)
                {
                    // 未选择参与计算的物料，不能保存
                    message = "未选择参与计算的物料，不能保存，请检查！";
                    validateContext.AddError(item.DataEntity, new ValidationErrorInfo("", item.DataEntity["Id"].ToString(), item.DataEntityIndex, item.RowIndex, "FoodMaterialList", message, "保存时检验", ErrorLevel.Error));
                    // continue moves on to the next bill, so later bills in the batch are still checked.
                    continue;
                }
                // 参与计算的物料的份量之和不等于标准份量
                var sumWeight = materialListEntry.Where(p => Convert.ToBoolean(p["OrderGoods"]) && Convert.ToBoolean(p["FCanCalc"])).Sum(p => SPPickMtrlServiceHelper.GetConvertTimes(ctx, Convert.ToInt64(item["FWeightUnit_Id"]), Convert.ToInt64(p["UnitID_Id"]), Convert.ToInt64(p["MaterialID_Id"])) * Convert.ToDecimal(p["NetQty"]));
                // Each calc row adds its NetQty times the factor that GetConvertTimes returns for
                // the card's weight unit and the row's unit; e.g. factor 2 with NetQty 0.3 adds
                // 0.6. The comparison is exact, while the message shows both values rounded to two
                // decimals.
                if (foodWeight != sumWeight)
                {
                    message = string.Format("参与计算的物料的净料数量之和({0})不等于标准份量({1})，不能保存，请检查！", sumWeight.ToString("0.##"), foodWeight.ToString("0.##"));
                    validateContext.AddError(item.DataEntity, new ValidationErrorInfo("", item.DataEntity["Id"].ToString(), item.DataEntityIndex, item.RowIndex, "FoodMaterialList", message, "保存时检验", ErrorLevel.Error));
                }
                // 参与计算的物料的占比和必须为100%
                var sumRatio = materialListEntry.Where(p => Convert.ToBoolean(p["OrderGoods"]) && Convert.ToBoolean(p["FCanCalc"])).Sum(p => Convert.ToDecimal(p["FRatio"]));
                // Ratios are percentages and must total exactly 100; e.g. 60 and 40 pass, while 60
                // and 30 fail.
                if (sumRatio != 100)
                {
                    // 物料占比必须为100%，不能保存
                    message = "参与计算的物料的占比之和不等于100%，不能保存，请检查！";
                    validateContext.AddError(item.DataEntity, new ValidationErrorInfo("", item.DataEntity["Id"].ToString(), item.DataEntityIndex, item.RowIndex, "FoodMaterialList", message, "保存时检验", ErrorLevel.Error));
                }
            }
        }
    }
}
