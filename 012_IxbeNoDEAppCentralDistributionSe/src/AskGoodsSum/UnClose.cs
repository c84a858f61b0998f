/*
 * When bills are un-closed, this collects the Id of every bill in the operation into one
 * comma-separated list. At the end of the operation transaction it runs a single SQL update that
 * sets FMRPTERMINATESTATUS to 'A' on those bills' entry rows whose FMRPCLOSESTATUS is already 'A'.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AskGoodsSum
{
    [Description("要货申请汇总服务器端插件——反关闭")]
    public class UnClose : AbstractOperationServicePlugIn
    {
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
        }
        /// <summary>
        /// 操作明细关闭状态
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            string ids = string.Empty;
            // With no entities nothing is built and no update runs.
            if (!ObjectUtils.IsNullOrEmpty(e.DataEntitys))
            {
                StringBuilder sbIds = new StringBuilder();
                foreach (DynamicObject row in e.DataEntitys)
                {
                    sbIds.AppendFormat("{0},", row["Id"].ToString());
                }
                if (sbIds.Length > 0)
                {
                    // Removes the trailing comma, e.g. Ids 100 and 101 build "100,101," and become
                    // "100,101".
                    ids = sbIds.ToString().Substring(0, sbIds.Length - 1);
                    ChangeBillRowStatus(ids);
                }
            }
        }

        private void ChangeBillRowStatus(string Fids)
        {
            // An empty list would produce "IN()", so the method returns without touching the
            // database.
            if (Fids.Length <= 0)
            {
                return;
            }
            List<string> updateSql = new List<string>();
            // Entry rows whose FMRPCLOSESTATUS is not 'A' keep their FMRPTERMINATESTATUS
            // unchanged.
            updateSql.Add(string.Format(" UPDATE T_SCMH_ApplyGoolsSumEntry SET FMRPTERMINATESTATUS = 'A' WHERE FID IN({0}) "+
            " AND FMRPCLOSESTATUS = 'A' ;", Fids));
            DBUtils.ExecuteBatch(this.Context, updateSql, 3);
        }
    }
}
