/*
 * Handles the cancel-chain button on the organisation bill. For a chain organisation it clears the
 * FIsChain flag directly in T_ORG_ORGANIZATIONS, keyed by the bill's Id; for a non-chain one it
 * shows a warning instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.QueryElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("组织机构单据插件")]
    public class OrganizationsEdit : AbstractBillPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBCANCELCHAIN":
                    bool isChain = Convert.ToBoolean(View.Model.GetValue("FIsChain").ToString());
                    if (isChain)
                    {
                        // The table is updated at once rather than through a save; setting the
                        // model value afterwards keeps the open form in step with the database.
                        string sql = "UPDATE T_ORG_ORGANIZATIONS SET FIsChain = 0 WHERE FORGID = @OrgId";
                        List<SqlParam> paramList = new List<SqlParam>();
                        // The organisation key is passed as an Int64 parameter taken from the data
                        // object's Id.
                        paramList.Add(new SqlParam("@OrgId", KDDbType.Int64, Convert.ToInt64(View.Model.DataObject["Id"])));
                        DBUtils.Execute(Context, sql, paramList);
                        View.Model.SetValue("FIsChain", false);
                        View.ShowMessage("组织取消连锁成功！");
                    }
                    else
                    {
                        View.ShowWarnningMessage("组织已是非连锁状态，无法取消连锁！", "", MessageBoxOptions.OK);
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
