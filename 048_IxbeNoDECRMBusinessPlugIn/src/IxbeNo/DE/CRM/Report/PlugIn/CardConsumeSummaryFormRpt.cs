/*
 * This client report plug-in drives the tbBillFoodDetail toolbar button. The button is enabled
 * only when the report's business info DTONS equals "BILLLIST". When clicked, it opens a detail
 * report for the first selected row. The target form is the row's own DetailReportFormId, or a
 * fixed food-sales detail form if the row has none. The report's DetailReportType chooses a tree,
 * move or plain report parameter. The detail opens floating as a child of this page, with its
 * filter hidden and detail mode set.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.CRM.Report.PlugIn
{
    [Description("会员卡消费情况明细客户端插件")]
    public class CardConsumeSummaryFormRpt : AbstractSysReportPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
        public override void BarItemClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BarItemClickEventArgs e)
        {
            // Keys are compared with their case intact, so only the exact "tbBillFoodDetail" key
            // triggers the drill-down.
            switch (e.BarItemKey)
            {
                case "tbBillFoodDetail":
                    {
                        if (this.View is ISysReportView)
                        {
                            ReportSelectedRowCollection rows = (this.View as ISysReportView).CanDealWithRows;
                            // With no selected rows the click does nothing.
                            if (rows != null && rows.Count > 0)
                            {
                                ReportSelectedRow row = rows[0];//原报表合计行不允许下钻到明细报表，所以获取选中的第一行即可
                                var rProperty = (View as ISysReportView).Model.ReportProperty;
                                // When neither the report property nor the selected row names a
                                // detail report, there is nowhere to drill to, so the click
                                // returns.
                                if (rProperty.DetailReportId == null || rProperty.DetailReportId.Length == 0)
                                {
                                    
                                    // 引用自 原报表“销售金额汇总表” 之逻辑
                                    //这里实际支持指定某一行下钻到不同的明细报表,只要row.DetailReport不为空就可以优先使用
                                    if (row.DetailReportFormId.Length == 0)
                                    {
                                        return;
                                    }
                                }
                                // The report's own DetailReportId only decides whether drilling is
                                // allowed. The form actually opened is the row's form, or this
                                // fixed id when the row names none.
                                string formId = "DE_DA_FoodSalesDetailRpt";
                                if (row.DetailReportFormId.Length > 0)
                                {
                                    formId = row.DetailReportFormId;
                                }
                                SysReportShowParameter param;

                                // The parameter class and form type must match DetailReportType:
                                // tree and move reports get their own parameter types, and any
                                // other type uses the plain report parameter.
                                if (rProperty.DetailReportType == ReportType.RPT_TREE)
                                {
                                    param = new TreeReportShowParameter() { FormType = FormConst.FORMTYPE_TREEREPORT }; //指定为树形报表打开
                                }
                                else if (rProperty.DetailReportType == ReportType.RPT_MOVE)
                                {
                                    param = new MoveReportShowParameter() { FormType = FormConst.FORMTYPE_MOVEREPORT }; //指定为移动报表打开
                                }
                                else
                                {
                                    param = new SysReportShowParameter();
                                }
                                param.FormId = formId;
                                // The parent page id ties the detail window to this report's page.
                                param.ParentPageId = this.View.PageId;
                                //不再显示过滤条件
                                (param as SysReportShowParameter).IsShowFilter = false;
                                (param as SysReportShowParameter).IsConnDetail = true; //表示查看明细
                                param.OpenStyle.ShowType = ShowType.Floating;
                               
                                this.View.ShowForm(param);
                            }
                        }
                    }
                    // Both this case and the default branch end without calling base.BarItemClick.
                    return;
                default:
                    break;
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // The comparison is exact and case-sensitive, so any other DTONS value disables the
            // drill-down button.
            this.View.GetMainBarItem("tbBillFoodDetail").Enabled = this.View.BusinessInfo.DTONS == "BILLLIST";
        }
    }
}
