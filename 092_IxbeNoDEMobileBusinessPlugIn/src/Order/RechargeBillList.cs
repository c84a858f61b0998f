/*
 * Refreshes the recharge bill list after its transaction-status update operation succeeds, so the
 * rows show the new status; every other operation gets only the base list behaviour.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.App;
using Kingdee.BOS.Core.SqlBuilder;
using System.ComponentModel;
using IxbeNo.Core.SCM;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using IxbeNo.DE.Mobile.ServiceHelper;

namespace IxbeNo.DE.Mobile.Business.PlugIn.Order
{
    /// <summary>
    /// 充值单列表插件
    /// </summary>
    [Description("充值单列表插件")]
    public class RechargeBillList : AbstractListPlugIn
    {
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
        }

        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            // Operation codes are compared upper-cased, so UPDATETRANSSTATUS matches however the
            // code is cased.
            switch (e.Operation.Operation.ToUpper())
            {
                case "UPDATETRANSSTATUS":      //更新交易状态
                    // A failed operation leaves the list as it was, without a refresh.
                    if (e.OperationResult.IsSuccess)
                    {
                        this.View.Refresh();
                    }
                    break;
                default:
                    break;
            }
        }



    }
}
