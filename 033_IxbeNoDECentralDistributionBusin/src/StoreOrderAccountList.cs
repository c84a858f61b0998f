/*
 * On the store order account list, the batch-creation button first runs a function-permission
 * check against business object JALMEREN_SCMS_StoreOrderAccount with the given permission item. If
 * the check passes, it opens form JALMEREN_CreateScope as a modal dialog with AfterShowLock as its
 * callback.
 */
using System;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS;
using Kingdee.BOS.Business.PlugIn;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using System.ComponentModel;
using Kingdee.BOS.KDThread;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("门店订货账户列表插件")]
    public class StoreOrderAccountList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            switch (e.BarItemKey)
            {
                case "tbBatchCreation":
                    var permissonResult = PermissionServiceHelper.FuncPermissionAuth(this.Context, new Kingdee.BOS.Core.Permission.BusinessObject() { Id = "JALMEREN_SCMS_StoreOrderAccount" }, "5f3b867f161204");
                    // When permission is denied, no form opens and no message is shown.
                    if (permissonResult.Passed)
                    {
                        DynamicFormShowParameter parameter1 = new DynamicFormShowParameter();
                        parameter1.FormId = "JALMEREN_CreateScope";
                        parameter1.OpenStyle.ShowType = ShowType.Modal;
                        // The callback is set to run synchronously when the dialog closes.
                        parameter1.SyncCallBackAction = true;
                        this.View.ShowForm(parameter1, new Action<FormResult>(this.AfterShowLock));
                    }
                    // Returns in both cases, so the rest of the handler is skipped for this
                    // button.
                    return;
                default:
                    break;
            }
        }

        protected void AfterShowLock(FormResult result)
        {

        }
    }
}
