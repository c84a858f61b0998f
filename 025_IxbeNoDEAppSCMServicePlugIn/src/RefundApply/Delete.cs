/*
 * Subtracts the payment amounts of refund apply bills being deleted from the refund-joined amounts
 * on matching T_SCMS_ApplyGoolsPayment rows. OnPreparePropertys loads the five payment fields.
 * EndOperationTransaction then builds one SQL batch: a CTE sums the loaded payment entries per
 * source bill, receipt org, settle type and receipt account, and a MERGE lowers FRefundJoinAmount
 * by each sum.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.SCM.ServicePlugIn.RefundApply
{
    /// <summary>
    /// 退料申请单删除反写门店要货申请单支付明细服务插件
    /// </summary>
    [Description("退料申请单删除反写门店要货申请单支付明细服务插件")]
    public class Delete : AbstractOperationServicePlugIn
    {
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // These keys load the payment entry values onto the entities that
            // EndOperationTransaction reads.
            e.FieldKeys.Add("FSrcBillId");
            e.FieldKeys.Add("FReceiptOrgId");
            e.FieldKeys.Add("FSettleTypeId");
            e.FieldKeys.Add("FReceiptAccountId");
            e.FieldKeys.Add("FPaymentAmount");
        }

        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            var dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            dbService.CreateTemporaryTableName(this.Context);
            StringBuilder sql = new StringBuilder();
            // The all-zero seed row keeps the UNION ALL list valid when there are no entries. It
            // adds 0 to any group it falls into, so it never changes an amount.
            sql.AppendLine(@"/*dialect*/ With PA AS ( 
            SELECT FSrcBillId,FReceiptOrgId,FSettleTypeId,FReceiptAccountId,SUM(FPaymentAmount) Amount
            FROM (SELECT 0 FSrcBillId,0 FReceiptOrgId,0 FSettleTypeId,0 FReceiptAccountId,0 FPaymentAmount");
            foreach (DynamicObject dataEntity in e.DataEntitys)
            {
                var entrys = dataEntity["PaymentEntity"] as DynamicObjectCollection;
                foreach (var entry in entrys)
                {
                    // Entry values are written into the SQL as literals. Example: two entries for
                    // source bill 1001 with the same org, settle type and account, paying 50 and
                    // 20, collapse into one group of 70, and the matching row's FRefundJoinAmount
                    // drops by 70.
                    sql.AppendLine($" UNION ALL SELECT {entry["SrcBillId"]},{entry["ReceiptOrgId_Id"]},{entry["SettleTypeId_Id"]},{entry["ReceiptAccountId_Id"]},{entry["PaymentAmount"]}");
                }
            }
            sql.AppendLine(" ) ST GROUP BY FSrcBillId,FReceiptOrgId,FSettleTypeId,FReceiptAccountId) ");
            var ids = e.DataEntitys.Select(p => p["Id"].ToString()).ToList();

            // Rows match only on all four keys. A group with no matching payment row is ignored,
            // since there is no WHEN NOT MATCHED branch.
            sql.AppendFormat(@"MERGE INTO T_SCMS_ApplyGoolsPayment TS
                USING PA
                ON(PA.FSrcBillId = TS.FID AND PA.FReceiptOrgId = TS.FReceiptOrgId AND PA.FSettleTypeId = TS.FSettleTypeId AND PA.FReceiptAccountId = TS.FReceiptAccountId)
                WHEN MATCHED
                THEN UPDATE SET TS.FRefundJoinAmount = TS.FRefundJoinAmount - PA.Amount ;");
            DBUtils.Execute(this.Context, sql.ToString());
        }
    }
}
