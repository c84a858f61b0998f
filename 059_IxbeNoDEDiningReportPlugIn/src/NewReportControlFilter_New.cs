/*
 * Base plug-in for the newer report filter forms, adding current-week and last-week buttons to the
 * day, month and year shortcuts. Each case in ButtonClick only computes beginDate and endDate, and
 * one SetShopDate call writes both into the fields named by FStartDateKey and FEndDateKey; unknown
 * keys return before that write. Subclasses set the keys and AppendDateMinutes before clicks
 * arrive. GetPermissionOrg and GetMultiSelectBaseData serve subclasses that filter lookups by
 * permitted or selected organizations.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.Dining.Report.PlugIn
{
    public class NewReportControlFilter_New : Kingdee.BOS.Core.CommonFilter.PlugIn.AbstractCommonFilterPlugIn
    {
        /// <summary>
        /// 开始日期FieldKey
        /// <remarks>
        /// 如果开始日期实体Key不为默认的FBeginDate,请修改设置为实体中对应开始日期的Key 或在插件内设置
        /// </remarks>
        /// </summary>
        public string FStartDateKey { get; set; }
        /// <summary>
        /// 结束日期FieldKey
        /// <remarks>
        /// 如果结束日期实体Key不为默认的FEndDate,请修改设置为实体中对应结束日期的Key 或在插件内设置
        /// </remarks>
        /// </summary>
        public string FEndDateKey { get; set; }
        /// <summary>
        /// 点击按钮设置为当日时 追加分钟秒数为 23:59:59
        /// </summary>
        public bool AppendDateMinutes { get; set; }
        //设置类的属性
        public NewReportControlFilter_New()
        {
            FStartDateKey = "FBeginDate";
            FEndDateKey = "FEndDate";
            // When false, ranges end at midnight of the last day. When true, the day, month and
            // year ranges end at 23:59:59.
            AppendDateMinutes = false;
        }
        //点击按钮事件
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            var day = DateTime.Now;
            DateTime toDay = day.Date;
            // Both dates start at the current month's 1st; the last-month case depends on this.
            DateTime beginDate = new DateTime(toDay.Year, toDay.Month, 1);
            DateTime endDate = new DateTime(toDay.Year, toDay.Month, 1);
            // DayOfWeek counts Sunday as 0 and Monday as 1 through Saturday as 6. The week cases
            // use this number to step back to Monday.
            var week = (int)toDay.DayOfWeek;
            switch (e.Key.ToUpper())
            {
                case "FBTNYESTERDAY":
                    beginDate = toDay.AddDays(-1);
                    // End is yesterday at midnight, or today minus one second, which is 23:59:59
                    // yesterday.
                    endDate = AppendDateMinutes ? toDay.AddSeconds(-1) : beginDate;
                    break;
                case "FBTNTODAY":
                    beginDate = toDay;
                    endDate = AppendDateMinutes ? toDay.AddDays(1).AddSeconds(-1) : toDay;
                    break;
                case "FBTNLASTWEEK":
                    // On a Wednesday, week is 3, so begin is today minus 9: this Monday is today
                    // minus 2, and the Monday before it is 7 days earlier. On a Sunday, week is 0,
                    // and today minus 13 reaches the Monday before the current one.
                    if (toDay.DayOfWeek.ToString() != "Sunday")
                    {
                        beginDate = toDay.AddDays(-week - 6).Date;
                    }
                    else
                    {
                        beginDate = toDay.AddDays(-week - 13).Date;
                    }
                    // The week range runs Monday to Sunday at midnight; AppendDateMinutes does not
                    // apply to it.
                    endDate = beginDate.AddDays(6);
                    break;
                case "FBTNCURRENTWEEK":
                    if (toDay.DayOfWeek.ToString() != "Sunday")
                    {
                        // On a Wednesday, 1 minus 3 steps back 2 days to Monday. On a Sunday, week
                        // is 0, so minus 6 reaches the Monday that began this week.
                        beginDate = toDay.AddDays(1 - week).Date;
                    }
                    else
                    {
                        beginDate = toDay.AddDays(-6 - week).Date;
                    }
                    endDate = beginDate.AddDays(6);
                    break;
                case "FBTNLASTMONTH":
                    // Begin is the previous month's 1st. End is one day, or one second, before
                    // this month's 1st.
                    beginDate = beginDate.AddMonths(-1);
                    endDate = AppendDateMinutes ? endDate.AddSeconds(-1) : endDate.AddDays(-1);
                    break;
                case "FBTNCURRENTMONTH":
                    beginDate = new DateTime(toDay.Year, toDay.Month, 1);
                    //本月有多少天
                    endDate = AppendDateMinutes ? beginDate.AddMonths(1).AddSeconds(-1) : beginDate.AddMonths(1).AddDays(-1);
                    break;
                case "FBTNLASTYEAR":
                    // The range is the previous calendar year, from 1 January to 31 December.
                    beginDate = new DateTime(toDay.Year - 1, 1, 1);
                    endDate = new DateTime(toDay.Year, 1, 1);
                    endDate = AppendDateMinutes ? endDate.AddSeconds(-1) : endDate.AddDays(-1);
                    break;
                default:
                    // Returning here skips SetShopDate, so FBTNOK and other keys do not overwrite
                    // the dates.
                    return;
            }
            SetShopDate(beginDate, endDate);
        }

        /// <summary>
        /// Writes start before end, so a subclass DataChanged that compares the two can see a stale
        /// end while the start changes, then settles once the end is written.
        /// </summary>
        protected void SetShopDate(DateTime beginDate, DateTime endDate)
        {
            this.View.Model.SetValue(this.FStartDateKey, beginDate);
            this.View.Model.SetValue(this.FEndDateKey, endDate);
        }

        /// <summary>
        /// 得到用户拥有查看权限的组织集合
        /// </summary>
        /// <param name="formId"></param>
        /// <returns></returns>
        protected virtual List<long> GetPermissionOrg(String formId)
        {
            // ParentFormView must exist; its form supplies the permission flag, and its model
            // supplies the subsystem Id.
            BusinessObject Permission = new BusinessObject
            {
                Id = formId,
                PermissionControl = this.View.ParentFormView.BillBusinessInfo.GetForm().SupportPermissionControl,
                SubSystemId = this.View.ParentFormView.Model.SubSytemId
            };
            // Returns the Ids of organizations where the user holds the permission named by the
            // fixed item string.
            return PermissionServiceHelper.GetPermissionOrg(Context, Permission, "6e44119a58cb4a8e86f6c385e14a17ad");
        }

        /// <summary>
        /// 获取多选基础资料的值列表
        /// </summary>
        /// <param name="fieldKey"></param>
        /// <returns></returns>
        protected virtual IList<string> GetMultiSelectBaseData(string fieldKey, string ormKey = "")
        {
            // Anything other than a non-empty DynamicObjectCollection yields an empty list.
            if (!(this.View.Model.GetValue(fieldKey) is DynamicObjectCollection TypFilterCollection) ||
                !TypFilterCollection.Any())
            {
                return new List<string>();
            }
            return TypFilterCollection.Select(o =>
            {
                // The row's object under ormKey, or under fieldKey when ormKey is blank, provides
                // "Id" as a string; rows with Ids 100 and 101 give ["100","101"].
                return (((o[String.IsNullOrWhiteSpace(ormKey) ? fieldKey : ormKey]) as DynamicObject)["Id"]).ToString();
            }).ToList();
        }
    }
}
