/*
 * Fills the field-explanation grid for the food category business detail report. OnLoad calls
 * GetFiledDesc, which clears entry F_FoodKindDetailQueryRptDesc_BaseTable and appends 12 rows
 * through AddNewRowToEntity inside one BeginIniti/EndIniti pass. It writes a localized column name
 * and a fixed description into the F_JALMEREN_FieldName1 and F_JALMEREN_Desc1 columns of each row.
 * The grid is then refreshed, and F_BHR_Cancel closes the form.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// The caption names the food category business detail report; the class keeps no fields, and
    /// all data lives in the view's model.
    /// </summary>
    [Description("食品类别营业明细报表字段说明")]
    public class FoodKindDetailQueryRptDesc_New : AbstractDynamicFormPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // 获取字段描述
            GetFiledDesc();
        }

        /// <summary>
        /// 获取字段描述
        /// </summary>
        private void GetFiledDesc()
        {
            // Unlike the two food cancellation description forms, this one writes into the entry
            // F_FoodKindDetailQueryRptDesc_BaseTable, while the column keys used inside each row
            // still carry the F_JALMEREN_ prefix.
            string entryKey = "";
            // 单据体标识
            entryKey = "F_FoodKindDetailQueryRptDesc_BaseTable";
            // All rows are written between BeginIniti here and EndIniti near the end, as one
            // initialization batch.
            this.View.Model.BeginIniti();
            // Clearing first means the twelve rows get indices 0 to 11, and reloading does not
            // stack a second copy of the list.
            this.View.Model.DeleteEntryData(entryKey);
            // 组织
            int row = AddNewRowToEntity(entryKey);
            // AddNewRowToEntity returns the new row count minus one, so this first row is index 0.
            // The name text goes through the resource loader for the user's LCID; the description
            // does not.
            string name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("组织", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", row);
            //营业日期
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("营业日期", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "营业日期（清机起始日期）", row);
            // 市时段
            row = AddNewRowToEntity(entryKey);
            // The label key loaded here is 市段; the description explains it as the meal period,
            // such as lunch, afternoon or dinner.
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("市段", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "就餐时段，如午市、下午和晚市等", row);
            // 账单编号
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("账单编号", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // The bill number description gives 00028 as a sample, so leading zeros are shown as
            // part of the number.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "账单编号，如00028", row);
            //楼层编码
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("楼层编码", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "楼层编码", row);
            //楼层名称
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("楼层名称", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "楼层名称", row);
            //房台编码
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("房台编码", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "房台编码", row);
            // 房台名称
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("房台名称", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // For this row the description is wider than the label: it calls the field the name of
            // the room or area the guest used.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "用户使用房间区域名称", row);
            // 开台时间
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("开台时间", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "开台时间", row);
            // 结账时间
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("结帐时间", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // The check-out time row follows the table opening time row, so the two time columns
            // sit next to each other in the grid.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "结账时间", row);
            //食品类别合计
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("食品类别合计", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // Food category total is described as the sum of income amounts over all food
            // categories.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品各类别收入金额合计", row);
            //销售收入合计
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("销售收入合计", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // Sales income total is described as the sum of after-discount amounts over the
            // categories, which sets it apart from the category total above, described as income
            // amounts.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品各类别折后金额合计", row);
            // END
            this.View.Model.EndIniti();
            // EndIniti closes the batch opened before clearing; UpdateView on the same entry key
            // then redraws the grid with the twelve rows.
            this.View.UpdateView(entryKey);
        }
        /// <summary>
        /// 在实体末尾添加一行
        /// </summary>
        /// <param name="entryKey">实体标识</param>
        /// <returns>当前行索引</returns>
        protected int AddNewRowToEntity(string entryKey)
        {
            //在实体末尾添加一行
            this.View.Model.CreateNewEntryRow(entryKey);
            //返回当前行索引
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // Only F_BHR_Cancel, matched ignoring case, closes the form; the base handler has
            // already run for every button.
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))   //退出
            {
                this.View.Close();
                return;
            }
        }
    }

}
