/*
 * Checks, per entity, that each entry's bill date is not later than an on-shelf-life cutoff: the
 * entry's expiry date minus the material's OnlineLife, counted in its ExpUnit. For each entity,
 * the organisation's PUR_SystemParameter DateCheck setting decides whether to skip the check,
 * report errors or report warnings. Every field is reached through the string key properties,
 * which the caller must set before Validate runs. A violation is recorded against the entry row,
 * using the entry's FSEQ value as the row number.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.SCM.App;
using System;
using System.Diagnostics.Contracts;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.Validators
{
    /// <summary>
    /// 基地采购入库单校验在架寿命
    /// </summary>
    public class ShelfLifeValidator : AbstractValidator
    {
        /// <summary>
        /// 组织
        /// </summary>
        public string FOrganizationId { get; set; }

        /// <summary>
        /// 分录
        /// </summary>
        public string FEntys { get; set; }

        /// <summary>
        /// 物料
        /// </summary>
        public string FMaterial { get; set; }

        /// <summary>
        /// FSEQ
        /// </summary>
        public string FSEQ { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        public string FDate { get; set; }

        /// <summary>
        /// 失效日期
        /// </summary>
        public string FExpiryDate { get; set; }

        /// <summary>
        /// 在架寿命检查
        /// </summary>
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            DateTime date;//单据日期
            // Starts at MaxValue, so no cutoff counts as exceeded until one is computed.
            DateTime onlifedate = DateTime.MaxValue;//在架寿命
            DateTime expiryDate;//保质期
            int onlinelife = 0;//在架寿命
            DynamicObject ennty;//表体
            DynamicObjectCollection ennties;//表体
            DynamicObject material;//物料
            DynamicObjectCollection materialStock;//物料库存属性
            string unit;//单位
            var field = validateContext.BusinessInfo.GetBillNoField();//单据编号字段
            // Set by the parameter switch for each entity before any error is built, so one
            // entity's level does not carry into another's.
            ErrorLevel level = ErrorLevel.Error;//错误级别
            string fbillno = string.Empty;
            //检查是否启用在架寿命控制
            for (int m = 0; m < dataEntities.Length; m++)
            {
                ennty = dataEntities[m].DataEntity;//表头
                // Reads DateCheck for the bill's organisation, whose id comes from the field named
                // by FOrganizationId.
                var paras = CommonService.GetSystemProfile(ctx, Convert.ToInt64(ennty[FOrganizationId]), "PUR_SystemParameter", "DateCheck", null);
                short systemprarm = 0;
                // When the parameter is absent, the check runs at warning level, as if DateCheck
                // were 2.
                if (paras == null)
                {
                    systemprarm = (short)2;
                }
                else
                {
                    systemprarm = Convert.ToInt16(paras);
                }
                short val = systemprarm;
                // A value of 0, or any value other than 1 or 2, skips the whole entity through
                // continue; 1 reports errors and 2 reports warnings. The inner break statements
                // only leave the switch, so 1 and 2 go on to the entry checks.
                switch (val)
                {
                    case 0:
                        {
                            continue;
                        }
                    case 1:
                        {
                            {
                                level = ErrorLevel.Error;
                                break;
                            }
                        }
                    case 2:
                        {
                            {
                                level = ErrorLevel.Warning;
                                break;
                            }
                        }
                    default:
                        {
                            {
                                continue;
                            }
                        }
                }
                // The bill number is only carried into the error info; it is empty when the field
                // is null.
                fbillno = ennty[field.DynamicProperty] == null ? string.Empty : ennty[field.DynamicProperty].ToString();
                // Only the date part of the bill date is compared, and the value is parsed back
                // from its ToString text.
                date = System.DateTime.Parse(ennty[FDate].ToString()).Date;//单据日期
                //分录
                ennties = ennty[FEntys] as DynamicObjectCollection;
                for (int i = 0; i < ennties.Count; i++)
                {
                    material = ennties[i][FMaterial] as DynamicObject;//物料
                    if (material != null)
                    {
                        materialStock = material["MaterialStock"] as DynamicObjectCollection;
                        // An entry is checked only when its material has a stock row with
                        // IsKFPeriod true and the entry has an expiry date; any other entry is
                        // passed over. Only the first stock row is read.
                        if (materialStock.Count != 0 && Convert.ToBoolean(materialStock[0]["IsKFPeriod"]) && ennties[i][FExpiryDate] != null)
                        {
                            expiryDate = System.DateTime.Parse(ennties[i][FExpiryDate].ToString());//保质期
                            if (materialStock[0]["ExpUnit"] != null)
                            {
                                unit = materialStock[0]["ExpUnit"].ToString();//单位
                                if (materialStock[0]["OnlineLife"] != null) // 用到的下面的在架寿命值
                                {
                                    // Negated so the Add calls below move back from the expiry
                                    // date; with OnlineLife 10 and unit D, the cutoff is ten days
                                    // before expiry.
                                    onlinelife = -Convert.ToInt32(materialStock[0]["OnlineLife"]);
                                    // A unit other than Y, M or D leaves onlifedate as it was
                                    // before this entry.
                                    switch (unit)
                                    {
                                        case "Y":
                                            {
                                                onlifedate = expiryDate.AddYears(onlinelife);
                                                break;
                                            }
                                        case "M":
                                            {
                                                onlifedate = expiryDate.AddMonths(onlinelife);
                                                break;
                                            }
                                        case "D":
                                            {
                                                onlifedate = expiryDate.AddDays(onlinelife);
                                                break;
                                            }
                                    }
                                    // Only a bill date strictly after the cutoff fails: with
                                    // expiry on day 100 and a 10-day shelf life, the cutoff is day
                                    // 90, so a bill on day 90 passes and one on day 91 fails.
                                    if (date.CompareTo(onlifedate) > 0)
                                    {
                                        // The error is keyed by the entry's Id and its row is the
                                        // FSEQ value. The message template is loaded by resource
                                        // id, with FSEQ filled in.
                                        ValidationErrorInfo error = new ValidationErrorInfo(field.Key, ennties[i]["Id"].ToString(), dataEntities[m].DataEntityIndex, Convert.ToInt32(ennties[i][FSEQ]), "RECEIVE001", string.Format(ResManager.LoadKDString("单据保存失败：第{0}分录到货超出在架寿命期。", "005133030001084"), ennties[i][FSEQ]), fbillno, level);
                                        validateContext.AddError(ennties[i], error);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
