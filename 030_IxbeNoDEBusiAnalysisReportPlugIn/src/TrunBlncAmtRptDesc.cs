/*
 * Fills a read-only description grid. On load the entry F_JALMEREN_TrunBlncAmtRptDesc_BaseTable is
 * cleared and seven rows are added, each pairing a caption loaded from resources for the user's
 * locale with a fixed explanatory text. AddNewRowToEntity creates each row and returns its index,
 * which the following SetValue calls target. A button with key F_BHR_Cancel closes the form.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;


namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("长短款报表字段说明")]
    public class TrunBlncAmtRptDesc: AbstractDynamicFormPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The grid is rebuilt on every load, so it does not depend on saved data.
            this.GetFiledDesc();
        }

        /// <summary>
        /// 填充报表字段说明
        /// </summary>
        private void GetFiledDesc()
        {
            string entryKey = "";
            entryKey = "F_JALMEREN_TrunBlncAmtRptDesc_BaseTable";
            // All rows are written between BeginIniti and EndIniti, and UpdateView afterwards
            // refreshes the entry once with all seven rows set.
            View.Model.BeginIniti();
            // Clearing first keeps rows from accumulating, so the indexes returned below start at
            // 0.
            View.Model.DeleteEntryData(entryKey);
            int rowIndex = AddNewRowToEntity(entryKey);
            // The resource caption is wrapped in a LocaleValue for the user's LCID and then cast
            // to string before it is stored in the name column.
            string description = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("门店", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", description, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "门店名称", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            description = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("营业日期", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", description, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "营业日期（清机起始日期）", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            description = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("班次", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", description, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "营业班次", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            description = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("营业员", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", description, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "营业员名称", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            description = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("工作站", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", description, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "收银终端设备", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            description = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("长短金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", description, rowIndex);
            // This row documents the sign convention: a positive amount means less cash was
            // collected and a negative amount means more.
            View.Model.SetValue("F_JALMEREN_Desc1", "收银的长短金额，正数为少收现金，负数为多收", rowIndex);

            rowIndex = AddNewRowToEntity(entryKey);
            description = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("操作日期", "016054000000442", Kingdee.BOS.Resource.SubSystemType.BOS), Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", description, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "操作日期", rowIndex);

            View.Model.EndIniti();
            // Only this entry is refreshed, after initialisation has ended.
            View.UpdateView(entryKey);
        }
        /// <summary>
        /// 添加新行
        /// </summary>
        /// <param name="entryKey"></param>
        /// <returns></returns>
        protected int AddNewRowToEntity(string entryKey)
        {
            // The index is computed as count minus one, which relies on the new row being appended
            // last. After the delete, the first call returns 0 and the second returns 1.
            View.Model.CreateNewEntryRow(entryKey);
            return View.Model.GetEntryRowCount(entryKey) - 1;
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // The key is compared without regard to case; other buttons get only the base
            // handling.
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                this.View.Close();
            }
        }
    }
}
