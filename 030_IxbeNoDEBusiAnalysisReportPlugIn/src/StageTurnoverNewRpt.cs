/*
 * Client plug-in for a time-period turnover report whose only active behavior is opening
 * field-description help forms from the toolbar. TBDESC opens JALMEREN_StageTurnoverDesc and
 * TBDESC_NEW opens JALMEREN_StageTurnoverNewRptDesc_New, each shown modally. Other toolbar keys
 * are ignored here.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using System.ComponentModel;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Report.PlugIn.Args;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Orm;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 时段营业额报告客户端插件
    /// </summary>
    [Description("时段营业额报告客户端插件")]
    public class StageTurnoverNewRpt : AbstractSysReportPlugIn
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
        //界面菜单上的点击事件
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Keys are upper-cased before matching, so toolbar keys defined in any case reach the
            // same branch.
            switch (e.BarItemKey.ToUpper())
            {
                case "TBDESC":
                    this.OpenFiledDesc(e);//旧版
                    return;
                case "TBDESC_NEW":
                    this.OpenFiledDesc_New(e);//新版 
                    return;
            }
        }

        /// <summary>
        /// The two openers differ only in FormId.
        /// </summary>
        private void OpenFiledDesc(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter dynamicFormShowParameter = new DynamicFormShowParameter();
            dynamicFormShowParameter.FormId = "JALMEREN_StageTurnoverDesc";
            dynamicFormShowParameter.OpenStyle.ShowType = ShowType.Modal;
            // The callback is empty, so whatever the help form returns is not used.
            this.View.ShowForm(dynamicFormShowParameter, delegate (FormResult result)
            {
            });
        }

        private void OpenFiledDesc_New(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter dynamicFormShowParameter = new DynamicFormShowParameter();
            dynamicFormShowParameter.FormId = "JALMEREN_StageTurnoverNewRptDesc_New";
            dynamicFormShowParameter.OpenStyle.ShowType = ShowType.Modal;
            this.View.ShowForm(dynamicFormShowParameter, delegate (FormResult result)
            {
            });
        }

    }
}
