/*
 * Builds the field-description grid for an employee sales summary report and opens it from the
 * report. Two dynamic-form plugins each clear the entry F_JALMEREN_BaseTable when the form loads.
 * They then refill it row by row, pairing a localized column caption with a fixed Chinese
 * explanation. The first plugin writes 18 rows and the `_New` variant writes 12. The report client
 * plugin handles two toolbar buttons, and each one opens a description form by form id as a modal
 * dialog. Row filling relies on `AddNewRowToEntity` returning the index of the row it just
 * appended, so every `SetValue` call lands on that row.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using IxbeNo.FIN.HS.Business.PlugIn;
using Kingdee.BOS.Core.CommonFilter;

using System.Data.SqlClient;
using Kingdee.BOS;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 员工销售汇总报表字段说明插件
    /// </summary>
    [Description("员工销售汇总报表字段说明")]
    public class EmployeeSalesSummaryDesc : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Calls base first, then fills the grid, so the grid is rebuilt from scratch every time
        /// the form loads.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.GetFiledDesc();
        }

        /// <summary>
        /// Fills F_JALMEREN_BaseTable with one row per report column: the column caption goes in
        /// F_JALMEREN_FieldName1 and its meaning goes in F_JALMEREN_Desc1. The rows appear in the order they
        /// are added here.
        /// </summary>
        private void GetFiledDesc()
        {
            string sql = "";
            sql = @"F_JALMEREN_BaseTable";
            // Opens an initialization bracket on the model that is closed by `EndIniti` just
            // before the view refresh. Any early exit added between the two calls must still reach
            // `EndIniti`.
            View.Model.BeginIniti();
            // Clearing the entry first keeps reloads from stacking duplicate rows. It also makes
            // row indexes restart at 0, so the first `AddNewRowToEntity` call below returns 0, the
            // next returns 1, and so on.
            this.View.Model.DeleteEntryData("F_JALMEREN_BaseTable");
            int row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            // The caption is looked up by resource key with the Chinese text as its fallback. It
            // is then wrapped in a `LocaleValue` for the current user's locale and cast back to a
            // string before being stored.
            string FieldName = ResManager.LoadKDString("组织", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            // The caption goes into the `FieldName1` column and the explanation into `Desc1`, both
            // on the row index just returned. If that index is wrong, the text overwrites a
            // different row.
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", row);
            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("员工编码", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "员工编码", row);
            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("员工名称", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "员工名称", row);

            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("部门编码", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "员工的所属部门编码", row);
            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("部门名称", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "员工所属的部门名称", row);

            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("下单数量", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单数量", row);

            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("下单金额", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单金额", row);

            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("取消数量", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消数量", row);

            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("取消金额", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消金额", row);

            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("销售数量", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            // The description states the derivation as text only; nothing here computes it. For
            // example, 10 ordered and 2 cancelled reads as 8 sold.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "销售数量=下单数量-取消数量", row);


            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("销售金额", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "销售金额=下单金额-取消金额", row);

            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("招待数量", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品招待（赠送）数量", row);

            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("招待金额", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品招待（赠送）金额", row);

            // This row is the discount amount that the net-amount formula below subtracts.
            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("分项优惠金额", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品优惠金额", row);
            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("净售数量", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            // Net quantity also removes the hospitality (complimentary) quantity. For example, 10
            // ordered, 2 cancelled and 1 complimentary gives 7.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "净售数量=下单数量-取消数量-招待数量", row);
            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("净售金额", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            // Net amount subtracts four terms, discount included. For example, 100 ordered, 20
            // cancelled, 10 complimentary and 5 discount gives 65.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "净售金额=下单金额-取消金额-招待金额-优惠金额", row);

            // Commission appears twice, once including hospitality and once excluding it. These
            // are the last two of the 18 rows.
            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("提成金额（含招待）", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "员工的提成金额（含招待）", row);

            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("提成金额（不含招待）", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "员工的提成金额（不含招待）", row);

        
            // Closes the initialization bracket only after every row and value is in place.
            View.Model.EndIniti();
            // Refreshes the grid control so the rows written to the model become visible.
            this.View.UpdateView("F_JALMEREN_BaseTable");
        }

        /// <summary>
        /// Appends a row and returns its zero-based index as the row count minus one, which assumes
        /// new rows go at the end. For example, with 3 existing rows the new row makes 4 and the
        /// method returns 3.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            this.View.Model.CreateNewEntryRow(entryKey);
            return (this.View.Model.GetEntryRowCount(entryKey) - 1);
        }

        /// <summary>
        /// Base handling always runs first. The form closes only for the button key F_BHR_Cancel,
        /// matched without regard to case, and any other key gets no extra handling.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            if (e.Key.EqualsIgnoreCase("F_BHR_Cancel"))
            {
                //像下面代码这样关闭窗体  
                View.Close();
            }
        }
    }
    /// <summary>
    /// 员工销售汇总报表字段说明插件
    /// </summary>
    [Description("员工销售汇总报表字段说明")]
    public class EmployeeSalesSummaryDesc_New : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Same load flow as the class above, but it fills the shorter 12-row layout.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.GetFiledDesc();
        }

        /// <summary>
        /// Writes 12 rows instead of 18. All quantity rows (ordered, cancelled, sold) come before
        /// the matching amount rows. There are no hospitality, discount or net rows, and a single
        /// commission row replaces the two variants.
        /// </summary>
        private void GetFiledDesc()
        {
            string sql = "";
            sql = @"F_JALMEREN_BaseTable";
            View.Model.BeginIniti();
            this.View.Model.DeleteEntryData("F_JALMEREN_BaseTable");
            int row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            string FieldName = ResManager.LoadKDString("组织", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", row);
            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("员工编码", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "员工编码", row);
            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("员工名称", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "员工名称", row);

            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("部门编码", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "员工的所属部门编码", row);
            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("部门名称", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "员工所属的部门名称", row);

            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("下单数量", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单数量", row);

            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("取消数量", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消数量", row);

            // The sold-quantity formula row follows directly after its two inputs, unlike the
            // interleaved order in the 18-row layout.
            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("销售数量", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "销售数量=下单数量-取消数量", row);

            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("下单金额", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单金额", row);

            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("取消金额", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消金额", row);
            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("销售金额", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "销售金额=下单金额-取消金额", row);

            // This single commission row makes no statement about hospitality.
            row = AddNewRowToEntity("F_JALMEREN_BaseTable");
            FieldName = ResManager.LoadKDString("提成金额", "016054000000442", SubSystemType.FIN);
            FieldName = (string)new Kingdee.BOS.LocaleValue(FieldName,
                               this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "员工的提成金额", row);


            // Must stay after the last `SetValue` and before the view refresh, as in the 18-row
            // layout.
            View.Model.EndIniti();
            this.View.UpdateView("F_JALMEREN_BaseTable");
        }

        /// <summary>
        /// Same append-and-return-last-index helper as in the class above. For example, after the
        /// clear, the first call returns 0.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            this.View.Model.CreateNewEntryRow(entryKey);
            return (this.View.Model.GetEntryRowCount(entryKey) - 1);
        }

        /// <summary>
        /// Same close-on-cancel handling as the first description plugin.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            if (e.Key.EqualsIgnoreCase("F_BHR_Cancel"))
            {
                //像下面代码这样关闭窗体  
                View.Close();
            }
        }
    }



    /// <summary>
    /// Report client plugin derived from `DiningRptCommon`. Its own code only routes the two
    /// description toolbar buttons to their forms.
    /// </summary>
    [Description("员工销售汇总报表客户端插件")]
    public class EmployeeSalesSummaryRpt : DiningRptCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// The override is empty and does not call `base.OnInitialize`, so no base initialization
        /// runs for this report at this step.
        /// </summary>
        public override void OnInitialize(InitializeEventArgs e)
        {
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

        }

        /// <summary>
        /// The key is upper-cased, so button keys match without regard to case. Neither the matched
        /// keys nor any other key are passed on to `base.BarItemClick`.
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            switch (e.BarItemKey.ToUpper())
            {
                case "TBDESC":    // 打开字段说明窗口
                    this.OpenFiledDesc(e);
                    break;
                case "TBDESC_NEW":
                    this.OpenFiledDesc_New(e);
                    break;
                default: return;

            }
        }

        /// <summary>
        /// Opens the 18-row-style description form by its form id as a modal dialog. The callback
        /// is empty, so nothing comes back to the report when it closes.
        /// </summary>
        private void OpenFiledDesc(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter parameter = new DynamicFormShowParameter();
            parameter.FormId = "JALMEREN_EmployeeSalesSummaryDesc1";
            parameter.OpenStyle.ShowType = ShowType.Modal;
            this.View.ShowForm(parameter, (FormResult result) => { });
        }
        /// <summary>
        /// Same as above but for the `_New` description form id. Only the form id differs between
        /// the two openers.
        /// </summary>
        private void OpenFiledDesc_New(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter parameter = new DynamicFormShowParameter();
            parameter.FormId = "JALMEREN_EmployeeSalesSummaryDesc_New";
            parameter.OpenStyle.ShowType = ShowType.Modal;
            this.View.ShowForm(parameter, (FormResult result) => { });
        }
    }
}
