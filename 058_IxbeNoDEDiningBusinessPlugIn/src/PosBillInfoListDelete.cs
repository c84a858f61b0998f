/*
 * List plug-in that blocks manual deletion of POS bills unless the selection covers every bill of
 * each shop and business day it touches. On the delete button it reads the selected primary keys
 * and queries all bills sharing their shop and date. It cancels with an error when that set is
 * larger than the selection.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using System;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// POS账单列表--手工删除插件
    /// 主要功能：手工删除POS账单时，必须勾选删除所选组织下同一营业日期内所有POS账单
    /// </summary>

    [Description("POS账单单据列表--删除插件")]
    public class PosBillInfoListDelete : AbstractListPlugIn
    {
        /// <summary>
        /// 下拉菜单按钮事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {

            var barItemKey = e.BarItemKey.ToUpperInvariant();
            switch (barItemKey)
            {
                case "TBDELETE":
                    // Deleting with nothing selected is cancelled silently, and base.BarItemClick
                    // is not reached.
                    ListSelectedRowCollection listSelectedRows = this.ListView.SelectedRowsInfo;
                    if (listSelectedRows.Count <= 0)
                    { 
                        e.Cancel = true;
                        return;
                    }
                    var lstString = listSelectedRows.GetPrimaryKeyValues();

                    // Style 23 of SQL Server's CONVERT formats shopday as yyyy-mm-dd, so bills are
                    // matched by calendar day and shop regardless of time of day.
                    var sql = string.Format(
                        @"/*dialect*/ select c.shopday,c.fshopid from pos_billinfo c
inner join
(select distinct convert(VARCHAR(100),a.shopday,23) as shopday,a.fshopid from pos_billinfo a where  a.fid in ({0}))b on convert(VARCHAR(100),c.shopday,23)=b.shopday and c.fshopid = b.fshopid",
                        string.Join(",", lstString.Select(pk => Convert.ToInt64(pk)).ToList()));
                    DynamicObjectCollection dyCol = DBUtils.ExecuteDynamicObject(this.Context, sql);

                    // For example, selecting 2 of a shop's 3 bills for one day returns 3 rows,
                    // which is not 2, so the delete is cancelled. Selecting all 3 returns 3 and
                    // the delete goes ahead.
                    if (dyCol.Count != listSelectedRows.Count
                        && dyCol != null && dyCol.Count > 0)
                    {
                        e.Cancel = true;//取消删除
                        var messagstr = string.Format(
                            "手工删除POS账单时,必须勾选删除所选组织下同一营业日期内所有POS账单！");
                        this.View.ShowErrMessage(messagstr, "", MessageBoxType.Error);
                        return;
                    }
                    break;
                    
            }


            base.BarItemClick(e);
        }
    }
}
