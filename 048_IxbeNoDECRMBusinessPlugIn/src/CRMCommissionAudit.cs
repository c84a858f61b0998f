/*
 * When commission withdrawal records are audited, moves each withdrawal amount in T_CRM_Agent from
 * the not-yet-withdrawn column to the withdrawn column. OnPreparePropertys registers the
 * withdrawer and amount fields so they are loaded for EndOperationTransaction, which then runs one
 * update per entity.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("分佣流水审核服务插件")]
    public class CRMCommissionAudit : AbstractOperationServicePlugIn
    {
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // These keys make the two fields available on the entities read in
            // EndOperationTransaction.
            e.FieldKeys.Add("FWithdrawMan");
            e.FieldKeys.Add("FWithdrawAmt");
            base.OnPreparePropertys(e);
        }
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            // Every entity is read, so a batch audit updates the balance for each withdrawal.
            foreach (var entity in e.DataEntitys)
            {
            int withdrawMan = Convert.ToInt32(entity["WithdrawMan_Id"]);
            decimal withdrawAmt = Convert.ToDecimal(entity["WithdrawAmt"]);
            // Rows with no withdrawer or a non-positive amount are skipped. For example, amount
            // 100 for guest 5 adds 100 to FCOMMISSIONGET and subtracts 100 from FCOMMISSIONNOTGET
            // where FGUESTID=5.
            if (withdrawMan > 0 && withdrawAmt > 0)
            {
                string sql = string.Format(@"/*dialect*/update T_CRM_Agent set FCOMMISSIONGET=FCOMMISSIONGET+{0},FCOMMISSIONNOTGET=FCOMMISSIONNOTGET-{0} where FGUESTID={1}", withdrawAmt, withdrawMan);
                DBUtils.Execute(Context, sql);
            }
            }
        }
    }
}
