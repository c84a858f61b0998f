/*
 * List plug-in whose toolbar item TBDESC opens the JALMEREN_TrunBlncAmtRptDesc_New form as a modal
 * dialog. The dialog's callback ignores the result, so closing it leaves the list unchanged.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;
using System.Resources;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("长短款报表客户端插件")]
    public class TrunBlncAmtRpt: AbstractListPlugIn
    {
        public override void OnLoad(EventArgs e) { }
        public override void OnInitialize(InitializeEventArgs e) { }
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // ToUpper lets "TBDESC" match whatever casing the item key has; any other toolbar item
            // does nothing here.
            string key = e.BarItemKey.ToUpper();
            switch (key)
            {
                // 字段说明
                case "TBDESC":
                    OpenFiledDesc(e);
                    break;
                
            }
        }


        private void OpenFiledDesc(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter formParam = new DynamicFormShowParameter();
            formParam.FormId = "JALMEREN_TrunBlncAmtRptDesc_New";
            formParam.OpenStyle.ShowType = ShowType.Modal;
            // The empty callback discards the modal form's result.
            View.ShowForm(formParam, delegate (FormResult result) { return; });
        }
    }
}
