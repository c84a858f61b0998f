/*
 * Two dynamic-form plugins fill a help grid on the "F_JALMEREN_BaseTable" entry with one row per
 * column of the business summary report, pairing a caption in the user's language with a fixed
 * Chinese explanation. When the form loads, OnLoad calls GetFiledDesc, which clears the entry,
 * appends rows through AddNewRowToEntity, writes both cells by the returned row index and then
 * refreshes the grid. BizSummaryDesc_New follows the same path but explains a different column
 * set: it shows store names and 原价食品金额, and bases its averages on 结账金额 instead of 收入金额. In both
 * classes, the button keyed F_BHR_Cancel closes the form.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.App;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 营业汇总报表字段说明
    /// </summary>
    [Description("营业汇总报表字段说明")]
    public class BizSummaryDesc : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Runs the base load first, then rebuilds the help rows, so the grid is rebuilt every time
        /// the form loads.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.GetFiledDesc();
        }

        /// <summary>
        /// Fills the help grid with one row per report column: the localized column caption in
        /// F_JALMEREN_FieldName1 and a fixed Chinese explanation in F_JALMEREN_Desc1. Rows appear in the
        /// order they are added here, so reordering the blocks reorders the help list.
        /// </summary>
        void GetFiledDesc() 
        {
            // One entry key drives the clearing, every row append and the final UpdateView, so it
            // must match the entry key in the form's metadata or the rows will not land in the
            // grid.
            string entity = "";
            entity = "F_JALMEREN_BaseTable";

            // All row creation and cell writes fall between BeginIniti and EndIniti, and the grid
            // is redrawn only after EndIniti. Clearing the entry first keeps a reload from leaving
            // old rows ahead of the new ones.
            this.View.Model.BeginIniti();

            //清除现有分录行
            this.View.Model.DeleteEntryData(entity);

            //开始写入新的数据
            int row = AddNewRowToEntity(entity);
            // The caption text comes from ResManager.LoadKDString and is wrapped in a LocaleValue
            // keyed by the current user's LCID, then cast to a plain string. The grid therefore
            // shows the caption in the user's language, falling back to the Chinese default passed
            // in.
            string fld = (string)new LocaleValue(ResManager.LoadKDString("组织", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            // The explanation is a plain literal and goes through no resource lookup, so it stays
            // in Chinese whatever the user's locale.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", row);

            // Each block repeats the same three steps: append a row, get its index, then write the
            // caption and the explanation. After the DeleteEntryData call the indices run 0, 1, 2
            // and so on, ending at 19 for the twentieth and last row.
            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("营业日期", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1",fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "营业日期（清机起始日期）", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("星期", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "营业日期对应的星期", row);

            row = AddNewRowToEntity(entity);
            // The explanation text says this count covers only normal bills for the business date.
            fld = (string)new LocaleValue(ResManager.LoadKDString("账单数(TC)", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应营业日期的正常账单数量", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("人数", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "消费人数", row);

            row = AddNewRowToEntity(entity);
            // The food, service and room rows (食品费, 服务费, 房费) are the three addends in the 收入金额
            // formula further down.
            fld = (string)new LocaleValue(ResManager.LoadKDString("食品费", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应账单食品费之和", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("服务费", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应账单服务费之和", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("房费", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应账单房费之和", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("优惠金额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            // The text defines discount as 减免金额 plus 折扣金额, so a 20 reduction and a 10 percentage
            // discount give 优惠金额 30.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "优惠金额=减免金额+折扣金额", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("客付金额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应账单客付金额之和", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("找赎", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应账单找赎金额之和", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("收入金额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            // The text gives two equal routes. With food 500, service 50, room 100 and discount
            // 30, the first route gives 500+50+100−30 = 620. With a customer payment of 700 and
            // change of 80, the second gives 700−80 = 620.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "收入金额=食品费+服务费+房费-优惠金额，或收入金额=客付金额-找赎", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("营收金额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            // 营收金额 and 非营收金额 split 收入金额 by whether the bill is marked "营收" (revenue) or "非营收"
            // (non-revenue).
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应账单为“营收”的收入金额之和", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("非营收金额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应账单为“非营收”的收入金额之和", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("人均消费", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            // Per-person spend is 收入金额 divided by 人数, with 0 shown when 人数 is 0. For example, 620
            // over 4 people gives 155.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应营业日期的人均消费，人均消费=收入金额/人数，人数为0时人均消费等于0", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("单均消费（AC）", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            // Per-bill spend divides 收入金额 by the bill count, with 0 when the count is 0. For
            // example, 620 over 2 bills gives 310.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应营业日期的单均消费，单均消费=收入金额/账单数，账单数为0时单均消费等于0", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("上座率", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            // Seat occupancy per the text: 30 guests over 120 seats gives 30/120×100% = 25%.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "上座率=人数/座位总数*100%", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("翻台率", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            // Table turnover subtracts the table count before dividing. For example, 45 bills with
            // 30 tables gives (45−30)/30 = 0.5, and a day with fewer bills than tables gives a
            // negative value.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "翻台率=（账单数-房台总数）/房台总数", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("结算方式", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            // The settlement-method columns are not fixed; they follow the payment methods chosen
            // in the report's filter dialog, so this single row stands for all of them.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "结算方式名称，由过滤弹出框的付款方式条件动态生成，如银联POS、现金、微信支付等", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("结算方式合计", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应营业日期的各结算方式的收入金额之和", row);

            // Closes the initialization bracket opened by BeginIniti. UpdateView on the same entry
            // key then redraws the grid so the twenty new rows become visible.
            this.View.Model.EndIniti();
            this.View.UpdateView(entity);
        }

        /// <summary>
        /// Appends an empty row to the named entry and returns its zero-based index as row count
        /// minus one. This assumes CreateNewEntryRow adds the row at the end. With an empty entry
        /// the first call returns 0; with 5 rows present it returns 5.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            this.View.Model.CreateNewEntryRow(entryKey);           
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// The base handler runs first. Only the key F_BHR_Cancel, compared case-insensitively,
        /// closes the form; other buttons get no extra handling here.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                this.View.Close();
            }
        }
    }

    /// <summary>
    /// 营业汇总报表字段说明
    /// </summary>
    [Description("营业汇总报表字段说明")]
    public class BizSummaryDesc_New : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Same load sequence as BizSummaryDesc: base load, then a full rebuild of the help rows.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.GetFiledDesc();
        }

        /// <summary>
        /// Builds the same twenty-row layout as the older form, with these differences: the first
        /// row describes store names, the date row drops the closing-start note, the food row is
        /// captioned 原价食品金额, and a 结账金额 row takes the place of 收入金额. 结账金额 is listed before 优惠金额,
        /// although its formula uses 优惠金额.
        /// </summary>
        void GetFiledDesc()
        {
            string entity = "";
            entity = "F_JALMEREN_BaseTable";

            this.View.Model.BeginIniti();

            //清除现有分录行
            this.View.Model.DeleteEntryData(entity);

            //开始写入新的数据
            int row = AddNewRowToEntity(entity);
            // The caption is localized as in the older form, while the explanation calls this
            // value the store name.
            string fld = (string)new LocaleValue(ResManager.LoadKDString("组织", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "门店名称", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("营业日期", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "营业日期", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("星期", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "营业日期对应的星期", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("账单数(TC)", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应营业日期的正常账单数量", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("人数", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应营业日期的消费人数", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("原价食品金额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应账单食品费之和", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("服务费", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应账单服务费之和", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("房费", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应账单房费之和", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("结账金额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            // Uses the same arithmetic as 收入金额 in the older form, but with 原价食品金额. For example,
            // 500+50+100−30 = 620, and 700−80 gives the same 620.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "结账金额=原价食品金额+服务费+房费-优惠金额，或结账金额=客付金额-找赎", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("优惠金额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "优惠金额=减免金额+折扣金额", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("客付金额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应账单客付金额之和", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("找赎", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应账单找赎金额之和", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("营收金额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应账单为“营收”的收入金额之和", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("非营收金额", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应账单为“非营收”的收入金额之和", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("人均消费", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            // Both averages here divide 结账金额, not 收入金额, and show 0 when the divisor is 0. For
            // example, 620 over 4 people gives 155.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应营业日期的人均消费，人均消费=结账金额/人数，人数为0时人均消费等于0", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("单均消费（AC）", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应营业日期的单均消费，单均消费=结账金额/账单数，账单数为0时单均消费等于0", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("上座率", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "上座率=人数/座位总数*100%", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("翻台率", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "翻台率=（账单数-房台总数）/房台总数", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("结算方式", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "结算方式名称，由过滤弹出框的付款方式条件动态生成，如银联POS、现金、微信支付等", row);

            row = AddNewRowToEntity(entity);
            fld = (string)new LocaleValue(ResManager.LoadKDString("结算方式合计", "016054000000442", SubSystemType.FI), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", fld, row);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "对应营业日期的各结算方式的收入金额之和", row);

            // As in the older form, the grid is redrawn only after the initialization bracket
            // closes.
            this.View.Model.EndIniti();
            this.View.UpdateView(entity);
        }

        /// <summary>
        /// Returns the zero-based index of the appended row, computed as count minus one, in the
        /// same way as the older form's helper.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            this.View.Model.CreateNewEntryRow(entryKey);
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// Closes the form for the button keyed F_BHR_Cancel, matched case-insensitively; other
        /// keys only reach the base handler.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                this.View.Close();
            }
        }
    }
}
