/*
 * Runs the cash-deposit report's grid behaviour. A click on any row button cancels the default
 * handling and opens the current row's FImage value in a picture form inside the current window.
 * While the report is drawn, each row is coloured as a whole: green when FSubTotal equals
 * FPosAmount, red otherwise.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.Report.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;

namespace IxbeNo.DE.Dining.Report.PlugIn
{
    /// <summary>
	/// 食神云现金存款单操作插件
	/// </summary>
	[Description("食神云现金存款单操作插件")]
    public class ShopCashPayOrderRptEdit: AbstractSysReportPlugIn	
	{
        /// <summary>
        /// 表格行中按钮单击时触发该事件
        /// </summary>
        /// <param name="e"></param>
        public override void EntryButtonCellClick(EntryButtonCellClickEventArgs e)
        {
            // The event is cancelled before base handling; the picture preview opens whichever
            // button column was clicked.
            e.Cancel = true;
            string currColKey = this.Model.GetEntryCurrentFieldKey("FList");
            base.EntryButtonCellClick(e);
            ShowBigPicture();
        }

        /// <summary>
        /// 大图预览
        /// </summary>
        public void ShowBigPicture()
        {
            ISysReportViewService service = (ISysReportViewService)this.View;
            DynamicFormShowParameter param = new DynamicFormShowParameter();
            param.FormId = "JALMEREN_PictureForm";
            // The current row's FImage value is passed to the picture form as a string custom
            // parameter.
            param.CustomParams["FImage"] = service.GetCurrentRowValue("FImage").ToString();
            param.OpenStyle.ShowType = ShowType.InCurrentForm;
            this.View.ShowForm(param);
        }

        public override void OnFormatRowConditions(ReportFormatConditionArgs args)
        {
            base.OnFormatRowConditions(args);
            //创建动态平台格式化条件对象
            FormatCondition con = new FormatCondition();
            con.ApplayRow = true;
            // Both values are parsed from their string form before comparison, so 100.00 and 100
            // count as equal and the row turns green.
            if (Convert.ToDecimal(args.DataRow["FSubTotal"].ToString()) == Convert.ToDecimal(args.DataRow["FPosAmount"].ToString()))
            {
                con.BackColor = "#008000";
            }
            else
            {
                con.BackColor = "#FF0000";
            }
            args.FormatConditions.Add(con);
        }
    }
}
