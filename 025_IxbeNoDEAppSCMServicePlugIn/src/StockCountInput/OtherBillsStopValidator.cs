/*
 * Stops a stock count sheet from saving when a bill it expects for its book date does not exist.
 * For each entity, the inherited GetCheckBill is asked for bills that match the entity's stock org
 * and backup date, using the argument "3". ExistBill then checks each returned entry. Every entry
 * that fails the check turns into an error, so the save is refused.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.ServiceHelper;
using System;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.SCM.App.Core;
using IxbeNo.Core.SCM.SAL;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.App.SCM.ServicePlugIn.StockCountInput
{
    public class OtherBillsStopValidator : OtherBillsValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (ExtendedDataEntity dataEntity in dataEntities)
            {
                // Convert.ToDateTime yields DateTime.MinValue for a null field, so an entity
                // without a backup date is still checked, against that minimum date.
                DateTime backDate = Convert.ToDateTime(dataEntity["BackUpDate"]);
                // Each entity supplies its own org and book date.
                var matchedBills = GetCheckBill(Convert.ToInt64(dataEntity["StockOrgId_id"]), backDate, "3");
                // A null or empty result means there is nothing to check, and the entity passes
                // with no error.
                if (matchedBills != null && matchedBills.Count > 0)
                {
                    foreach (var item in matchedBills)
                    {
                        // Each entry's Key is the bill name shown in the message, and its Value is
                        // what ExistBill tests.
                        if (!ExistBill(ctx, item.Value))
                        {
                            // One error is added for each missing bill, and every error is attached to
                            // the entity being checked.
                            ValidationErrorInfo error = new ValidationErrorInfo("",
                                           dataEntity["Id"].ToString(),
                                           dataEntity.DataEntityIndex,
                                           0,
                                           "STKACCOUNT005", string.Format("账存日期为【{0}】的{1}不存在，不允许保存！",backDate.ToShortDateString(),item.Key),
                                           "单据是否生成",
                                           ErrorLevel.Error);
                            // Errors raised at ErrorLevel.Error block the operation for this
                            // entity.
                            validateContext.AddError(dataEntity, error);
                        }
                    }
                }
            }
        }
    }
}
