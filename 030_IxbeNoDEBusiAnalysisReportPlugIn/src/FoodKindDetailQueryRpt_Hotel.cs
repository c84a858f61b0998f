/*
 * Adds toolbar handling to the food-category business detail report and supplies the plug-in for
 * its field-description dialog. On the report, FoodKindDetailQueryRpt maps toolbar keys to
 * actions. One key drills into the business detail report in a new tab. The other two keys open
 * one of two modal description forms. When a description form loads, FoodKindDetailQueryRptDesc
 * clears its entry grid and refills it with four fixed caption/description rows, then closes on
 * its cancel button. The two classes share no state. The link between them is the form id the
 * report passes to ShowForm.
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
    /// 食品类别营业明细--报表客户端插件
    /// </summary>
    public class FoodKindDetailQueryRpt : AbstractSysReportPlugIn
    {
        /// <summary>
		/// 操作栏按钮事件
		/// </summary>
		/// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Keys are upper-cased with the invariant culture, so the toolbar key matches whatever
            // its casing. Keys not listed here fall through and do nothing.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBBIZDETAILRPT"://营业明细表
                    // The drill-down needs the report view for row and model access. On any other
                    // view type the click is ignored.
                    ISysReportView view = this.View as ISysReportView;
                    if (view == null)
                    {
                        break;
                    }
                    // Only the first row the view offers is examined. With no rows the click does
                    // nothing.
                    var selectRows = view.CanDealWithRows;
                    if (selectRows == null || selectRows.Count <= 0)
                    {
                        break;
                    }
                    var selectRow = selectRows[0];
                    ReportProperty rptProperty = view.Model.ReportProperty;
                    // The drill-down goes ahead if the report defines a detail report id, or else
                    // if the first row carries its own detail form id. When both are empty it
                    // returns. These checks only decide whether to open; the form opened below is
                    // the fixed id either way.
                    if (rptProperty.DetailReportId == null ||
                        rptProperty.DetailReportId.Length == 0)
                    {
                        if (selectRow.DetailReportFormId.Length == 0)
                        {
                            return;
                        }
                    }
                    string formId = "DE_DA_BizDetailRpt";
                    // The target opens as a new tab owned by this page, with its filter dialog
                    // suppressed and IsConnDetail set.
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
            // The description form is shown modally. The callback is empty, so nothing runs when
            // the dialog closes.
            DynamicFormShowParameter showTemplateWaterMarkPara = new DynamicFormShowParameter();
            showTemplateWaterMarkPara.FormId = "JALMEREN_FoodKindDetailQueryRptDesc1";
            showTemplateWaterMarkPara.OpenStyle.ShowType = ShowType.Modal;
            this.View.ShowForm(showTemplateWaterMarkPara, result => { });                        
        }

		/// <summary>
		/// Works like OpenFiledDesc but opens the newer description form id. Neither method reads
		/// its event argument.
		/// </summary>
		private void OpenFiledDesc_New(BarItemClickEventArgs e)
		{
			DynamicFormShowParameter showTemplateWaterMarkPara = new DynamicFormShowParameter();
			showTemplateWaterMarkPara.FormId = "JALMEREN_FoodKindDetailQueryRptDesc_New";
			showTemplateWaterMarkPara.OpenStyle.ShowType = ShowType.Modal;
			this.View.ShowForm(showTemplateWaterMarkPara, result => { });
		}
    }

    /// <summary>
    /// 食品类别营业明细-报表字段说明
    /// </summary>
    [Description("食品类别营业明细报表字段说明")]
    public class FoodKindDetailQueryRptDesc : AbstractDynamicFormPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            // The grid is filled after the base load has run.
            base.OnLoad(e);
            GetFiledDesc();
        }

        /// <summary>
        /// 绑定字段描述
        /// </summary>
        private void GetFiledDesc()
        {
            string tableName = "";
            tableName = "F_FoodKindDetailQueryRptDesc_BaseTable";
            // BeginIniti and EndIniti bracket the batch of entry edits. Existing rows are deleted
            // first, so a reload never stacks duplicate rows.
            View.Model.BeginIniti();
            View.Model.DeleteEntryData(tableName);
            int rowIndex = AddNewRowToEntity(tableName);
            // Each caption is loaded through LoadKDString under one shared resource id and
            // converted with LocaleValue for the user's locale id. The description beside it stays
            // literal text.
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

            // The grid is refreshed only after initialization ends. It shows the four rows in the
            // order they were added.
            View.Model.EndIniti();
            View.UpdateView(tableName);
        }
        /// <summary>
        /// Creates a row and returns its index as the row count minus one. This holds while new
        /// rows are appended at the end: after clearing, the first call sees a count of 1 and
        /// returns 0.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            View.Model.CreateNewEntryRow(entryKey);
            return View.Model.GetEntryRowCount(entryKey) - 1;
        }
        /// <summary>
        /// The base handler runs first. Only F_BHR_Cancel, compared case-insensitively, closes the
        /// form.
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
