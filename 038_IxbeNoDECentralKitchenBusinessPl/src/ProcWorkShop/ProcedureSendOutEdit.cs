/*
 * After a bill's data is bound, fills the out-user field with the current user when it is empty,
 * and does the same for the in-user field unless the bill was opened as a copy.
 */
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.CentralKitchen.Common.Core;
using IxbeNo.DE.Core;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn.ProcWorkShop
{
    [Description("工序直送单据插件"), HotUpdate]
    public class ProcedureSendOutEdit : AbstractCKBillPlugin
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            DynamicObject fOutUser = this.Model.GetValue("FOutUser") as DynamicObject;
            if (fOutUser == null)
            {
                this.Model.SetValue("FOutUser", this.Context.UserId);
            }
            // On a copy, FInUser keeps its value, even if that value is empty.
            if (this.View.OpenParameter.CreateFrom != CreateFrom.Copy)
            {
                DynamicObject fInUser = this.Model.GetValue("FInUser") as DynamicObject;
                if (fInUser == null)
                {
                    this.Model.SetValue("FInUser", this.Context.UserId);
                }
            }
        }
    }
}
