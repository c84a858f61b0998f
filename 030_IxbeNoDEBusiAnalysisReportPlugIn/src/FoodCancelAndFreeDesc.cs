/*
 * Fills the entry F_JALMEREN_BaseTable with a fixed list of 28 label and description pairs, one
 * row per field of the food cancellation and complimentary detail view. OnLoad runs the base load
 * and then GetFiledDesc. GetFiledDesc clears the entry and appends each row through
 * AddNewRowToEntity. It writes a localized label and a fixed Chinese description into the returned
 * row index, then refreshes the grid once at the end. ButtonClick closes the form when the
 * F_BHR_Cancel button is pressed.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 食品取消及招待明细报表字段说明
    /// </summary>
    [Description("食品取消明细报表字段说明")]
    public class FoodCancelAndFreeDesc : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 多语言资源所属子系统
        /// </summary>
        private const SubSystemType ResourceSubSystem = (SubSystemType)13;

        #region 生命周期

        /// <summary>
        /// Runs the base load first and only then rebuilds the grid, so the rows are regenerated on
        /// every load and any rows the entry held beforehand are discarded.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            GetFiledDesc();
        }

        /// <summary>
        /// 获取明细表的字段说明信息
        /// </summary>
        private void GetFiledDesc()
        {
            // The entry key is set once here and reused by the clear, every AddNewRowToEntity call
            // and the final UpdateView. If the entry is renamed in the form layout, only this
            // assignment needs to change.
            string entryName = "";
            //BaseTable
            entryName = "F_JALMEREN_BaseTable";
            // Every clear, row creation and SetValue below sits between BeginIniti and EndIniti.
            // Keep the two calls paired, with EndIniti reached only after all 28 rows are written.
            View.Model.BeginIniti();
            // Clearing first keeps the grid from doubling up. Without it, a second load would
            // append another 28 rows after the old ones, and AddNewRowToEntity would return
            // indices starting at 28 instead of 0.
            View.Model.DeleteEntryData(entryName);


            // r is the zero-based index of the row just appended. The first call after the clear
            // returns 0, and r is reassigned at the start of each later block, so each pair of
            // SetValue calls writes only into its own row.
            int r = this.AddNewRowToEntity(entryName);
            //组织机构
            string f_JALMEREN_FieldName1 = "";
            // The label text is looked up through ResManager.LoadKDString with the Chinese text, a
            // resource key, the subsystem constant and an empty argument array.
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("组织机构", "016054000000442", ResourceSubSystem, new object[0]);
            // The loaded text is wrapped in a LocaleValue for the current user's LCID and cast
            // back to string, giving the value that the FieldName1 column shows.
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            // Only the label column goes through localization. Desc1 on the next line is a fixed
            // Chinese literal, so its text is the same whatever the user's language.
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", r);
            //食品编号
            r = this.AddNewRowToEntity(entryName);
            // Every block from here on repeats the same steps: append a row, load the label,
            // localize it, then write the label and the description. Grid order equals call order,
            // so a new field is added by inserting one such block where its row should appear.
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("食品编号", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品编号", r);
            //食品名称
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("食品名称", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品名称", r);
            //食品类别
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("食品类别", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品类别", r);
            //部门编码
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("部门编码", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品部门编码", r);
            //部门名称
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("部门名称", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品部门名称", r);
            //营业日期
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("营业日期", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            // The description narrows the business date to the start date of the till-clearing
            // period, not the calendar date of each order.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "营业日期（清机起始日期）", r);
            //账单编号
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("账单编号", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            // The description gives 00028 as a sample bill number.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "账单编号，如00028", r);
            //楼层编码
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("楼层编码", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "楼层编码", r);
            //楼层名称
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("楼层名称", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "楼层名称", r);
            //房台编码
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("房台编码", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "房台编码", r);
            //房台名称
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("房台名称", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            // Unlike most rows, the description here differs from the label: it calls the
            // room/table name the name of the room or area the customer uses.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "用户使用房间区域名称", r);
            //平均单价
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("平均单价", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            // Average unit price is described as order amount divided by order quantity. For
            // example, an amount of 120 over a quantity of 4 gives 30. The grid only shows this
            // formula as text; nothing here computes it.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "平均单价=下单金额/下单数量", r);
            //下单员工编码
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("下单员工编码", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单的员工编码", r);
            //下单员工名称
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("下单员工名称", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单的员工名称", r);
            //下单时间
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("下单时间", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单时间", r);
            //取消员工编码
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("取消员工编码", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消的员工编码", r);
            //取消员工名称
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("取消员工名称", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消的员工名称", r);
            //取消时间
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("取消时间", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消时间", r);
            //下单与取消时间差
            r = this.AddNewRowToEntity(entryName);
            // The order-to-cancel gap row follows the order-time and cancel-time rows it relates
            // to. Its description only repeats the label and states no unit.
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("下单与取消时间差", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "下单与取消时间差", r);
            //取消原因
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("取消原因", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消原因", r);
            //取消数量
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("取消数量", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消数量", r);
            //取消金额
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("取消金额", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消金额", r);
            //招待时间
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("招待时间", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品招待时间", r);
            //下单与招待时间差
            r = this.AddNewRowToEntity(entryName);
            // The order-to-complimentary gap row follows the complimentary-time row in the same
            // way. Its description also repeats the label without a unit.
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("下单与招待时间差", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "下单与招待时间差", r);
            //招待原因
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("招待原因", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "招待原因", r);
            //招待数量
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("招待数量", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品招待数量", r);
            //招待金额
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("招待金额", "016054000000442", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品招待金额", r);

            // EndIniti closes the batch opened before the clear. UpdateView on the entry key then
            // redraws the grid once, with all 28 rows at indices 0 to 27.
            View.Model.EndIniti();
            View.UpdateView(entryName);
        }

        /// <summary>
        /// Appends a blank row to the named entry and returns its zero-based index, assuming the
        /// new row lands at the end. For example, with 5 rows present the count becomes 6 and the
        /// method returns 5.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            View.Model.CreateNewEntryRow(entryKey);
            return View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// Calls the base handler first for every button, then closes the form only for the key
        /// F_BHR_Cancel. The comparison ignores case, so f_bhr_cancel also matches; any other key
        /// gets no extra handling.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                this.View.Close();
            }
        }



        #endregion
    }
}
