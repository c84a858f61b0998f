/*
 * Runs during the unaudit of process reports and, inside the operation transaction, subtracts each
 * report entry's finish quantity from the matching process task output row. OnPreparePropertys
 * requests the two fields that are read later. BeginOperationTransaction builds one UPDATE per
 * entry and runs them together as a single batch.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.MFG.SFC.App.ServicePlugIn.OptRpt;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    [HotUpdate]
    [Description("工序汇报反审核服务插件-回写")]
    public class ProceRptUnAuditCallBack : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractOperationServicePlugIn
    {
        /// <summary>
        /// Key of the entry collection on each process report.
        /// </summary>
        private const string OPT_RPT_ENTRY = "OptRptEntry";

        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Requested so that both values are loaded into the entries read in
            // BeginOperationTransaction.
            e.FieldKeys.Add("FProceTaskOpDetailID");
            e.FieldKeys.Add("FFinishQty");
            base.OnPreparePropertys(e);

        }

        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);
            DynamicObject[] reports = e.DataEntitys;
            if (reports.Length == 0)
                return;
            List<string> jsql = new List<string>();
            StringBuilder sql_builder = new StringBuilder();
            foreach (DynamicObject obj in reports)
            {
                DynamicObjectCollection dyCol = obj[OPT_RPT_ENTRY] as DynamicObjectCollection;
                foreach (DynamicObject item in dyCol)
                {
                    // Direct casts, so the stored values have to be long and decimal.
                    long fwgDetailID = (long)item["ProceTaskOpDetailID"];
                    decimal fwgfinishqty = (decimal)item["FinishQty"];
                    //扣减工序任务产出的完成数量
                    sql_builder.Clear();
                    // Example: FinishQty 3.5 on detail 1001 produces UPDATE T_CK_ProceTaskOutput
                    // SET FFinishQty=FFinishQty-3.5 WHERE FDetailID=1001.
                    sql_builder.AppendLine(string.Format("UPDATE T_CK_ProceTaskOutput SET FFinishQty=FFinishQty-{0} WHERE FDetailID={1}", fwgfinishqty, fwgDetailID));

                    jsql.Add(sql_builder.ToString());
                }
            }

            // sql_builder holds only the last statement, so a non-zero length just means at least
            // one entry was seen. The batch then runs every statement collected in jsql.
            if (sql_builder.Length > 0)
            {
                DBUtils.ExecuteBatch(base.Context, jsql, jsql.Count);
            }

        }
    }
}
