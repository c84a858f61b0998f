/*
 * Fills a pop-up help form for a time-period turnover report with a fixed table that pairs each
 * report column caption with its explanation. On load, GetFiledDesc clears the
 * F_JALMEREN_BaseTable entry inside a BeginIniti/EndIniti bracket and appends twenty-one rows in
 * display order through AddNewRowToEntity. It sets a localized caption and a literal explanation
 * on each row, then redraws the entry once at the end. F_BHR_Cancel closes the form, and no other
 * button is handled.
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
    /// The plug-in keeps no fields. Every load rebuilds the grid from the literals in GetFiledDesc.
    /// </summary>
    [Description("时段营业额报告字段说明")]
    public class StageTurnoverNewRptDesc : AbstractDynamicFormPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            //界面上写死的单据体
            GetFiledDesc();
        }

        /// <summary>
        /// Each column takes one block of three steps: append a row and take its index, write the
        /// caption, then write the explanation. Block order is display order. The list covers
        /// store, period, bill, amount and headcount figures, plus the dine-in, delivery and
        /// take-out splits.
        /// </summary>
        private void GetFiledDesc()
        {
            string EntityName = "";
            EntityName = "F_JALMEREN_BaseTable";
            this.View.Model.BeginIniti();
            // Without this clear, reloading would add twenty-one more rows after any rows already
            // in the entry.
            this.View.Model.DeleteEntryData(EntityName);
            //门店编码
            int rowIndex= this.AddNewRowToEntity(EntityName);
            // The caption is the LoadKDString default text wrapped in a LocaleValue for the user's
            // LCID. The explanation written next is a plain literal.
            string FiledName = (string)new LocaleValue(ResManager.LoadKDString("门店编码", "016054000000442", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            // rowIndex points at the row just appended, so each pair of SetValue calls lands in
            // its own row.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "门店编码", rowIndex);
            //门店名称
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("门店名称", "016054000000442", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "门店名称", rowIndex);
            //时段
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("时段", "016054000000442", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "统计时段", rowIndex);
            //结账金额
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("结账金额", "016054000000442", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "各时段账单交易额之和", rowIndex);
            //账单数
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("账单数", "016054000000442", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "时段内的账单数", rowIndex);
            //累计账单数
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("累计账单数", "016054000000442", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "累积账单数", rowIndex);
            //平均结账金额
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("平均结账金额", "016054000000442", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            // This is display text only, and nothing here computes it. A period with a checkout
            // amount of 1200 over 40 bills reads as an average of 30.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "平均结账金额=结账金额/账单数", rowIndex);
            //累计结账金额
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("累计结账金额", "016054000000442", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "累积交易金额", rowIndex);
            //累计平均结账金额
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("累计平均结账金额", "016054000000442", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            // The cumulative average uses running totals: a cumulative amount of 3000 over 120
            // cumulative bills reads as 25.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "累计平均结账金额=累计结账金额/累积账单数", rowIndex);
            //时段营业占比
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("时段营业占比", "016054000000442", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            // The share is expressed as a percentage: 1200 out of a total of 6000 reads as 20.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "时段结账金额占总金额比例，时段营业占比=时段内结账金额/总结账额*100", rowIndex);
            //tc百分比
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("TC百分比", "016054000000442", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            // This ratio text carries no *100 factor: 40 bills out of 200 reads as 0.2.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "时段内账单次数/总账单数", rowIndex);
            //人数
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("人数", "016054000000442", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "消费人数", rowIndex);
            //累积人数
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("累积人数", "016054000000442", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "累积人数", rowIndex);
            //人均消费
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("人均消费", "016054000000442", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            // A checkout amount of 1200 over 48 people reads as 25 per person.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "人均消费=结账金额/人数", rowIndex);
            //堂食TC
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("堂食TC", "016054000000442", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            // Dine-in is what is left after delivery and take-out: 40 bills with 8 delivery and 5
            // take-out leaves 27.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "堂食TC=账单数-外卖TC-外带TC", rowIndex);
            //堂食结账金额
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("堂食结账金额", "016054000000442", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            // The same split applies to amounts: 1200 less 300 for delivery and 100 for take-out
            // leaves 800.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "堂食结账金额=结账金额-外卖结账金额-外带结账金额", rowIndex);
            //外卖TC
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("外卖TC", "016054000000442", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "外卖账单数", rowIndex);
            //外卖结账金额
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("外卖结账金额", "016054000000442", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "外卖结账金额", rowIndex);
            //外带TC
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("外带TC", "016054000000442", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "外带账单数", rowIndex);
            //外带结账金额
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("外带结账金额", "016054000000442", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "外带结账金额", rowIndex);
            //累计人均消费
            rowIndex = this.AddNewRowToEntity(EntityName);
            FiledName = (string)new LocaleValue(ResManager.LoadKDString("累计人均消费", "016054000000442", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FiledName, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "累积人均消费=累积结账金额/累积人数", rowIndex);
            
            // EndIniti closes the bracket opened before the clear. UpdateView follows, so the
            // redraw shows the finished list of twenty-one rows.
            this.View.Model.EndIniti();
            this.View.UpdateView(EntityName);
        }

        /// <summary>
        /// Depends on CreateNewEntryRow appending at the end, so the count minus one is the new
        /// row's zero-based index. After the clear, the first call returns 0 and the twenty-first
        /// returns 20.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            this.View.Model.CreateNewEntryRow(entryKey);
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }

        #region 表头事件
        /// <summary>
        /// Runs base handling, then closes the form only for F_BHR_Cancel, compared without regard
        /// to case. Other keys do nothing more here.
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
