/*
 * A list plug-in for a base-data list that is opened from a parent form. When the parent form's id
 * is "AR_receivable", it clears the list's status filter. A click on an FNumber cell opens the
 * matching DE_SCMS_ALLOTRECEIPT bill read-only in a new main tab, using the clicked row's primary
 * key, and suppresses the platform's own click handling.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.ServiceHelper;
using System.Linq;

namespace IxbeNo.DE.FIN.Business.PlugIn
{
    [Description("门店收货单封装的基础资料的列表插件")]
    public class APAllotReceiptList : AbstractListPlugIn
    {
        private const string TBRETURN = "TBRETURN";
        public override void PrepareFilterParameter(FilterArgs e)
        {
            var filterString = e.FilterString;
            // The parent form view is read without a null check, so this list is expected to be
            // opened from another form.
            var appId = View.ParentFormView.Model.BillBusinessInfo.GetForm().Id;
            if (appId == "AR_receivable")
            {
                // An empty status filter adds no document-status condition, so under a receivable
                // parent rows of every status are listed.
                e.StatusFilterString = "";
            }
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
        }


        public override void EntryButtonCellClick(EntryButtonCellClickEventArgs e)
        {
            if (!e.FieldKey.Equals("FNumber"))
                return;
            // e.Row counts from 1 here; a value of 0 or less has no matching page row and is
            // ignored.
            if (e.Row < 1)
                return;
            // Converts to a zero-based index into the current page, for example Row 3 reads
            // ElementAt(2).
            ListSelectedRow currentSelectedRow = ListView.CurrentPageRowsInfo.ElementAt(e.Row - 1);
            string pkId = Convert.ToString(currentSelectedRow.PrimaryKeyValue);

            var formId = "DE_SCMS_ALLOTRECEIPT";
            var showParameter = new BillShowParameter
            {
                FormId = formId,
                OpenStyle = { ShowType = ShowType.MainNewTabPage },
                Status = OperationStatus.VIEW,
                PermissionItemId = "6e44119a58cb4a8e86f6c385e14a17ad",
                PKey = pkId
            };
            View.ShowForm(showParameter);
            // Cancelling keeps the default cell-click behaviour from running after the bill has
            // been opened.
            e.Cancel = true;
        }
    }
}
