/*
 * Sets up and validates the filter dialog of the take-out bill reconciliation report. Once data is
 * bound, an empty organization list is filled with the user's current organization. Pressing OK is
 * cancelled unless at least one organization and both business dates are present. Only a click
 * that passes these checks is handed to the base ButtonClick.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.Dining.Report.PlugIn
{
    /// <summary>
    /// 外卖账单对账过滤框表单插件
    /// </summary>
    [Description("外卖账单对账过滤框表单插件")]
    public class TakeOutRecRptFilter : NewReportControlFilter_New
    {
        //页面打开之后
        public override void AfterBindData(EventArgs e)
        {
            DynamicObjectCollection FORGIDITEMS = this.View.Model.GetValue("FOrgid") as DynamicObjectCollection;
            // The default is set only for a null or empty FOrgid, and before the base
            // AfterBindData runs, so an existing selection stays untouched.
            if (FORGIDITEMS == null || FORGIDITEMS.Count == 0)
            {
                InitOrgId();
            }
            base.AfterBindData(e);
        }

        /// <summary>
        /// 页面加载的时候给   组织  赋值
        /// </summary>
        private void InitOrgId()
        {
            try
            {
                var res = new object[] { Context.CurrentOrganizationInfo.ID };
                // Places the current organization's ID as the single entry at row 0 of FOrgid; if
                // this throws, the user sees the error and the dialog still opens.
                this.View.Model.SetItemValueByID("FOrgid", res, 0);
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(string.Format("默认组织赋值出错,详情：{0}", ex.Message));
            }
        }


        public override void ButtonClick(ButtonClickEventArgs e)
        {
            try
            {
                switch (e.Key.ToUpperInvariant()
               )
                {
                    
                    case "FBTNOK":
                        {
                            var selectOrgItems = this.View.Model.GetValue("FOrgid") as DynamicObjectCollection;
                            if (selectOrgItems.Count == 0)
                            {
                                this.View.ShowMessage("组织过滤条件不能为空!");
                                // Cancelling and returning here means base.ButtonClick never runs
                                // for this click.
                                e.Cancel = true;
                                return;
                            }

                            if (this.View.Model.GetValue("FBeginDate") == null || this.View.Model.GetValue("FEndDate") == null)
                            {
                                this.View.ShowMessage("营业日期起始、结束不能为空!");
                                e.Cancel = true;
                                return;
                            }

                        } break;
                    
                }
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(ex.Message);
                // An exception during the checks is displayed and also cancels the click.
                e.Cancel = true;
                return;
            }
           
            base.ButtonClick(e);
        }


    }
}
