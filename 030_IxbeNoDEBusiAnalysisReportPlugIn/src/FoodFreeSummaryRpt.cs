/*
 * Client plug-in of the food gift summary report. Its only own behavior is the toolbar item
 * TBDESC, which opens the form JALMEREN_FoodFreeSummaryDesc1 as a modal dialog that explains the
 * summary columns.
 */
using System;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using System.ComponentModel;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 食品赠送汇总报表客户端插件
    /// </summary>
    [Description("食品赠送汇总报表客户端插件")]
    public class FoodFreeSummaryRpt : AbstractSysReportPlugIn
    {
        /// <summary>
        /// 绑定数据事件
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(System.EventArgs e)
        {

        }
        /// <summary>
        /// 初始化报表列
        /// </summary>
        /// <param name="e"></param>
        public override void OnInitialize(InitializeEventArgs e)
        {

        }

        /// <summary>
        /// 绑定数据后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }

        /// <summary>
        /// 菜单点击
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // The key is upper-cased before matching, so any casing of TBDESC opens the
            // descriptions; every other item falls to default and is not handled here.
            switch (e.BarItemKey.ToUpper())
            {
                case "TBDESC"://字段说明
                    OpenFiledDesc(e);

                    break;
                default://其他菜单默认处理
                    break;
            }

        }


        private void OpenFiledDesc(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter para = new DynamicFormShowParameter();
            // The form id of the summary description form to open.
            para.FormId = "JALMEREN_FoodFreeSummaryDesc1";
            para.OpenStyle.ShowType = ShowType.Modal;


            // The callback is empty, so nothing is taken back from the dialog when it closes.
            this.View.ShowForm(para, delegate (FormResult result)
            {
                //不用处理
            });
        }
    }
}
