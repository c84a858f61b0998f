/*
 * Validates prediction scheme settings on save and builds one control-ratio entry row per
 * statistics cycle when the cycle count changes. It also limits FFormId to forms whose bill form
 * id matches the row's source bill. The limit applies both in the lookup list and when a number is
 * typed directly.
 */
using System.ComponentModel;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    [Description("预测方案表单插件")]
    public class PredictSchemeEdit : AbstractBillPlugIn
    {
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            // Empty numeric fields are read as 0, so the product and comparison checks below treat
            // missing input as zero.
            var dateTime = this.View.Model.GetValue("FTjLsDataDate") == null ? 0 : Convert.ToInt32(this.View.Model.GetValue("FTjLsDataDate"));
            if (this.View.Model.GetValue("FPredictAlgorithm").ToString() == "1")
            {
                var weekNumber = this.View.Model.GetValue("FTjWeekNumber") == null ? 0 : Convert.ToInt32(this.View.Model.GetValue("FTjWeekNumber"));
                var weekDays = this.View.Model.GetValue("FSinglerWeekDays") == null ? 0 : Convert.ToInt32(this.View.Model.GetValue("FSinglerWeekDays"));
                var weekTimeType = this.View.Model.GetValue("FDateTimeUnit") == null ? 0 : Convert.ToInt32(this.View.Model.GetValue("FDateTimeUnit"));
                // The product is 0 when any factor is 0. For algorithm 1, the total cycle days
                // must fit within the history length times FDateTimeUnit. For example, 4 cycles of
                // 7 days give 28, and a history of 3 with unit 30 gives 90, so the save proceeds;
                // a history of 3 with unit 7 gives 21, and the save is rejected.
                if (weekNumber * weekDays * dateTime == 0)
                {
                    this.View.ShowErrMessage("单个周期天数、统计周期个数、统计历史数据时长都不能为0！");
                    e.Cancel = true;
                    return;
                }
                else if (weekNumber * weekDays > dateTime * weekTimeType)
                {
                    this.View.ShowErrMessage("单个周期天数*统计周期个数不可大于统计历史数据时长");
                    e.Cancel = true;
                    return;
                }
            }

            // Algorithm 2 only requires a non-zero history length.
            if (this.View.Model.GetValue("FPredictAlgorithm").ToString() == "2" && dateTime==0)
            {
                this.View.ShowErrMessage("统计历史数据时长不能为0！");
                e.Cancel = true;
                return;
            }

            
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FTJWEEKNUMBER":
                    var weekNumber = Convert.ToInt32(this.View.Model.GetValue("FTjWeekNumber") == null ? 0 : this.View.Model.GetValue("FTjWeekNumber"));
                    // Existing ratio rows are cleared first, so the entry always holds exactly the
                    // new count; a count below 1 leaves it empty.
                    this.View.Model.DeleteEntryData("FControlRatioEntity");
                    if (weekNumber < 1)
                    {
                        return;
                    }
                    // Rows get sequence numbers 1..n and labels T1..Tn, so a count of 3 gives T1,
                    // T2 and T3. UpdateView then refreshes the grid once, after all rows are set.
                    for (int i = 0; i < weekNumber; i++)
                    {
                        this.View.Model.CreateNewEntryRow("FControlRatioEntity");
                        this.View.Model.SetValue("FSeq", i + 1, i);
                        this.View.Model.SetValue("FWeek", "T" + (i + 1).ToString(), i);
                    }
                    this.View.UpdateView("FControlRatioEntity");
                    break;
                default:
                    break;
            }
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpper())
            {
                case "FFORMID":
                    //单据表单按来源单据过滤
                    var sourceBill = this.Model.GetValue("FSourceFormid", e.Row);
                    if (sourceBill == null)
                    {
                        this.View.ShowNotificationMessage("请先选择来源单据!");
                        e.Cancel = true;
                        break;
                    }
                    // Single quotes are doubled so the source bill value stays inside the quoted
                    // filter literal.
                    string value = sourceBill.ToString().Replace("'", "''");
                    // This replaces any existing list filter rather than appending to it.
                    e.ListFilterParameter.Filter = string.Format("FBILLFORMID = '{0}' ", value);
                    break;

            }
        }

        /// <summary>
        /// Applies the same source-bill restriction to values entered by number as the lookup list
        /// applies, so both ways of filling FFormId are limited alike.
        /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            switch (e.BaseDataFieldKey.ToUpper())
            {
                case "FFORMID":
                    //单据表单按来源单据过滤
                    var sourceBill = this.Model.GetValue("FSourceFormid", e.Row);
                    if (sourceBill == null)
                    {
                        this.View.ShowNotificationMessage("请先选择来源单据!");
                        e.Cancel = true;
                        break;
                    }
                    string value = sourceBill.ToString().Replace("'", "''");
                    e.Filter = string.Format("FBILLFORMID = '{0}'",value);
                    break;

            }
        }
    }
}
