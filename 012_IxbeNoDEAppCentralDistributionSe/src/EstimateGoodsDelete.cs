/*
 * When estimate goods bills are deleted, this gathers their distinct source bill numbers before
 * the transaction, while the rows still exist. After the transaction it clears
 * FIsGenerateEstimateGoods on each catering meal plan with that bill number that no remaining
 * estimate goods bill references. The numbers pass between the two steps in an instance field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    [Description("物料预估要货单删除操作服务插件——Delete")]
    public class EstimateGoodsDelete : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// Filled in BeginOperationTransaction and read in EndOperationTransaction; it stays null
        /// if no entities were given.
        /// </summary>
        private List<string> srcBillNoList;
        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);
            var ids = e.DataEntitys.Select(p => p["Id"].ToString()).ToList();
            // With no entities there is nothing to look up, so the field is left as it was.
            if (ids == null || ids.Count == 0)
            {
                return;
            }
            srcBillNoList = GetBillNoList(ids);
        }

        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            if (srcBillNoList != null && srcBillNoList.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var s in srcBillNoList)
                {
                    // Checked after the delete, so a plan is reset only when no estimate goods
                    // bill still carries its number, e.g. two bills from plan P with one deleted
                    // leaves P's flag set.
                    if (!IsExistsBill(s))
                    {
                        // Single quotes are doubled for the SQL literal, and all updates are sent
                        // together in one statement.
                        sb.AppendLine(string.Format(" update T_GM_CateringMealPlan set FIsGenerateEstimateGoods='0' where FBillNo='{0}';", s.Replace("'", "''")));
                    }
                }
                if (sb.Length > 0)
                {
                    DBUtils.Execute(this.Context, sb.ToString());
                }
            }
        }

        private List<string> GetBillNoList(List<string> ids)
        {
            var billNos = new List<string>() { };
            var sql = string.Format("select distinct FSrcBillNo from T_DE_EstimateGoods where fid in ({0})", string.Join(",", ids));
            var dyc = DBUtils.ExecuteDynamicObject(base.Context, sql);
            if (dyc != null && dyc.Count > 0)
            {
                billNos = dyc.Select(p => p["FSrcBillNo"].ToString()).ToList();
            }
            return billNos;
        }

        private bool IsExistsBill(string srcBillNo)
        {
            var sql = string.Format("select count(FID) from T_DE_EstimateGoods where FSrcBillNo = '{0}'", srcBillNo.Replace("'", "''"));
            var count = DBUtils.ExecuteScalar<int>(this.Context, sql, 0);
            return count > 0;
        }
    }
}
