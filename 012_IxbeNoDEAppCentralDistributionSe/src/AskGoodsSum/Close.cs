/*
 * Marks every entry row of each bill in the operation as terminated once the operation transaction
 * ends. The header ids are gathered into a comma-separated list and passed to a single UPDATE
 * statement. Only rows whose close status is still 'A' change, so rows with any other close status
 * keep their termination status.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.App.Data;
using System.Text;
using System.ComponentModel;
using System.Collections.Generic;
using Kingdee.BOS.Util;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AskGoodsSum
{
    [Description("要货申请汇总服务器端插件——关闭")]
    public class Close : AbstractOperationServicePlugIn
    {
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
        }

        /// <summary>
        /// Runs after the operation transaction. Each header id is joined into one list, so the
        /// whole batch is updated with a single statement rather than one statement per bill.
        /// </summary>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            string Fids = string.Empty;
            if (!ObjectUtils.IsNullOrEmpty(e.DataEntitys))
            {
                StringBuilder sb = new StringBuilder();
                foreach (DynamicObject dy in e.DataEntitys)
                {
                    sb.AppendFormat("{0},", dy["Id"].ToString());
                }
                if (sb.Length > 0)
                {
                    // Drops the trailing comma left by the format string, so ids 101 and 102
                    // become "101,102".
                    Fids = sb.ToString().Substring(0, sb.Length - 1);
                    ChangeBillRowStatus(Fids);
                }
            }

        }

        private void ChangeBillRowStatus(string Fids)
        {
            // Guards against an empty id list, which would otherwise produce an empty IN ()
            // clause.
            if (Fids.Length <= 0)
            {
                return;
            }
            // The id list is inserted as is into IN(...), so each id must be numeric text. Entry
            // rows are matched by their header FID, and rows whose close status is not 'A' are
            // left untouched.
            List<string> sql = new List<string>
                {
                    string.Format(" UPDATE T_SCMH_ApplyGoolsSumEntry SET FMRPTERMINATESTATUS = 'B' WHERE FID IN({0}) AND FMRPCLOSESTATUS = 'A' ;",Fids),
                };
            DBUtils.ExecuteBatch(this.Context, sql, 3);
        }
    }
}
