/*
 * Handles toolbar clicks on a system report view. One button drills into a fixed business-summary
 * report in a new tab, and another opens a modal help form. Keys are upper-cased before matching,
 * so the match ignores case, and unknown keys do nothing.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;


namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    public class FoodKindSummaryQueryRpt_New : AbstractSysReportPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBBIZSUMMARYRPT":
                    if (!(this.View is ISysReportView))
                        return;
                    ReportSelectedRowCollection selectedRows = ((ISysReportView)this.View).CanDealWithRows;
                    // Nothing happens unless the view has at least one row it can act on, and only
                    // the first such row is used.
                    if (selectedRows == null || selectedRows.Count <= 0)
                        return;
                    ReportSelectedRow row = selectedRows[0];
                    ReportProperty prop = ((ISysReportView)this.View).Model.ReportProperty;
                    // Opening goes ahead when either the report property or the selected row names
                    // a detail report. Neither id is passed on, because the target form id below
                    // is fixed.
                    if ((prop.DetailReportId == null || prop.DetailReportId.Length == 0) && row.DetailReportFormId.Length == 0)
                        return;
                    string formId = "JALMEREN_DE_DA_BizSummaryRpt_New";
                    SysReportShowParameter parameter = new SysReportShowParameter();
                    parameter.FormId = formId;
                    parameter.ParentPageId = this.View.PageId;
                    // Opens without the filter dialog, marked as a detail connection and linked to
                    // this page as parent, in a new main tab.
                    parameter.IsShowFilter = false;
                    parameter.IsConnDetail = true;
                    parameter.OpenStyle.ShowType = ShowType.MainNewTabPage;
                    this.View.ShowForm(parameter);

                    break;
                case "TBDESC_NEW":
                    OpenFiledDesc_New(e);
                    break;
            }

        }
        private void OpenFiledDesc_New(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter bizSummaryRptDesc = new DynamicFormShowParameter();
            bizSummaryRptDesc.FormId = "JALMEREN_FoodKindSumQueryRptDesc_New";
            bizSummaryRptDesc.OpenStyle.ShowType = ShowType.Modal;
            // Opens as a modal, and the callback ignores the result.
            this.View.ShowForm(bizSummaryRptDesc, delegate (FormResult result) { });
        }
    }
}
