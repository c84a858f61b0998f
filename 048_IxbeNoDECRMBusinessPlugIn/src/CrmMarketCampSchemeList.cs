/*
 * Intercepts the list's toolbar. Clicking the forbid item first calls ValidateSchemaInList with
 * the scheme table, field key and display name. The result becomes e.Cancel, so a true result
 * stops the forbid and other items pass through unchanged.
 */
using System;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Core.List;
using System.ComponentModel;
using Kingdee.BOS.Log;
using Kingdee.BOS.Core.Log;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("分项优惠方案列表插件")]
    public class CrmMarketCampSchemeList : AbstractListPlugIn
    {
        #region 列表菜单事件
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBFORBID"://禁用
                    e.Cancel = this.ValidateSchemaInList("T_CRM_MarketCampScheme", "FMARKETINGSCHEME", "分项优惠方案");
                    break;
            }
        }
        #endregion
    }
}
