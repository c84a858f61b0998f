/*
 * Supplies the report's filter form. After data binding, an empty organization field is filled
 * with the user's current organization. On the OK button, a missing organization or missing
 * business date cancels the click with a notice. The click reaches the base handler only when
 * these checks pass or another button was pressed.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.Dining.Report.PlugIn
{
    [Description("第三方支付对账过滤框表单插件")]
    public class ThirdReconciliateRptFilter : NewReportControlFilter_New
    {
        public override void AfterBindData(System.EventArgs e)
        {
            // The default is set before base.AfterBindData runs, so the base handler already sees
            // an organization.
            var v = this.View.Model.GetValue("FOrgid") as DynamicObjectCollection;
            if (v == null || v.Count == 0)
            {
                InitOrgId();
            }
            base.AfterBindData(e);
        }

        private void InitOrgId()
        {
            // 默认主组织
            try
            {
                // 设置组织的值
                object[] orgData = new object[] { this.Context.CurrentOrganizationInfo.ID };
                // Passes a one-element ID array for entry row 0 of the multi-select organization
                // field; a failure is shown as a message rather than thrown.
                this.View.Model.SetItemValueByID("FOrgid", orgData, 0);
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(string.Format("默认组织赋值出错,详情：{0}", ex.Message));
            }
        }

        /// <summary>
        /// The early returns skip base.ButtonClick, so the base filter handling runs only after
        /// validation passes.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            try
            {
                switch (e.Key.ToUpperInvariant())
                {
                    case "FBTNOK":  // 过滤
                                    // 组织为空
                        DynamicObjectCollection v = this.View.Model.GetValue("FOrgid") as DynamicObjectCollection;
                        // The collection is not null-checked; if GetValue returns no collection,
                        // the exception is caught below and the click is cancelled.
                        if (v.Count == 0)
                        {
                            this.View.ShowMessage("组织过滤条件不能为空!", MessageBoxType.Notice);
                            // Setting Cancel keeps the filter form from applying the invalid
                            // conditions.
                            e.Cancel = true;
                            return;
                        }
                        // 营业日期为空
                        if (this.View.Model.GetValue("FBeginDate") == null ||
                            this.View.Model.GetValue("FEndDate") == null)
                        {
                            this.View.ShowMessage("营业日期起始、结束不能为空!", MessageBoxType.Notice);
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
                // Any exception also cancels the click and shows its message.
                this.View.ShowErrMessage(ex.Message);
                e.Cancel = true;
                return;
            }

            // 一定要在后面
            base.ButtonClick(e);
        }
    }
}
