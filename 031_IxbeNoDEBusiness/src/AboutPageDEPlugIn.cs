/*
 * Appends the catering product version, fetched through CommonServiceHelper for the current
 * context, to the existing text of the FLbVersion label once the form's data has been bound.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using System;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS;

namespace IxbeNo.DE.Business
{
    [System.ComponentModel.Description("餐饮版本号插件")]
    public class AboutPageDEPlugIn : AbstractDynamicFormPlugIn
    {
        #region 重写方法
        /// <summary>
        /// 绑定数据后事件
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // The label keeps its text and gains the version in full-width brackets; for example,
            // "V1" with version "2" becomes "V1（餐饮：2）".
            View.GetControl("FLbVersion").Text = string.Format("{0}（餐饮：{1}）", View.GetControl("FLbVersion").Text, CommonServiceHelper.GetProductVersion(this.Context));
        }
        #endregion
    }
}
