/*
 * Adds toolbar actions to the bill-query report. BarItemClick maps each button key to a detail
 * report form id, and SelOtherRpt opens that report in a new tab for the first selectable row,
 * letting the row's own detail report id take precedence. Two other buttons open modal
 * field-description forms. GetPKValue looks up a bill number in a given form and returns its FID,
 * and SetSumRowBackcolor shades rows whose FORDERBY is 100 or more.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using IxbeNo.DE.Core.PlugIn;

using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Contracts;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 账单查询报表
    /// </summary>
    [Description("账单查询报表客户端插件")]
    public class BillQueryRpt : AbstractCYSysReportPlugIn
    {
        /// <summary>
        /// 加载事件
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// 根据单据编号获取主键Id
        /// </summary>
        /// <param name="billNo"></param>
        /// <returns></returns>
        private long GetPKValue(string billNo, string FormID)
        {
            // 0 is returned both for a blank number and for a number that matches no bill.
            long pkValue = 0;
            if (billNo.Trim().Length > 0)
            {
                IQueryService iq = ServiceFactory.GetService<IQueryService>(this.Context);
                QueryBuilderParemeter param = new QueryBuilderParemeter();
                param.FormId = FormID;
                param.SelectItems = SelectorItemInfo.CreateItems("FBILLNO,FID") ;
                // Single quotes are doubled before the number goes into the filter text, so A'1
                // becomes A''1 and stays one literal.
                param.FilterClauseWihtKey = string.Format(" FBILLNO = '{0}' ", billNo.Replace("'", "''"));
                DynamicObjectCollection row = iq.GetDynamicObjectCollection(this.Context, param);
                // Only the first matching row is used; if several bills share the number, the rest
                // are ignored.
                if (row.Count > 0)
                {
                    pkValue = Convert.ToInt64(row[0]["FID"].ToString());
                }

            }
            return pkValue;
        }

        /// <summary>
        /// 工具条菜单点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Keys are compared exactly, so their casing must match the toolbar item keys; an
            // unmatched key does nothing.
            switch (e.BarItemKey)
            {
                case "tbSettleDetail":
                    // 结算明细
                    SelOtherRpt("DE_TALNOVEL_BillSettleQueryRpt");
                    break;
                case "tbFoodSaleDetail":
                    // 菜品销售明细
                    SelOtherRpt("DE_DA_FoodSalesDetailRpt");
                    break;
                case "tbFoodDetail":
                    // 消费明细
                    SelOtherRpt("DE_TALNOVEL_BillFoodQueryRpt");
                    break;
                case "tbFoodDetail_New":
                    // 消费明细_New
                    SelOtherRpt("JALMEREN_DE_TALNOVEL_BillFoodQueryRpt_New");
                    break;
                case "tbSettleDetail_New":
                    // 结算明细_New
                    SelOtherRpt("JALMEREN_DE_TALNOVEL_BillSettleQueryRpt_New");
                    break;
                case "tbFoodSaleDetail_New":
                    // 菜品销售明细_New
                    SelOtherRpt("JALMEREN_DE_DA_FoodSalesDetailRpt_New");
                    break;
                // The two description buttons each open their own form id.
                case "TBDESC":
                    this.OpenFiledDesc(e);
                    break;
                case "TBDESC_NEW":
                    this.OpenFiledDesc_New(e);
                    break;
            }
        }


        /// <summary>
        /// 打开字段说明页面
        /// </summary>
        /// <param name="e"></param>
        private void OpenFiledDesc(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BarItemClickEventArgs e)
        {
            // Opens the description form modally. The callback is empty, so nothing is read back
            // when it closes.
            DynamicFormShowParameter para = new DynamicFormShowParameter();

            para.FormId = "JALMEREN_BillQueryRptDesc1";

            para.OpenStyle.ShowType = Kingdee.BOS.Core.DynamicForm.ShowType.Modal;

            this.View.ShowForm(para, delegate (FormResult result) { 
 
            });
        }

        private void OpenFiledDesc_New(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BarItemClickEventArgs e)
        {
            // Same as OpenFiledDesc, but for the _New description form.
            DynamicFormShowParameter para = new DynamicFormShowParameter();

            para.FormId = "JALMEREN_BillQueryRptDesc_New";

            para.OpenStyle.ShowType = Kingdee.BOS.Core.DynamicForm.ShowType.Modal;

            this.View.ShowForm(para, delegate (FormResult result) {

            });
        }
        /// <summary>
        /// 打开其他报表 
        /// </summary>
        private void SelOtherRpt(string repFormID)
        {
            // 如果是报表显示界面
            if (this.View is Kingdee.BOS.Core.Report.ISysReportView)
            {
                // 获取当前选中行
                ReportSelectedRowCollection selectedRows = ((Kingdee.BOS.Core.Report.ISysReportView)this.View).CanDealWithRows;
                // Needs a report view and at least one selectable row, otherwise nothing opens;
                // only the first row drives the detail report.
                if (selectedRows != null && selectedRows.Count > 0)
                {
                    ReportSelectedRow selectedRow = selectedRows[0];
                    Kingdee.BOS.Core.Report.ReportProperty rp = ((Kingdee.BOS.Core.Report.ISysReportView)this.View).Model.ReportProperty;
                    // Gives up only when neither the report property nor the selected row names a
                    // detail report.
                    if (rp.DetailReportId == null || rp.DetailReportId.Length == 0)
                    {
                        if (selectedRow.DetailReportFormId.Length == 0)
                        {
                            return;
                        }
                    }
                    string _repFormID = repFormID;
                    // A detail report id on the row overrides the form id passed in. For example,
                    // a tbFoodDetail click on a row whose DetailReportFormId is set opens that
                    // row's report, not DE_TALNOVEL_BillFoodQueryRpt.
                    if (selectedRow.DetailReportFormId.Length > 0)
                    {
                        _repFormID = selectedRow.DetailReportFormId;
                    }
                    DynamicFormShowParameter showParameter = null;
                    // The parameter type follows the report property's DetailReportType. Tree and
                    // move reports get their own parameter class and form type; any other type
                    // gets a plain system report parameter.
                    if (rp.DetailReportType == Kingdee.BOS.Core.Report.ReportType.REPORT_TREE)
                    {
                        showParameter = new TreeReportShowParameter();
                        ((TreeReportShowParameter)showParameter).FormType = FormConst.FORMTYPE_TREEREPORT;
                    }
                    else if (rp.DetailReportType == Kingdee.BOS.Core.Report.ReportType.REPORT_MOVE)
                    {
                        showParameter = new MoveReportShowParameter();
                        ((MoveReportShowParameter)showParameter).FormType = FormConst.FORMTYPE_MOVEREPORT;
                    }
                    else
                    {
                        showParameter = new SysReportShowParameter();
                    }

                    // The detail report is tied to this page as its parent and opens in a new main
                    // tab, without its filter dialog and with IsConnDetail set.
                    showParameter.FormId = _repFormID;
                    showParameter.ParentPageId = this.View.PageId;
                    ((SysReportShowParameter)showParameter).IsShowFilter = false;
                    ((SysReportShowParameter)showParameter).IsConnDetail = true;
                    showParameter.OpenStyle.ShowType = ShowType.MainNewTabPage;
                    this.View.ShowForm(showParameter);
                }
            }
        }

        /// <summary>
        /// 合计行背景色
        /// </summary>
        /// <param name="row"></param>
        private void SetSumRowBackcolor(int row = -1)
        {
            // A row of -1 means every row of FList; any other value shades just that one row.
            EntryGrid entryGrid = this.View.GetControl<EntryGrid>("FList");

            bool isSum = false;

            int start = row;
            int endRow = row + 1;

            List<KeyValuePair<int, string>> lstRow = new List<KeyValuePair<int, string>>();

            if (row == -1)
            {
                start = 0;
                endRow = this.View.Model.GetEntryRowCount("FList");
            }

            for (int i = start; i < endRow; i++)
            {
                // FORDERBY marks sum rows: 100 or above gets grey #CCCCCC, below 100 an empty
                // colour. For example, FORDERBY 100 is shaded and 99 is not.
                if (Convert.ToInt32(this.View.Model.GetValue("FORDERBY", i)) < 100)
                {
                    isSum = false;
                }
                else
                {
                    isSum = true;
                }

                lstRow.Add(new KeyValuePair<int, string>(i, isSum ? "#CCCCCC" : ""));
            }

            // All colours go to the grid in one call, including the empty ones for non-sum rows.
            entryGrid.SetRowBackcolor(lstRow);
        }
    }
}
