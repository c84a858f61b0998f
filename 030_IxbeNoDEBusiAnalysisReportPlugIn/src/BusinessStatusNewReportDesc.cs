/*
 * Fills a dynamic form's entry grid with a fixed list of report column captions and their meanings
 * when the form loads, and closes the form when its cancel button is clicked. OnLoad calls
 * GetFiledDesc, which empties the entry and then, for each of 33 columns, appends a row through
 * AddNewRowToEntity and writes a localized caption and a plain description into that row. All
 * model writes sit inside one BeginIniti/EndIniti pair, and the grid is refreshed once at the end.
 * The grid shows the rows in the order of the calls, so moving a block moves that row in the help
 * list.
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
    /// Plug-in bound to the field-description form; it has no fields of its own and works only
    /// through the View, Model and Context supplied by the base class.
    /// </summary>
    [Description("营业状况一览表字段说明")]
    public class BusinessStatusNewReportDesc : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Base load handling runs first, then the description rows are rebuilt, so the list is
        /// filled each time the form loads.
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
            // Both columns of every row belong to this one entry; the key must match the entry's
            // identifier in the form metadata, because every row operation below is addressed by
            // it.
            string entryKey = "";
            entryKey = "F_BusinessStatusNewReportDesc_BaseTable";
            // Every row creation and value write below happens between this call and EndIniti, so
            // the whole list is written as one initialization batch.
            this.View.Model.BeginIniti();
            // Clearing first makes the entry start empty, so the first AddNewRowToEntity returns
            // index 0 and a repeated load does not add a second copy after rows already present.
            this.View.Model.DeleteEntryData(entryKey);
            // nIndex is reused for each row: every block appends a row and then writes both fields
            // at the index just returned, so each pair of SetValue calls must follow its own
            // AddNewRowToEntity call.
            int nIndex = AddNewRowToEntity(entryKey);
            // The caption goes through ResManager with the Chinese text, a resource ID and the FI
            // subsystem, is wrapped in a LocaleValue for the user's locale LCID, and is cast back
            // to a string before it is stored.
            string fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"门店名称", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            // F_JALMEREN_FieldName1 holds the column caption and F_JALMEREN_Desc1 its meaning;
            // both are written at the same row index.
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            // Descriptions are literal strings written straight to the model without ResManager,
            // so they show the same text whatever the user's locale.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "门店名称", nIndex);
            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString("门店编码", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "门店编码", nIndex);
            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"营业日期", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "营业日期（清机起始日期）", nIndex);
            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"工作站", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "收银工作站", nIndex);
            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"营业额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            // Revenue is defined as the checkout amount, equal to the discounted bill amount and
            // the income amount; the AC, per-person and share rows below all divide by this
            // figure.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "账单的营业额（营业额=结账金额=折后账单金额=收入金额）", nIndex);
            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"账单数（TC）", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "账单交易次数", nIndex);
            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"单均消费（AC）", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            // The text gives AC as revenue divided by bill count; for example, 1200 in revenue
            // over 40 bills reads as 30.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "单均消费=营业额/账单数", nIndex);
            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"人数", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "消费人数", nIndex);
            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"人均消费", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            // Per-person spend divides the same revenue by the number of diners, so 1200 over 60
            // diners reads as 20.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "人均消费=营业额/人数", nIndex);
            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"早市单数", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            // The morning, lunch and evening rows split the day at 05:00, 10:30 and 15:00, and the
            // evening window runs from 15:00 past midnight to 05:00.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "早市账单数（05:00至10:30的账单数量）", nIndex);
            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"早市营业额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "早市营业额（05:00至10:30的账单金额之和）", nIndex);
            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"早市营业额占比", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            // Share rows divide a segment's revenue by total revenue and multiply by 100, so 300
            // in morning revenue out of 1200 reads as 25.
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
            // Dine-in figures come from subtraction rather than a direct count: with 40 bills, 8
            // delivery and 5 takeaway, dine-in reads as 27.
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
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"免单数", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "账单免单次数", nIndex);
            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"免单金额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            // The text tells a whole-bill waiver apart from a gift of a single food item.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "账单免单金额，免单：整单免费；赠送：单食品赠送", nIndex);
            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"长短金额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            // The over/short amount is the difference between the counted amount and the system
            // bill amount.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "清点金额与系统账单金额的差额", nIndex);
            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"结算类型", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            // The last three rows describe the settlement-type section: the type name, its number
            // of transactions and the amount collected under it.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "结算类型名称", nIndex);
            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"笔数", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "该结算类型的交易次数", nIndex);
            nIndex = AddNewRowToEntity(entryKey);
            fieldCaption = (string)new LocaleValue(ResManager.LoadKDString(@"收款金额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            View.Model.SetValue("F_JALMEREN_FieldName1", fieldCaption, nIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "该结算类型的交易金额", nIndex);
            // Closes the batch opened before DeleteEntryData, so it has to come after the last
            // SetValue.
            this.View.Model.EndIniti();
            // Refreshes just this entry so the client shows the rows now held in the model.
            this.View.UpdateView(entryKey);
        }
        /// <summary>
        /// 增加一行并返回行号
        /// </summary>
        /// <param name="entryKey"></param>
        /// <returns></returns>
        protected int AddNewRowToEntity(string entryKey)
        {
            // Creates a row in the named entry; the index returned below takes the new row to be
            // the last one.
            this.View.Model.CreateNewEntryRow(entryKey);
            // Zero-based index: the count already includes the new row, so if 4 rows existed the
            // count becomes 5 and 4 is returned.
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// Base handling runs for every button; only the cancel key also closes the form.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // The key match ignores case, so F_BHR_CANCEL also closes the view, while any other
            // key leaves the form open.
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel")) {
                this.View.Close();
            }
        }
    }
}
