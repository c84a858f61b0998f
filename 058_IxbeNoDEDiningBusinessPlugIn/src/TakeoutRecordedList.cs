/*
 * List for store takeaway recorded entries. Its toolbar button opens the generation dialog
 * modally, and the list refreshes when the dialog closes.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("门店外卖入账信息列表插件")]
    public class TakeoutRecordedList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBTAKEOUTORDERTOTAKEOUTRECORDED":
                    DynamicFormShowParameter formShowParameter = new DynamicFormShowParameter();
                    formShowParameter.ParentPageId = this.View.PageId;
                    formShowParameter.OpenStyle.ShowType = ShowType.Modal;
                    // A new sequential GUID gives the dialog its own page id. ParentPageId links
                    // it back to this list.
                    formShowParameter.PageId = SequentialGuid.NewGuid().ToString();
                    formShowParameter.FormId = "JALMEREN_TakeoutOrderToTakeoutRecorded";
                    this.View.ShowForm(formShowParameter, new Action<FormResult>(this.AfterShowLock));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs whenever the dialog closes, including on cancel. It refreshes by triggering the
        /// tbRefresh toolbar item.
        /// </summary>
        protected void AfterShowLock(FormResult result)
        {
            ((IDynamicFormViewService) View).MainBarItemClick("tbRefresh");
        }
    }
}
