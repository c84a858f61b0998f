/*
 * Filter for a time-slot turnover report that keeps the start and end time fields in order and
 * restricts its lookups by organization. The constructor points the base filter at F_BHR_Starttime
 * and F_BHR_EndTime with AppendDateMinutes on. Binding disables the organization field in a
 * single-organization context and otherwise defaults it to the current organization; it also sets
 * F_BHR_Integer to 60 when empty. The workstation lookup needs stores chosen first, the
 * organization lookup is limited to permitted organizations, and OK is cancelled when start is
 * after end.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.Dining.Report.PlugIn
{
    [Description("时段营业额报告过滤")]
    public class StageTurnoverNewFilter : NewReportControlFilter
    {
        public StageTurnoverNewFilter() : base()
        {
            // Set in the constructor so these base settings are in place before any form event
            // reaches the base handlers.
            AppendDateMinutes = true;
            FStartDateKey = "F_BHR_Starttime";
            FEndDateKey = "F_BHR_EndTime";
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);

            switch (e.FieldKey.ToUpper())
            {
                case "FWORKSTATIONID":
                    IList<string> list = base.GetMultiSelectBaseData("FOrgId");
                    // With no store selected the lookup is cancelled. Otherwise UseOrgId is
                    // cleared to 0 and the selected store IDs, comma-joined, become
                    // MutilListUseOrgId.
                    if (!list.Any())
                    {
                        base.View.ShowErrMessage("请先选择门店");
                        e.Cancel = true;
                        return;
                    }
                    ((ListShowParameter)e.DynamicFormShowParameter).UseOrgId = 0L;
                    ((ListShowParameter)e.DynamicFormShowParameter).MutilListUseOrgId = string.Join(",", list);
                    break;

                case "FORGID":
                    List<long> organizationList = new List<long>();
                    // Without a parent form the list stays empty. The filter below is assigned,
                    // not appended, so it replaces any filter already on the lookup.
                    if (this.View.ParentFormView != null)
                    {
                        organizationList = this.GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
                    }
                    e.ListFilterParameter.Filter = string.Format(" FORGID IN ({0})", string.Join(",", organizationList));
                    break;

                default:
                    break;
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Convert.ToInt32 turns null into 0, so an empty or zero F_BHR_Integer is set to 60.
            int minutes = Convert.ToInt32(base.Model.GetValue("F_BHR_Integer"));
            if (minutes == 0)
            {
                base.Model.SetValue("F_BHR_Integer", 60);
            }
        }

        public override void BeforeBindData(EventArgs e)
        {
            base.BeforeBindData(e);
            // In a single-organization context FOrgId is disabled and no default is written.
            if (!base.Context.IsMultiOrg)
            {
                base.View.StyleManager.SetEnabled("FOrgId", null, false);
                return;
            }
            DynamicObjectCollection values = base.View.Model.GetValue("FOrgId") as DynamicObjectCollection;
            if (values == null || values.Count == 0)
            {
                base.View.Model.SetValue("FOrgId", base.View.Context.CurrentOrganizationInfo.ID);
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Moving the start past the end pulls the end to the same value, e.g. start set to
            // 14:00 while end is 12:00 makes end 14:00. The branch below does the mirror case, so
            // either edit keeps start no later than end.
            if (e.Field.Key.Equals("F_BHR_Starttime",StringComparison.OrdinalIgnoreCase))
            {
                object m = this.View.Model.GetValue("F_BHR_Starttime");
                object n = this.View.Model.GetValue("F_BHR_EndTime");
                if (m != null && n != null)
                {
                    DateTime startTime = (DateTime)m;
                    if (startTime > (DateTime)n)
                    {
                        this.View.Model.SetValue("F_BHR_EndTime", m);
                    }
                }
            }
            else if (e.Field.Key.Equals("F_BHR_EndTime", StringComparison.OrdinalIgnoreCase))
            {
                object m = this.View.Model.GetValue("F_BHR_Starttime");
                object n = this.View.Model.GetValue("F_BHR_EndTime");
                if (n != null && m != null)
                {
                    DateTime endTime = (DateTime)n;
                    if (endTime < (DateTime)m)
                    {
                        this.View.Model.SetValue("F_BHR_Starttime", n);
                    }
                }
            }
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            string key;
            if ((key = e.Key.ToUpperInvariant()) != null)
            {
                // base.ButtonClick has already run; only OK goes on to CheckDate, and a failed
                // check cancels the click.
                if (!(key== "FBTNOK"))
                {
                    return;
                }
                if (!this.CheckDate())
                {
                    e.Cancel = true;
                }
            }
        }

        private bool CheckDate()
        {
            // Convert.ToDateTime maps null to DateTime.MinValue, so an empty start never fails the
            // check, while an empty end with a filled start does.
            DateTime startTime = Convert.ToDateTime(this.View.Model.GetValue("F_BHR_Starttime"));
            DateTime endTime = Convert.ToDateTime(this.View.Model.GetValue("F_BHR_EndTime"));

            // CompareTo above 0 means start is strictly after end; equal times pass.
            if (startTime.CompareTo(endTime) > 0)
            {
                this.View.ShowErrMessage("开始时段不能大于结束时段", "", MessageBoxType.Notice);
                return false;
            }
            return true;
        }
    }
}
