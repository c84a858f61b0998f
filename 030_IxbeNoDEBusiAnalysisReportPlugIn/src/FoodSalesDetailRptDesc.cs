/*
 * Fills a read-only help grid that explains each column of the food sales detail report, one row
 * per column, when the form loads. OnLoad calls GetFiledDesc, which empties the
 * F_FoodSalesDetailRpt_BaseTable entry and adds 34 rows. Each row is created by AddNewRowToEntity
 * and then filled with a caption and a description. All writes happen inside a BeginIniti/EndIniti
 * pair, and the view is refreshed once at the end. ButtonClick only handles the F_BHR_Cancel key,
 * which closes the form.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Core.SqlBuilder;
using IxbeNo.DE.App.BusiAnalysis.Report;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 食品销售明细报表字段说明
    /// </summary>
    [Description("食品销售明细报表字段说明")]
    public class FoodSalesDetailRptDesc : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// The base handler runs first so the framework finishes loading the view and model before
        /// the entry rows are rebuilt from scratch.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The grid is rebuilt on every load, so its content comes entirely from the code below
            // and never from saved data.
            this.GetFiledDesc();
        }

        /// <summary>
        /// Writes one grid row per report column: the localized column caption goes into
        /// F_JALMEREN_FieldName1 and its meaning into F_JALMEREN_Desc1. The rows appear in the order they are
        /// added here.
        /// </summary>
        private void GetFiledDesc()
        {
            string entryKey = "";
            // This key must match the entry (grid) defined on the form; every call below passes it
            // to create, count and refresh rows.
            entryKey = "F_FoodSalesDetailRpt_BaseTable";

            // Both variables are reused for every row; each one is overwritten before it is read.
            int row = 0;
            string name = "";
            // Every row creation and SetValue call sits between BeginIniti and EndIniti, so the
            // model treats the whole rebuild as initialization rather than as a series of separate
            // user edits.
            this.View.Model.BeginIniti();
            // Clearing the entry first means a reload does not append a second copy of all rows.
            // It also makes AddNewRowToEntity return 0 for the first row, because row indexes
            // start again from an empty entry.
            this.View.Model.DeleteEntryData(entryKey);

            #region 添加基本字段
            // Worked example: the entry was just emptied, so creating a row makes the count 1 and
            // the helper returns index 0. Every SetValue for this block then targets row 0.
            row = AddNewRowToEntity(entryKey);
            // The caption comes from ResManager.LoadKDString, with the Chinese text as the
            // fallback. It is wrapped in a LocaleValue tagged with the user's LCID and cast back
            // to a plain string for the grid. Every block below uses the same resource id and
            // changes only the text.
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("组织", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            // The row index must be passed explicitly, because SetValue without it would not
            // address this newly added entry row.
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // Descriptions are plain literals with no resource lookup, so they show the same
            // Chinese text whatever the user's language. Only the caption column is localized.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("食品编码", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品编码", row);

            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("食品名称", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品名称", row);

            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("食品部门", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品部门", row);

            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("食品大类", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品大类", row);

            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("食品小类", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // The subcategory is described as sitting below the main category shown in the
            // previous row.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品大类下级的小类", row);
             

            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("食品类型", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // The food type has exactly two values, ordinary food and set meal.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品类型有普通食品和套餐两种", row);



            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("营业日期", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // The business date is defined by the start date of the till-clearing period, not by
            // the moment the item was ordered.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "营业日期（清机起始日期）", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("时段", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // The time slot means a meal period such as morning or evening service.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "就餐时段，如早市、晚市等", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("账单编号", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "账单编号，如00028", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("楼层编码", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "楼层编码", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("楼层名称", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "楼层名称", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("房台编码", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "房台编码", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("房台名称", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // The room/table name is the name of the room area the customer used.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "用户使用房间区域名称", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("下单员工编码", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "下单员工编码", row);

            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("下单员工名称", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "下单员工名称", row);




            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("下单时间", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单时间", row);


            row = AddNewRowToEntity(entryKey);
            // This caption appears twice. This row gives average price as order amount divided by
            // order quantity; a later row with the same caption divides sales amount by sales
            // quantity.
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("食品销售均价", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品销售均价=下单金额/下单数量", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("下单数量", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单数量", row);



            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("取消数量", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] {  }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品的取消数量", row);

            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("销售数量", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // Worked example: 10 ordered and 2 cancelled gives a sales quantity of 8.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "销售数量=下单数量-取消数量", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("净售数量", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // Continuing the example, one complimentary item out of the 8 sold leaves a net
            // quantity of 7.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "净售数量=下单数量-取消数量-招待数量", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("下单金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单金额之和", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("取消金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消数量之和", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("销售金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // The sales amount is the pre-discount food value. For example, 100 ordered minus 10
            // cancelled gives 90.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "销售金额=下单金额-取消金额=原价食品金额", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("净售金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // Continuing the example: 90 minus 5 complimentary and 5 preferential leaves a net
            // amount of 80. That is the discounted food value.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "净售金额=下单金额-取消金额-招待金额-优惠金额=折后食品金额", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("优惠金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品优惠金额", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("取消理由", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消理由", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("赠送数量", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品赠送数量", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("赠送金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品赠送金额", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("赠送理由", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品赠送理由", row);


            row = AddNewRowToEntity(entryKey);
            // This is the second row with the average-price caption. Here the sales amount is
            // divided by the sales quantity; with 90 and 8 the result is 11.25.
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("食品销售均价", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品销售均价=销售金额/销售数量", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("折扣金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // Here the discount amount is defined as net amount minus post-discount amount,
            // alongside the worked 80% example.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "打折扣除金额，例如：食品费100元，打8折，那么折扣金额为20元，折后金额为80元。折扣金额=净售金额-折后金额", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("折后金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品打折后的金额", row);


            #endregion

            // EndIniti closes the block opened before the entry was cleared. It must run before
            // UpdateView so the refresh sees the finished rows.
            this.View.Model.EndIniti();
            // Only this entry is refreshed, so the client redraws the grid once with all 34 rows
            // instead of after each SetValue.
            this.View.UpdateView(entryKey);
        }

        /// <summary>
        /// Appends one empty row to the named entry and returns its zero-based index. The result is
        /// correct only if the new row is added at the end, since the index is derived from the
        /// count.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            this.View.Model.CreateNewEntryRow(entryKey);
            // After the append, count minus one is the last index. With 5 existing rows the count
            // becomes 6 and the method returns 5.
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }

        #region IDynamicFormViewPlugIn


        /// <summary>
        /// Reacts only to the button whose key equals F_BHR_Cancel. The match ignores case, so
        /// "f_bhr_cancel" also closes the form. Any other key gets only the base behaviour.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            // The base handler always runs before the close check.
            base.ButtonClick(e);
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                this.View.Close();
            }
        }
        #endregion
    }
}
