/*
 * Warns about missing bills and asks the user whether to keep saving, instead of blocking. The
 * missing-bill checks from every entity go into one K3 displayer model: GetCheckBill is called
 * with "2", and a message is added for each entry that ExistBill rejects. If any message exists
 * and Option does not yet carry this validator's flag, the flag is set and a
 * KDInteractionException opens the confirmation form. When Option already has the flag, the method
 * returns quietly, so the question is asked only once.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Interaction;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.SCM.App.Core;
using System;

namespace IxbeNo.DE.App.SCM.ServicePlugIn.StockCountInput
{
    public class OtherBillsWarnValidator : OtherBillsValidator
    {
        /// <summary>
        /// Must be assigned before Validate runs. It is read only when at least one message was
        /// collected, because the &amp;&amp; stops before Option when Messages is empty.
        /// </summary>
        public OperateOption Option { get; set; }
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            string title = "单据信息";
            var model = K3DisplayerModel.Create(ctx, title);
            // The title names the first entity's book date; a missing bill of another sheet
            // whose book date differs carries its own date.
            DateTime firstDate = Convert.ToDateTime(dataEntities[0]["BackUpDate"]);
            model.Option.SetVariableValue("_FormTitle_", string.Format(@"账存日期为【{0}】的如下单据不存在，是否继续保存？", firstDate.ToShortDateString()));
            model.OKButton.Caption = new LocaleValue("是",ctx.UserLocale.LCID);
            model.CancelButton.Caption = new LocaleValue("否", ctx.UserLocale.LCID);
            foreach (ExtendedDataEntity dataEntity in dataEntities)
            {
                DateTime backDate = Convert.ToDateTime(dataEntity["BackUpDate"]);
                var matchedBills = GetCheckBill(Convert.ToInt64(dataEntity["StockOrgId_id"]), backDate,"2");
                // Only a null result skips the entity. An empty result simply adds nothing.
                if (matchedBills == null)
                {
                    continue;
                }
                foreach (var item in matchedBills)
                {
                    if (!ExistBill(ctx, item.Value))
                    {
                        // Messages are added per entity, so the same bill missing on two sheets
                        // with the same date appears twice.
                        model.AddMessage(backDate == firstDate ? string.Format(@"{0}", item.Key) : string.Format(@"【{0}】{1}", backDate.ToShortDateString(), item.Key));
                    }
                }
            }
            // Both conditions must hold to interrupt. With no messages, or with the flag already
            // set, validation ends with no error.
            if (model.Messages.Length > 0 && !Option.HasInteractionFlag(nameof(OtherBillsWarnValidator)))
            {
                KDInteractionException exception = new KDInteractionException(nameof(OtherBillsWarnValidator));

                exception.InteractionContext.InteractionFormId = "BOS_K3Displayer";
                exception.InteractionContext.K3DisplayerModel = model;
                // The flag is stored before throwing, so when the operation reruns with the same
                // Option, the check at the top of this block lets it through.
                Option.AddInteractionFlag(nameof(OtherBillsWarnValidator));

                throw exception;
            }
        }
    }
}
