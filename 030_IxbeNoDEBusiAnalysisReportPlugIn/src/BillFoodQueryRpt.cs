/*
 * Adds toolbar actions to the bill food detail report. One opens a POS sales bill, and two open
 * floating forms that describe the report's fields. The description forms' close callbacks are
 * empty, so closing them leaves the report unchanged.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.FIN.ServiceHelper;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 账单食品明细查询报表客户端插件
    /// </summary>
    [Description("账单食品明细查询报表客户端插件")]
    public class BillFoodQueryRpt : AbstractCYSysReportPlugIn
    {
        #region 菜单事件
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            switch (e.BarItemKey)
            {
                case "tbTest":
                    // Opens DE_POSSalesBill in edit mode for the fixed primary key "10", as a
                    // child of this report page.
                    BillShowParameter parameter = new BillShowParameter();
                    var id = "10";
                    parameter.FormId = "DE_POSSalesBill";
                    parameter.ParentPageId = this.View.PageId;
                    parameter.Status = OperationStatus.EDIT;
                    parameter.PKey = id;
                    this.View.ShowForm(parameter);
                    break;
                case "TBDESC":
                    // Bar item keys are compared exactly as written, without case folding, and any
                    // other key is ignored.
                    OpenFiledDesc(e);
                    break;
                case "TBDESC_NEW":
                    this.OpenFiledDesc_New(e);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 打开字段描述区域
        /// </summary>
        /// <param name="e"></param>
        private void OpenFiledDesc(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter listPara = new DynamicFormShowParameter();
            listPara.FormId = "JALMEREN_BillFoodQueryRptDesc1";
            // The description opens as a floating window over the report. The empty callback means
            // nothing is read back when it closes.
            listPara.OpenStyle.ShowType = ShowType.Floating;
            this.View.ShowForm(listPara, result =>
            {
            });
        }
        private void OpenFiledDesc_New(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter listPara = new DynamicFormShowParameter();
            // Works like OpenFiledDesc but opens the JALMEREN_BillFoodQueryRptDesc_New form,
            // reached from TBDESC_NEW.
            listPara.FormId = "JALMEREN_BillFoodQueryRptDesc_New";
            listPara.OpenStyle.ShowType = ShowType.Floating;
            this.View.ShowForm(listPara, result =>
            {
            });
        }
        #endregion
    }
}
