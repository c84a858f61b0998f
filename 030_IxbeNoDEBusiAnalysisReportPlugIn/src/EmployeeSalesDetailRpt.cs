/*
 * Client plug-in for the employee sales detail report whose toolbar opens one of two
 * field-description forms as modal dialogs, chosen by the clicked item's key. Its other overrides
 * add nothing of their own.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 员工销售明细报表客户端插件
    /// </summary>
    [Description("员工销售明细报表客户端插件")]
    public class EmployeeSalesDetailRpt : DiningRptCommon
    {
        #region Override of AbstractDynamicFormPlugIn

        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        //获取报表列表数据之前
        public override void OnInitialize(InitializeEventArgs e)
        {
        }

        //窗体绑定数据之后
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }

        //点击工具栏的按钮之后
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // The key is upper-cased first, so tbDesc and TBDESC both match; any other key falls
            // through with no action.
            switch (e.BarItemKey.ToUpper())
            {
                case "TBDESC":
                    this.OpenFiledDesc(e);
                    break;
                case "TBDESC_NEW":
                    this.OpenFiledDesc_New(e);
                    break;
            }
        }

        /// <summary>
        /// 报表字段说明
        /// </summary>
        /// <param name="e"></param>
        private void OpenFiledDesc(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter dynamicParameter = new DynamicFormShowParameter();
            // TBDESC opens the form with id JALMEREN_EmployeeSalesDetailDesc1.
            dynamicParameter.FormId = "JALMEREN_EmployeeSalesDetailDesc1";
            dynamicParameter.OpenStyle.ShowType = ShowType.Modal;
            // The form is shown modally, and the empty callback means nothing from the closed form
            // is used.
            this.View.ShowForm(dynamicParameter, delegate(FormResult result) 
            { 
            });
        }

        /// <summary>
        /// 报表字段说明
        /// </summary>
        /// <param name="e"></param>
        private void OpenFiledDesc_New(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter dynamicParameter = new DynamicFormShowParameter();
            // TBDESC_NEW opens a different form id, JALMEREN_EmployeeSalesDetailDesc_New, in the
            // same modal way.
            dynamicParameter.FormId = "JALMEREN_EmployeeSalesDetailDesc_New";
            dynamicParameter.OpenStyle.ShowType = ShowType.Modal;
            this.View.ShowForm(dynamicParameter, delegate(FormResult result)
            {
            });
        }

        #endregion
    }
}
