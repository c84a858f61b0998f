/*
 * Filter form for the platform purchase report that defaults the organisation filter to the user's
 * current organisation and blocks OK until organisation, platform and both business dates are
 * filled.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Dining.Report.PlugIn;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.SCM.Report.PlugIn
{
    /// <summary>
    /// selredor-平台采购工作台-过滤条件表单插件
    /// </summary>
    [Description("平台采购工作台过滤框表单插件")]
    public class PurchasePlatformRptFilter : NewReportControlFilter_New
    {
        /// <summary>
        /// Fills the organisation only when the field is empty, so an already populated filter
        /// keeps its organisations; this runs before the base binding.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            var FOrgId = this.View.Model.GetValue("FOrgid") as DynamicObjectCollection;
            if (FOrgId == null || FOrgId.Count == 0)
            {
                InitOrgId();
            }

            base.AfterBindData(e);
        }

        private void InitOrgId()
        {
            try
            {
                var ctx = base.Context;
                // Puts the current organisation in as the single entry of the multi-select
                // organisation field; any failure is shown as a message instead of being thrown.
                object[] orgIds = new object[] { ctx.CurrentOrganizationInfo.ID };
                this.View.Model.SetItemValueByID("FOrgid", orgIds, 0);
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(string.Format("组织初始化出错,详情：{0}", ex.Message));
            }
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            try
            {
                // Only the OK button is validated; other buttons go straight to the base handler.
                switch (e.Key.ToUpperInvariant())
                {
                    case "FBTNOK":
                        var FOrgId = this.View.Model.GetValue("FOrgid") as DynamicObjectCollection;
                        // Each failed check cancels the click and returns before the base handler,
                        // so the filter form stays open. An exception thrown while reading the
                        // fields is shown and also cancels.
                        if (FOrgId.Count == 0)
                        {
                            this.View.ShowMessage("组织过滤条件不能为空!");
                            e.Cancel = true;
                            return;
                        }
                        if (this.View.Model.GetValue("FThirdPlatform") == null)
                        {
                            this.View.ShowMessage("采购平台过滤条件不能为空!");
                            e.Cancel = true;
                            return;
                        }
                        if (this.View.Model.GetValue("FBeginDate") == null || this.View.Model.GetValue("FEndDate") == null)
                        {
                            this.View.ShowMessage("营业日期起始、结束不能为空!");
                            e.Cancel = true;
                            return;
                        }
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(ex.Message);
                e.Cancel = true;
                return;
            }

            base.ButtonClick(e);
        }
    }
}
