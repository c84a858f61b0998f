/*
 * Flags purchase order entry rows whose quantity is non-zero while the amount is zero, and skips
 * give-away rows. For each bill it reads two settings for the purchase organisation through
 * ICommonService. One setting must name this form for the check to run, and the other switches the
 * check off or sets the level of each finding. Findings go to the validation context, so every
 * offending row is listed.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Contracts;
using System;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.SubmitValidators
{
    public class PUR_PurchaseOrder_AbstractValidator : AbstractValidator
    {
        public override void Validate(Kingdee.BOS.Core.ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (var obj in dataEntities)
            {
                ICommonService CommonService = ServiceFactory.GetLocalService<ICommonService>();
                long orgId = 0;
                // The purchase organisation decides which settings apply to this bill.
                orgId = (long)obj.DataEntity["PurchaseOrgId_Id"];
                string showClosedItem = CommonService.GetSystemProfile(base.Context, orgId, "DE_SCMS_SystemParameter", "FIsShowIfAmount0", false).ToString();
                string validateControl = CommonService.GetSystemProfile(base.Context, orgId, "DE_SCMS_SystemParameter", "FCDValidateControl", 1).ToString();

                // Value "2" skips this bill, "4" makes findings errors, and any other value keeps
                // them as warnings.
                if (validateControl == "2")
                    continue;

                ErrorLevel errorLevel = ErrorLevel.Warning;
                if (validateControl == "4")
                {
                    errorLevel = ErrorLevel.Error;
                }

                // The check only runs when the setting's text contains this form key.
                if (showClosedItem.Contains("PUR_PurchaseOrder"))
                {
                    DynamicObjectCollection entrys = (DynamicObjectCollection)obj["POOrderEntry"];
                    decimal qty = 0;
                    decimal amount = 0;
                    foreach (DynamicObject entry in entrys)
                    {
                        bool isGiveAway = (bool)entry["GiveAway"];
                        qty = Convert.ToDecimal(entry["Qty"]);
                        amount = Convert.ToDecimal(entry["Amount"]);
                        // Only give-away rows are exempt here: quantity 10 with amount 0 is
                        // reported, and so is quantity -2, while quantity 0 never is.
                        if (Math.Abs(qty) != 0 && Math.Abs(amount) == 0 && !isGiveAway)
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
