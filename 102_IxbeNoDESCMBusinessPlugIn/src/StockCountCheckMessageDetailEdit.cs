/*
 * Shows the detail messages of one check item. After data binds, the CheckItemResultDetail list
 * that the opener passed as checkItemResultDetail fills the FEntity entry, one row per detail with
 * its sequence and message. The entry toolbar's BTNEXIT button closes the form.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    /// <summary>
    /// 盘点检查错误日志
    /// </summary>
    [Description("盘点检查错误日志插件")]
    public class StockCountCheckMessageDetailEdit : AbstractDynamicFormPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            List<IxbeNo.DE.Core.CheckItemResultDetail> detailList = (List<IxbeNo.DE.Core.CheckItemResultDetail>)View.OpenParameter.GetCustomParameter("checkItemResultDetail");
            if (detailList != null && detailList.Count > 0)
            {
                // Existing rows are deleted first, so the entry holds exactly the passed details.
                // The row index idx follows each CreateNewEntryRow; for example, the third detail
                // is written to row 2.
                View.Model.DeleteEntryData("FEntity");
                int idx = 0;
                foreach (var item in detailList)
                {
                    View.Model.CreateNewEntryRow("FEntity");
                    View.Model.SetValue("FSeq", item.FSeq, idx);
                    View.Model.SetValue("FMessage", item.FMessage, idx);
                    idx++;
                }
            }
            else
            {
                // With a null or empty list, the entry is left with no rows.
                View.Model.DeleteEntryData("FEntity");
            }
            View.UpdateView("FEntity");
        }

        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "BTNEXIT":
                    View.Close();
                    break;
                default:
                    break;
            }
        }
    }
}
