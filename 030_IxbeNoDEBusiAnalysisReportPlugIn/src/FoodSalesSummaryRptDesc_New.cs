/*
 * Fills a grid of report field explanations when the form loads, and closes the form on its cancel
 * button. OnLoad calls GetFiledDesc. That method empties the entry F_FoodSalesSummaryRpt_BaseTable
 * and then appends one row per report column. Each row gets a caption in F_JALMEREN_FieldName1 and
 * a fixed Chinese explanation in F_JALMEREN_Desc1. AddNewRowToEntity returns the index of each
 * appended row, so rows appear in the order the blocks are written. The rebuild runs between
 * BeginIniti and EndIniti, and the grid is redrawn once at the end with UpdateView.
 */
using System;
using System.ComponentModel;

using Kingdee.BOS.Util;
using Kingdee.BOS;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Interaction;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 食品销售汇总报表字段说明表
    /// </summary>
    [Description("食品销售汇总报表字段说明（新）")]
    public class FoodSalesSummaryRptDesc_New : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 重载OnLoad事件
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            // The base load runs first, so the framework's own load handling is done before the
            // description rows are written into the model.
            base.OnLoad(e);
            //加载报表字段说明
            GetFiledDesc();
        }

        /// <summary>
        /// 获取字段说明
        /// </summary>
        private void GetFiledDesc()
        {
            // Rebuilds the grid from scratch on every call. Deleting the existing entry data first
            // means a repeated call still leaves the same eighteen rows instead of appending a
            // second set. To add a column description, copy one block and keep it between
            // BeginIniti and EndIniti.
            string entryEntityKey = "";

            entryEntityKey = "F_FoodSalesSummaryRpt_BaseTable";
            // Row creation and every SetValue below happen inside this initialisation bracket,
            // which is closed only after the last row is filled.
            this.View.Model.BeginIniti();

            //清空报表的字段描述
            this.View.Model.DeleteEntryData(entryEntityKey);

            // [OrgName]Field: 组织
            int insertRow = this.AddNewRowToEntity(entryEntityKey);
            // The caption is loaded through the resource manager, wrapped in a LocaleValue for the
            // user's locale id and cast back to string. The FieldName column therefore receives
            // plain text, while the Desc column gets a literal.
            string fieldName = (string)new LocaleValue(ResManager.LoadKDString("组织", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            // insertRow is the zero-based index returned by AddNewRowToEntity; this first block
            // gets row 0 because the entry was just emptied.
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", insertRow);

            // [RegisterCode]Field: 食品编码
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("食品编码", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品编码", insertRow);

            // [RegisterName]Field: 食品名称
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("食品名称", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品名称", insertRow);

            // [PrinterClass]Field: 食品部门
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("食品部门", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品部门", insertRow);

            // [RegisterTypeName]Field: 食品大类
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("食品大类", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品大类", insertRow);

            // [GroupName]Field: 食品小类
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("食品小类", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            // The explanation describes the small category as the sub-class under the major
            // category written in the row above.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品大类下级的子类", insertRow);
            
            // [RegisterCount]Field: 食品类型
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("食品类型", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            // The explanation states that food type has two values: ordinary food and set meal.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品类型有普通食品和套餐两种", insertRow);

            // [RegisterNum]Field: 下单数量
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("下单数量", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单数量", insertRow);

            // [PrintNum]Field: 取消数量
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("取消数量", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品的取消数量", insertRow);

            // [PayNum]Field: 销售数量
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("销售数量", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            // Formulas in explanations are plain text and nothing here computes them. Per this
            // one, 10 ordered and 2 cancelled reads as 8 sold.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "销售数量=下单数量-取消数量", insertRow);

            // [SellNum]Field: 净售数量
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("净售数量", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            // Net quantity also subtracts the hospitality quantity: 10 ordered, 2 cancelled and 1
            // hospitality reads as 7.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "净售数量=下单数量-取消数量-招待数量", insertRow);

            // [RegisterAmount]Field: 下单金额
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("下单金额", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单金额之和", insertRow);

            // [PrintAmount]Field: 取消金额
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("取消金额", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消数量之和", insertRow);

            // [SaleAmount]Field: 销售金额
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("销售金额", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            // Per this text, sales amount is ordered amount minus cancelled amount and equals the
            // food amount at original price; e.g. 100 − 10 = 90.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "销售金额=下单金额-取消金额=原价食品金额", insertRow);

            // [NetSaleAmount]Field: 净售金额
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("净售金额", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            // Net amount further removes hospitality and discount amounts and equals the
            // discounted food amount; e.g. 100 − 10 − 5 − 15 = 70.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "净售金额=下单金额-取消金额-招待金额-优惠金额=折后食品金额", insertRow);

            // [DiscountAmount]Field: 优惠金额
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("优惠金额", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品优惠金额", insertRow);

            // [AvgPrice]Field: 食品销售均价
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("食品销售均价", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            // Average price is sales amount over sales quantity; with the figures above, 90 over 8
            // sold reads as 11.25.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品销售均价=销售金额/销售数量", insertRow);

            // [AvgPrice1]Field: 折后食品均价
            insertRow = this.AddNewRowToEntity(entryEntityKey);
            fieldName = (string)new LocaleValue(ResManager.LoadKDString("折后食品均价", "016054000000442", SubSystemType.SCM)
                , Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fieldName, insertRow);
            // The discounted average uses the net figures, e.g. net amount 70 over net quantity 7
            // reads as 10.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "折后食品均价=净售金额/净售数量", insertRow);

            // Closing the bracket before UpdateView lets the single refresh show all eighteen rows
            // at once.
            this.View.Model.EndIniti();
            this.View.UpdateView(entryEntityKey);
        }

        /// <summary>
        /// 在表格子增加新行
        /// </summary>
        /// <param name="entryKey"></param>
        /// <returns></returns>
        protected int AddNewRowToEntity(string entryKey)
        {
            // Appends a row to the named entry and infers its index as the new row count minus
            // one, which relies on the row being added at the end. For example, with 4 rows
            // present the new row makes 5 and index 4 is returned.
            this.View.Model.CreateNewEntryRow(entryKey);
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// 重载ButtonClick事件
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            // The base handler runs first. After that, only the F_BHR_Cancel key, matched
            // case-insensitively, closes the form; every other button gets no extra handling here.
            base.ButtonClick(e);

            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                this.View.Close();
                return;
            }
        }
    }
}
