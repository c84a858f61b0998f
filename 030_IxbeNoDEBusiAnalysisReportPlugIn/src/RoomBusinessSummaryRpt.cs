/*
 * Handles toolbar clicks on the room-table business summary report by opening one of two modal
 * description forms, one per button key. Load and bind events pass straight on to the
 * DiningRptCommon base.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 餐饮报表-客户端插件
    /// </summary>
    [Description("房台营业汇总报表客户端插件")]
    public class RoomBusinessSummaryRpt : DiningRptCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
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
            // The key is upper-cased before matching, so the case labels must stay in upper case.
            // A key that matches neither label is ignored here.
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
            dynamicFormShowParameter.FormId = "JALMEREN_RoomBusinessSummaryDesc1";
            dynamicFormShowParameter.OpenStyle.ShowType = ShowType.Modal;
            // The callback is empty, so nothing is read back when the modal form closes. The
            // second handler below differs only in the form id it opens.
            this.View.ShowForm(dynamicFormShowParameter, delegate (FormResult result)
            {
            });
        }

        private void OpenFiledDesc_New(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter dynamicFormShowParameter = new DynamicFormShowParameter();
            dynamicFormShowParameter.FormId = "JALMEREN_RoomBusinessSummaryDesc1_New";
            dynamicFormShowParameter.OpenStyle.ShowType = ShowType.Modal;
            this.View.ShowForm(dynamicFormShowParameter, delegate (FormResult result)
            {
            });
        }     

    }
}
