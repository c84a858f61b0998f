/*
 * On the coupon gift scheme list, the forbid button is handed to ValidateSchemaInList with this
 * scheme's table, field and display name, and its result decides whether the forbid goes ahead.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 优惠券赠送方案列表插件
    /// </summary>
    [Description("优惠券赠送方案列表插件")]
    public class CRMCouponSchemeList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBFORBID":
                    // The returned bool becomes e.Cancel, so a true result stops the default
                    // forbid handling.
                    e.Cancel = this.ValidateSchemaInList("t_CRM_CouponScheme", "FGIFTCOUPONSCHEME", "优惠券赠送方案");
                    break;
            }
        }
    }
}
