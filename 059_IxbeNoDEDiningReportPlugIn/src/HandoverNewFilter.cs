/*
 * Drives a report filter dialog with an organisation field and a start/end date pair. The
 * organisation lookup is limited to the organisations the parent report grants. Before binding,
 * the field is either locked (single-organisation context) or defaulted to the current
 * organisation when empty. Date edits keep start no later than end by pulling the other date
 * along. CheckDate is the last gate when OK is pressed and cancels the click if the range is still
 * reversed.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.Dining.Report.PlugIn
{
    [Description("门店收银状况一览表过滤框")]
    public class HandoverNewFilter : NewReportControlFilter
    {
        public HandoverNewFilter()
        {
            this.FStartDateKey = "FStartDate";
            this.FEndDateKey = "FEndDate";
            this.AppendDateMinutes = false;//去掉时、分、秒
        }

        /// <summary>
        /// Only the FORGID lookup is customised, and its permission list is looked up by the parent
        /// report's form id. Without a parent view the list stays empty and the IN clause is built
        /// from no ids. The assignment replaces whatever value Filter held after the base call.
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpper())
            {
                case "FORGID":  //默认权限的只能权限的组织
                    List<long> orgList = new List<long>();
                    if (this.View.ParentFormView != null)
                    {
                        orgList = this.GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
                    }
                    e.ListFilterParameter.Filter = string.Format(" FORGID IN ({0})", string.Join(",", orgList));
                    break;
            }
        }
        public override void BeforeBindData(EventArgs e)
        {
            base.BeforeBindData(e);
            // In a single-organisation context the field is only disabled and never given a
            // default.
            if (!this.Context.IsMultiOrg)
            {
                this.View.StyleManager.SetEnabled("FOrgId", null, false);
            }
            else
            {
                DynamicObjectCollection orgInfos = this.View.Model.GetValue("FOrgId") as DynamicObjectCollection;
                //框中没数据时默认设置一个当前用户的组织
                if (orgInfos == null || orgInfos.Count == 0)
                {
                    this.View.Model.SetValue("FOrgId", this.View.Context.CurrentOrganizationInfo.ID);
                }
            }


        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Whichever date was edited wins: setting start to the 10th while end is the 5th moves
            // end to the 10th, and setting end before start moves start down to end. If either
            // value is null, the check is skipped.
            if (e.Field.Key.Equals("FStartDate", StringComparison.OrdinalIgnoreCase))
            {
                object startDate = this.View.Model.GetValue("FStartDate");
                object endDate = this.View.Model.GetValue("FEndDate");
                if (startDate != null && endDate != null && (DateTime)startDate > (DateTime)endDate)
                {
                    this.View.Model.SetValue("FEndDate", startDate);
                }
            }
            else if (e.Field.Key.Equals("FEndDate", StringComparison.OrdinalIgnoreCase))
            {
                object startDate = this.View.Model.GetValue("FStartDate");
                object endDate = this.View.Model.GetValue("FEndDate");
                if (endDate != null && startDate != null && (DateTime)endDate < (DateTime)startDate)
                {
                    this.View.Model.SetValue("FStartDate", endDate);
                }
            }
        }
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    if (!this.CheckDate()) //如果起始日期大于结束日期，按钮点击事件不往下执行
                    {
                        e.Cancel = true;
                    }
                    break;
            }
        }


        //检查日期框中数据，如果起始日期大于结束日期提示用户
        private bool CheckDate()
        {
            // Convert.ToDateTime turns null into DateTime.MinValue, so an empty start never fails
            // the check, while an empty end with any start set does.
            DateTime startDate = Convert.ToDateTime(this.View.Model.GetValue("FStartDate"));
            DateTime endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            if (startDate.CompareTo(endDate) > 0)
            {
                this.View.ShowErrMessage("起始日期不能大于结束日期");
                return false;
            }
            return true;

        }



    }

}
