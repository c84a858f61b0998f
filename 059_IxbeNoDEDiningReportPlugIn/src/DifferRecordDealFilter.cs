/*
 * Filter-form plug-in for batch processing of difference records that defaults the organization
 * and guards confirmation. AfterBindData fills an empty FOrgid with the current organization
 * through InitOrgId. ButtonClick refuses FBTNOK until an organization and both business dates are
 * present, and hands the click to the inherited date shortcuts only when no check stopped it.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Util;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Dining.Report.PlugIn;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.Dining.Report.PlugIn
{
    /// <summary>
    /// 差异数据批量处理过滤框表单插件
    /// </summary>
    [Description("差异数据批量处理过滤框表单插件")]
    public class DifferRecordDealFilter : NewReportControlFilter_New
    {
        //加载完成事件
        public override void AfterBindData(EventArgs e)
        {
            //绑定销售组织
            DynamicObjectCollection FOrgId = this.View.Model.GetValue("FOrgid") as DynamicObjectCollection;
            // The field is seeded only when nothing is bound, so an existing selection is kept.
            if (FOrgId == null || FOrgId.Count == 0)
            {
                InitOrgId();
            }
            base.AfterBindData(e);
        }

        /// <summary>
        /// 赋值默认组织
        /// </summary>
        private void InitOrgId()
        {
            try
            {
                // SetItemValueByID takes an array of Ids and a row index; the current
                // organization's Id goes into row 0. Any exception is shown as a message instead
                // of propagating.
                object[] value = new object[] { this.Context.CurrentOrganizationInfo.ID };
                this.View.Model.SetItemValueByID("FOrgid", value, 0);
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(String.Format("默认组织赋值出错,详情：{0}", ex.Message));
            }
        }

        /// <summary>
        /// 按钮点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            try
            {
                switch (e.Key.ToUpperInvariant())
                {
                    //确定按钮点击时校验
                    case "FBTNOK":
                        //校验组织是否为空
                        DynamicObjectCollection orgCols = this.View.Model.GetValue("FOrgid") as DynamicObjectCollection;
                        // If FOrgid does not hold a collection, Count throws, and the catch below
                        // shows the error and cancels.
                        if(orgCols.Count == 0)
                        {
                            this.View.ShowMessage("组织过滤条件不能为空!");
                            e.Cancel = true;
                            return;
                        }
                        //营业日期起始、结束不能为空
                        if (this.View.Model.GetValue("FBeginDate") == null || this.View.Model.GetValue("FEndDate") == null)
                        {
                            this.View.ShowMessage("营业日期起始、结束不能为空!");
                            e.Cancel = true;
                            return;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(ex.Message);
                e.Cancel = true;
                return;
            }
            // This is reached only when no check returned early. The inherited handler then
            // applies any date shortcut button.
            base.ButtonClick(e);
        }
    }
}
