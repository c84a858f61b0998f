/*
 * Client plugin for the business summary report. It opens one of two field-help forms as a modal
 * dialog when a toolbar item is clicked. Item keys are upper-cased before matching, so "tbdesc"
 * and "TBDESC" behave the same; any other key falls through with no action. The dialog callbacks
 * ignore the returned FormResult.
 */
using System;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System.ComponentModel;
using Kingdee.BOS.Core.List;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 营业汇总报表客户端插件
    /// </summary>
    [Description("营业汇总报表客户端插件")]
    public class BizSummaryRpt : AbstractCYSysReportPlugIn
    {
        /// <summary>
        /// The empty body overrides the inherited handler without calling base, so no base load
        /// logic runs for this report.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
        }

        /// <summary>
        /// Also empty without a base call, so the inherited initialization is skipped.
        /// </summary>
        public override void OnInitialize(InitializeEventArgs e)
        {
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            switch (e.BarItemKey.ToUpper())
            {
                case "TBDESC":
                    OpenFiledDesc(e);
                    break;

                case "TBDESC_NEW":
                    OpenFiledDesc_New(e);
                    break;

                default:
                    break;
            }
        }

        private void OpenFiledDesc(BarItemClickEventArgs e) 
        {
            DynamicFormShowParameter param = new DynamicFormShowParameter();
            // Opens the older help form; the TBDESC_NEW button opens JALMEREN_BizSummaryDesc_New, which
            // explains the newer column set.
            param.FormId = "JALMEREN_BizSummaryDesc1";
            param.OpenStyle.ShowType = ShowType.Modal;          

            // The result callback is empty; closing the help dialog changes nothing on the report.
            this.View.ShowForm(param, delegate(FormResult result)
            {
            });
        }

        private void OpenFiledDesc_New(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter param = new DynamicFormShowParameter();
            // This form's plugin describes the newer column set, built around 结账金额.
            param.FormId = "JALMEREN_BizSummaryDesc_New";
            param.OpenStyle.ShowType = ShowType.Modal;

            this.View.ShowForm(param, delegate(FormResult result)
            {
            });
        }
    }
}
