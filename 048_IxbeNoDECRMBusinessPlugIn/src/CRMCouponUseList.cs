/*
 * List plug-in for coupon usage whose filter-preparation override only calls the base class, so
 * the list filter is left as the base class prepares it.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System.ComponentModel;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 优惠券使用列表插件
    /// </summary>
    [Description("优惠券使用列表插件")]
    public class CRMCouponUseList : AbstractListPlugIn
    {
        public override void PrepareFilterParameter(FilterArgs e)
        {
            base.PrepareFilterParameter(e);
        }
       
    }
}
