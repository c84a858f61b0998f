/*
 * Adds a check to the list view of stored-value discount schemes: forbidding selected schemes is
 * cancelled when the shared schema check on the store-scheme column reports a blocking result.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using IxbeNo.DE.Common;
using IxbeNo.DE.ServiceHelper.CRM;
using System.ComponentModel;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.App.Core;
using System;
using IxbeNo.DE.CRM.ServiceHelper;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [System.ComponentModel.Description("储值优惠方案列表插件")]
    public class CRMRechargeSchemeList : AbstractListPlugIn
    {
        //工具栏以及菜单项点击
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                //禁用方案
                case "TBFORBID":
                    {
                        // The list-side helper receives the scheme table, the referencing column
                        // and a display name. A true result cancels the forbid action.
                        e.Cancel = this.ValidateSchemaInList("T_CRM_RechPrefScheme", "FSTORESCHEME", "储值优惠方案");
                        break;
                    }
            }
        }
    }
}
