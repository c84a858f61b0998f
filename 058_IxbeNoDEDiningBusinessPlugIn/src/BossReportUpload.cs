/*
 * Dialog that collects a business start date and end date. The run button checks them with
 * CheckScheduled and hands them back to the parent window as one FormResult string in the form
 * "yyyy-MM-dd|yyyy-MM-dd", then closes. The cancel button closes without a result.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("老板报表上传立即执行生成插件")]
    public class BossReportUpload : AbstractDynamicFormPlugIn
    {

        public override void OnLoad(EventArgs e)
        {
        }

   
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_JALMEREN_RUN"))
            {
                if (!CheckScheduled())
                    return;
                // Formatting with "yyyy-MM-dd" drops any time of day, so the receiver gets two day
                // strings split by '|'.
                DateTime start = Convert.ToDateTime(this.View.Model.GetValue("FStartDate"));
                string startDate = start.ToString("yyyy-MM-dd");
                string endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate")).ToString("yyyy-MM-dd");
                // The result is returned before Close so that it reaches the parent window.
                View.ReturnToParentWindow(new FormResult($"{startDate}|{endDate}"));
                View.Close();
            }

            // This is a separate check, not an else; the two keys differ, so at most one branch
            // runs per click.
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_JALMEREN_Cancel"))
                View.Close();

        }

        protected bool CheckScheduled()
        {
            // Convert.ToDateTime(null) would give DateTime.MinValue, so these null checks stop an
            // empty date from passing as a valid one.
            if (this.View.Model.GetValue("FStartDate") == null)
            {
                this.View.ShowMessage(ResManager.LoadKDString("营业开始日期！", "003192000020026", SubSystemType.BOS));
                return false;
            }
            if (this.View.Model.GetValue("FEndDate") == null)
            {
                this.View.ShowMessage(ResManager.LoadKDString("营业结束日期！", "003192000020027", SubSystemType.BOS));
                return false;
            }
            // The comparison is strict, so equal start and end dates (a one-day range) pass.
            if (Convert.ToDateTime(this.View.Model.GetValue("FStartDate")) > Convert.ToDateTime(this.View.Model.GetValue("FEndDate")))
            {
                this.View.ShowMessage(ResManager.LoadKDString("营业结束日期必须大于等于营业开始日期！", "003192000020028", SubSystemType.BOS));
                return false;
            }
            return true;
        }
    }
}
