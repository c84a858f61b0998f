/*
 * Blocks a push from the card list when more than one card is selected. BeforeDoOperation only
 * acts on the push operation: it shows a notice and cancels that push, and then always passes the
 * event on to the base list plug-in.
 */
using System.ComponentModel;
using IxbeNo.DE.Core;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 卡资料列表插件处理类
    /// </summary>
    [Description("卡资料列表插件--锁定单卡下推")]
    public class CRMGuestCardLockPushList : AbstractListPlugIn
    {
        /// <summary>
        /// 业务操作前事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            switch (e.Operation.FormOperation.OperationId)
            {
                case FormOperation.Operation_Push:
                    // The cast id array is compared with ?., so a null result makes the test
                    // false. Zero or one selected card lets the push go ahead.
                    if (((object[])this.GetSelectedIds(this.View as IListView))?.Length > 1)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请选择一张卡进行业务处理", "016108000000571", SubSystemType.CRM), MessageBoxType.Notice);
                        // Cancelling here stops the push before it runs.
                        e.Cancel = true;
                    }
                    break;
            }
            // The base handler is called on every path, including after a cancel.
            base.BeforeDoOperation(e);
        }


    }
}
