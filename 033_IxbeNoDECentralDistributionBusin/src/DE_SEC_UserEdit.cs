/*
 * Opens the user edit form without the base user management setup when it is started with
 * AddPosUser set to 1, as the user list's tbPosNew button does; any other value keeps the base
 * behaviour.
 */
using Kingdee.BOS.Business.PlugIn;
using Kingdee.BOS.Business.PlugIn.UserManage;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [DisplayName("新增Pos用户表单插件")]
    public class DE_SEC_UserEdit : UserManagePlugIn
    {
        /// <summary>
        /// Empty when the parameter is absent; both overrides compare it with 1 and skip the base
        /// call only on an exact match.
        /// </summary>
        private string IsAddPosUser = "";
        public override void OnInitialize(InitializeEventArgs e)
        {
            IsAddPosUser = this.View.OpenParameter.GetCustomParameter("AddPosUser") == null ? "" : this.View.OpenParameter.GetCustomParameter("AddPosUser").ToString();
            if (IsAddPosUser != "1")
            {
                base.OnInitialize(e);
            }
        }
        public override void AfterBindData(EventArgs e)
        {
            if (IsAddPosUser != "1")
            {
                base.AfterBindData(e);
            }
        }
    }
}
