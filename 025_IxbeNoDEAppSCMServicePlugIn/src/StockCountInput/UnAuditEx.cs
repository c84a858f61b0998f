/*
 * Undoes the count-date record after a stock count sheet is unaudited. OnPreparePropertys loads
 * id, stock org, backup date and source. After the transaction, each sheet whose source is
 * CountSource.COUNTSCHEME or "4" has its row removed from T_TALNOVEL_StockCountDate by sheet id,
 * org and date. Sheets from other sources are left untouched.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.App.SCM.ServicePlugIn.StockCountInput
{
    /// <summary>
    /// 物料盘点作业表反审核操作
    /// </summary>
    [Description("物料盘点作业表反审核操作")]
    public class UnAuditEx : AbstractOperationServicePlugIn
    {
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
            e.FieldKeys.Add("FId");
            e.FieldKeys.Add("FStockOrgId");
            e.FieldKeys.Add("FBackUpDate");
            e.FieldKeys.Add("FSource");
        }
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);

            foreach (var item in e.DataEntitys)
            {
                // A sheet's Source decides whether it has a count-date row to remove.
                string billType = item["Source"].ToString();
                if (billType == IxbeNo.Core.SCM.CountSource.COUNTSCHEME || billType == "4")
                {
                    // The backup date is sent as a short-date string in the current culture, so it
                    // matches only rows stored in that same format.
                    DeleteStockCountDate(Convert.ToInt64(item["Id"]),Convert.ToInt64(item["StockOrgId_Id"]), Convert.ToDateTime(item["BackUpDate"]).ToShortDateString());
                }
            }
        }

        private void DeleteStockCountDate(long FID,long orgId,string date)
        {
            // All three conditions must match. Matching zero rows is not an error.
            string sql = @"delete from T_TALNOVEL_StockCountDate where FStockOrgID=@StockOrgId and FStockCountDate=@StockCountDate and FID=@FID";
            var sqlParams = new List<SqlParam>
            {
                new SqlParam("@StockOrgId", KDDbType.Int64, orgId),
                new SqlParam("@StockCountDate", KDDbType.String, date),
                new SqlParam("@FID", KDDbType.Int64, FID)
            };
            // Executes with this plugin's Context, after the operation transaction has ended.
            DBUtils.Execute(this.Context, sql, sqlParams);
        }
    }

}
