/*
 * Fills a two-column grid with a fixed list of column names and explanations for the food
 * cancellation detail report, so users can read what each report column means. OnLoad calls
 * GetFiledDesc, which clears the entry F_JALMEREN_BaseTable. Inside one BeginIniti/EndIniti pass
 * it then appends one row per report column through AddNewRowToEntity and writes a localized name
 * and a plain description into that row. The grid is redrawn once at the end with UpdateView. The
 * only other behaviour is closing the form when the F_BHR_Cancel button is clicked.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// The Description text is the readable caption attached to the plug-in class; the class keeps
    /// no fields of its own, so all state lives in the view's model.
    /// </summary>
    [Description("食品取消明细报表字段说明（新）")]
    public class FoodCancelAndFreeDesc_New : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Because GetFiledDesc clears the entry before adding rows, the grid is rebuilt from
        /// scratch on each load rather than appended to.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            // The base load runs first so the platform finishes its own load handling before the
            // grid is rebuilt.
            base.OnLoad(e);
            // 获取字段描述
            GetFiledDesc();
        }

        /// <summary>
        /// 获取字段描述
        /// </summary>
        private void GetFiledDesc()
        {
            // This one key is used for clearing, for adding every row and for the final refresh,
            // so all three act on the same grid.
            string entryKey = "";
            // 单据体标识
            entryKey = "F_JALMEREN_BaseTable";
            // Every row write happens between BeginIniti here and EndIniti at the end of the
            // method, so the whole list is built as one initialization batch; keep any added rows
            // inside this bracket.
            this.View.Model.BeginIniti();
            // Clearing first makes the row indices start at 0 and stops a repeated load from
            // leaving an earlier copy of the list below the new one.
            this.View.Model.DeleteEntryData(entryKey);
            // 组织
            int row = AddNewRowToEntity(entryKey);
            // AddNewRowToEntity appends a row and returns the row count minus one, so on the
            // cleared entry the first call returns 0, the second 1, and the 23rd and last call in
            // this method returns 22. The label is loaded through ResManager.LoadKDString with the
            // Chinese text as the default, wrapped in a LocaleValue for the user's LCID and cast
            // back to a string.
            string name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("组织", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            // Both SetValue calls must use the index just returned; a stale index would overwrite
            // the previous column's text.
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // Only the name column goes through the resource loader; the description strings are
            // written as literal Chinese text in every row, so they are the same for every user
            // locale.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", row);
            // 食品编号
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("食品编号", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            // Each block repeats the same three steps: append a row, load the localized name, and
            // write the name and description at that row. The order of the blocks is the row order
            // in the grid.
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
            // 营业日期
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("营业日期", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // The business date is described as the start date of the till-clearing period, not
            // simply as a date.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "营业日期（清机起始日期）", row);
            // 账单编号
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("账单编号", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // The bill number description gives 00028 as a sample, which shows that leading zeros
            // are part of the number.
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
            // For the table name row the description differs from the label: it explains the field
            // as the name of the room or area the guest used.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "用户使用房间区域名称", row);
            //食品销售均价
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("食品销售均价", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // The average price appears here as a formula in text only; nothing in this form
            // computes it. Read as written, an ordered amount of 120 over an ordered quantity of 4
            // gives an average of 30.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品销售均价=下单金额/下单数量", row);
            //下单员工编码
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("下单员工编码", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单的员工编码", row);
            //下单员工名称
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("下单员工名称", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单的员工名称", row);
            //下单时间
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("下单时间", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单时间", row);
            //取消员工编码
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("取消员工编码", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消的员工编码", row);
            //取消员工名称
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("取消员工名称", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消的员工名称", row);
            //取消时间
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("取消时间", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消时间", row);
            //下单与取消时间差
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("下单与取消时间差", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // This row only documents the column; the description does not state the unit of the
            // time difference.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "下单与取消时间差", row);
            //取消原因
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("取消原因", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消原因", row);
            //取消数量
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("取消数量", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消数量", row);
            //取消金额
            row = AddNewRowToEntity(entryKey);
            name = (string)new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("取消金额", "016054000000442", (Kingdee.BOS.Resource.SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // Cancelled amount is the last of the 23 rows; a new column description belongs above
            // the END marker so it stays inside the BeginIniti/EndIniti bracket.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消金额", row);
            // END
            this.View.Model.EndIniti();
            // After EndIniti closes the batch, UpdateView on the same entry key redraws that grid
            // so the rows written to the model appear on screen.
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

        /// <summary>
        /// Handles buttons on the description form; only F_BHR_Cancel has an action here.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            // The base handler runs before the key check, so any platform handling of the click
            // happens for the cancel button too.
            base.ButtonClick(e);
            // The key comparison ignores case, so F_BHR_CANCEL or f_bhr_cancel match as well; any
            // other key falls through and nothing more is done.
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))   //退出
            {
                // Closing the view dismisses the form; the return right after keeps any code later
                // placed below the if from running for this button.
                this.View.Close();
                return;
            }
        }
    }

}
