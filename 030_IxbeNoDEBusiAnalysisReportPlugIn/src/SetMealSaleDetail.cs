/*
 * Opens modal field-description forms from the toolbar of the set-meal sales detail report, one
 * form per button key. Among the other event overrides, only AfterBindData does anything, and that
 * is to call its base.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Report.PlugIn;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 套餐销售明细-客户端插件
    /// </summary>
    [Description("套餐销售明细报表客户端插件")]
    public class SetMealSaleDetail : AbstractSysReportPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
        }

        public override void OnInitialize(InitializeEventArgs e)
        {
            
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Matching is on the upper-cased key, so the labels must be upper case. Other toolbar
            // keys fall through with no action.
            switch (e.BarItemKey.ToUpper())
            {
                case "TBDESC":
                    OpenFiledDesc(e);
                    break;
                case "TBDESC_NEW":
                    OpenFiledDesc_New(e);
                    break;
            }
        }

        private void OpenFiledDesc(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter dynamicFormShowParameter = new DynamicFormShowParameter();
            dynamicFormShowParameter.FormId = "JALMEREN_SetMealSaleDetailDesc1";
            dynamicFormShowParameter.OpenStyle.ShowType = ShowType.Modal;
            // The form is modal and the callback is empty, so nothing is returned to the report
            // when the description form closes.
            this.View.ShowForm(dynamicFormShowParameter, delegate (FormResult result)
            {
                
            });
        }

        private void OpenFiledDesc_New(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter dynamicFormShowParameter = new DynamicFormShowParameter();
            // Only the form id differs from OpenFiledDesc.
            dynamicFormShowParameter.FormId = "JALMEREN_SetMealSaleDetailDesc_New";
            dynamicFormShowParameter.OpenStyle.ShowType = ShowType.Modal;
            this.View.ShowForm(dynamicFormShowParameter, delegate (FormResult result)
            {
               
            });
        }

    }
}
