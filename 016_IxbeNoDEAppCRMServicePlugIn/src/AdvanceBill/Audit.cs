/*
 * During audit, queues two statements per advance bill from the agreement service: one built from
 * the bill's agreement id and advance total, one from the agreement id alone. All of them run in
 * one batch at the end of the operation transaction. OnPreparePropertys loads the agreement and
 * advance-total fields so they are present on each entity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.AdvanceBill
{
    /// <summary>
    /// 预收单服务器端插件——审核
    /// </summary>
    [Description("预收单服务器端插件——审核")]
    public class Audit : AbstractOperationServicePlugIn
    {
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);

            List<SqlObject> updates = new List<SqlObject>();

            foreach (var data in e.DataEntitys)
            {
                var FAgreeId = Convert.ToInt32((data["FAgreeId"] as DynamicObject)["Id"]);
                var AdvAmountSum = Convert.ToDecimal(data["AdvAmountSum"]);
                var updateAgreement = ServiceFactory.GetService<IAdvanceBillService>(this.Context).AdvanceToAgreementSqlObject(FAgreeId, AdvAmountSum);
                updates.Add(updateAgreement);
                var updateAgreementState = ServiceFactory.GetService<IAdvanceBillService>(this.Context).AgreementSqlObject(FAgreeId);
                updates.Add(updateAgreementState);
            }
            // A single batch call runs the statements in the order queued, two per bill.
            DBUtils.ExecuteBatch(this.Context, updates);
        }
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
            e.FieldKeys.Add("FAgreeId");
            e.FieldKeys.Add("FAdvAmountSum");
        }
    }
}
