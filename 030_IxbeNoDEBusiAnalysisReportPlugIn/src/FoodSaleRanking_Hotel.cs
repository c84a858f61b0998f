/*
 * Adds toolbar handling to the food sales ranking report and supplies the plug-in for its
 * field-description dialog. FoodSaleRanking has no drill-down; its two handled toolbar keys each
 * open a modal description form. FoodSaleRankingDesc fills that form's grid on load with eleven
 * fixed rows. Each row pairs a localized column caption with a literal description, several of
 * which state how a column is derived. The report and the dialog share no state; they are linked
 * only by the form id passed to ShowForm.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using Kingdee.BOS;


namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 食品销售排行_报表客户端插件
    /// </summary>
    [Description("食品销售排行报表客户端插件")]
    public class FoodSaleRanking : AbstractSysReportPlugIn
    {
        /// <summary>
        /// OnLoad and OnInitialize are overridden with empty bodies, so no work happens at these
        /// points in this class.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            
        }

        public override void OnInitialize(InitializeEventArgs e)
        {
        }
        

        /// <summary>
        /// Adds nothing beyond the base behaviour after data binding.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }

		/// <summary>
		/// 操作栏按钮事件
		/// </summary>
		/// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // ToUpper here uses the current culture, unlike the invariant upper-casing in the
            // food-category reports. Only the two description keys are handled; any other key is
            // ignored.
            switch (e.BarItemKey.ToUpper())
            {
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
            // The dialog is modal, and the empty callback leaves nothing to handle when it closes.
            DynamicFormShowParameter showTemplateWaterMarkPara = new DynamicFormShowParameter();
            showTemplateWaterMarkPara.FormId = "JALMEREN_FoodSaleRankingDesc1";
            showTemplateWaterMarkPara.OpenStyle.ShowType = ShowType.Modal;
            this.View.ShowForm(showTemplateWaterMarkPara, result => { });
        }

		/// <summary>
		/// Opens the alternate description form. The event argument is not used.
		/// </summary>
		private void OpenFiledDesc_New(BarItemClickEventArgs e)
		{
			DynamicFormShowParameter showTemplateWaterMarkPara = new DynamicFormShowParameter();
			showTemplateWaterMarkPara.FormId = "JALMEREN_FoodSaleRankingDesc_NEW";
			showTemplateWaterMarkPara.OpenStyle.ShowType = ShowType.Modal;
			this.View.ShowForm(showTemplateWaterMarkPara, result => { });
		}
    }

    /// <summary>
    /// 食品销售排行报表字段说明
    /// </summary>
	[Description("食品销售排行报表字段说明")]
	public class FoodSaleRankingDesc : AbstractDynamicFormPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            // The grid is built once the base load has completed.
            base.OnLoad(e);
            GetFiledDesc();
        }

        /// <summary>
        /// 绑定字段描述
        /// </summary>
        private void GetFiledDesc()
        {
            string tableName = "";
            tableName = "F_JALMEREN_BaseTable";
            // The batch is bracketed by BeginIniti/EndIniti. The entry is cleared first so each
            // load yields the same eleven rows, indexed 0 to 10.
            View.Model.BeginIniti();
            View.Model.DeleteEntryData(tableName);

            int rowIndex = AddNewRowToEntity(tableName);
            // Every caption in this method uses the same resource id, localized to the user's
            // locale id. Descriptions are plain text.
            string headerInfo = (string)new LocaleValue(ResManager.LoadKDString("组织机构", "016054000000442", SubSystemType.REPORT), base.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", headerInfo, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", rowIndex);

            rowIndex = AddNewRowToEntity(tableName);
            headerInfo = (string)new LocaleValue(ResManager.LoadKDString("部门编码", "016054000000442", SubSystemType.REPORT), base.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", headerInfo, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品部门编码", rowIndex);

            rowIndex = AddNewRowToEntity(tableName);
            headerInfo = (string)new LocaleValue(ResManager.LoadKDString("部门名称", "016054000000442", SubSystemType.REPORT), base.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", headerInfo, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品部门名称", rowIndex);
 
            rowIndex = AddNewRowToEntity(tableName);
            headerInfo = (string)new LocaleValue(ResManager.LoadKDString("食品编码", "016054000000442", SubSystemType.REPORT), base.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", headerInfo, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品编码", rowIndex);

            rowIndex = AddNewRowToEntity(tableName);
            headerInfo = (string)new LocaleValue(ResManager.LoadKDString("食品名称", "016054000000442", SubSystemType.REPORT), base.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", headerInfo, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品名称", rowIndex);

            rowIndex = AddNewRowToEntity(tableName);
            headerInfo = (string)new LocaleValue(ResManager.LoadKDString("食品类别", "016054000000442", SubSystemType.REPORT), base.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", headerInfo, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品大类", rowIndex);

            rowIndex = AddNewRowToEntity(tableName);
            headerInfo = (string)new LocaleValue(ResManager.LoadKDString("平均单价", "016054000000442", SubSystemType.REPORT), base.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", headerInfo, rowIndex);
            // These formulas are display text only; nothing here computes them. Traced together:
            // ordering 10 and cancelling 2 gives a quantity of 8. An ordered amount of 100 minus
            // 20 cancelled gives 80, so the average price is 80/8 = 10. A further food discount of
            // 5 gives a discounted amount of 75.
            View.Model.SetValue("F_JALMEREN_Desc1", "平均单价=销售金额/销售数量", rowIndex);

            rowIndex = AddNewRowToEntity(tableName);
            headerInfo = (string)new LocaleValue(ResManager.LoadKDString("销售数量", "016054000000442", SubSystemType.REPORT), base.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", headerInfo, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "销售数量=下单数量-取消数量", rowIndex);

            rowIndex = AddNewRowToEntity(tableName);
            headerInfo = (string)new LocaleValue(ResManager.LoadKDString("销售金额", "016054000000442", SubSystemType.REPORT), base.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", headerInfo, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "销售金额=下单金额-取消金额", rowIndex);

            rowIndex = AddNewRowToEntity(tableName);
            headerInfo = (string)new LocaleValue(ResManager.LoadKDString("折后金额", "016054000000442", SubSystemType.REPORT), base.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", headerInfo, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "折后金额=下单金额-取消金额-食品优惠金额", rowIndex);

			rowIndex = AddNewRowToEntity(tableName);
			headerInfo = (string)new LocaleValue(ResManager.LoadKDString("账单类型", "016054000000442", SubSystemType.REPORT), base.Context.UserLocale.LCID);
			View.Model.SetValue("F_JALMEREN_FieldName1", headerInfo, rowIndex);
			View.Model.SetValue("F_JALMEREN_Desc1", "账单类型", rowIndex);

			// Rows appear in insertion order once initialization ends and this entry is refreshed.
			View.Model.EndIniti();
            View.UpdateView(tableName);
        }
        /// <summary>
        /// The index is the row count minus one. That matches the created row as long as
        /// CreateNewEntryRow appends at the end, so the first row after clearing is 0.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            View.Model.CreateNewEntryRow(entryKey);
            return View.Model.GetEntryRowCount(entryKey) - 1;
        }
        /// <summary>
        /// After the base handler runs, the form closes only on F_BHR_Cancel, compared
        /// case-insensitively.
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
