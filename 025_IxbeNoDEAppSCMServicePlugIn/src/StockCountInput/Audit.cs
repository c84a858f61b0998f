/*
 * Records which dates have been stock-counted when stock count input bills are audited.
 * OnPreparePropertys loads the id, organization, backup date and source fields. After the audit
 * transaction, each bill whose Source is CountSource.COUNTSCHEME or "4" has its organization,
 * backup date and bill id inserted into T_TALNOVEL_StockCountDate.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.Core.SCM;
using System;
using System.ComponentModel;
using System.Linq;


namespace IxbeNo.DE.App.SCM.ServicePlugIn.StockCountInput
{
    [Description("物料盘点作业表审核操作")]
    public class Audit : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractOperationServicePlugIn
    {
        public override void OnPreparePropertys(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
            e.FieldKeys.Add("FId");
            e.FieldKeys.Add("FStockOrgId");
            e.FieldKeys.Add("FBackUpDate");
            e.FieldKeys.Add("FSource");
        }

        public override void EndOperationTransaction(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            foreach (var dataEntity in e.DataEntitys)
            {
                string source = dataEntity["Source"].ToString();
                //脚本开店前日 清机 审核保存盘点日历，生成盘点作业表
                //DIN创建脚本开店 保存盘点日历
                if (source == CountSource.COUNTSCHEME || source == "4")
                {
                    // The backup date is reduced to its short date string, so the time of day
                    // never reaches the table; bills with any other source are skipped.
                    SaveStockCountDate(Convert.ToInt64(dataEntity["Id"]), Convert.ToInt64(dataEntity["StockOrgId_Id"]), Convert.ToDateTime(dataEntity["BackUpDate"]).ToShortDateString());
                }
            }

        }

        /// <summary>
        /// 保存被盘点的日期
        /// </summary>
        /// <param name="FID"></param>
        /// <param name="orgId"></param>
        /// <param name="date"></param>
        private void SaveStockCountDate(long FID, long orgId, string date)
        {
            // The NOT EXISTS guard stops a re-audit of the same bill from inserting a second
            // identical row. The same organization and date under a different bill id is still
            // inserted.
            string sql = string.Format(@"if not Exists(select 1 from T_TALNOVEL_StockCountDate where FStockOrgID={0} and FStockCountDate='{1}' and FID={2})
                                         insert into T_TALNOVEL_StockCountDate(FStockOrgID,FStockCountDate,FID) values({0},'{1}',{2})", orgId, date, FID);
            DBUtils.Execute(this.Context, sql);
        }
    }
}
