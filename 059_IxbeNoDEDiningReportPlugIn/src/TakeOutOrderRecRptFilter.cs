/*
 * Prepares and checks the filter dialog of the take-out order reconciliation report. After data
 * binding, it fills the organization list with the user's current organization when none is
 * chosen. On the OK button, it cancels the click unless at least one organization and both
 * business dates are set. Only a click that passes these checks reaches the base button handling.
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
    /// 外卖订单对账过滤框表单插件
    /// </summary>
    [Description("外卖订单对账过滤框表单插件")]
    public class TakeOutOrderRecRptFilter : NewReportControlFilter_New
    {
        //页面打开之后
        public override void AfterBindData(EventArgs e)
        {
            DynamicObjectCollection FORGIDITEMS = this.View.Model.GetValue("FOrgid") as DynamicObjectCollection;
            // The default is applied only when FOrgid is null or empty, and before
            // base.AfterBindData, so an organization selection that is already filled is kept.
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
                // Writes the current organization's ID as the single entry at row 0 of FOrgid; a
                // failure is shown to the user and does not stop the dialog from opening.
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
                                // Setting e.Cancel and returning skips base.ButtonClick, so the OK
                                // click does not proceed.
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
                // Any exception raised while checking is shown to the user and cancels the click
                // in the same way.
                this.View.ShowErrMessage(ex.Message);
                e.Cancel = true;
                return;
            }
           
            base.ButtonClick(e);
        }


    }
}
