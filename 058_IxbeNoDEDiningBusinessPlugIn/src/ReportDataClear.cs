/*
 * A dialog that collects a business date range and hands it back to the window that opened it. On
 * the run button, CheckScheduled requires both dates and requires the end not to be before the
 * start. The dates are then returned as text in the form "yyyy-MM-dd|yyyy-MM-dd", start first, and
 * the dialog closes. The cancel button closes the dialog without returning anything.
 */
using System;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Resource;
using System.ComponentModel;
using Kingdee.BOS.Orm;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("数据清洗立即执行生成插件")]
    public class ReportDataClear : AbstractDynamicFormPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            //立即执行
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_JALMEREN_RUN"))
            {
                #region 处理时间规则
                // A failed check has already shown a message, so the click simply ends.
                if (!CheckScheduled())
                {
                    return;
                }

                DateTime fInitialDate = Convert.ToDateTime(this.View.Model.GetValue("FStartDate"));
                string FStartTime = string.Empty, FEndTime = string.Empty;
                FStartTime = fInitialDate.ToString("yyyy-MM-dd");
                FEndTime = Convert.ToDateTime(this.View.Model.GetValue("FEndDate")).ToString("yyyy-MM-dd");
                #endregion

                // The parent receives one string split by '|', so it must parse the start date
                // before the bar and the end date after it. The time of day is dropped by the
                // format.
                this.View.ReturnToParentWindow(new FormResult(string.Format("{0}|{1}", FStartTime, FEndTime)));
                this.View.Close();

            }
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_JALMEREN_Cancel"))
            {
                this.View.Close();
            }
        }

        /// <summary>
        /// The checks run in order (start present, end present, start not after end) and stop at
        /// the first failure. Equal dates pass.
        /// </summary>
        protected bool CheckScheduled()
        {
            if (this.View.Model.GetValue("FStartDate") == null)
            {
                this.View.ShowMessage(
                 ResManager.LoadKDString("营业开始日期！", "003192000020026", SubSystemType.BD));
                return false;
            }
            if (this.View.Model.GetValue("FEndDate") == null)
            {
                this.View.ShowMessage(
                    ResManager.LoadKDString("营业结束日期！", "003192000020027", SubSystemType.BD));
                return false;
            }

            if (Convert.ToDateTime(this.View.Model.GetValue("FStartDate")) >
                Convert.ToDateTime(this.View.Model.GetValue("FEndDate")))
            {
                this.View.ShowMessage(ResManager.LoadKDString("营业结束日期必须大于等于营业开始日期！", "003192000020028", SubSystemType.BD));
                return false;
            }
            return true;
        }
    }
}
