/*
 * A mobile filter form that turns a button press into a date range and then reopens a report form.
 * The report form's id comes in through the FORMKEY custom parameter. Preset buttons write
 * FBeginDate and FEndDate into the model. Every click then opens the target form with a FILTER
 * dictionary and an ISFROMFILTER flag, and the report plugins read that dictionary when they
 * initialize. The order in the dictionary is always reset to TOP.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Mobile;
using Kingdee.BOS.Mobile.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Metadata;
using IxbeNo.DE.Mobile.Business.PlugIn.Order;
using Kingdee.BOS.Resource;
using Kingdee.BOS.App;
using IxbeNo.DE.Mobile.ServiceHelper;

namespace IxbeNo.DE.Mobile.Business.PlugIn.BOSS
{
    public class MobileBossRptFilter : AbstractMobilePlugin
    {
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);

            // The form id to reopen is supplied by whichever report opened this filter, so one
            // filter form serves several reports.
            String formKey = this.View.OpenParameter.GetCustomParameter("FORMKEY").ToString();

            // Keys are compared upper-cased. A key that matches no case changes no dates but still
            // falls through to reopen the report.
            switch (e.Key.ToUpper())
            {
                case "FBTNTODAY":
                    // Ranges are half-open: the end is the day after the start, so "today" runs
                    // from midnight today to midnight tomorrow.
                    this.View.Model.SetValue("FBeginDate", DateTime.Today);
                    this.View.Model.SetValue("FEndDate", DateTime.Today.AddDays(1));
                    break;
                case "FBTNYESTERDAY":
                    this.View.Model.SetValue("FBeginDate", DateTime.Today.AddDays(-1));
                    this.View.Model.SetValue("FEndDate", DateTime.Today);
                    break;
                case "FBTNLASTMONTH":
                    // Year and month are both read from the same shifted date, so in January the
                    // start rolls back to December of the previous year. The end is the first of
                    // the current month. The value is a year-month-1 string with no zero padding.
                    this.View.Model.SetValue("FBeginDate", String.Format("{0}-{1}-1",DateTime.Now.AddMonths(-1).Year,DateTime.Now.AddMonths(-1).Month));
                    this.View.Model.SetValue("FEndDate", String.Format("{0}-{1}-1", DateTime.Now.Year, DateTime.Now.Month));
                    break;
                case "FBTNTHISMONTH":
                    this.View.Model.SetValue("FBeginDate", String.Format("{0}-{1}-1",DateTime.Now.Year,DateTime.Now.Month));
                    // The end is the first of next month, and AddMonths carries December over into
                    // January of the next year.
                    this.View.Model.SetValue("FEndDate", String.Format("{0}-{1}-1",DateTime.Now.AddMonths(1).Year,DateTime.Now.AddMonths(1).Month));
                    break;
                case "FBTNLASTYEAR":
                    this.View.Model.SetValue("FBeginDate", String.Format("{0}-1-1",DateTime.Now.AddYears(-1).Year));
                    this.View.Model.SetValue("FEndDate", String.Format("{0}-1-1",DateTime.Now.Year));
                    break;
                case "FBTNTHISYEAR":
                    this.View.Model.SetValue("FBeginDate", String.Format("{0}-1-1", DateTime.Now.Year));
                    this.View.Model.SetValue("FEndDate", String.Format("{0}-1-1", DateTime.Now.AddYears(1).Year));
                    break;
            }

            // The report is reopened after any button, with the values currently in the model.
            var reShowForm = new MobileShowParameter();
            reShowForm.FormId = formKey;
            reShowForm.PKey = "01";
            reShowForm.Status = OperationStatus.ADDNEW;
            // The report plugins take this dictionary as their shared filter, and their TOP/LAST
            // buttons later change it.
            reShowForm.CustomComplexParams.Add("FILTER", buildTurnoverFilter());
            reShowForm.CustomComplexParams.Add("ISFROMFILTER", true);
            this.View.ShowForm(reShowForm);
        }

        /// <summary>
        /// Each value is converted with ToString. The today and yesterday buttons store DateTime
        /// values, while the month and year buttons store strings, so the report receives either
        /// form of text. When no organization is chosen, an empty string is stored rather than
        /// leaving the key out.
        /// </summary>
        private Dictionary<string, string> buildTurnoverFilter()
        {
            Dictionary<string, string> filter = new Dictionary<string, string>();

            if (this.View.Model.GetValue("FOrgID") != null)
            {
                filter.Add("FOrgID", this.View.Model.GetValue("FOrgID").ToString());
            }
            else
            {
                filter.Add("FOrgID", "");
            }
            filter.Add("FBDate", this.View.Model.GetValue("FBeginDate").ToString());
            filter.Add("FEDate", this.View.Model.GetValue("FEndDate").ToString());
            filter.Add("FOrder", "TOP");

            return filter;
        }
    }
}
