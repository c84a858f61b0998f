/*
 * Flags STK_InStock entry rows whose real quantity is non-zero while the amount is zero, unless
 * the first finance row's ISGENFORIOS flag or the row's give-away flag exempts it. For each bill
 * it reads two settings for the stock organisation through ICommonService. One setting must list
 * this form for the check to run, and the other skips the check or picks warning or error. Each
 * offending row is added to the validation context.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using System;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.SubmitValidators
{
    public class STK_InStock_AbstractValidator : AbstractValidator
    {
        public override void Validate(Kingdee.BOS.Core.ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (var obj in dataEntities)
            {
                ICommonService CommonService = ServiceFactory.GetLocalService<ICommonService>();
                long orgId = 0;
                // The stock organisation decides which settings apply to this bill.
                orgId = (long)obj.DataEntity["StockOrgId_Id"];
                string showClosedItem = CommonService.GetSystemProfile(base.Context, orgId, "DE_SCMS_SystemParameter", "FIsShowIfAmount0", false).ToString();
                string validateControl = CommonService.GetSystemProfile(base.Context, orgId, "DE_SCMS_SystemParameter", "FCDValidateControl", 1).ToString();

                // "2" skips the bill, "4" raises errors, and any other value raises warnings.
                if (validateControl == "2")
                    continue;

                ErrorLevel errorLevel = ErrorLevel.Warning;
                if (validateControl == "4")
                {
                    errorLevel = ErrorLevel.Error;
                }

                // The setting's text must contain this form key, so one setting can switch on
                // several forms.
                if (showClosedItem.Contains("STK_InStock"))
                {
                    DynamicObjectCollection entrys = (DynamicObjectCollection)obj["InStockEntry"];
                    var billFIN = obj["InStockFin"] as DynamicObjectCollection;
                    decimal realQty = 0;
                    decimal amount = 0;
                    foreach (DynamicObject entry in entrys)
                    {
                        // The flag is read from the first InStockFin row on every pass, so it
                        // either exempts all rows of the bill or none, and the bill needs at least
                        // one finance row.
                        bool isGenforIOS = (bool)billFIN[0]["ISGENFORIOS"];
                        bool isGiveAway = (bool)entry["GiveAway"];
                        realQty = Convert.ToDecimal(entry["RealQty"]);
                        amount = Convert.ToDecimal(entry["Amount"]);
                        // For example, real quantity 4 with amount 0 and both flags false is
                        // reported, and so is real quantity -4, while a real quantity of 0 is
                        // never reported.
                        if (Math.Abs(realQty) != 0 && Math.Abs(amount) == 0 && !isGenforIOS && !isGiveAway)
                        {
                            validateContext.AddError(obj.DataEntity,
                            new ValidationErrorInfo(
                                "",
                                obj.DataEntity["Id"].ToString(),
                                obj.DataEntityIndex,
                                0,
                                "001",
                                "单据编号为" + obj["BillNO"] + ",第" + entry["Seq"] + "行数量不为0,金额为0！",
                                "提交时检验",
                                errorLevel));
                        }
                    }
                }
            }
        }
    }
}
