/*
 * Client plug-in for the member-card consumption report that drills from a selected row into a
 * detail report opened in a new main tab. AfterBindData enables the tbBillFoodDetail button only
 * for business info whose DTONS is "BILLLIST". BarItemClick then takes the first row the view can
 * act on and picks the target form id and show-parameter type from the report's detail settings.
 * It opens that form with the filter dialog hidden and linked-detail filtering switched on.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;

namespace IxbeNo.DE.CRM.Report.PlugIn
{
    [Description("会员卡消费情况明细客户端插件")]
    public class CardConsumeSummaryFormRpt : AbstractSysReportPlugIn
    {
        /// <summary>
        /// Only defers to the base class.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            switch (e.BarItemKey)
            {
                case "tbBillFoodDetail":
                    if (this.View is ISysReportView)
                    {
                        // Rows the report view allows to be processed; only the first is used, so
                        // any further selected rows are ignored.
                        var canDealWithRows = (this.View as ISysReportView).CanDealWithRows;
                        if (canDealWithRows != null && canDealWithRows.Count > 0)
                        {
                            ReportSelectedRow selectedRow = canDealWithRows[0];

                            ReportProperty reportProperty = (this.View as ISysReportView).Model.ReportProperty;

                            // Leaves without opening anything only when both the report's
                            // DetailReportId and the row's DetailReportFormId are empty; if either
                            // is set, the drill-down goes on.
                            if ((reportProperty.DetailReportId == null
                                         || reportProperty.DetailReportId.Length == 0))
                            {
                                if (selectedRow.DetailReportFormId.Length == 0)
                                {
                                    return;
                                }
                            }

                            // Fallback target used when the report has a DetailReportId but the
                            // row names no detail form; a non-empty row form id replaces it.
                            string formId = "DE_DA_FoodSalesDetailRpt";

                            if (selectedRow.DetailReportFormId.Length > 0)
                            {
                                formId = selectedRow.DetailReportFormId;
                            }

                            // The parameter class follows the report's DetailReportType: tree and
                            // move reports get their matching parameter and form type, and any
                            // other type gets a plain system-report parameter.
                            DynamicFormShowParameter parameter;

                            // 弹出有树形结构的表单
                            if (reportProperty.DetailReportType == Kingdee.BOS.Core.Report.ReportType.TREEREPORT)
                            {
                                parameter = new TreeReportShowParameter();
                                (parameter as TreeReportShowParameter).FormType = FormConst.FORMTYPE_TREEREPORT;
                            }
                            // 弹出有滚动结构的表单
                            else if (reportProperty.DetailReportType == Kingdee.BOS.Core.Report.ReportType.MOVEREPORT)
                            {
                                parameter = new MoveReportShowParameter();
                                (parameter as MoveReportShowParameter).FormType = FormConst.FORMTYPE_MOVEREPORT;
                            }

                            else
                            {
                                parameter = new SysReportShowParameter();
                            }

                            // 表单标识
                            parameter.FormId = formId;
                            // 父页面标识（父数据包）
                            parameter.ParentPageId = this.View.PageId;
                            // 是否隐藏过滤界面
                            (parameter as SysReportShowParameter).IsShowFilter = false;

                            //账表联查时，需要加上关联过滤
                            (parameter as SysReportShowParameter).IsConnDetail = true;

                            //设置弹出方式
                            parameter.OpenStyle.ShowType = ShowType.MainNewTabPage;

                            // 打开账表界面
                            this.View.ShowForm(parameter);
                        }
                    }
                    break;
                    
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // The comparison is ordinal and case-sensitive, so only exactly "BILLLIST" enables the
            // button; it is evaluated again after every data bind.
            this.View.GetMainBarItem("tbBillFoodDetail").Enabled = this.View.BusinessInfo.DTONS == "BILLLIST";
        }
    }
}
