/*
 * Builds a legend for a summary report on the form: 21 rows, each pairing a localized field label
 * with a Chinese description of what the field holds or how it is derived. On load, GetFiledDesc
 * empties the F_JALMEREN_BaseTable entry and appends rows one by one through AddNewRowToEntity. It
 * fills F_JALMEREN_FieldName1 and F_JALMEREN_Desc1 at each returned index, then refreshes that
 * entry once the BeginIniti/EndIniti bracket is closed. The only other behaviour is closing the
 * form from the F_BHR_Cancel button.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System.ComponentModel;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// Holds no fields of its own, so every value it writes lands in the view model reached through
    /// View.
    /// </summary>
    [Description("套餐销售汇总报表字段说明")]
    public class SetMealSaleSummaryDesc : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Base load handling runs before the legend is rebuilt.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The rebuild runs on every load. Because the entry is cleared first, the grid ends
            // with 21 rows rather than accumulating copies.
            GetFiledDesc();
        }

        /// <summary>
        /// 添加字段描述
        /// </summary>
        private void GetFiledDesc()
        {
            string entryKey = "";
            // A single entry key is shared by the delete, every row creation and the final
            // refresh.
            entryKey = "F_JALMEREN_BaseTable";
            // Everything up to EndIniti sits inside this bracket, including the delete and all 42
            // SetValue calls. New rows must be added before EndIniti.
            View.Model.BeginIniti();
            // Clearing first makes the first returned index 0 and keeps rows from earlier loads
            // from piling up.
            View.Model.DeleteEntryData(entryKey);
            int rowindex = this.AddNewRowToEntity(entryKey);
            // Label text comes from ResManager with the Chinese string as its default and is
            // turned into a string for the user's LCID through LocaleValue. The descriptions below
            // are plain literals and are not localized.
            string _fieldName = (string)new LocaleValue(ResManager.LoadKDString("组织", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", rowindex);

            // Indices come from the row just created, so inserting or moving a block changes only
            // the on-screen order.
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("食品编码", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品编码", rowindex);

            //食品名称
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("食品名称", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品名称", rowindex);

            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("食品部门", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品部门", rowindex);

            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("食品类别", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品大类", rowindex);


            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("食品组别", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品分组", rowindex);

            //下单数量
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("下单数量", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品下单数量", rowindex);

            //取消数量
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("取消数量", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品的取消数量", rowindex);

            //销售数量
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("销售数量", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "销售数量=下单数量-取消数量", rowindex);

            //招待数量
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("招待数量", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品招待（赠送）数量", rowindex);

            //净售数量
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("净售数量", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            // This describes net quantity but does not compute it. For example, 10 ordered, 2
            // cancelled and 1 complimentary would read as 7.
            View.Model.SetValue("F_JALMEREN_Desc1", "净售数量=下单数量-取消数量-招待数量", rowindex);

            //下单金额
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("下单金额", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品下单金额之和", rowindex);

            //取消金额
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("取消金额", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品取消金额之和", rowindex);

            //销售金额
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("销售金额", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "销售金额=下单金额-取消金额", rowindex);

            //招待金额
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("招待金额", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品招待（赠送）金额", rowindex);

            //优惠金额
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("优惠金额", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品优惠金额", rowindex);


            //净售金额
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("净售金额", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            // Read by the text, 100 ordered, 10 cancelled, 5 complimentary and 5 discount leaves a
            // net amount of 80.
            View.Model.SetValue("F_JALMEREN_Desc1", "净售金额=下单金额-取消金额-招待金额-优惠金额", rowindex);

            //平均单价
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("平均单价", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            // Read by the text, a sales amount of 90 over 9 sold gives an average price of 10.
            // This class performs no division.
            View.Model.SetValue("F_JALMEREN_Desc1", "平均单价=销售金额/销售数量", rowindex);

            //净售平均单价
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("净售平均单价", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "净售平均单价=净售金额/净售数量", rowindex);

            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("折扣金额", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            // The description carries its own worked example: 100 at 80 percent gives a discount
            // of 20 and a discounted amount of 80.
            View.Model.SetValue("F_JALMEREN_Desc1", "打折扣除金额，例如：食品费100元，打8折，那么折扣金额为20元，折后金额为80元。折扣金额=净售金额-折后金额", rowindex);

            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("折后金额", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            // This is the last of the 21 rows, at index 20.
            View.Model.SetValue("F_JALMEREN_Desc1", "食品打折后的金额", rowindex);
            // Ends the bracket before the refresh, so the grid is redrawn after all rows are
            // filled.
            View.Model.EndIniti();
            // Redraws only this entry's grid.
            View.UpdateView(entryKey);
        }

        /// <summary>
        /// Appends a blank row to the entry and returns its zero-based index, which SetValue uses
        /// as the row to fill.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            View.Model.CreateNewEntryRow(entryKey);
            // Count minus one is the new row's index as long as rows are appended at the end.
            // After the delete, the first call returns 0 and the third returns 2.
            return View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// Base handling runs first, and then the form closes only when the clicked key matches
        /// F_BHR_Cancel, compared case-insensitively. Other buttons fall through to the base class
        /// alone.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e); ;
            if (e.Key.EqualsIgnoreCase("F_BHR_Cancel"))
            {
                View.Close();
            }
        }
    }
}
