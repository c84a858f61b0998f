/*
 * Fills the entry F_JALMEREN_BaseTable with 15 label and description pairs, one row per field of
 * the food cancellation and complimentary summary view. OnLoad runs the base load and then
 * GetFiledDesc. GetFiledDesc clears the entry and appends each row through AddNewRowToEntity. It
 * writes a localized label and a fixed Chinese description into the returned index, then redraws
 * the grid once. Each label is loaded with its own resource key. ButtonClick closes the form when
 * F_BHR_Cancel is pressed.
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
    /// 食品取消及招待汇总报表字段说明
    /// </summary>
    [Description("食品取消汇总报表字段说明")]
    public class FoodCancelAndFreeSummaryDesc : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 多语言资源所属子系统
        /// </summary>
        private const SubSystemType ResourceSubSystem = (SubSystemType)13;

        #region 生命周期

        /// <summary>
        /// The base load runs before the grid is rebuilt, and the rebuild happens on every load, so
        /// the shown rows always come from the list below.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            GetFiledDesc();
        }

        /// <summary>
        /// 获取汇总表的字段说明信息
        /// </summary>
        private void GetFiledDesc()
        {
            // The entry key is assigned once and shared by the clear, every row append and the
            // final UpdateView.
            string entryName = "";
            //BaseTable
            entryName = "F_JALMEREN_BaseTable";
            // All row writes below sit between BeginIniti and EndIniti. EndIniti runs only after
            // the fifteenth row is filled.
            View.Model.BeginIniti();
            // Clearing first means a repeated load starts again at row index 0 instead of
            // appending 15 more rows after the existing ones.
            View.Model.DeleteEntryData(entryName);


            // The first append after the clear returns index 0. The label for that row is then
            // loaded and localized on the lines that follow.
            int r = this.AddNewRowToEntity(entryName);
            //组织
            string f_JALMEREN_FieldName1 = ResManager.LoadKDString("组织", "016054000000531", ResourceSubSystem, new object[0]);
            // The text from ResManager.LoadKDString is wrapped in a LocaleValue for the user's
            // LCID and cast back to string. That localized text is what the FieldName1 column
            // shows.
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            // Descriptions are fixed Chinese literals and are not localized, unlike the labels.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", r);

            //食品编号
            r = this.AddNewRowToEntity(entryName);
            // Each block from here on repeats the same steps with its own resource key: append a
            // row, load and localize the label, then write the label and the description. Grid
            // order equals call order.
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("食品编号", "016054000000565", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品编号", r);
            //食品名称
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("食品名称", "016054000000566", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品名称", r);
            //食品类别
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("食品类别", "016054000000567", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            // The category description names both the food category and the major food category,
            // so this one row covers both.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品类别、食品大类", r);
            //部门编码
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("部门编码", "016054000000568", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品部门编码", r);
            //部门名称
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("部门名称", "016054000000569", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品部门名称", r);
            //平均单价
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("平均单价", "016054000000570", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            // The description gives average unit price as order amount divided by order quantity.
            // For example, 120 over 4 gives 30. Only the text is stored; nothing here computes it.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "平均单价=下单金额/下单数量", r);
            //下单数量
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("下单数量", "016054000000571", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单数量", r);
            //下单金额
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("下单金额", "016054000000572", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单金额", r);
            //取消数量
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("取消数量", "016054000000573", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消数量", r);
            //取消金额
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("取消金额", "016054000000574", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消金额", r);
            //取消金额/下单金额
            r = this.AddNewRowToEntity(entryName);
            // The label itself ends in a percent sign, marking the value as a percentage.
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("取消金额/下单金额%", "016054000000575", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            // The description gives the cancel ratio as cancel amount over order amount times
            // 100%. For example, a cancel amount of 15 against an order amount of 300 gives 5%.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "取消金额/下单金额*100%", r);
            //招待数量
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("招待数量", "016054000000576", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品招待数量", r);
            //招待金额
            r = this.AddNewRowToEntity(entryName);
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("招待金额", "016054000000577", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品招待金额", r);
            //招待金额占比
            r = this.AddNewRowToEntity(entryName);
            // This label has the same shape as the cancel ratio label above, with the
            // complimentary amount in place of the cancel amount.
            f_JALMEREN_FieldName1 = ResManager.LoadKDString("招待金额/下单金额%", "016054000000578", ResourceSubSystem, new object[0]);
            f_JALMEREN_FieldName1 = (string)new LocaleValue(f_JALMEREN_FieldName1, this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", f_JALMEREN_FieldName1, r);
            // The description repeats the label. For example, a complimentary amount of 30 over an
            // order amount of 300 reads as 10%.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "招待金额/下单金额%", r);
            // EndIniti closes the batch opened before the clear. UpdateView then redraws the grid
            // once, with rows at indices 0 to 14.
            View.Model.EndIniti();
            View.UpdateView(entryName);
        }

        /// <summary>
        /// Appends a blank row and returns count minus one as its index, which relies on the new
        /// row being added at the end. For example, with 3 rows the count becomes 4 and the method
        /// returns 3.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            View.Model.CreateNewEntryRow(entryKey);
            return View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// The base handler runs for every button. The form closes only when the key equals
        /// F_BHR_Cancel, compared without regard to case.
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
