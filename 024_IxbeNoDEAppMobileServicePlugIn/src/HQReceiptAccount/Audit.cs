/*
 * Registers a validator for head-office receipt account audits. The validator rejects an entry
 * whose organization matches an FItemOrgId row returned by
 * HQReceiptAccountServiceHelper.GetSamePayWayOrgId for the bill's settlement type.
 * OnPreparePropertys loads FSettleTypeId and FItemOrgId so the validator can read them.
 */
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Validation;
using IxbeNo.DE.Mobile.ServiceHelper;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.HQReceiptAccount
{
    /// <summary>
    /// 总部收款账户审核插件
    /// </summary>
    [Description("总部收款账户审核插件")]
    public class Audit: AbstractOperationServicePlugIn
    {
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Without these keys the settlement type and entry organizations would not be loaded
            // for the validator.
            e.FieldKeys.Add("FSettleTypeId");
            e.FieldKeys.Add("FItemOrgId");
        }

        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            e.Validators.Add(new OrgValidator());
        }
    }

    public class OrgValidator : AbstractValidator
    {
        public override string EntityKey
        {
            get
            {
                // Validation runs once per bill head.
                return "FBillHead";
            }
        }

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            // With several bills, the message leads with the bill number ({1}) so errors can be
            // told apart; with one bill only the entry number shows. Entry numbers print 1-based,
            // so the first entry prints as 1.
            string keyFieldName = "{1}  第{0}分录：门店在相同充值方式下的其他账户中已经存在";
            if (dataEntities.Length <= 1) keyFieldName = "第{0}分录：门店在相同充值方式下的其他账户中已经存在";
            foreach (var extDataEntity in dataEntities)
            {
                var dy = extDataEntity.DataEntity;
                var settleTypeId = Convert.ToInt32(dy["SettleTypeId_Id"]);
                // Queried once per bill, then reused for all of its entries.
                var dysOrgId     = HQReceiptAccountServiceHelper.GetSamePayWayOrgId(ctx, settleTypeId);
                var entrys       = dy["FEntity"] as DynamicObjectCollection;
                for (var index = 0; index < entrys.Count; index++)
                {
                    for (var orgIndex = 0; orgIndex < dysOrgId.Count; orgIndex++)
                    {
                        // Both ids are compared as Int64. On the first match, break stops the scan
                        // of the rows, so each entry gets at most one error.
                        if (Convert.ToInt64(entrys[index]["FItemOrgId_Id"]) == Convert.ToInt64(dysOrgId[orgIndex]["FItemOrgId"]))
                        {
                            // The error points at field FItemOrgId on this bill and entry index,
                            // with code "E1" and level SYS.
                            validateContext.AddError(dy,
                                                     new ValidationErrorInfo("FItemOrgId",
                                                                             Convert.ToString(dy["Id"]),
                                                                             extDataEntity.DataEntityIndex,
                                                                             index,
                                                                             "E1",
                                                                             string.Format(keyFieldName,
                                                                                           index + 1, dy["Number"]), "门店已存在",
                                                                             ErrorLevel.SYS));
                            break;
                        }
                    }
                }
            }
        }
    }
}
