/*
 * Opens the bill-settlement query report as a floating window from the coupon transaction report's
 * toolbar. Only the tbSettleDetail button is handled. It acts only when the view is a system
 * report view with at least one row it can deal with; otherwise the click does nothing here.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using System.ComponentModel;

namespace IxbeNo.DE.CRM.Report.PlugIn
{
    [Description("券交易查询客户端插件")]
    public class DE_CRM_CouponDealRpt : AbstractSysReportPlugIn
    {
        /// <summary>
        /// <para>Summary </para>
        /// <para>BarItemClick</para>
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BarItemClickEventArgs e)
        {
            switch (e.BarItemKey)
            {
                case "tbSettleDetail":
                    //表头工具栏“关联单据”按钮点击弹出代金券使用单据
                    if (this.View is ISysReportView)
                    {
                        ReportSelectedRowCollection reportSelection = ((ISysReportView)this.View).CanDealWithRows;
                        // A null or empty row collection leaves the click without effect and shows
                        // no message.
                        if (reportSelection != null && reportSelection.Count > 0)
                        {
                            string formId = "DE_TALNOVEL_BillSettleQueryRpt";
                            SysReportShowParameter showPara = new SysReportShowParameter();
                            showPara.FormId = formId;
                            showPara.ParentPageId = this.View.PageId;
                            // The child report opens without its filter form, marked as a
                            // connected detail, and is tied to this page through ParentPageId.
                            showPara.IsShowFilter = false;
                            showPara.IsConnDetail = true;
                            showPara.OpenStyle.ShowType = Kingdee.BOS.Core.DynamicForm.ShowType.Floating;
                            this.View.ShowForm(showPara);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
