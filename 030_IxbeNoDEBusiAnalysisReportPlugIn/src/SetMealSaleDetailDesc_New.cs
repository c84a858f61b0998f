/*
 * Fills a two-column grid on the form with a legend of report fields, one row per field, pairing a
 * localized label with a Chinese description. On load, OnLoad calls GetFiledDesc, which empties
 * the F_JALMEREN_BaseTable entry inside a BeginIniti/EndIniti bracket and appends 28 rows through
 * AddNewRowToEntity. Each label and description is written into F_JALMEREN_FieldName1 and
 * F_JALMEREN_Desc1 at the row index that AddNewRowToEntity returns. The entry's grid is refreshed
 * only after the bracket closes. A button keyed F_BHR_Cancel closes the form.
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
    /// The Description attribute gives the form's Chinese caption. The class holds no fields, so
    /// every value it writes goes into the view model reached through View.
    /// </summary>
    [Description("套餐销售明细报表字段说明（新）")]
    public class SetMealSaleDetailDesc_New : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Base load handling runs first, so the platform finishes its own loading before the
        /// legend entry is rebuilt.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // GetFiledDesc deletes the entry data before adding rows, so a repeated load rebuilds
            // the same 28 rows instead of appending duplicates.
            GetFiledDesc();
        }

        /// <summary>
        /// 添加字段描述
        /// </summary>
        private void GetFiledDesc()
        {
            string entryKey = "";
            // This one key is passed to the delete, to every row creation and to the final
            // refresh, so renaming the entry means changing only this line.
            entryKey = "F_JALMEREN_BaseTable";
            // BeginIniti and EndIniti bracket the whole rebuild: the delete, all 28 row creations
            // and all 56 SetValue calls. Any new row must be added before the EndIniti call.
            View.Model.BeginIniti();
            // Clearing first leaves the entry empty, so the first AddNewRowToEntity call below
            // returns index 0.
            View.Model.DeleteEntryData(entryKey);
            int rowindex = this.AddNewRowToEntity(entryKey);
            // The label is loaded through ResManager with the Chinese text as the default. It is
            // then wrapped in a LocaleValue with the user's LCID and cast to string. Every row
            // below repeats this pattern.
            string _fieldName = (string)new LocaleValue(ResManager.LoadKDString("组织", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            // Descriptions are plain literals that never pass through ResManager, so they show the
            // same Chinese text whatever the user's locale.
            View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", rowindex);

            // Each block takes a fresh index from the row it has just created instead of
            // incrementing a counter. Blocks can therefore be inserted, moved or removed without
            // fixing indices, and the on-screen order follows block order.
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
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("食品大类", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品大类", rowindex);

            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("食品小类", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品小类", rowindex);

            //营业日期
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("营业日期", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "营业日期（清机起始日期）", rowindex);

            //时段
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("时段", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "就餐时段，如午市、下午和晚市等", rowindex);

            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("账单编号", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "账单编号，如00028", rowindex);

            //楼层编码
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("楼层编码", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "楼层编码", rowindex);

            //楼层名称
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("楼层名称", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "楼层名称", rowindex);

            //房台编码
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("房台编码", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "房台编码", rowindex);

            //房台名称
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("房台名称", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "用户使用房间区域名称", rowindex);
            //下单员工编码
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("下单员工编码", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "下单员工编码", rowindex);

            //下单员工名称
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("下单员工名称", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "下单员工名称", rowindex);
            //下单时间
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("下单时间", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品下单时间", rowindex);

            //下单数量
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("下单数量", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品下单数量", rowindex);

            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("下单金额", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品下单金额之和", rowindex);

            //取消数量
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("取消数量", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品的取消数量", rowindex);

            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("取消金额", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品取消金额之和", rowindex);

            //取消理由
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("取消理由", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "取消理由", rowindex);

            //销售数量
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("销售数量", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            // This is only descriptive text and nothing in this class computes the value. For
            // example, 10 ordered and 2 cancelled would read as 8 sold.
            View.Model.SetValue("F_JALMEREN_Desc1", "销售数量=下单数量-取消数量", rowindex);

            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("销售金额", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "销售金额=下单金额-取消金额", rowindex);

            //优惠金额
            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("优惠金额", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "食品优惠金额", rowindex);


            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("净售数量", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            View.Model.SetValue("F_JALMEREN_Desc1", "净售数量=下单数量-取消数量-招待数量", rowindex);

            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("净售金额", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            // A worked reading of this formula: ordered amount 100, cancelled 10, complimentary 5
            // and discount 5 leaves a net amount of 80.
            View.Model.SetValue("F_JALMEREN_Desc1", "净售金额=下单金额-取消金额-招待金额-优惠金额", rowindex);

            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("食品销售均价", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            // As described, a sales amount of 80 over 8 sold gives an average price of 10. No
            // division happens in this code.
            View.Model.SetValue("F_JALMEREN_Desc1", "平均单价=销售金额/销售数量", rowindex);

            rowindex = this.AddNewRowToEntity(entryKey);
            _fieldName = (string)new LocaleValue(ResManager.LoadKDString("食品净售均价", "016054000000442", SubSystemType.COMMON), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", _fieldName, rowindex);
            // This is the last of the 28 rows, at index 27 counting from the delete at the start.
            View.Model.SetValue("F_JALMEREN_Desc1", "净售平均单价=净售金额/净售数量", rowindex);
            // Closes the bracket opened by BeginIniti before the view is refreshed, so the grid is
            // redrawn only after every row is filled.
            View.Model.EndIniti();
            // Refreshes only the F_JALMEREN_BaseTable entry's display, so the rebuilt rows appear
            // on screen.
            View.UpdateView(entryKey);
        }

        /// <summary>
        /// Appends an empty row to the named entry and returns its zero-based index, which callers
        /// pass to SetValue as the row to fill.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            View.Model.CreateNewEntryRow(entryKey);
            // Count minus one is the new row's index as long as CreateNewEntryRow appends at the
            // end. After the delete, the first call makes the count 1 and returns 0, and the fifth
            // makes it 5 and returns 4.
            return View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// Base handling runs first, and then the form closes only for the button keyed
        /// F_BHR_Cancel. Any other button gets base handling alone.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e); ;
            // EqualsIgnoreCase makes the match case-insensitive, so a key written as f_bhr_cancel
            // also closes the form.
            if (e.Key.EqualsIgnoreCase("F_BHR_Cancel"))
            {
                View.Close();
            }
        }
    }
}
