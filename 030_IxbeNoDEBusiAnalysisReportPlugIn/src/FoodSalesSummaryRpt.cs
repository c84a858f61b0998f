/*
 * Client plug-in for the food sales summary report that handles two toolbar buttons, each opening
 * a modal dynamic form with field descriptions. The load, initialize and bind handlers add nothing
 * to the base behavior.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 食品销售汇总报表客户端插件
    /// </summary>
    [Description("食品销售汇总报表客户端插件")]
    public class FoodSalesSummaryRpt : IxbeNo.DE.Core.PlugIn.AbstractCYSysReportPlugIn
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
            // Keys are compared in upper case, so tbDesc and TBDESC both open the first form; any
            // other bar item does nothing.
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

        /// <summary>
        /// 弹出字段说明
        /// </summary>
        /// <param name="e"></param>
        private void OpenFiledDesc(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter parameter = new DynamicFormShowParameter();
            //动态表单ID
            parameter.FormId = "JALMEREN_FoodSalesSummaryRptDesc1";
            //窗口打开方式以模式窗口打开
            parameter.OpenStyle.ShowType = ShowType.Modal;
            //打开窗体
            this.View.ShowForm(parameter, delegate(FormResult result)
            {
                return;
            });
        }

        /// <summary>
        /// 弹出字段说明
        /// </summary>
        /// <param name="e"></param>
        private void OpenFiledDesc_New(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter parameter = new DynamicFormShowParameter();
            //动态表单ID
            parameter.FormId = "JALMEREN_FoodSalesSummaryRptDesc_New";
            //窗口打开方式以模式窗口打开
            parameter.OpenStyle.ShowType = ShowType.Modal;
            //打开窗体
            this.View.ShowForm(parameter, delegate(FormResult result)
            {
                return;
            });
        }
    }
}
