/*
 * Collects a start and end date for an immediate run and hands them back to the form that opened
 * it. The run button validates the dates with CheckScheduled, returns them as
 * "yyyy-MM-dd|yyyy-MM-dd" through ReturnToParentWindow, and closes. The cancel button closes
 * without returning anything, which the parent callback treats as not running.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    /// <summary>
    /// 食品材料耗用单生成计划立即执行参数设置
    /// </summary>
    [Description("食品材料耗用单生成计划立即执行参数设置")]
    public class ScheduleMatcustParameters : AbstractDynamicFormPlugIn
    {
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e); 
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_JALMEREN_RUN"))
            {
                if (!CheckScheduled())
                {
                    return;
                }
                var startDate = Convert.ToDateTime(this.View.Model.GetValue("FStartDate"));
                var date  = startDate.ToString("yyyy-MM-dd");
                var endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate")).ToString("yyyy-MM-dd");
                // This format must match the split on '|' and the two-part check in the list
                // plug-in's callback.
                this.View.ReturnToParentWindow(new FormResult(string.Format("{0}|{1}", date, endDate)));
                this.View.Close();
                
            }
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_JALMEREN_Cancel"))
            {
                this.View.Close();
            }
        }

        /// <summary>
        /// Shows a notice and returns false at the first failing check: missing start, missing end,
        /// start after end, or a span of a month or more.
        /// </summary>
        protected bool CheckScheduled()
        {
            if (this.View.Model.GetValue("FStartDate") == null)
            {
                this.View.ShowMessage(ResManager.LoadKDString("营业开始日期！", "003192000020026", Kingdee.BOS.Resource.SubSystemType.SM, new object[0]), MessageBoxType.Notice);
                return false;
            }
            if (this.View.Model.GetValue("FEndDate") == null)
            {
                this.View.ShowMessage(ResManager.LoadKDString("营业结束日期！", "003192000020027", Kingdee.BOS.Resource.SubSystemType.SM, new object[0]), MessageBoxType.Notice);
                return false;
            }
            if (Convert.ToDateTime(this.View.Model.GetValue("FStartDate")) > Convert.ToDateTime(this.View.Model.GetValue("FEndDate")))
            {
                this.View.ShowMessage(ResManager.LoadKDString("营业结束日期必须大于等于营业开始日期！", "003192000020028", Kingdee.BOS.Resource.SubSystemType.SM, new object[0]), MessageBoxType.Notice);
                return false;
            }
            DateTime startDate = Convert.ToDateTime(this.View.Model.GetValue("FStartDate"));
            DateTime gstartDate = startDate.Date;
            // Only the date parts are compared, and the end must fall strictly before the start
            // plus one calendar month. Example: a start on the 10th with an end on the 10th of the
            // next month is rejected, while an end on the 9th passes.
            if (gstartDate.AddMonths(1) <= Convert.ToDateTime(this.View.Model.GetValue("FEndDate")).Date)
            {
                this.View.ShowMessage(ResManager.LoadKDString("时间间隔不能大于一个月！", "003192000020029", Kingdee.BOS.Resource.SubSystemType.SM, new object[0]), MessageBoxType.Notice);
                return false;
            }

            return true;
        }
    }
}
