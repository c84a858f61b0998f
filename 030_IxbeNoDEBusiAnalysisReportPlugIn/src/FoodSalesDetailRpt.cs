/*
 * Gives the food sales detail report two toolbar keys, each opening a different field-description
 * form as a modal dialog. OnLoad and OnInitialize are overridden with empty bodies. AfterBindData
 * only defers to AbstractCYSysReportPlugIn.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 菜品销售明细_报表客户端插件
    /// </summary>
	[Description("食品销售明细报表客户端插件")]
	public class FoodSalesDetailRpt : AbstractCYSysReportPlugIn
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

		/// <summary>
		/// 操作栏按钮事件
		/// </summary>
		/// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // The key is upper-cased with the current culture. Keys other than the two description
            // keys are ignored.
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
        /// 报表字段描述
        /// </summary>
        /// <param name="e"></param>
        private void OpenFiledDesc(BarItemClickEventArgs e)
        {
            // The description form opens modally. Its empty callback means closing it has no
            // effect on the report.
            DynamicFormShowParameter showTemplateWaterMarkPara = new DynamicFormShowParameter();
            showTemplateWaterMarkPara.FormId = "JALMEREN_FoodSalesDetailRptDesc1";
            showTemplateWaterMarkPara.OpenStyle.ShowType = ShowType.Modal;
            this.View.ShowForm(showTemplateWaterMarkPara, result => { });
        }

		/// <summary>
		/// Mirrors OpenFiledDesc but targets the newer description form id.
		/// </summary>
		private void OpenFiledDesc_New(BarItemClickEventArgs e)
		{
			DynamicFormShowParameter showTemplateWaterMarkPara = new DynamicFormShowParameter();
			showTemplateWaterMarkPara.FormId = "JALMEREN_FoodSalesDetailRptDesc_New";
			showTemplateWaterMarkPara.OpenStyle.ShowType = ShowType.Modal;
			this.View.ShowForm(showTemplateWaterMarkPara, result => { });
		}
    }
}
