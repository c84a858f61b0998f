/*
 * Fills a two-column description grid on a dynamic form each time the form loads, and closes the
 * form from a cancel button. OnLoad hands off to GetFiledDesc, which clears the entry
 * F_JALMEREN_STCSummaryRptDesc_BaseTable and then, inside one BeginIniti/EndIniti bracket, appends
 * 39 rows in a fixed order. Each row pairs a localized column label with a fixed explanatory text,
 * often a formula. AddNewRowToEntity supplies the zero-based index of each new row, and the two
 * SetValue calls that follow it write to that row. The rows begin with one organization row,
 * followed by a group for each measure: current period, previous period, increase amount and, for
 * all but the last two measures, increase ratio.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// Plugin for the description form; it keeps no state of its own and works only through
    /// this.View.Model and this.Context, which the AbstractDynamicFormPlugIn base supplies.
    /// </summary>
    [Description("同期对比分析报表字段说明")]
    public class STCSummaryRptDesc : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Subsystem argument given to every ResManager.LoadKDString call in this class, kept in
        /// one constant so all label lookups agree on it.
        /// </summary>
        private const SubSystemType ResourceSubSystem = (SubSystemType)13;

        /// <summary>
        /// Calls base.OnLoad first so the framework finishes its own load handling before the grid
        /// is rebuilt; since the rebuild runs on every load, any rows already in the entry are
        /// replaced each time.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.GetFiledDesc();
        }

        /// <summary>
        /// Builds the grid in one pass where every block repeats the same three steps: append a
        /// row, load and localize the label into F_JALMEREN_FieldName1, and write the literal
        /// explanation into F_JALMEREN_Desc1. The blocks run in display order, so a row's index is
        /// its position in this method, and inserting a new block shifts the index of every later
        /// row.
        /// </summary>
        private void GetFiledDesc()
        {
            string entityKey = "";
            // The key is assigned once and then used for the delete, for every row append and for
            // the final UpdateView, so changing the entry identifier only needs this line.
            entityKey = "F_JALMEREN_STCSummaryRptDesc_BaseTable";

            // Opens the model's initialization bracket; every row creation and SetValue call up to
            // EndIniti runs inside it, and any code added between the two must keep them paired.
            this.View.Model.BeginIniti();
            // Removing existing rows first keeps repeated loads from stacking duplicate rows, and
            // it makes the first AddNewRowToEntity call return index 0.
            this.View.Model.DeleteEntryData(entityKey);

            //增加行
            int rowIndex = this.AddNewRowToEntity(entityKey);
            // The label text goes through ResManager.LoadKDString, is wrapped in a LocaleValue for
            // the current user's LCID and is converted back to string. The Desc1 text, by
            // contrast, is a literal written as-is, so only labels pass through the resource
            // lookup.
            string FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("组织", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（结账金额）本期", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "本期账单金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（结账金额）上期", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "上期账单金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（结账金额）增减额", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            // The description defines the increase amount as current minus previous; for example,
            // a current closing amount of 120 and a previous one of 100 gives 20.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "（结账金额）增减额=本期结账金额-上期结账金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（结账金额）增减比", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            // The ratio text multiplies by 100 before dividing by the previous value, so it reads
            // as a percentage figure: current 150 and previous 120 give (150-120)*100/120 = 25.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "（结账金额）增减比=(本期结账金额-上期结账金额)*100/上期结账金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            // The same four-row pattern of current, previous, increase amount and increase ratio
            // repeats from here for the original amount, discount, original-price food, discounted
            // food, diner count, per-person spend and per-bill spend groups.
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（原单金额）本期", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "本期账单的原单金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（原单金额）上期", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "上期账单的原单金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（原单金额）增减额", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "（原单金额）增减额=本期原单金额-上期原单金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（原单金额）增减比", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "（原单金额）增减比=(本期原单金额-上期原单金额)*100/上期原单金额", rowIndex);


            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（优惠金额）本期", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "本期账单的优惠金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（优惠金额）上期", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "上期账单的优惠金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（优惠金额）增减额", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "（优惠金额）增减额=本期优惠金额-上期优惠金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（优惠金额）增减比", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "（优惠金额）增减比=(本期优惠金额-上期优惠金额)*100/上期优惠金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（原价食品金额）本期", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "本期账单的原价食品金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（原价食品金额）上期", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "上期账单的原价食品金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（原价食品金额）增减额", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "（原价食品金额）增减额=本期原价食品金额-上期原价食品金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（原价食品金额）增减比", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "（原价食品金额）增减比=(本期原价食品金额-上期原价食品金额)*100/上期原价食品金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（折后食品金额）本期", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "本期账单的折后食品金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（折后食品金额）上期", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "上期账单的折后食品金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（折后食品金额）增减额", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "（折后食品金额）增减额=本期折后食品金额-上期折后食品金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（折后食品金额）增减比", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "（折后食品金额）增减比=(本期折后食品金额-上期折后食品金额)*100/上期折后食品金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（消费人数）本期", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "本期账单的消费人数", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（消费人数）上期", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "上期账单的消费人数", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（消费人数）增减额", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "（消费人数）增减额=本期消费人数-上期消费人数", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（消费人数）增减比", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "（消费人数）增减比=(本期消费人数-上期消费人数)*100/上期消费人数", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（人均消费）本期", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "本期账单的人均消费金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（人均消费）上期", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "上期账单的人均消费金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（人均消费）增减额", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "（人均消费）增减额=本期人均消费-上期人均消费", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（人均消费）增减比", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "（人均消费）增减比=(本期人均消费-上期人均消费)*100/上期人均消费", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（单均消费）本期", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "本期账单的单均消费金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（单均消费）上期", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "上期账单的单均消费金额", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（单均消费）增减额", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "（单均消费）增减额=本期单均消费-上期单均消费", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（单均消费）增减比", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "（单均消费）增减比=(本期单均消费-上期单均消费)*100/上期单均消费", rowIndex);

            // From here the pattern changes. The seating-rate and table-turnover groups each add
            // only current, previous and increase amount rows, with no increase-ratio row, so each
            // contributes 3 rows instead of 4 toward the 39 total.
            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（上座率）本期", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            // The seating-rate definition appears only on the current-period row, as diners
            // divided by total seats times 100%, so 45 diners at 60 seats reads as 75%. The
            // previous-period row just names the measure.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "本期账单的上座率,上座率=人数/座位总数*100%", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（上座率）上期", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "上期账单的上座率", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（上座率）增减额", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            // For a rate, the increase amount is a plain difference of two rates: 75% now and 60%
            // before gives 15, not a ratio.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "（上座率）增减额=本期上座率-上期上座率", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（翻台率）本期", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            // The turnover definition is (bills minus tables) divided by tables, so 30 bills over
            // 10 tables reads as (30-10)/10 = 2.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "本期账单的翻台率,（账单数-房台数）/房台数", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（翻台率）上期", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "上期账单的翻台率", rowIndex);

            rowIndex = this.AddNewRowToEntity(entityKey);
            FieldName1 = (string)new LocaleValue(ResManager.LoadKDString("（翻台率）增减额", "016054000000442", ResourceSubSystem, new object[0]), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", FieldName1, rowIndex);
            // This is the last row appended; after it the entry holds 39 rows with indexes 0 to
            // 38.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "（翻台率）增减额=本期翻台率-上期翻台率", rowIndex);


            // Closes the bracket opened by BeginIniti before the view refresh, so UpdateView works
            // on the completed entry.
            this.View.Model.EndIniti();
            // Refreshes only this entry's control so the rebuilt rows are displayed.
            this.View.UpdateView(entityKey);
        }

        /// <summary>
        /// Appends one empty row and returns its zero-based index as the row count minus one, which
        /// holds only while CreateNewEntryRow adds rows at the end. On the empty entry left by
        /// DeleteEntryData, the first call yields 1-1 = 0, the second yields 1, and so on. Because
        /// it is protected, a derived plugin can reuse it for other entries.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            View.Model.CreateNewEntryRow(entryKey);
            return View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// Base handling runs first for every button. Only the key F_BHR_Cancel, compared without
        /// regard to case, adds behaviour here by closing the view; every other key gets only the
        /// base handling.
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
