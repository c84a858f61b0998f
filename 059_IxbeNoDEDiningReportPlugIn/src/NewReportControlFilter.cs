/*
 * Base plug-in for report filter forms, offering quick date-range buttons, a lookup of
 * organizations the user may view, and a reader for Ids in a multi-select field. Subclasses set
 * FStartDateKey, FEndDateKey and AppendDateMinutes, usually in their constructor, because
 * ButtonClick writes the computed range into those two fields. GetPermissionOrg reads the parent
 * form view, so it needs one to exist. GetMultiSelectBaseData returns Ids as strings, or an empty
 * list when nothing is selected.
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
    public class NewReportControlFilter : Kingdee.BOS.Core.CommonFilter.PlugIn.AbstractCommonFilterPlugIn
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
        public NewReportControlFilter()
        {
            FStartDateKey = "FBeginDate";
            FEndDateKey = "FEndDate";
            // When false, end dates are midnight of the last day. When true, they are 23:59:59 of
            // that day.
            AppendDateMinutes = false;
        }
        //点击按钮事件
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);

            // Both dates start as the first of the current month; the last-month case builds on
            // that starting value.
            DateTime toDay = DateTime.Now.Date;
            DateTime beginDate = new DateTime(toDay.Year, toDay.Month, 1);
            DateTime endDate = new DateTime(toDay.Year, toDay.Month, 1);
            switch (e.Key.ToUpper())
            {
                case "FBTNCURRENTMONTH":
                    // For a 31-day month, begin is the 1st. End is the next month's 1st minus one
                    // day, the 31st, or minus one second, the 31st at 23:59:59. AddMonths also
                    // rolls December into the next year.
                    beginDate = new DateTime(toDay.Year, toDay.Month, 1);
                    //本月有多少天
                    endDate = AppendDateMinutes ? beginDate.AddMonths(1).AddSeconds(-1) : beginDate.AddMonths(1).AddDays(-1);
                    this.View.Model.SetValue(this.FStartDateKey, beginDate);
                    this.View.Model.SetValue(this.FEndDateKey, endDate);
                    break;
                case "FBTNLASTMONTH":
                    // Begin steps back one month from this month's 1st, and end steps back from
                    // that same 1st. In January this yields the 1st and the 31st of the previous
                    // December.
                    beginDate = beginDate.AddMonths(-1);
                    endDate = AppendDateMinutes ? endDate.AddSeconds(-1) : endDate.AddDays(-1);
                    this.View.Model.SetValue(this.FStartDateKey, beginDate);
                    this.View.Model.SetValue(this.FEndDateKey, endDate);
                    break;
                case "FBTNYESTERDAY":
                    // End is yesterday at midnight, or today minus one second, which is yesterday
                    // at 23:59:59.
                    beginDate = toDay.AddDays(-1);
                    endDate = AppendDateMinutes ? toDay.AddSeconds(-1) : beginDate;
                    this.View.Model.SetValue(this.FStartDateKey, beginDate);
                    this.View.Model.SetValue(this.FEndDateKey, endDate);
                    break;
                case "FBTNLASTYEAR":
                    // Covers the previous calendar year: 1 January to 31 December, or to 23:59:59
                    // on 31 December when AppendDateMinutes is set.
                    beginDate = new DateTime(toDay.Year - 1, 1, 1);
                    endDate = new DateTime(toDay.Year, 1, 1);
                    endDate = AppendDateMinutes ? endDate.AddSeconds(-1) : endDate.AddDays(-1);
                    this.View.Model.SetValue(this.FStartDateKey, beginDate);
                    this.View.Model.SetValue(this.FEndDateKey, endDate);
                    break;
                case "FBTNTODAY":
                    // Start is today at midnight. End is today, or today plus one day minus one
                    // second.
                    endDate = AppendDateMinutes ? toDay.AddDays(1).AddSeconds(-1) : toDay;
                    this.View.Model.SetValue(this.FStartDateKey, toDay);
                    this.View.Model.SetValue(this.FEndDateKey, endDate);
                    break;
                // Other keys, including FBTNOK, leave the model untouched.
                default:
                    break;
            }
        }
        /// <summary>
        /// 得到用户拥有查看权限的组织集合
        /// </summary>
        /// <param name="formId"></param>
        /// <returns></returns>
        protected virtual List<long> GetPermissionOrg(String formId)
        {
            // The permission object takes the parent form's permission-control flag and subsystem.
            // ParentFormView must not be null, which is why callers check it first.
            BusinessObject Permission = new BusinessObject
            {
                Id = formId,
                PermissionControl = this.View.ParentFormView.BillBusinessInfo.GetForm().SupportPermissionControl,
                SubSystemId = this.View.ParentFormView.Model.SubSytemId
            };
            // The fixed permission-item string is passed unchanged; the result is the list of
            // organization Ids the user holds that permission for.
            return PermissionServiceHelper.GetPermissionOrg(Context, Permission, "6e44119a58cb4a8e86f6c385e14a17ad");
        }

        /// <summary>
        /// 获取多选基础资料的值列表
        /// </summary>
        /// <param name="fieldKey"></param>
        /// <returns></returns>
        protected virtual IList<string> GetMultiSelectBaseData(string fieldKey, string ormKey = "")
        {
            // A value that is not a collection, or an empty one, yields an empty list, so callers
            // can test Any() without a null check.
            if (!(this.View.Model.GetValue(fieldKey) is DynamicObjectCollection TypFilterCollection) ||
                !TypFilterCollection.Any())
            {
                return new List<string>();
            }
            return TypFilterCollection.Select(o =>
            {
                // Each row holds the referenced object under ormKey, or under fieldKey when ormKey
                // is blank; its "Id" is turned into a string. Two rows with Ids 100 and 101 give
                // ["100","101"].
                return (((o[String.IsNullOrWhiteSpace(ormKey) ? fieldKey : ormKey]) as DynamicObject)["Id"]).ToString();
            }).ToList();
        }
    }
}
