/*
 * At audit time, writes the quantities of the audited operation reports back to the procedure task
 * tables inside the operation transaction. Each report entry row adds its finish quantity to the
 * output row named by its detail id. The same quantities are also summed in memory per task entry.
 * A task entry whose every output row reaches its plan quantity, counting both stored and
 * in-memory quantities, gets its status set. All statements are collected and run together after
 * the loops, so the reads made during the loops see the quantities from before this audit.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn.ProcWorkShop
{
    [Description("工序汇报审核服务插件-回写"), HotUpdate]
    public class ProceRptAuditCallBack : AbstractOperationServicePlugIn
    {
        private const string OPT_RPT_ENTRY = "OptRptEntry";

        /// <summary>
        /// These fields must be loaded so that the entry rows carry ProceTaskOpDetailID,
        /// ProceTaskInfoEntryID and FinishQty, which BeginOperationTransaction reads.
        /// </summary>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FProceTaskOpDetailID");
            e.FieldKeys.Add("FProceTaskInfoEntryID");
            e.FieldKeys.Add("FFinishQty");
            base.OnPreparePropertys(e);
        }
        public override void BeginOperationTransaction(
            BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);

            var eleArray = e.DataEntitys;
            if (eleArray.Length == 0) return;
            var sqlList = new List<string>();
            var sql = new StringBuilder();
            // Maps task entry id to (detail id to quantity reported in this batch). It is
            // shared by all documents of the batch.
            var detailId2Qty = new Dictionary<long, Dictionary<long, decimal>>();
            foreach (DynamicObject eleDy in eleArray)
            {
                var optRptEntry = eleDy[OPT_RPT_ENTRY] as DynamicObjectCollection;
                foreach (DynamicObject EleEntry in optRptEntry)
                {
                    //更新明细行
                    var detailId = (long)EleEntry["ProceTaskOpDetailID"];
                    //完工数量
                    var finishQty = (decimal)EleEntry["FinishQty"];
                    sql.Clear();
                    // Each entry row becomes its own additive statement. For example, two rows
                    // with quantities 2 and 5 for one detail whose stored quantity is 3 leave it
                    // at 10.
                    sql.AppendLine(string.Format(@"UPDATE T_CK_ProceTaskOutput SET FFinishQty=FFinishQty+{0} WHERE FDetailID={1}", finishQty,detailId));
                    sqlList.Add(sql.ToString());


                    //记录每个工序明细的完成数量
                    var entryId = (long)EleEntry["ProceTaskInfoEntryID"];
                    // A missing detail reads as 0 in TryGetValue. Example: rows (entry 7, detail
                    // 1, qty 2) and (entry 7, detail 1, qty 5) give {7: {1: 7}}, and a second
                    // detail under entry 7 adds a new key to the inner map.
                    if (detailId2Qty.ContainsKey(entryId))
                    {
                        var detailId2QtyInfo=detailId2Qty[entryId];
                        // Quantities for the same detail id under one task entry are summed.
                        decimal prevQty;
                        detailId2QtyInfo.TryGetValue(detailId, out prevQty);
                        detailId2QtyInfo[detailId] = prevQty + finishQty;
                        detailId2Qty[entryId]=detailId2QtyInfo;
                    }
                    else
                    {
                        detailId2Qty.Add(entryId,new Dictionary<long, decimal>
                            {
                                {detailId, finishQty}
                            });
                    }
                }
               
                // This loop sits inside the document loop, so after each document every task entry
                // gathered so far is checked again, and an entry can get the status statement more
                // than once.
                foreach (var eleItem in detailId2Qty)
                {
                    var isFinish = true;
                    //工序任务单Id
                    var taskInfoEntryId = eleItem.Key;
                    //该工序下的各个物料已经完成的数量
                    var eleDetailId2Qty = eleItem.Value;
                    // Reads the stored quantities before the batch runs, so the batch's
                    // quantities are added in memory instead.
                    var taskOutput = GetTaskOutputByEntryId((long)taskInfoEntryId);
                    foreach (var eleRow in taskOutput)
                    {
                        var tempDetailId = (long)eleRow["FDETAILID"];
                        var tempPlanQty = (decimal)eleRow["FPLANQTY"];
                        var tempFinishQty = (decimal)eleRow["FFINISHQTY"];
                        decimal tempNowFinishQty;
                        // Outputs not in this batch count as 0 here.
                        eleDetailId2Qty.TryGetValue(tempDetailId, out tempNowFinishQty);
                        // Example: plan 10, stored 4 and this batch 6 give 10, which is not below
                        // plan, so this output counts as done. Any output that is still short
                        // stops the check. A task entry with no output rows stays marked as
                        // finished.
                        if (tempPlanQty>tempFinishQty+tempNowFinishQty)
                        {
                            isFinish = false;
                            break;
                        }
                    }
                    if (isFinish)
                    {
                        sql.Clear();
                        sql.AppendLine(string.Format(@"UPDATE T_CK_ProceTaskInfo SET FTASKSTATUS='2' WHERE FENTRYID={0}",taskInfoEntryId));
                        sqlList.Add(sql.ToString());
                    }
                }
            }
            // sql is only cleared right before text is appended, so a non-empty buffer means at
            // least one statement was queued.
            if (sql.Length>0)
            {
                // The batch size equals the statement count, so all queued statements go in one
                // batch.
                DBUtils.ExecuteBatch(Context,sqlList,sqlList.Count);
            }
        }


        /// <summary>
        /// Returns every column of the output rows of one task entry, read straight from the table.
        /// </summary>
        public DynamicObjectCollection GetTaskOutputByEntryId(long entryId)
        {
            var sql = new StringBuilder();
            sql.AppendLine(string.Format(@"SELECT * FROM T_CK_ProceTaskOutput WHERE FENTRYID={0} ",entryId));
            var otherInputData = DBUtils.ExecuteDynamicObject(Context, sql.ToString());
            return otherInputData;
        }

    }
}
