/*
 * Filter dialog for the instant stock saleable-quantity report. On load it sets the organization
 * field to the current organization. After binding it reads two system parameters for that
 * organization and uses them to show or hide the expiry-date option. When that option is shown,
 * its caption includes the configured day count.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;

using System.ComponentModel;
using IxbeNo.DE.ServiceHelper;


namespace IxbeNo.DE.CentralDistribution.Report.PlugIn
{
    [Description("即时库存可售量过滤框插件"), HotUpdate]
    public class SalesvoluInventoryRptFilter : AbstractCommonFilterPlugIn
    {
        #region 属性
        /// <summary>
        /// 是否启用保质期小于参数
        /// </summary>
        static bool bCountDay = false;

        /// <summary>
        /// 保质期小于天数
        /// </summary>
        static int saleCountDay = 0;
        #endregion


        #region 事件处理
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Runs on each load and overwrites FOrgMul, so any organization held in the scheme is
            // replaced by the current one.
            this.InitMultOrgId();
        }


        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Must run before InitFifExpiryDate, which reads the two static fields this fills.
            InitSystemParams();
            InitFifExpiryDate();
        }
        #endregion

        #region 辅助方法

        /// <summary>
        /// 初始化系统参数
        /// </summary>
        private void InitSystemParams()
        {
            long orgId=this.Context.CurrentOrganizationInfo.ID;
            // Both values are read per current organization. Missing parameters fall back to false
            // and "0", which hides the expiry option.
            bCountDay = Convert.ToBoolean(CommonServiceHelper.GetSystemProfile(this.Context, orgId, 
                            "DE_SCMS_SystemParameter", "FChkSaleCountDay", false));
            saleCountDay = Convert.ToInt32(CommonServiceHelper.GetSystemProfile(this.Context, orgId, 
                            "DE_SCMS_SystemParameter", "FSaleCountDay", "0"));
        }

        /// <summary>
        ///  是否计算保质期小于等于N天
        /// </summary>
        private void InitFifExpiryDate()
        {

            if (bCountDay)
            {
                // The day count is put into both caption and title, so a setting of 30 reads
                // "是否计算保质期小于等于30天".
                this.View.GetControl("FIFEXPIRYDATE").ControlAppearance.Caption=new LocaleValue(string.Format("是否计算保质期小于等于{0}天", saleCountDay));
                this.View.GetControl("FIFEXPIRYDATE").SetCustomPropertyValue("Title", string.Format("是否计算保质期小于等于{0}天", saleCountDay));
            }
            else
            {
                // When the parameter is off, the option is hidden through both the custom property
                // and Visible.
                this.View.GetControl("FIFEXPIRYDATE").SetCustomPropertyValue("visible", false);
                this.View.GetControl("FIFEXPIRYDATE").Visible = false;
            }
            this.View.UpdateView("FIFEXPIRYDATE");
        }

        protected void InitMultOrgId()
        {
            this.View.Model.SetValue("FOrgMul", this.Context.CurrentOrganizationInfo.ID);
            this.View.UpdateView("FOrgMul");
        }

        #endregion
    }
}
