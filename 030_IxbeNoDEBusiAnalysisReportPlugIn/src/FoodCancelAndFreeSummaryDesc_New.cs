/*
 * Fills the field-explanation grid for the food cancellation summary report with 12 fixed rows,
 * one per report column. OnLoad calls GetFiledDesc, which empties entry F_JALMEREN_BaseTable and
 * appends rows through AddNewRowToEntity inside a single BeginIniti/EndIniti pass. Into each row
 * it writes a localized column name and a literal description, and then it refreshes the grid
 * once. The F_BHR_Cancel button closes the form.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// The row-building pattern matches the detail description form, but the columns are summary
    /// ones: ordered and cancelled quantities and amounts instead of staff, time and table fields.
    /// </summary>
    [Description("食品取消汇总报表字段说明")]
    public class FoodCancelAndFreeSummaryDesc_New : AbstractDynamicFormPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            // The base load runs before the rows are built; the grid is rebuilt from empty on
            // every load.
            base.OnLoad(e);
            // 获取字段描述
            GetFiledDesc();
        }

        /// <summary>
        /// 获取字段描述
        /// </summary>
        private void GetFiledDesc()
        {
            string entryKey = "";
            // 单据体标识
            entryKey = "F_JALMEREN_BaseTable";
            this.View.Model.BeginIniti();
            // Emptying the entry first keeps the indices returned by AddNewRowToEntity running
            // from 0 to 11 and stops a second load from doubling the list.
            this.View.Model.DeleteEntryData(entryKey);
            // 组织
            int row = AddNewRowToEntity(entryKey);
            // The first AddNewRowToEntity call returns 0 because the entry was just cleared (count
            // 1 minus 1). The name is loaded from the resource layer with the Chinese text as the
            // default and converted for the user's LCID; the description in the next lines is not
            // localized.
            string name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("组织", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", row);
            // 食品编号
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("食品编号", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品编号", row);
            // 食品名称
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("食品名称", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品名称", row);
            // 食品大类
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("食品大类", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品大类", row);
            // 部门编码
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("部门编码", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品部门编码", row);
            // 部门名称
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("部门名称", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品部门名称", row);
            //食品销售均价
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("食品销售均价", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // Average price is documented as ordered amount divided by ordered quantity, and both
            // appear as rows below; for example, 200 over 5 reads as 40. This form only shows the
            // formula as text.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品销售均价=下单金额/下单数量", row);
            //下单数量
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("下单数量", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单数量", row);
            //下单金额
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("下单金额", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单金额", row);
            //取消数量
            row = AddNewRowToEntity(entryKey);
            // Each of these blocks appends one row, then writes the name and the description at
            // the index it just got back, so the blocks must keep their three-step order.
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("取消数量", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消数量", row);
            //取消金额
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("取消金额", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消金额", row);
            //取消金额占比
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("取消金额占比", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // The cancel share is documented as cancelled amount over ordered amount: 30 cancelled
            // out of 200 ordered gives 0.15. As the 12th row it gets index 11.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "取消金额占比=取消金额/下单金额", row);
            // END
            this.View.Model.EndIniti();
            // EndIniti closes the batch opened before the entry was cleared; UpdateView on the
            // same entry key then redraws the grid.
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
            // The button key is matched ignoring case; any other button gets only the base
            // handling that ran just above.
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))   //退出
            {
                // Closing the view dismisses this form; the return stops anything after the if
                // from running for this button.
                this.View.Close();
                return;
            }
        }
    }

}
