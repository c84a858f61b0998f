/*
 * Fills a read-only help grid listing the columns of a food-category sales summary report. Each
 * row holds a column label localized for the user and a fixed Chinese description. OnLoad calls
 * GetFiledDesc, which opens a model initialization batch and clears the entry. It then appends
 * four rows through AddNewRowToEntity, writes both cells of each, closes the batch and refreshes
 * the grid. The cancel button closes the form.
 */
using System;
using System.ComponentModel;

using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Interaction;
using Kingdee.BOS.Resource;
namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("食品类别营业汇总报表字段说明")]
    public class FoodKindSummaryQueryRptDesc_New : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Cast from a bare integer and passed to every LoadKDString call below, so every label is
        /// looked up under the same subsystem value.
        /// </summary>
        private const SubSystemType DescSubSystemType = (SubSystemType)13;

        #region 自动获取描述
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            //get filed desc
            this.GetFiledDesc();
        }
        private void GetFiledDesc()
        {
            //查询插件相关    
            String entryKey = "";

            entryKey = "F_FoodKindSummaryQueryRptDesc_BaseTable";
            //每行插入

            this.View.Model.BeginIniti();
            // Clearing first stops reloads from stacking duplicate rows. It also makes
            // AddNewRowToEntity's count-based indexes start at 0.
            this.View.Model.DeleteEntryData(entryKey);

            int entryRow = 0;

            //组织

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                // Only the label is localized, through LocaleValue for the user's LCID. The
                // description on the next lines is stored as a literal.
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("组织", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", entryRow);
            }

            //营业日期

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("营业日期", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "营业日期（清机起始日期）", entryRow);
            }

            //食品类别销售合计

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("食品类别销售合计", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "各类别的食品销售金额合计", entryRow);
            }

            //食品类别净售合计

            entryRow = this.AddNewRowToEntity(entryKey);
            {
                string sNameLocalized = (string)new LocaleValue(ResManager.LoadKDString("食品类别净售合计", "016054000000442", DescSubSystemType, new object[0]), base.Context.UserLocale.LCID);
                this.View.Model.SetValue("F_JALMEREN_FieldName1", sNameLocalized, entryRow);
                this.View.Model.SetValue("F_JALMEREN_Desc1", "各类别的食品净售金额合计", entryRow);
            }

            this.View.Model.EndIniti();
            this.View.UpdateView(entryKey);

        }
        /// <summary>
        /// Appends an empty row and returns its index as row count minus one. For example, the
        /// third call after the clear sees a count of 3 and returns 2. This holds only while rows
        /// are added at the end and nothing else changes the entry between the two calls.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            this.View.Model.CreateNewEntryRow(entryKey);
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }
        #endregion

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);

            // The key match ignores case. Other buttons get only the base handling.
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                this.View.Close();
            }
        }
    }
}
