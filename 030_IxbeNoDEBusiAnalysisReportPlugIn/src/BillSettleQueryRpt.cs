/*
 * Report client plug-in for the bill settlement query whose toolbar opens field description forms.
 * BarItemClick maps the TBDESC item to the form JALMEREN_BillSettleQueryRptDesc1 and TBDESC_NEW to
 * JALMEREN_BillSettleQueryRptDesc_New, each shown modally. Private helpers look up a bill's FID by
 * its number and shade rows of the FList grid.
 */
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("账单结算查询报表客户端插件")]
    public class BillSettleQueryRpt : AbstractCYSysReportPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
        /// <summary>
        /// Returns 0 for a blank number without running a query, and also when no bill matches;
        /// otherwise it returns the FID of the first row found. Single quotes are doubled before
        /// the number goes into the filter, so AB'1 is matched as 'AB''1'.
        /// </summary>
        private long GetPKValue(string billNo, string FormID)
        {
            long ID = 0;
            if (billNo.Trim().Length > 0)
            {
                IQueryService queryService = ServiceFactory.GetService<IQueryService>(this.Context);
                QueryBuilderParemeter param = new QueryBuilderParemeter
                {
                    FormId = FormID,
                    SelectItems = SelectorItemInfo.CreateItems("FBILLNO,FID"),
                    FilterClauseWihtKey = string.Format(" FBILLNO = '{0}' ", billNo.Replace("'", "''"))
                };
                DynamicObjectCollection map = queryService.GetDynamicObjectCollection(this.Context, param, null);
                if (map.Count > 0)
                {
                    ID = Convert.ToInt64(map[0]["FID"].ToString());
                }
            }
            return ID;
        }

        /// <summary>
        /// A row of -1 shades every row of FList; any other value shades just that row, so 3 gives
        /// start 3 and end 4. A row whose FORDERBY is 100 or more gets #CCCCCC and other rows get
        /// an empty colour string. All colours are sent to the grid in one call.
        /// </summary>
        private void SetSumRowBackcolor(int row = -1)
        {
            EntryGrid grid = this.View.GetControl<EntryGrid>("FList");
            bool GroupCountCol = false;
            int start = row;
            int end = start + 1;
            List<KeyValuePair<int, string>> RowParameter = new List<KeyValuePair<int, string>>();
            if (row == -1)
            {
                start = 0;
                end = this.View.Model.GetEntryRowCount("FList");
            }
            for (int i = start; i < end; i++)
            {
                GroupCountCol = ((Convert.ToInt32(this.View.Model.GetValue("FORDERBY", i)) >= 100) ? true : false);
                RowParameter.Add(new KeyValuePair<int, string>(i, GroupCountCol ? "#CCCCCC" : ""));
            }
            grid.SetRowBackcolor(RowParameter);
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            string key;
            // The key is upper-cased, so item keys match whatever their case; any other item
            // returns without action.
            if ((key = e.BarItemKey.ToUpper()) != null)
            {
                if (!(key == "TBDESC"))
                {
                    if (!(key == "TBDESC_NEW"))
                    {
                        return;
                    }
                }
                else
                {
                    OpenFiledDesc(e);
                    return;
                }
                OpenFiledDesc_New(e);
                return;
            }
        }
        private void OpenFiledDesc(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
            showParameter.FormId = "JALMEREN_BillSettleQueryRptDesc1";
            showParameter.OpenStyle.ShowType = ShowType.Modal;
            // The callback is empty, so nothing happens when the description form closes.
            this.View.ShowForm(showParameter, delegate (FormResult result) { });
        }
        private void OpenFiledDesc_New(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
            showParameter.FormId = "JALMEREN_BillSettleQueryRptDesc_New";
            showParameter.OpenStyle.ShowType = ShowType.Modal;
            // Works the same way as OpenFiledDesc; only the form id differs.
            this.View.ShowForm(showParameter, delegate (FormResult result) { });
        }

    }
}
