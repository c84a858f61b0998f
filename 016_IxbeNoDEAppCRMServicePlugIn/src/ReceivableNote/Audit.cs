/*
 * When a receivable note is audited, its received amounts are added to the linked agreement inside
 * the operation transaction. OnPreparePropertys requests the agreement, total, customer and
 * per-row amount fields so they are loaded on each entity. EndOperationTransaction then builds one
 * agreement-level SQL statement per note and one agreement-item statement per entry row, and runs
 * them all in a single batch. UnAudit passes the same amounts negated.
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
    /// 应收账款通知单审核操作插件
    /// </summary>
    [Description("应收账款通知单单据审核操作时插件")]
    public class Audit: AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 结束操作事务处理
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);

            // Statements from every note are collected here so that a single batch call runs them
            // all at the end.
            List<SqlObject> sqlList=new List<SqlObject>();

            foreach (var item in e.DataEntitys)
            {
                long agreementId = Convert.ToInt32((item["FAgreeId"] as DynamicObject)["Id"]);//协议Id
                long clientId = Convert.ToInt32(0);
                decimal sumReceivedAmt = Convert.ToDecimal(item["SumReceivedAmt"]);//单据汇总回款金额
                // The note's total is passed with its sign unchanged. For a total of 500, the
                // agreement statement is built with 500, and UnAudit later builds it with -500.
                SqlObject sql = ServiceFactory.GetService<IAgreeManageService>(this.Context).GetAgreementSqlObject(agreementId, 0, sumReceivedAmt);
                sqlList.Add(sql);
                DynamicObjectCollection collection = item["CRM_RECEIVABLENOTEENTRY"] as DynamicObjectCollection;//应收账款通知单对应客户应收账款汇总金额
                foreach (var itemE in collection)
                {
                    clientId = Convert.ToInt32((itemE["RecGuestID"] as DynamicObject)["Id"]);//收款客户ID
                    // Each entry row yields its own statement keyed by agreement and receiving
                    // customer, so two rows for the same customer produce two separate statements.
                    SqlObject sqlAE = ServiceFactory.GetService<IAgreeManageService>(this.Context).GetAgreementItemSqlObject(agreementId, clientId, 0, Convert.ToDecimal(itemE["ReceivedAmount"]));
                    sqlList.Add(sqlAE);
                }
            }

            DBUtils.ExecuteBatch(this.Context,sqlList);

        }


        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);

            e.FieldKeys.Add("FSumReceivedAmt");
            e.FieldKeys.Add("FRecGuestID");
            e.FieldKeys.Add("FAgreeId");
            e.FieldKeys.Add("FReceivedAmount");
        }
    }
}
