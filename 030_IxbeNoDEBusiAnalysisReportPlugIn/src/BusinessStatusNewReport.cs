/*
 * Client plugin for the business status overview report. It derives directly from
 * AbstractSysReportPlugIn. Toolbar keys, upper-cased before matching, choose between two help
 * forms that open modally: TBDESC opens the form ending in Desc1 and TBDESC_NEW the one ending in
 * Desc_New. Other keys do nothing.
 */
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System.ComponentModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report.PlugIn;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 营业状况一览表客户端插件
    /// </summary>
    [Description("营业状况一览表客户端插件")]
    public class BusinessStatusNewReport: AbstractSysReportPlugIn
    {
        /// <summary>
        /// The empty override skips the base load handler, since base is not called.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
        }

        /// <summary>
        /// Empty without a base call, so the inherited initialization does not run.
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
            param.FormId = "JALMEREN_BusinessStatusNewReportDesc1";
            param.OpenStyle.ShowType = ShowType.Modal;

            // Shows the help as a modal dialog. The callback discards the FormResult, so closing
            // it leaves the report untouched.
            this.View.ShowForm(param, delegate(FormResult result)
            {
            });
        }

        private void OpenFiledDesc_New(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter param = new DynamicFormShowParameter();
            // Same modal pattern as the older help form; only the form id differs.
            param.FormId = "JALMEREN_BusinessStatusNewReportDesc_New";
            param.OpenStyle.ShowType = ShowType.Modal;

            this.View.ShowForm(param, delegate(FormResult result)
            {
            });
        }
    }
}
