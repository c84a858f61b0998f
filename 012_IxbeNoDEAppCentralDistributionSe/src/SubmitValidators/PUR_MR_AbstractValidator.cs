/*
 * Checks the entry rows of a PUR_MR bill and flags any row whose real quantity is non-zero while
 * its amount is zero, unless the finance row or the row's give-away flag exempts it. For each bill
 * it reads two settings for the stock organisation through ICommonService. One setting must name
 * this form for the check to run, and the other switches the check off or sets how severe each
 * finding is. Findings are added to the validation context rather than thrown, so every offending
 * row of every bill is listed.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Contracts;
using System;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.SubmitValidators
{
    public class PUR_MR_AbstractValidator : AbstractValidator
    {
        public override void Validate(Kingdee.BOS.Core.ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (var obj in dataEntities)
            {
                ICommonService CommonService = ServiceFactory.GetLocalService<ICommonService>();
                long orgId = 0;
                orgId = (long)obj.DataEntity["StockOrgId_Id"];
                // The setting is compared as text, and the check only runs when that text contains
                // the form key, so one setting can switch on several forms.
                string showClosedItem = CommonService.GetSystemProfile(base.Context, orgId, "DE_SCMS_SystemParameter", "FIsShowIfAmount0", false).ToString();
                string validateControl = CommonService.GetSystemProfile(base.Context, orgId, "DE_SCMS_SystemParameter", "FCDValidateControl", 1).ToString();

                // A control value of "2" skips this bill, "4" makes findings errors, and any other
                // value keeps them as warnings.
                if (validateControl == "2")
                    continue;

                ErrorLevel errorLevel = ErrorLevel.Warning;
                if (validateControl == "4")
                {
                    errorLevel = ErrorLevel.Error;
                }

                if (showClosedItem.Contains("PUR_MR"))
                {
                    DynamicObjectCollection entrys = (DynamicObjectCollection)obj["PUR_MRBENTRY"];
                    var billFIN = obj["PUR_MRBFIN"] as DynamicObjectCollection;
                    decimal qty = 0;
                    decimal amount = 0;
                    foreach (DynamicObject entry in entrys)
                    {
                        // The exemption comes from the first finance row, so it is the same for
                        // every entry row, and the bill must have at least one finance row.
                        bool isGenforIOS = (bool)billFIN[0]["ISGENFORIOS"];
                        bool isGiveAway = (bool)entry["GiveAway"];
                        qty = Convert.ToDecimal(entry["RMREALQTY"]);
                        amount = Convert.ToDecimal(entry["Amount"]);
                        // Math.Abs makes negative quantities count too: quantity -3 with amount 0
                        // is reported when neither flag is set, while a quantity of 0 never is.
                        if (Math.Abs(qty) != 0 && Math.Abs(amount) == 0 && !isGenforIOS && !isGiveAway)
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
