/*
 * Fills the help grid for the food sales summary report with one row per column, each holding a
 * caption and its meaning, when the form loads. OnLoad calls GetFiledDesc, which empties the
 * F_FoodSalesSummaryRpt_BaseTable entry and adds 21 rows through AddNewRowToEntity. All writes sit
 * inside a BeginIniti/EndIniti pair and are followed by a single view refresh. ButtonClick closes
 * the form for the F_BHR_Cancel key.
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
    /// 食品销售汇总报表字段说明
    /// </summary>
    [Description("食品销售汇总报表字段说明")]
    public class FoodSalesSummaryRptDesc : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// The base load runs before the grid is rebuilt, so the model is ready when rows are
        /// created.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The help rows are regenerated on each load rather than read from stored data.
            this.GetFiledDesc();
        }

        /// <summary>
        /// Writes one grid row per summary report column: the localized caption goes into
        /// F_JALMEREN_FieldName1 and the meaning into F_JALMEREN_Desc1, in the order added.
        /// </summary>
        private void GetFiledDesc()
        {
            string entryKey = "";
            // This key must name the entry on this form. It is different from the detail report's
            // entry key, so each form fills only its own grid.
            entryKey = "F_FoodSalesSummaryRpt_BaseTable";

            int row = 0;
            string name = "";
            // All row creation and value writes below happen between BeginIniti and EndIniti, so
            // the rebuild counts as model initialization.
            this.View.Model.BeginIniti();
            // Emptying the entry first stops repeated loads from stacking duplicate rows, and lets
            // row indexes start again at 0.
            this.View.Model.DeleteEntryData(entryKey);

            #region 添加基本字段
            // On a freshly cleared entry, the first call raises the row count to 1 and returns
            // index 0. Each later call returns the next index.
            row = AddNewRowToEntity(entryKey);
            // The caption is looked up through ResManager.LoadKDString, with the Chinese text as
            // fallback, then wrapped in a LocaleValue for the user's LCID and cast to string. The
            // description literal on the next lines is not localized.
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("组织", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            // Both values go to the same explicit row index, which pairs the caption and
            // description on one grid row.
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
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
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品大类下级的食品小类", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("食品类型", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品类型有普通食品和套餐两种", row);



            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("折后食品均价", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // Unlike the detail report's average price, this average uses net figures. For
            // example, a net amount of 80 over a net quantity of 8 gives 10.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "折后食品均价=净售金额/净售数量", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("下单数量", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单数量", row);



            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("取消数量", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品的取消数量", row);

            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("销售数量", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "销售数量=下单数量-取消数量", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("赠送数量", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // Here the gift quantity is the same figure as the complimentary quantity that is
            // subtracted in the net quantity row.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品招待（赠送）数量", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("净售数量", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // Worked example: 10 ordered, 2 cancelled and 1 complimentary gives a net quantity of
            // 7.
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
            // The sales amount is the pre-discount value. For example, 100 ordered minus 10
            // cancelled gives 90.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "销售金额=下单金额-取消金额=原价食品金额", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("赠送金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品招待（赠送）金额", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("净售金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // Continuing the example: 90 minus 5 complimentary and 5 preferential gives a net
            // amount of 80, which equals the discounted food value.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "净售金额=下单金额-取消金额-招待金额-优惠金额=折后食品金额", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("优惠金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品优惠金额", row);

            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("折扣金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            // This description is the short form. The detail report's discount row carries a
            // longer text with a worked 80% example.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "打折扣除金额", row);


            row = AddNewRowToEntity(entryKey);
            name = (string)new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("折后金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.APP, new object[] { }), this.Context.UserLocale.LCID);

            this.View.Model.SetValue("F_JALMEREN_FieldName1", name, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品打折后的金额", row);

            #endregion

            // EndIniti must come before UpdateView so the refresh shows the completed set of 21
            // rows.
            this.View.Model.EndIniti();
            this.View.UpdateView(entryKey);
        }

        /// <summary>
        /// Appends a row to the entry and returns its zero-based index, taken as the new count
        /// minus one. With 3 rows already present it returns 3.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            this.View.Model.CreateNewEntryRow(entryKey);
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }

        #region IDynamicFormViewPlugIn


        /// <summary>
        /// Closes the form only when the clicked key matches F_BHR_Cancel, ignoring case, after the
        /// base handler has run. Other buttons are left to the base class.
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
