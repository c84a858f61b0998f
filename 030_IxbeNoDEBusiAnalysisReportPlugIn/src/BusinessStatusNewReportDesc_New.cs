/*
 * Fills a field-description form's entry with a fixed list of 28 report column captions and their
 * meanings when the form loads, and closes the form on its cancel button. OnLoad calls
 * GetFiledDesc, which empties the entry inside a BeginIniti/EndIniti pair and then, for each
 * column, appends a row through AddNewRowToEntity and writes a localized caption and a literal
 * description at the returned index. The list runs from store code and name through revenue, bill
 * and diner counts, the meal-period and dining-channel figures, and ends with the over/short
 * amount. A single UpdateView at the end shows the result.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using IxbeNo.DE.App.BusiAnalysis.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm;
using IxbeNo.DE.Common;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// Plug-in class with no state of its own; each row it writes lives in the view's model, not in
    /// the class.
    /// </summary>
    [Description("营业状况一览表字段说明")]
    public class BusinessStatusNewReportDesc_New : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// The base load runs before the rows are built, and the list is rebuilt on every load.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.GetFiledDesc();
        }

        /// <summary>
        /// 获取字段相关描述
        /// </summary>
        private void GetFiledDesc()
        {
            // The entry key addresses every row call below and must match the entry identifier in
            // the form metadata.
            string entryKey = "";
            entryKey = "F_BusinessStatusNewReportDesc_BaseTable";
            // Opens the batch that EndIniti closes; all row creation and value writes stay between
            // the two calls.
            this.View.Model.BeginIniti();
            // Emptying the entry first makes the first appended row index 0 and stops a repeated
            // load from stacking a second list on top of the first.
            this.View.Model.DeleteEntryData(entryKey);
            // Each block follows one pattern: append a row, keep its index in nIndex, then write
            // the caption and description at that index before the next append changes nIndex.
            int nIndex = AddNewRowToEntity(entryKey);
            // The caption is loaded through ResManager, wrapped in a LocaleValue for the user's
            // LCID and cast back to string before it is written.
            string fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"门店编码", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            // F_JALMEREN_FieldName1 takes the caption and F_JALMEREN_Desc1 its explanation, both
            // at the same row.
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            // The description is a literal written directly, so it does not change with the user's
            // locale.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "门店编码", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"门店名称", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "门店名称", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            // This caption is the short word for date, while its description names it as the
            // business date, the start date of the clearing period.
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"日期", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "营业日期（清机起始日期）", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"工作站", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "收银工作站", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"营业额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            // Revenue here is the checkout amount, equal to the discounted bill amount and the
            // income amount, and it is the divisor for the per-person, AC and share rows.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "账单的营业额（营业额=结账金额=折后账单金额=收入金额）", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"账单数（TC）", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "账单交易次数", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"人数", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "消费人数", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"人均消费", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            // Per-person spend divides revenue by diners: 900 over 45 diners reads as 20.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "人均消费=营业额/人数", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"单均消费（AC）", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            // AC divides revenue by bills: 900 over 30 bills reads as 30.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "单均消费=营业额/账单数", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"早市单数", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            // The meal-period rows split the day at 05:00, 10:30 and 15:00, and the evening window
            // wraps past midnight back to 05:00.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "早市账单数（05:00至10:30的账单数量）", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"早市营业额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "早市营业额（05:00至10:30的账单金额之和）", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"早市营业额占比", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            // Share rows are segment revenue over total revenue times 100; 225 of 900 reads as 25.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "早市营业额占比=早市营业额/营业额*100", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"午市单数", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "午市账单数（10:30至15:00的账单数量）", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"午市营业额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "午市营业额（10:30至15:00的账单数量）", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"午市营业额占比", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "午市营业额占比=午市营业额/营业额*100", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"晚市单数", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "晚市账单数（15:00至05:00的账单数量）", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"晚市营业额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "晚市营业额（15:00至05:00的账单数量）", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"晚市营业额占比", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "晚市营业额占比=晚市营业额/营业额*100", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"堂食单数", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            // Dine-in count is derived by subtraction: 30 bills less 6 delivery and 4 takeaway
            // reads as 20.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "堂食次数=账单数-外卖次数-外带次数", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"堂食营业额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "堂食营业额=营业额-外卖营业额-外带营业额", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"堂食营业额占比", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "堂食营业额占比=堂食营业额/营业额*100", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"外卖单数", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "外卖账单数", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"外卖营业额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "外卖营业金额", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"外卖营业额占比", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "外卖营业额占比=外卖营业额/营业额*100", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"外带单数", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "外带账单数", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"外带营业额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "外带营业金额", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"外带营业额占比", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "外带营业额占比=外带营业额/营业额", nIndex);

            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"长短金额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            // The final row is the difference between the counted amount and the system bill
            // amount.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "清点金额与系统账单金额的差额", nIndex);

            // Ends the initialization batch after the last value has been written.
            this.View.Model.EndIniti();
            // Redraws only this entry so the rows written to the model appear on screen.
            this.View.UpdateView(entryKey);
        }
        /// <summary>
        /// 增加一行并返回行号
        /// </summary>
        /// <param name="entryKey"></param>
        /// <returns></returns>
        protected int AddNewRowToEntity(string entryKey)
        {
            // Adds one row to the named entry; the index logic below takes it to be the last row.
            this.View.Model.CreateNewEntryRow(entryKey);
            // The count already includes the new row, so subtracting 1 gives its zero-based index;
            // going from 2 rows to 3 returns 2.
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// Every button click gets the base handling; closing happens only for the cancel key.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // The comparison ignores case, and any key other than the cancel key leaves the form
            // open.
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel")) {
                this.View.Close();
            }
        }
    }
}
