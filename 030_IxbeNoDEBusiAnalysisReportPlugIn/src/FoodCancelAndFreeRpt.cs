/*
 * Client plugin for the food cancellation detail report that handles two toolbar items, each
 * opening a modal form. BarItemClick upper-cases the clicked key, then sends TBDESC to
 * OpenFiledDesc and TBDESC_NEW to OpenFiledDesc_New; any other key is ignored. The load and
 * initialize overrides have empty bodies, and the bind-data override only calls the base method.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 食品取消明细报表
    /// </summary>
    [Description("食品取消明细报表客户端插件")]
    public class FoodCancelAndFreeRpt : AbstractSysReportPlugIn
    {
        #region 生命周期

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
        #endregion

        #region 工具栏事件
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Upper-casing makes the match case-insensitive, so tbDesc_New reaches the TBDESC_NEW
            // branch.
            switch (e.BarItemKey.ToUpper())
            {
                case "TBDESC"://查看字段信息
                    OpenFiledDesc(e);
                    break;
                case "TBDESC_NEW"://查看字段信息
                    OpenFiledDesc_New(e);
                    break;
                default:
                    break;
            }
        }

        private void OpenFiledDesc(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter listPara = new DynamicFormShowParameter();
            listPara.FormId = "JALMEREN_FoodCancelAndFreeDesc1";
            listPara.OpenStyle.ShowType = ShowType.Modal;
            // The callback is empty, so whatever the modal form returns when it closes is
            // discarded.
            base.View.ShowForm(listPara, delegate (FormResult result)
            {
            });
        }

        private void OpenFiledDesc_New(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter listPara = new DynamicFormShowParameter();
            listPara.FormId = "JALMEREN_FoodCancelAndFreeDesc_New";
            listPara.OpenStyle.ShowType = ShowType.Modal;
            base.View.ShowForm(listPara, delegate (FormResult result)
            {
            });
        }
        #endregion
    }
}
