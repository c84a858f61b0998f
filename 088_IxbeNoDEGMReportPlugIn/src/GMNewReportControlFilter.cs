/*
 * Base plug-in for report filter forms. Its quick-date buttons fill a begin date field and an end
 * date field, and its helpers read the permitted organisations and the multi-select values from
 * the filter. ButtonClick maps a button key to a date pair and passes it to SetShopDate, which
 * writes FStartDateKey and then FEndDateKey on the view model. Subclasses call base.ButtonClick
 * after their own checks, so a key that matches no case reaches the default branch and changes
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.GM.Report.PlugIn
{
	public class GMNewReportControlFilter : AbstractCommonFilterPlugIn
	{
		/// <summary>
		/// SetShopDate writes to these model field keys. The constructor sets them to FBeginDate
		/// and FEndDate, so a subclass with different field names has to reassign them.
		/// </summary>
		public string FStartDateKey { get; set; }

		public string FEndDateKey { get; set; }

		/// <summary>
		/// When true, an end date becomes the last second of the end day, for example 23:59:59,
		/// instead of midnight. The two week buttons ignore this flag.
		/// </summary>
		public bool AppendDateMinutes { get; set; }

		public GMNewReportControlFilter()
		{
			FStartDateKey = "FBeginDate";
			FEndDateKey = "FEndDate";
			AppendDateMinutes = false;
		}

		/// <summary>
		/// 重载按钮单击事件
		/// </summary>
		/// <param name="e"></param>
		public override void ButtonClick(ButtonClickEventArgs e)
		{
            base.ButtonClick(e);
			#region 在此处根据如需求增加UI界面上按钮处理
            // thisMonth ends up as the begin date and firstDay as the end date. Both start as the
            // first of the current month, and the month cases rely on that starting value.
            DateTime today = DateTime.Now.Date;
            DateTime thisMonth = new DateTime(today.Year, today.Month, 1);
			DateTime firstDay = new DateTime(today.Year, today.Month, 1);
			int dayOfWeek;
			// DayOfWeek counts Sunday as 0, so the week cases handle Sunday separately to keep
			// Monday as the first day of the week.
			dayOfWeek = (int)today.DayOfWeek;
			switch (e.Key.ToUpper())
			{
				case "FBTNYESTERDAY":
					thisMonth = today.AddDays(-1);
					if (AppendDateMinutes)
					{
						firstDay = today.AddSeconds(-1);
					}
					else
					{
						firstDay = thisMonth;
					}
					break;
				case "FBTNTODAY":
					thisMonth = today;
					if (AppendDateMinutes)
					{
						firstDay = today.AddDays(1).AddSeconds(-1);
					}
					else
					{
						firstDay = today;
					}
					break;
				case "FBTNLASTWEEK":
					if (today.DayOfWeek.ToString() != "Sunday")
					{
						// On a Wednesday (3) this goes back 9 days to the Monday of the previous
						// week. On a Sunday that Monday is 13 days back.
						thisMonth = today.AddDays(-dayOfWeek - 6).Date;
					}
					else
					{
						thisMonth = today.AddDays(-dayOfWeek - 13).Date;
					}
					firstDay = thisMonth.AddDays(6);
					break;
				case "FBTNCURRENTWEEK":
					if (today.DayOfWeek.ToString() != "Sunday")
					{
						// On a Wednesday this goes back 2 days to Monday. On a Sunday it goes back
						// 6 days, so the week still runs from Monday to Sunday.
						thisMonth = today.AddDays(1 - dayOfWeek).Date;
					}
					else
					{
						thisMonth = today.AddDays(-6 - dayOfWeek).Date;
					}
					firstDay = thisMonth.AddDays(6);
					break;
				case "FBTNLASTMONTH":
					// For a day in March, the range runs from 1 February to the day before 1
					// March. That is the last day of February, whatever its length.
					thisMonth = thisMonth.AddMonths(-1);
					if (AppendDateMinutes)
					{
						firstDay = firstDay.AddSeconds(-1);
					}
					else
					{
						firstDay = firstDay.AddDays(-1);
					}
					break;
				case "FBTNCURRENTMONTH":
					if (AppendDateMinutes)
					{
						firstDay = thisMonth.AddMonths(1).AddSeconds(-1);
					}
					else
					{
						firstDay = thisMonth.AddMonths(1).AddDays(-1);
					}
					break;
				case "FBTNLASTYEAR":
					thisMonth = new DateTime(today.Year - 1, 1, 1);
					firstDay = new DateTime(today.Year, 1, 1);
					if (AppendDateMinutes)
					{
						firstDay = firstDay.AddSeconds(-1);
					}
					else
					{
						firstDay = firstDay.AddDays(-1);
					}
					break;
				// Any other key, including the OK button, leaves the dates unchanged and skips
				// SetShopDate.
				default:
					return;
			}
			SetShopDate(thisMonth, firstDay);
			#endregion
		}

		/// <summary>
		/// 设置UI界面日期控件值
		/// </summary>
		/// <param name="beginDate"></param>
		/// <param name="endDate"></param>
		protected void SetShopDate(DateTime beginDate, DateTime endDate)
		{
			View.Model.SetValue(FStartDateKey, beginDate);
			View.Model.SetValue(FEndDateKey, endDate);
		}

		/// <summary>
		/// Returns the organisation IDs for which the current user holds the fixed permission item
		/// on formId. Permission-control support and the subsystem are taken from the parent form.
		/// </summary>
		protected virtual List<long> GetPermissionOrg(string formId)
		{
			BusinessObject permissionObj = new BusinessObject
			{
				Id = formId,
				PermissionControl = View.ParentFormView.BillBusinessInfo.GetForm().SupportPermissionControl,
				SubSystemId = View.ParentFormView.Model.SubSytemId
			};
            return PermissionServiceHelper.GetPermissionOrg(Context, permissionObj, "6e44119a58cb4a8e86f6c385e14a17ad");
        }

		/// <summary>
		/// Reads a multi-select base-data field and returns the Id of each selected row's
		/// referenced object as text. That object sits under ormKey, or under fieldKey when ormKey
		/// is blank. An unset or empty field gives an empty list.
		/// </summary>
		protected virtual IList<string> GetMultiSelectBaseData(string fieldKey, string ormKey = "")
		{
			DynamicObjectCollection value = View.Model.GetValue(fieldKey) as DynamicObjectCollection;
			if (value == null || !value.Any())
			{
				return new List<string>();
			}
			return value.Select((DynamicObject o) => (o[string.IsNullOrWhiteSpace(ormKey) ? fieldKey : ormKey] as DynamicObject)["Id"].ToString()).ToList();
		}
	}
}
