/*
 * Fills a two-column description grid with one row per report column: a localised column name and
 * a fixed explanatory text. When the form loads, OnLoad calls GetFiledDesc, which clears the entry
 * F_BillQueryRptDesc_BaseTable and adds 21 rows through AddNewRowToEntity. It sets both fields on
 * each new row by that row's index, then refreshes the grid. All row edits sit between the model's
 * BeginIniti and EndIniti calls, and UpdateView runs only after EndIniti. Clicking the
 * F_BHR_Cancel button closes the form.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// The plug-in has no fields of its own; all the state it touches lives in View.Model, so every
    /// call needs a view attached.
    /// </summary>
    [Description("账单查询字段说明（新）")]
    public class BillQueryRptDesc_New : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// The base load runs first and the grid is built after it, so the rows are rebuilt on each
        /// load of the form.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            GetFiledDesc();
        }
        /// <summary>
        /// 获取字段描述
        /// </summary>
        private void GetFiledDesc()
        {
            // Key of the entry that receives the rows; every model call below uses it, so a rename
            // in the form metadata must be made here too.
            string BaseTable = "";
            BaseTable = "F_BillQueryRptDesc_BaseTable";
            View.Model.BeginIniti();
            // Clearing first stops a reload from adding a second set of rows on top of the first,
            // and it makes the first new row land at index 0.
            View.Model.DeleteEntryData(BaseTable);
            // rowIndex always points at the row just created; each block below sets the name and
            // the description on it before the next AddNewRowToEntity call moves it on.
            int rowIndex = AddNewRowToEntity(BaseTable);

            // Column names go through ResManager and LocaleValue for the user's LCID, so they
            // follow the user's language. The descriptions in F_JALMEREN_Desc1 are fixed literals and
            // are not localised.
            String txt_JALMEREN_FieldName1 = (String)new LocaleValue(ResManager.LoadKDString("组织", "016054000000531", SubSystemType.BASE), this.Context.UserLocale.LCID);
            // The name and the description for a row are written with the same rowIndex, so the
            // two columns stay paired.
            View.Model.SetValue("F_JALMEREN_FieldName1", txt_JALMEREN_FieldName1, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", rowIndex);
            // Each block that follows repeats the same three steps: new row, localised name,
            // literal description. The order of the blocks is the order in which the rows appear
            // in the grid.
            rowIndex = AddNewRowToEntity(BaseTable);
            txt_JALMEREN_FieldName1 = (String)new LocaleValue(ResManager.LoadKDString("营业日期", "016054000000532", SubSystemType.BASE), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", txt_JALMEREN_FieldName1, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "营业日期（清机起始日期）", rowIndex);
            rowIndex = AddNewRowToEntity(BaseTable);
            txt_JALMEREN_FieldName1 = (String)new LocaleValue(ResManager.LoadKDString("班次", "016054000000559", SubSystemType.BASE), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", txt_JALMEREN_FieldName1, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "营业班次", rowIndex);
            rowIndex = AddNewRowToEntity(BaseTable);
            txt_JALMEREN_FieldName1 = (String)new LocaleValue(ResManager.LoadKDString("账单编号", "016054000000534", SubSystemType.BASE), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", txt_JALMEREN_FieldName1, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "账单编号，如00028", rowIndex);
            rowIndex = AddNewRowToEntity(BaseTable);
            txt_JALMEREN_FieldName1 = (String)new LocaleValue(ResManager.LoadKDString("账单状态", "016054000000535", SubSystemType.BASE), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", txt_JALMEREN_FieldName1, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "账单在实际操作中的节点状态", rowIndex);
            rowIndex = AddNewRowToEntity(BaseTable);
            txt_JALMEREN_FieldName1 = (String)new LocaleValue(ResManager.LoadKDString("楼层编码", "016054000000536", SubSystemType.BASE), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", txt_JALMEREN_FieldName1, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "楼层编码", rowIndex);
            rowIndex = AddNewRowToEntity(BaseTable);
            txt_JALMEREN_FieldName1 = (String)new LocaleValue(ResManager.LoadKDString("楼层名称", "016054000000537", SubSystemType.BASE), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", txt_JALMEREN_FieldName1, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "楼层名称", rowIndex);
            rowIndex = AddNewRowToEntity(BaseTable);
            txt_JALMEREN_FieldName1 = (String)new LocaleValue(ResManager.LoadKDString("房台编码", "016054000000538", SubSystemType.BASE), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", txt_JALMEREN_FieldName1, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "房台编码", rowIndex);
            rowIndex = AddNewRowToEntity(BaseTable);
            txt_JALMEREN_FieldName1 = (String)new LocaleValue(ResManager.LoadKDString("房台名称", "016054000000539", SubSystemType.BASE), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", txt_JALMEREN_FieldName1, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "用户使用房间区域名称", rowIndex);
            rowIndex = AddNewRowToEntity(BaseTable);
            txt_JALMEREN_FieldName1 = (String)new LocaleValue(ResManager.LoadKDString("人数", "016054000000540", SubSystemType.BASE), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", txt_JALMEREN_FieldName1, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "消费人数", rowIndex);
            rowIndex = AddNewRowToEntity(BaseTable);
            txt_JALMEREN_FieldName1 = (String)new LocaleValue(ResManager.LoadKDString("原价食品金额", "016054000000560", SubSystemType.BASE), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", txt_JALMEREN_FieldName1, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "对应账单原价食品费之和", rowIndex);
            rowIndex = AddNewRowToEntity(BaseTable);
            txt_JALMEREN_FieldName1 = (String)new LocaleValue(ResManager.LoadKDString("服务费", "016054000000544", SubSystemType.BASE), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", txt_JALMEREN_FieldName1, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "对应账单服务费之和", rowIndex);
            rowIndex = AddNewRowToEntity(BaseTable);
            txt_JALMEREN_FieldName1 = (String)new LocaleValue(ResManager.LoadKDString("优惠金额", "016054000000561", SubSystemType.BASE), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", txt_JALMEREN_FieldName1, rowIndex);
            // The text records that this amount is the sum of the reduction and the discount
            // amounts; the value itself is not computed here.
            View.Model.SetValue("F_JALMEREN_Desc1", "优惠金额=减免金额+折扣金额", rowIndex);
            rowIndex = AddNewRowToEntity(BaseTable);
            txt_JALMEREN_FieldName1 = (String)new LocaleValue(ResManager.LoadKDString("结账金额", "016054000000562", SubSystemType.BASE), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", txt_JALMEREN_FieldName1, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "客户实际消费的账单金额", rowIndex);
            rowIndex = AddNewRowToEntity(BaseTable);
            txt_JALMEREN_FieldName1 = (String)new LocaleValue(ResManager.LoadKDString("开票金额", "016054000000563", SubSystemType.BASE), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", txt_JALMEREN_FieldName1, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "发票开具金额", rowIndex);
            rowIndex = AddNewRowToEntity(BaseTable);
            txt_JALMEREN_FieldName1 = (String)new LocaleValue(ResManager.LoadKDString("结账时间", "016054000000550", SubSystemType.BASE), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", txt_JALMEREN_FieldName1, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "结账时间", rowIndex);
            rowIndex = AddNewRowToEntity(BaseTable);
            txt_JALMEREN_FieldName1 = (String)new LocaleValue(ResManager.LoadKDString("收银员编码", "016054000000551", SubSystemType.BASE), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", txt_JALMEREN_FieldName1, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "收银员编码", rowIndex);
            rowIndex = AddNewRowToEntity(BaseTable);
            txt_JALMEREN_FieldName1 = (String)new LocaleValue(ResManager.LoadKDString("收银员名称", "016054000000552", SubSystemType.BASE), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", txt_JALMEREN_FieldName1, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "收银员名称", rowIndex);
            rowIndex = AddNewRowToEntity(BaseTable);
            txt_JALMEREN_FieldName1 = (String)new LocaleValue(ResManager.LoadKDString("开台时间", "016054000000553", SubSystemType.BASE), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", txt_JALMEREN_FieldName1, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "开台时间", rowIndex);
            rowIndex = AddNewRowToEntity(BaseTable);
            txt_JALMEREN_FieldName1 = (String)new LocaleValue(ResManager.LoadKDString("工作站", "016054000000564", SubSystemType.BASE), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", txt_JALMEREN_FieldName1, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "收银工作站", rowIndex);
            rowIndex = AddNewRowToEntity(BaseTable);
            // This is the last of the 21 rows; any row added after this block must still come
            // before EndIniti so it joins the same batch.
            txt_JALMEREN_FieldName1 = (String)new LocaleValue(ResManager.LoadKDString("是否已清机", "016054000000555", SubSystemType.BASE), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", txt_JALMEREN_FieldName1, rowIndex);
            View.Model.SetValue("F_JALMEREN_Desc1", "该账单是否已清机", rowIndex);

            // Closes the bracket opened by BeginIniti; every row edit must come before this call.
            View.Model.EndIniti();
            // Refreshes only the description entry, once, after all 21 rows exist.
            View.UpdateView(BaseTable);
        }

        /// <summary>
        /// Appends an empty row to the given entry and returns its zero-based index, computed as
        /// the row count after the append minus one. Example: on a cleared entry the count becomes
        /// 1 and 0 is returned; after twenty more calls the method returns 20. The result is
        /// correct only while new rows are appended at the end.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            View.Model.CreateNewEntryRow(entryKey);
            return View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// The base handler runs first. Only the F_BHR_Cancel key, compared case-insensitively, is
        /// acted on here; any other button is left to the base handler.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                // The grid is rebuilt in OnLoad, so nothing in this view has to be kept when it
                // closes.
                View.Close();
            }
        }
    }
}
