/*
 * Fills a pop-up help form for a set-meal sales summary report with a fixed table that pairs each
 * report column caption with a short explanation. On load, GetFiledDesc clears the
 * F_JALMEREN_BaseTable entry and then appends seventeen rows in a fixed order through
 * AddNewRowToEntity. It writes a caption and an explanation into each new row, then redraws the
 * grid once. All writes happen between BeginIniti and EndIniti on the model, and UpdateView runs
 * only after EndIniti. The only button handled is F_BHR_Cancel, which closes the form.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// The plug-in keeps no fields of its own. Every row it shows is built in code on each load, so
    /// adding or rewording a column means editing GetFiledDesc.
    /// </summary>
    [Description("套餐销售汇总报表字段说明")]
    public class SetMealSaleSummaryDesc_New : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// The table is rebuilt from scratch each time the form opens.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            //界面上写死的单据体
            GetFiledDesc();
        }

        /// <summary>
        /// Each column takes one block of three steps: append a row and take its index, write the
        /// caption into F_JALMEREN_FieldName1, then write the explanation into F_JALMEREN_Desc1.
        /// The order of the blocks is the order of the rows in the grid.
        /// </summary>
        private void GetFiledDesc()
        {
            string EntityName = "";
            // Every call in this method targets this one entry key, so renaming the entry on the
            // form only needs this assignment changed.
            EntityName = "F_JALMEREN_BaseTable";
            // Rows are cleared, added and filled while the model is in its BeginIniti state. The
            // matching EndIniti must run before the view is refreshed.
            this.View.Model.BeginIniti();
            // Clearing first makes the method repeatable. Without it, each load would append
            // another seventeen rows after any rows already in the entry.
            this.View.Model.DeleteEntryData(EntityName);
            //组织
            int rowIndex= this.AddNewRowToEntity(EntityName);
            // Only the caption in F_JALMEREN_FieldName1 goes through the resource lookup for the user's
            // language. The explanation in F_JALMEREN_Desc1 is always shown exactly as written here.
            string FiledName = (string)new LocaleValue(ResManager.LoadKDString("组织", "016054000000531", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            // rowIndex is the index of the row just appended, so both values go into that row and
            // not into row 0.
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", rowIndex);
            //食品编码
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("食品编码", "016054000000591", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品编码", rowIndex);
            //食品名称
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("食品名称", "016054000000566", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品名称", rowIndex);
            //食品部门
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("食品部门", "016054000000592", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品部门", rowIndex);
            //食品大类
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("食品大类", "016054000000579", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品大类", rowIndex);
            //食品小类
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("食品小类", "016054000000593", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品小类", rowIndex);
            //下单数量
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("下单数量", "016054000000571", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单数量", rowIndex);
            //食品取消数量
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("取消数量", "016054000000573", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品的取消数量", rowIndex);
            //销售数量
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("销售数量", "016054000000594", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            // The formula is display text only, and nothing here computes it. For example, 10
            // ordered and 2 cancelled reads as a sales quantity of 8.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "销售数量=下单数量-取消数量", rowIndex);
            //净售数量
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("净售数量", "016054000000595", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            // Net quantity also subtracts gifts: 10 ordered, 2 cancelled and 1 gifted gives 7.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "净售数量=下单数量-取消数量-赠送数量", rowIndex);
            //下单金额
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("下单金额", "016054000000572", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品下单金额之和", rowIndex);
            //取消金额
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("取消金额", "016054000000574", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品取消数量之和", rowIndex);
            //销售金额
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("销售金额", "016054000000596", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "销售金额=下单金额-取消金额", rowIndex);
            //净售金额
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("净售金额", "016054000000597", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            // The net amount text subtracts both gift and discount amounts from the ordered amount
            // less cancellations.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "净售金额=下单金额-取消金额-赠送金额-优惠金额", rowIndex);
            //优惠金额
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("优惠金额", "016054000000561", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "食品优惠金额", rowIndex);
            //食品销售均价
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("食品销售均价", "016054000000580", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            // The average-price texts divide an amount by the matching quantity. For example, a
            // sales amount of 80 over a sales quantity of 8 reads as 10.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "平均单价=销售金额/销售数量", rowIndex);
            //食品净售均价
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("食品净售均价", "016054000000598", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "净售平均单价=净售金额/净售数量", rowIndex);
            
            // EndIniti closes the bracket opened before the clear. UpdateView then redraws only
            // this entry, so the client shows all seventeen rows.
            this.View.Model.EndIniti();
            this.View.UpdateView(EntityName);
        }

        /// <summary>
        /// Returns the zero-based index of the row it just created, which relies on
        /// CreateNewEntryRow appending at the end. After the clear, the first call sees a count of
        /// 1 and returns 0, and the seventeenth call returns 16.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            this.View.Model.CreateNewEntryRow(entryKey);
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }

        #region 表头事件
        /// <summary>
        /// Base handling runs first. Only the F_BHR_Cancel key is acted on, matched regardless of
        /// case; every other key falls through unchanged.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            if(StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                this.View.Close();
            }
        }
        #endregion
    }
}
