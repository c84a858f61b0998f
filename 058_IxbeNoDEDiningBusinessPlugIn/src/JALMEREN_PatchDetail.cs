/*
 * Displays one patch's details by copying values that the opening form passed as custom parameters
 * into the matching fields on load.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("门店自动升级补丁详情插件")]
    public class JALMEREN_PatchDetail : AbstractDynamicFormPlugIn
    {

        #region 生命周期
        /// <summary>
        /// Each field takes the custom parameter with the same key. The opener must therefore
        /// supply the patch number, name, previous patch number, publish date, contents and publish
        /// status under exactly these keys. The values are set as received, without conversion.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.View.Model.SetValue("FPatchNo", this.View.OpenParameter.GetCustomParameter("FPatchNo"));
            this.View.Model.SetValue("FPatchName", this.View.OpenParameter.GetCustomParameter("FPatchName"));
            this.View.Model.SetValue("FPrePatchNo", this.View.OpenParameter.GetCustomParameter("FPrePatchNo"));
            this.View.Model.SetValue("FPublishDate", this.View.OpenParameter.GetCustomParameter("FPublishDate"));
            this.View.Model.SetValue("FContents", this.View.OpenParameter.GetCustomParameter("FContents"));
            this.View.Model.SetValue("FPublishStatus", this.View.OpenParameter.GetCustomParameter("FPublishStatus"));
        }


        #endregion
    }
}
