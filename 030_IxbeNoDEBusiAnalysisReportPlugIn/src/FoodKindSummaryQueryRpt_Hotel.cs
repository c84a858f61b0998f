/*
 * Adds toolbar handling to the food-category business summary report and supplies the plug-in for
 * its field-description dialog. FoodKindSummaryQueryRpt reacts to three toolbar keys. One opens
 * the business summary report as a connected tab when the current data offers a row to drill from.
 * The other two open one of two modal description forms. FoodKindSummaryQueryRptDesc rebuilds its
 * description grid on load from four hard-coded rows and closes itself on the cancel button. The
 * classes are tied only by the description form id passed to ShowForm.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using Kingdee.BOS;


namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 菜品类别营业汇总表_报表客户端插件
    /// </summary>
    public class FoodKindSummaryQueryRpt : AbstractSysReportPlugIn
	{
		/// <summary>
		/// 操作栏按钮事件
		/// </summary>
		/// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // The key is compared after invariant upper-casing. An unknown key matches no case and
            // the click has no effect.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBBIZSUMMARYRPT"://营业汇总表
                    // Without a system report view there are no rows or report properties to
                    // check, so the click is dropped.
                    ISysReportView view = this.View as ISysReportView;
                    if (view == null)
                    {
                        break;
                    }
                    // The first entry of CanDealWithRows is the only row consulted. A null or
                    // empty list ends the handling.
                    var selectRows = view.CanDealWithRows;
                    if (selectRows == null || selectRows.Count <= 0)
                    {
                        break;
                    }
                    var selectRow = selectRows[0];
                    ReportProperty rptProperty = view.Model.ReportProperty;
                    // Opening is skipped only when the report's DetailReportId and the row's
                    // DetailReportFormId are both empty. Either one being set lets it proceed to
                    // the fixed summary form id.
                    if (rptProperty.DetailReportId == null ||
                        rptProperty.DetailReportId.Length == 0)
                    {
                        if (selectRow.DetailReportFormId.Length == 0)
                        {
                            return;
                        }
                    }
                    string formId = "DE_DA_BizSummaryRpt";
                    // The summary report opens in a new tab under this page. Its filter dialog is
                    // not shown, and it is flagged as a connected detail.
                    SysReportShowParameter showParameter = new SysReportShowParameter();
                    showParameter.FormId = formId;
                    showParameter.ParentPageId = this.View.PageId;
                    showParameter.IsShowFilter = false;
                    showParameter.IsConnDetail = true;
                    showParameter.OpenStyle.ShowType = ShowType.NewTabPage;
                    this.View.ShowForm(showParameter);
                    break;
                case "TBDESC":
                    this.OpenFiledDesc(e);
                    break;
                case "TBDESC_NEW":
                    this.OpenFiledDesc_New(e);
                    break;
            }
        }

        /// <summary>
        /// 报表字段描述
        /// </summary>
        /// <param name="e"></param>
		private void OpenFiledDesc(BarItemClickEventArgs e)
        {
            // The original description form is shown modally. The empty callback means closing it
            // triggers nothing here.
            DynamicFormShowParameter showTemplateWaterMarkPara = new DynamicFormShowParameter();
            showTemplateWaterMarkPara.FormId = "JALMEREN_FoodKindSummaryQueryRptDesc1";
            showTemplateWaterMarkPara.OpenStyle.ShowType = ShowType.Modal;
            this.View.ShowForm(showTemplateWaterMarkPara, result => { });                        
        }

		/// <summary>
		/// Same pattern as OpenFiledDesc, pointing at the newer summary description form id.
		/// </summary>
		private void OpenFiledDesc_New(BarItemClickEventArgs e)
		{
			DynamicFormShowParameter showTemplateWaterMarkPara = new DynamicFormShowParameter();
			showTemplateWaterMarkPara.FormId = "JALMEREN_FoodKindSumQueryRptDesc_New";
			showTemplateWaterMarkPara.OpenStyle.ShowType = ShowType.Modal;
			this.View.ShowForm(showTemplateWaterMarkPara, result => { });
		}
    }    

    /// <summary>
    /// 食品类别营业汇总报表字段说明
    /// </summary>
    [Description("食品类别营业汇总报表字段说明")]
    public class FoodKindSummaryQueryRptDesc : AbstractDynamicFormPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            // The base OnLoad runs before the rows are rebuilt.
            base.OnLoad(e);
            GetFiledDesc();
        }

        /// <summary>
        /// 绑定字段描述
        /// </summary>
        private void GetFiledDesc()
        {
            string tableName = "";
            tableName = "F_FoodKindSummaryQueryRptDesc_BaseTable";
            // Edits are wrapped in BeginIniti/EndIniti. The entry is emptied first so repeated
            // loads keep exactly four rows.
            View.Model.BeginIniti();
            View.Model.DeleteEntryData(tableName);
            int rowIndex = AddNewRowToEntity(tableName);
            // Captions are localized by looking up LoadKDString under a single shared resource id
            // and applying the user's locale id. Descriptions are fixed strings.
            string headerInfo = (string)new LocaleValue(ResManager.LoadKDString("组织", "016054000000442", SubSystemType.REPORT), base.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", headerInfo, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", rowIndex);
            rowIndex = AddNewRowToEntity(tableName);
            headerInfo = (string)new LocaleValue(ResManager.LoadKDString("营业日期", "016054000000442", SubSystemType.REPORT), base.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", headerInfo, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "营业日期（清机起始日期）", rowIndex);
            rowIndex = AddNewRowToEntity(tableName);
            headerInfo = (string)new LocaleValue(ResManager.LoadKDString("食品类别合计", "016054000000442",SubSystemType.REPORT), base.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", headerInfo, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品各类别收入金额合计", rowIndex);
            rowIndex = AddNewRowToEntity(tableName);
            headerInfo = (string)new LocaleValue(ResManager.LoadKDString("食品类别实收合计", "016054000000442", SubSystemType.REPORT), base.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", headerInfo, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品各类别折后金额合计", rowIndex);

            // Closing initialization and then updating only this entry makes the grid show the new
            // rows.
            View.Model.EndIniti();
            View.UpdateView(tableName);
        }
        /// <summary>
        /// Returns the index of the row just created as count minus one. For example, with two rows
        /// already present the new row gets index 2.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            View.Model.CreateNewEntryRow(entryKey);
            return View.Model.GetEntryRowCount(entryKey) - 1;
        }
        /// <summary>
        /// After the base handling, only the F_BHR_Cancel button closes the dialog. Every other
        /// button is left to the base class.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                this.View.Close();
            }
        }
    }
}
