/*
 * Reverses what Audit does when a receivable note is unaudited. For each note it builds the same
 * agreement and agreement-item SQL statements through the agreement manage service, but with every
 * amount negated, and runs them in one batch inside the operation transaction. OnPreparePropertys
 * loads the agreement, total, customer and per-row amount fields that EndOperationTransaction
 * reads. An audit followed by an unaudit of the same unchanged note therefore passes opposite
 * amounts, such as 500 and -500.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.ReceivableNote
{
    /// <summary>
    /// 应收账款通知单反审核操作插件
    /// </summary>
    [Description("应收账款通知单单据反审核操作时插件")]
    public class UnAudit: AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 结束操作事务处理
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);

            List<SqlObject> sqlList=new List<SqlObject>();

            foreach (var item in e.DataEntitys)
            {
                long agreementId = Convert.ToInt32((item["FAgreeId"] as DynamicObject)["Id"]);//协议Id
                long clientId = Convert.ToInt32(0);
                // Subtracting from zero flips the sign, so a total of 500 is sent as -500 and a
                // total of -20 as 20.
                decimal sumReceivedAmt = (0- Convert.ToDecimal(item["SumReceivedAmt"]));//单据汇总回款金额
                SqlObject sql = ServiceFactory.GetService<IAgreeManageService>(this.Context).GetAgreementSqlObject(agreementId, 0, sumReceivedAmt);
                sqlList.Add(sql);
                DynamicObjectCollection collection = item["CRM_RECEIVABLENOTEENTRY"] as DynamicObjectCollection;//应收账款通知单对应客户应收账款汇总金额
                foreach (var itemE in collection)
                {
                    clientId = Convert.ToInt32((itemE["RecGuestID"] as DynamicObject)["Id"]);//收款客户ID
                    // Each customer row's amount is negated the same way, with one statement per
                    // row.
                    SqlObject sqlAE = ServiceFactory.GetService<IAgreeManageService>(this.Context).GetAgreementItemSqlObject(agreementId, clientId, 0, (0- Convert.ToDecimal(itemE["ReceivedAmount"])));
                    sqlList.Add(sqlAE);
                }
            }

            DBUtils.ExecuteBatch(this.Context,sqlList);
        }

        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);

            // These keys are requested so the fields read in EndOperationTransaction are present
            // on the loaded entities.
            e.FieldKeys.Add("FSumReceivedAmt");
            e.FieldKeys.Add("FRecGuestID");
            e.FieldKeys.Add("FAgreeId");
            e.FieldKeys.Add("FReceivedAmount");
        }
    }
}
