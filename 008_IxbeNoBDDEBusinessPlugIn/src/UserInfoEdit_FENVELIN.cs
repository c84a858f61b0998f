/*
 * Makes the FName field editable only when the user information form was opened in EDIT status,
 * and locks it for any other status, each time data is bound.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.ComponentModel;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    [Description("金悦利湾的个性化插件—用户信息维护单据插件")]
    public class UserInfoEdit_FENVELIN : AbstractBillPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            
            // Compares the status by its string name, so only the exact text EDIT enables the
            // field.
            if (this.View.OpenParameter.Status.ToString() == "EDIT")
            {
                
                this.View.StyleManager.SetEnabled("FName", "", true);
            }
            else
            {                
                this.View.StyleManager.SetEnabled("FName", "", false);
            }
        }
    }
}
