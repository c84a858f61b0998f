/*
 * Filter-form plug-in for the business status report that narrows store and POS lookups and keeps
 * the date range in order. The constructor points the inherited shortcut buttons at FStartDate and
 * FEndDate. BeforeBindData seeds a default store. BeforeF7Select limits the store lookup to
 * organizations the user may view, and the POS lookup to the stores already chosen. DataChanged
 * pulls the other date along when one date passes it, and ButtonClick blocks confirmation while
 * the start is after the end.
 */
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.Dining.Report.PlugIn
{
    /// <summary>
    /// 营业状况一览表过滤
    /// </summary>
    [Description("营业状况一览表过滤")]
    public class BusinessStatusReportNewFilter : NewReportControlFilter
    {
        /// <summary>
        /// The base class defaults the start key to FBeginDate, so both keys are set here; the
        /// inherited date shortcut buttons then write into this form's FStartDate and FEndDate.
        /// </summary>
        public BusinessStatusReportNewFilter()
        {
            FStartDateKey = "FStartDate";
            FEndDateKey = "FEndDate";
        }
        public override void BeforeF7Select(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpper())
            {
                // The selected store Ids are joined into MutilListUseOrgId, so stores 100 and 101
                // give "100,101", and UseOrgId is set to 0 beside it.
                case "FWORKSTATIONID":
                    //根据所选门店过滤POS机
                    IList<string> orgidList = this.GetMultiSelectBaseData("FOrgId", "");
                    // With no store chosen, the POS lookup is cancelled and the user is asked to
                    // pick a store first.
                    if (!orgidList.Any())
                    {
                        this.View.ShowErrMessage("请先选择门店");
                        e.Cancel = true;
                        break;
                    }
                    e.DynamicFormShowParameter.UseOrgId = 0;
                    e.DynamicFormShowParameter.MutilListUseOrgId = string.Join(",", orgidList);
                    break;
                case "FORGID":
                    //当前用户拥有权限的组织
                    List<long> IdList = new List<long>();
                    // The permission lookup needs the parent report's form Id, so it only runs
                    // when the filter has a parent view.
                    if (this.View.ParentFormView != null)
                    {
                        IdList = this.GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
                    }
                    //根据权限过滤
                    e.ListFilterParameter.Filter = string.Format(" FORGID IN ({0})", string.Join(",", IdList));
                    break;
                default:
                    break;
            }
        }
        public override void BeforeBindData(EventArgs e)
        {
            //获取参数
            base.BeforeBindData(e);

            // A single-organization setup disables the store field. Otherwise an empty store
            // selection is seeded with the current organization, so a store is preselected.
            if (!this.Context.IsMultiOrg)
            {
                this.View.StyleManager.SetEnabled("FOrgId", null, false);
            }
            else
            {
                DynamicObjectCollection FOrgId = this.View.Model.GetValue("FOrgId") as DynamicObjectCollection;
                if (FOrgId == null || FOrgId.Count == 0)
                {
                    this.View.Model.SetValue("FOrgId", this.View.Context.CurrentOrganizationInfo.ID);
                }
            }
        }
        public override void DataChanged(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Keeps start no later than end: a new start past the end moves the end up to the same
            // value. If either value is null, nothing is adjusted.
            if (e.Field.Key.Equals("FStartDate", StringComparison.OrdinalIgnoreCase))
            {
                var startDate = this.View.Model.GetValue("FStartDate");
                var endDate = this.View.Model.GetValue("FEndDate");
                if (startDate != null && endDate != null)
                {
                    var startTime = (DateTime)startDate;
                    if (startTime > (DateTime)endDate)
                    {
                        this.View.Model.SetValue("FEndDate", startDate);
                    }
                }
            }
            else if (e.Field.Key.Equals("FEndDate", StringComparison.OrdinalIgnoreCase))
            {
                // Mirror case: an end set earlier than the start moves the start back to the end's
                // value.
                var startDate = this.View.Model.GetValue("FStartDate");
                var endDate = this.View.Model.GetValue("FEndDate");
                if (endDate != null && startDate != null)
                {
                    var endTime = (DateTime)endDate;
                    if (endTime < (DateTime)startDate)
                    {
                        this.View.Model.SetValue("FStartDate", endDate);
                    }
                }
            }
        }
        public override void ButtonClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.ButtonClickEventArgs e)
        {
            // The base call runs first, so shortcut buttons fill the dates. On FBTNOK the range is
            // checked, and Cancel blocks the confirmation.
            base.ButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    if (!CheckDate())
                    {
                        e.Cancel = true;
                    }
                    break;
            }
        }
        /// <summary>
        /// 校验起止时间
        /// </summary>
        /// <returns></returns>
        private bool CheckDate()
        {
            // The start field is read into endTime and the end field into startTime.
            // Convert.ToDateTime turns null into DateTime.MinValue, so an empty start passes,
            // while an empty end with a set start fails.
            var endTime = Convert.ToDateTime(this.View.Model.GetValue("FStartDate"));
            var startTime = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            // Only a start strictly later than the end is rejected; equal values pass.
            if (endTime.CompareTo(startTime) > 0)
            {
                this.View.ShowErrMessage("开始时段不能大于结束时段");
                return false;
            }
            return true;
        }
    }
}
