/*
 * Builds the month's day-by-day calendar for a canteen meal-reporting bill from its year-month
 * field (FYearMonth). When a new bill is shown, the entry FEntity is filled with one row per day
 * of that month; each row gets its sequence number, its date and a day type that marks Saturdays
 * and Sundays apart from other days. The field oldValue holds the last accepted year-month.
 * Changing the field or saving with a different month asks the user to confirm. A Yes rebuilds the
 * rows, and a No puts oldValue back into the field.
 */
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;

using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.GM.Business.PlugIn
{
    [Description("食堂网点报餐日历表单插件")]
    public class CateringMealCalendarEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// 旧的报餐年月
        /// </summary>
        DateTime oldValue;

        /// <summary>
        /// These two values are written to FDateType: WorkDay for Monday to Friday and WorkEnd for
        /// Saturday and Sunday.
        /// </summary>
        public string WorkDay = "5da183cb882a79";
        public string WorkEnd = "5da18452882a83";

        /// <summary>
        /// 页面初始化。
        /// 通过this.View和this.Model属性能够获取到表单视图支持的所有方法（接口IDynamicFormView定义）和模型数据的所有方法（接口IDataModel定义）；
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Convert.ToDateTime turns a null field value into DateTime.MinValue, so oldValue
            // always holds some date.
            DateTime date = Convert.ToDateTime(this.View.Model.GetValue("FYearMonth"));
            this.oldValue = date;
            // Only a newly added bill gets generated rows. A bill opened in any other status keeps
            // the rows already in its model.
            if (this.View.OpenParameter.Status == Kingdee.BOS.Core.Metadata.OperationStatus.ADDNEW)
            {
                this.FillEntity(date);
            }
        }

        /// <summary>
        /// 值更新事件
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FYEARMONTH":
                    // A cleared year-month is not allowed. The private SetValue wrapper puts back
                    // the last accepted value.
                    if (e.NewValue == null || e.NewValue.ToString()=="")
                    {
                        this.SetValue("FYearMonth", this.oldValue);
                        return;
                    }
                    var date = Convert.ToDateTime(e.NewValue);
                    // Only year and month are compared. Moving from the 5th to the 20th of the
                    // same month shows no prompt and leaves oldValue unchanged.
                    if (oldValue.Year != date.Year || oldValue.Month != date.Month)
                    {
                        this.View.ShowMessage("报餐年月已经修改，将生成新的报餐日历明细，是否继续？", Kingdee.BOS.Core.DynamicForm.MessageBoxOptions.YesNo, new Action<MessageBoxResult>(result =>
                        {

                            if (result == MessageBoxResult.Yes)
                            {
                                // oldValue is updated only after the user confirms, so a No keeps
                                // the previous month as the one to restore.
                                this.oldValue = Convert.ToDateTime(e.NewValue);
                                this.FillEntity(date);
                            }
                            else
                            {
                                this.SetValue("FYearMonth", this.oldValue);
                            }
                        }));
                    }
                    break;
            }

        }

        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            DateTime date = Convert.ToDateTime(this.View.Model.GetValue("FYearMonth"));
            // Catches a month that differs from oldValue at save time, for example one left when
            // the change prompt got no answer. The first save is cancelled and the question is
            // asked again. After a Yes, oldValue equals date, so the re-invoked Save passes this
            // check.
            if (oldValue.Year != date.Year || oldValue.Month != date.Month)
            {
                e.Cancel = true;
                this.View.ShowMessage("报餐年月已经修改，将生成新的报餐日历明细，是否继续？", Kingdee.BOS.Core.DynamicForm.MessageBoxOptions.YesNo, new Action<MessageBoxResult>(result =>
                {
                    if (result == MessageBoxResult.Yes)
                    {
                        this.oldValue = date;
                        this.FillEntity(date);
                        this.View.InvokeFormOperation(FormOperationEnum.Save);
                    }
                    else
                    {
                        this.SetValue("FYearMonth", this.oldValue);
                    }
                }));
            }
        }

        private bool IsDateChange(DateTime date)
        {
            // Reads only the first entry row's FDate. An empty entry counts as changed, and
            // otherwise only a different year or month does.
            EntryEntity entity = this.View.BusinessInfo.GetEntryEntity("FEntity");
            var rows = this.View.Model.GetEntityDataObject(entity);
            if (rows.Count == 0)
            {
                return true;
            }
            var currValue = Convert.ToDateTime(rows[0]["FDate"]);
            if (date.Year == currValue.Year && date.Month == currValue.Month)
            {
                return false;
            }
            return true;
        }

        private void FillEntity(DateTime date)
        {
            var list = this.GetMonthDays(date);
            // Nothing is deleted when no days come back, so existing rows survive.
            if (list == null || list.Count == 0)
            {
                return;
            }
            // Rows are cleared, then rebuilt with zero-based row indexes. Fseq gets the one-based
            // number, so row 0 shows sequence 1.
            this.View.Model.DeleteEntryData("FEntity");
            int row = 0;
            foreach (var item in list)
            {
                this.Model.CreateNewEntryRow("FEntity");
                this.Model.SetValue("Fseq", row + 1, row);
                this.Model.SetValue("FDate", item, row);
                // DayOfWeek numbers Sunday as 0 and Saturday as 6, which are the two weekend
                // cases.
                int week = (int)item.DayOfWeek;
                if (week == 0 || week == 6)
                {
                    this.Model.SetValue("FDateType", WorkEnd, row);
                }
                else
                {
                    this.Model.SetValue("FDateType", WorkDay, row);
                }
                row++;
            }
            // Refreshes the grid once after all rows are set, not after each row.
            this.View.UpdateView("FEntity");
        }

        /// <summary>
        /// 获取某个月的所有天
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private List<DateTime> GetMonthDays(DateTime date)
        {
            var days = DateTime.DaysInMonth(date.Year, date.Month);
            // Steps back to day 1 while keeping the time of day: the 17th minus 16 days is the
            // 1st. With DaysInMonth giving 29 for a leap-year February, the loop adds the 1st
            // through the 29th.
            var fristDate = date.AddDays(-(date.Day - 1));
            List<DateTime> dateList = new List<DateTime>();
            for (int i = 0; i < days; i++)
            {
                dateList.Add(fristDate.AddDays(i));
            }
            return dateList;
        }

        private List<DateTime> GetMonthDays1(DateTime date)
        {
            var firstDay = date.AddDays(-(date.Day - 1));
            DateTime lastDay = date.AddDays(-(date.Day - 1)).AddMonths(1).AddDays(-1);
            List<DateTime> dateList = new List<DateTime>();
            for (DateTime beginDate = firstDay;
                        beginDate < lastDay; beginDate = beginDate.AddDays(1))
            {
                dateList.Add(beginDate);
            }
            return dateList;
        }

        private void SetValue(string fieldName, object fieldValue)
        {
            // The field is set between BeginIniti and EndIniti, and the view is refreshed
            // explicitly afterwards so the restored value is shown.
            this.View.Model.BeginIniti();
            this.View.Model.SetValue(fieldName, fieldValue);
            this.View.Model.EndIniti();
            this.View.UpdateView(fieldName);
        }
    }
}
