/*
 * Checks a meal plan before it is saved and adds errors instead of throwing, so every document and
 * every index row is examined. A plan with no rows in any of the five meal entries is rejected.
 * For each controlled row of the cost index table, the relative overrun of the actual index above
 * the standard index is compared with a percentage control value. For each controlled row of the
 * income index table, diners and estimated turnover are compared with their standards in the same
 * way, and both use that row's control value. Rows with a zero standard are skipped, which avoids
 * dividing by zero.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.App.GM.ServicePlugIn.Validators
{
    public class CateringMealPlanSaveValidators : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            if (dataEntities == null || dataEntities.Length == 0)
            {
                return;
            }
            // Only the message text is shared across iterations; it is overwritten before each
            // AddError.
            string error = string.Empty;
            foreach (var dataEntity in dataEntities)
            {
                // 保存时需要判断单据体是否已存在记录，否则不允许保存
                var breakFastList = dataEntity["FBreakFastMealEntity"] as DynamicObjectCollection;
                var LunchMealEntityList = dataEntity["FLunchMealEntity"] as DynamicObjectCollection;
                var DinnerMealEntityList = dataEntity["FDinnerMealEntity"] as DynamicObjectCollection;
                var MidnightOneMealEntityList = dataEntity["FMidnightOneMealEntity"] as DynamicObjectCollection;
                var MidnightTwoMealEntityList = dataEntity["FMidnightTwoMealEntity"] as DynamicObjectCollection;
                // A plan fails only when all five meal entries are empty; one food row in any meal
                // entry is enough to pass.
                if (breakFastList.Count == 0 && LunchMealEntityList.Count == 0 && DinnerMealEntityList.Count == 0 && MidnightOneMealEntityList.Count == 0 && MidnightTwoMealEntityList.Count == 0)
                {
                    error = string.Format("所有餐次信息没有食品记录，不允许保存！");
                    validateContext.AddError(dataEntity.DataEntity,
                        new ValidationErrorInfo(
                            "",
                            dataEntity.DataEntity["Id"].ToString(),
                            dataEntity.DataEntityIndex,
                            dataEntity.RowIndex,
                            "FEntity",
                            error,
                            "保存时检验",
                            ErrorLevel.Error));
                }
                // 保存时判断费用及收入指标项目实际指标是否超过控制值
                var costEntityList = dataEntity["FEntity"] as DynamicObjectCollection;
                foreach (var item in costEntityList)
                {
                    // 费用指标是否超标来源于指标项目控制方式，如果不控制则取消校验
                    bool iscontrol = Convert.ToBoolean(item["FCostIsControlRatio"]);
                    if (iscontrol)
                    {
                        string indexitem = ((item["FIndexItem"] as DynamicObject)["FDataValue"]).ToString();
                        decimal standardvalue = new decimal(0);
                        if (item["FStandardIndex"] != null)
                        {
                            // Dividing both the standard and the actual index by 100 leaves their
                            // ratio unchanged, so for the comparison only the scaling of the
                            // control value matters.
                            standardvalue = Convert.ToDecimal(item["FStandardIndex"])/100;
                        }
                        decimal actualvalue = new decimal(0);
                        if (item["FActualIndex"] != null)
                        {
                            actualvalue = Convert.ToDecimal(item["FActualIndex"])/100;
                        }
                        decimal controlvalue = Convert.ToDecimal(item["FCostOverControlValue"])/100;
                        // The overrun is measured relative to the standard. For example, standard
                        // 20, actual 25 and control 10 give (0.25 − 0.20) / 0.20 = 0.25, which is
                        // above 0.10, so an error is added. An actual value below the standard
                        // gives a negative ratio and never fails.
                        if (standardvalue != new decimal(0) && (actualvalue - standardvalue)/standardvalue > controlvalue)
                        {
                            // The P2 format shows the control value as a percentage, so 0.10
                            // appears as 10.00%.
                            error = string.Format("费用指标项目为【{0}】的实际指标超过控制值{1}，请检查！", indexitem, controlvalue.ToString("P2"));
                            validateContext.AddError(dataEntity.DataEntity,
                               new ValidationErrorInfo(
                                   "",
                                   dataEntity.DataEntity["Id"].ToString(),
                                   dataEntity.DataEntityIndex,
                                   dataEntity.RowIndex,
                                   "index",
                                   error,
                                   "保存时检验",
                                   ErrorLevel.Error));
                        }
                    }
                }

                // 收入指标项目是否超过控制值来源于指标项目控制方式，如果不控制则取消校验
                var incomeEntityList = dataEntity["FIncomeEntity"] as DynamicObjectCollection;
                foreach (var item in incomeEntityList)
                {
                    bool iscontrol = Convert.ToBoolean(item["FIncomeIsControlRatio"]);
                    if (iscontrol)
                    {
                        string indexitem = ((item["FIncomeIndexItem"] as DynamicObject)["FDataValue"]).ToString();
                        // Diner counts are parsed as integers from their string form, so a
                        // fractional or empty value cannot be converted.
                        int standardvalue = Convert.ToInt32(item["FStandardDiners"].ToString());
                        int actualvalue = Convert.ToInt32(item["FActualDiners"].ToString());
                        decimal controlvalue = Convert.ToDecimal(item["FIncomeOverControlValue"])/100;
                        // The difference is converted to decimal before dividing, so the ratio is
                        // not truncated by integer division. For example, standard 100, actual 115
                        // and control 10 give 0.15, which is above 0.10, so an error is added.
                        if (standardvalue != 0 && Convert.ToDecimal(actualvalue - standardvalue) / standardvalue > controlvalue)
                        {
                            error = string.Format("收入指标项目为【{0}】的用餐人数指标超过控制值{1}，请检查！", indexitem, controlvalue.ToString("P2"));
                            validateContext.AddError(dataEntity.DataEntity,
                               new ValidationErrorInfo(
                                   "",
                                   dataEntity.DataEntity["Id"].ToString(),
                                   dataEntity.DataEntityIndex,
                                   dataEntity.RowIndex,
                                   "index",
                                   error,
                                   "保存时检验",
                                   ErrorLevel.Error));
                        }
                        // Turnover is checked against the same control value as diners, so one
                        // income row can add two errors.
                        decimal standardamount = Convert.ToDecimal(item["FStandardAmount"].ToString());
                        decimal actualamount = Convert.ToDecimal(item["FActualAmount"].ToString());
                        if (standardamount != new decimal(0) && (actualamount - standardamount) / standardamount > controlvalue)
                        {
                            error = string.Format("收入指标项目为【{0}】的预估营业额指标超过控制值{1}，请检查！", indexitem, controlvalue.ToString("P2"));
                            validateContext.AddError(dataEntity.DataEntity,
                               new ValidationErrorInfo(
                                   "",
                                   dataEntity.DataEntity["Id"].ToString(),
                                   dataEntity.DataEntityIndex,
                                   dataEntity.RowIndex,
                                   "index",
                                   error,
                                   "保存时检验",
                                   ErrorLevel.Error));
                        }
                    }
                }
            }
        }
    }
}
