/*
 * After a save of refund apply bills, writes payment changes back to T_SCMS_ApplyGoolsPayment,
 * adding only the part of each amount not yet written back.
 */
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;

namespace IxbeNo.DE.App.SCM.ServicePlugIn.RefundApply
{
    /// <summary>
    /// 退料申请单保存反写门店要货申请单支付明细服务插件
    /// </summary>
    [Description("退料申请单保存反写门店要货申请单支付明细服务插件")]
    public class Save : AbstractOperationServicePlugIn
    {
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            var ids=e.DataEntitys.Select(p=>p["Id"].ToString()).ToList();
            // For each key group, the MERGE adds FPaymentAmount minus FPAYMENTAMOUNTOLD, and the
            // UPDATE then sets the old amount to the current one, so the statements must run in
            // this order. Example: saving 100 with old 0 adds 100; editing to 80 adds -20; saving
            // again unchanged adds nothing, because the filter skips equal amounts.
            string sql = $@"/*dialect*/MERGE INTO T_SCMS_ApplyGoolsPayment TS
                USING (SELECT FSrcBillId,FReceiptOrgId,FSettleTypeId,FReceiptAccountId,SUM(FPaymentAmount - FPAYMENTAMOUNTOLD) Amount 
                FROM T_SCMS_RefundApplyPayment
                Where Fid in ({string.Join(",", ids)}) and FPaymentAmount <> FPAYMENTAMOUNTOLD
                GROUP BY FSrcBillId,FReceiptOrgId,FSettleTypeId,FReceiptAccountId) PA
                ON(PA.FSrcBillId = TS.FID AND PA.FReceiptOrgId = TS.FReceiptOrgId AND PA.FSettleTypeId = TS.FSettleTypeId AND PA.FReceiptAccountId = TS.FReceiptAccountId)
                WHEN MATCHED
                THEN UPDATE SET TS.FRefundJoinAmount = TS.FRefundJoinAmount + PA.Amount ; 
                ---记录已反写金额
                UPDATE T_SCMS_RefundApplyPayment SET FPAYMENTAMOUNTOLD = FPAYMENTAMOUNT Where Fid in ({string.Join(",", ids)});";
            DBUtils.Execute(this.Context, sql);
        }
    }
}
