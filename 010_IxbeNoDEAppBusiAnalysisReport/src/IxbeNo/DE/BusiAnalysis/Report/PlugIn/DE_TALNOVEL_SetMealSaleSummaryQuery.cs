/*
 * Handles toolbar clicks on the set meal sales summary report. Two buttons open a drill-down
 * report in the current form for the first selected row, and a third opens a field description
 * form as a modal dialog. The drill-down target is either a fixed form id or the one named on the
 * report or on the row.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("套餐销售汇总报表表单插件")]
    public class DE_TALNOVEL_SetMealSaleSummaryQuery : AbstractSysReportPlugIn
    {
        /// <summary>
        /// 点击工具栏按钮
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // The key is upper-cased first, so the cases match however the button key is cased.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBFOODDETAIL":
                    this.SelDetail("DE_TALNOVEL_FoodSalesSummaryRpt");
                    break;

                case "TBFOODDETAIL_NEW":
                    // This button opens the drill-down report named by the report or the selected row.
                    this.SelDetail("");
                    break;

                case "TBDESC":
                    this.OpenFiledDesc(e);
                    break;
            }

        }

        private void SelDetail(string repFormID)
        {
            // Nothing happens unless the view is a report view with at least one row to deal with.
            // Only the first row is used, and nothing opens when neither the report nor that row
            // names a detail report, even if repFormID is set.
            if (this.View as ISysReportView != null)
            {
                ReportSelectedRowCollection rowSel = ((ISysReportView)this.View).CanDealWithRows;
                if (rowSel != null && rowSel.Count > 0)
                {
                    ReportSelectedRow r = rowSel[0];
                    ReportProperty rp = ((ISysReportView)this.View).Model.ReportProperty;
                    if (rp.DetailReportId == null || rp.DetailReportId.Length == 0)
                    {
                        if (r.DetailReportFormId.Length == 0)
                        {
                            return;
                        }
                    }
                    // A non-empty repFormID wins; otherwise the report's DetailReportId is used,
                    // then the row's DetailReportFormId.
                    string reportId = string.IsNullOrEmpty(repFormID)
                        ? (string.IsNullOrEmpty(rp.DetailReportId) ? r.DetailReportFormId : rp.DetailReportId)
                        : repFormID;
                    // The detail report opens inside the current form, linked to this page as its
                    // parent, and without showing its filter.
                    SysReportShowParameter p = new SysReportShowParameter();
                    p.FormId = reportId;
                    p.ParentPageId = this.View.PageId;
                    p.IsShowFilter = false;
                    p.IsConnDetail = true;
                    p.OpenStyle.ShowType = ShowType.InCurrentForm;
                    this.View.ShowForm(p);
                }
            }
        }

        /// <summary>
        /// 打开字段说明
        /// </summary>
        /// <param name="e"></param>
        private void OpenFiledDesc(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
            showParameter.FormId = "JALMEREN_SetMealSaleSummaryDesc_New";
            showParameter.OpenStyle.ShowType = ShowType.Modal;
            // The callback ignores the dialog result.
            this.View.ShowForm(showParameter, delegate (FormResult result)
            {
                return;
            });
        }
    }
}
