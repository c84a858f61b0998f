/*
 * Sets the terminate status of request bill entry rows after the close operation (Close) or its
 * reverse (UnClose). Both classes join the Ids of the processed bills into a comma list and run a
 * single UPDATE on T_SCMS_ApplyGoolsEntry. The update is limited to rows whose FMRPCLOSESTATUS is
 * 'A'; Close writes 'B' to FMRPTERMINATESTATUS and UnClose writes 'A'.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AskGoods
{
    /// <summary>
    /// 门店要货申请单服务器端插件——关闭
    /// </summary>
    [Description("门店要货申请单服务器端插件——关闭")]
    public class Close : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractOperationServicePlugIn
    {



        /// <summary>
        /// Only calls the base method, so no extra fields are requested; the ids read later come
        /// from each bill's Id.
        /// </summary>
        public override void OnPreparePropertys(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
        }


        /// <summary>
        /// 更改单据行状态
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.EndOperationTransactionArgs e)
        {
            string fids = string.Empty;
            if (!Kingdee.BOS.Util.ObjectUtils.IsNullOrEmpty(e.DataEntitys))
            {
                //以单据内码分组
                System.Text.StringBuilder ids=new StringBuilder();
                foreach (Kingdee.BOS.Orm.DataEntity.DynamicObject billObj in e.DataEntitys)
                {
                    // Ids go through Convert.ToInt64, so the IN list holds only numbers; bills 101
                    // and 102 give "101,102,".
                    ids.AppendFormat("{0},", Convert.ToInt64(billObj["Id"]));
                }
                if (ids.Length > 0)
                {
                    // Drops the trailing comma, turning "101,102," into "101,102".
                    fids = ids.ToString().Substring(0, ids.Length - 1);
                    ChangeBillRowStatus(fids);
                }
            }
        }

        private void ChangeBillRowStatus(string Fids)
        {
            // Returns before building SQL when the list is empty, which would otherwise yield
            // IN().
            if (Fids.Length <= 0) return;
            List<string> sqlList = new List<string>();
            // Entry rows are matched by their bill FID, and rows whose FMRPCLOSESTATUS is not 'A'
            // keep their terminate status.
            sqlList.Add(string.Format(" UPDATE T_SCMS_ApplyGoolsEntry SET FMRPTERMINATESTATUS = 'B' WHERE FID IN({0}) AND FMRPCLOSESTATUS = 'A' ;", Fids));
            Kingdee.BOS.App.Data.DBUtils.ExecuteBatch(this.Context, sqlList, 3);
        }

    }


    /// <summary>
    /// 门店要货申请单服务器端插件——反关闭
    /// </summary>
    [Description("门店要货申请单服务器端插件——反关闭")]
    public class UnClose : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractOperationServicePlugIn
    {
        public override void OnPreparePropertys(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
        }


        /// <summary>
        /// 更改单据行状态
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.EndOperationTransactionArgs e)
        {
            string fids = string.Empty;
            if (!Kingdee.BOS.Util.ObjectUtils.IsNullOrEmpty(e.DataEntitys))
            {
                //以单据内码分组
                System.Text.StringBuilder ids=new StringBuilder();
                foreach (Kingdee.BOS.Orm.DataEntity.DynamicObject billObj in e.DataEntitys)
                {
                    // Builds the same id list as Close; only the value written differs.
                    ids.AppendFormat("{0},", Convert.ToInt64(billObj["Id"]));
                }
                if (ids.Length > 0)
                {
                    fids = ids.ToString().Substring(0, ids.Length - 1);
                    ChangeBillRowStatus(fids);
                }
            }
        }

        private void ChangeBillRowStatus(string Fids)
        {
            if (Fids.Length <= 0) return;
            List<string> sqlList = new List<string>();
            // Writes 'A' back in place of the 'B' that Close sets, under the same FMRPCLOSESTATUS
            // filter.
            sqlList.Add(string.Format(" UPDATE T_SCMS_ApplyGoolsEntry SET FMRPTERMINATESTATUS = 'A' WHERE FID IN({0}) AND FMRPCLOSESTATUS = 'A' ;", Fids));
            Kingdee.BOS.App.Data.DBUtils.ExecuteBatch(this.Context, sqlList, 3);
        }

    }
}
