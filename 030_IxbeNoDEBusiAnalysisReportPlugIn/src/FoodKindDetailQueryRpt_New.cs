/*
 * Handles two toolbar buttons on the food category business detail report. One opens a drill-down
 * report in a new main tab when a row is selected and viewing the detail is allowed; the other
 * opens the report's field-explanation form as a modal dialog.
 */
using System;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    public class FoodKindDetailQueryRpt_New : AbstractSysReportPlugIn
    {
        /// <summary>
        /// 菜单项单击事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BarItemClickEventArgs e)
        {
            // Keys are upper-cased with the invariant culture, so the case labels have to be
            // written in upper case; keys that match no label do nothing.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBBIZDETAILRPT":
                    if (this.View is ISysReportView)
                    {
                        var selRows = ((ISysReportView)this.View).CanDealWithRows;

                        // With no selectable rows nothing happens; with several, only the first is
                        // used.
                        if (selRows != null
                            && selRows.Count > 0)
                        {
                            //取数据行，只对第一条执行查看明细动作
                            ReportSelectedRow selRow = selRows[0];
                            // If the report defines a DetailReportId, the row check is skipped;
                            // otherwise the row must carry a non-empty DetailReportFormId. Either
                            // way, the form opened is the fixed id set below.
                            ReportProperty reportProp = ((ISysReportView)this.View).Model.ReportProperty;
                            //检查是否支持查看明细，先看报表是否定义，定义了报表则不使用这个判断
                            if (reportProp.DetailReportId == null
                               || reportProp.DetailReportId.Length == 0)
                            {
                                //检查是否支持查看明细，检查明细列是否配置了值
                                if (selRow.DetailReportFormId.Length == 0)
                                {
                                    return;
                                };
                            }
                            //明细报表
                            String sFormId = "JALMEREN_DE_DA_BizDetailRpt_New";
                            //构建明细报表显示参数
                            SysReportShowParameter droutingspParameter = new SysReportShowParameter();
                            droutingspParameter.FormId = sFormId;
                            // ParentPageId ties the new report to this report's page.
                            droutingspParameter.ParentPageId = this.View.PageId;
                            // 设置不显示过滤面板
                            droutingspParameter.IsShowFilter = false;
                            // No filter panel is shown, and the report opens in connected-detail
                            // mode; nothing from the selected row is set on this parameter.
                            droutingspParameter.IsConnDetail = true;
                            droutingspParameter.OpenStyle.ShowType = ShowType.MainNewTabPage;
                            //显示明细报表
                            View.ShowForm(droutingspParameter);
                        }
                    }
                    break;

                case "TBDESC_NEW":
                    OpenFiledDesc_New(e);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 字段说明
        /// </summary>
        /// <param name="e"></param>
        private void OpenFiledDesc_New(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BarItemClickEventArgs e)
        {
            DynamicFormShowParameter view;
            view = new DynamicFormShowParameter();
            view.FormId = "JALMEREN_FoodKindDetailQueryRptDesc_New";
            // The explanation form opens as a modal dialog over the report.
            view.OpenStyle.ShowType = Kingdee.BOS.Core.DynamicForm.ShowType.Modal;
            // The callback runs when the modal form closes and does nothing with its result.
            this.View.ShowForm(view, (result) =>
            {
                return;
            });
        }
    }
}
