/*
 * Opens a modal confirmation dialog through the given form view, passing it a message and title,
 * and runs one of two optional callbacks depending on what the dialog returns. The constructors
 * chain so that each one stores the view and optionally sets the text properties. Because the
 * properties are read only when Show runs, they can also be set after construction.
 */
using Kingdee.BOS.Core.DynamicForm;
using System;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    public class ShopIncomeCheckConfirmControl
    {
        IDynamicFormView view;

        public ShopIncomeCheckConfirmControl(IDynamicFormView view)
        {
            this.view = view;
        }
        public ShopIncomeCheckConfirmControl(IDynamicFormView view, string FMsg) : this(view)
        {
            this.FMsg = FMsg;
        }
        public ShopIncomeCheckConfirmControl(IDynamicFormView view, string FMsg, string Title) : this(view, FMsg)
        {
            this.Title = Title;
        }
        public string FMsg
        {
            get; set;
        }
        public string Title
        {
            get; set;
        }

        public bool Show(Action ConfirmAction = null,Action CancelfirmAction=null,confirmSize size = confirmSize.Large)
        {
            var showParameter = new DynamicFormShowParameter();
            // Any size value other than Large opens the second form id.
            if (size == confirmSize.Large)
            {
                showParameter.FormId = "JALMEREN_ShopIncomeCommonConfirm";
            }
            else {
                showParameter.FormId = "JALMEREN_ShowMessageConfirmForm";
            }
            showParameter.CustomParams["FMsg"] = FMsg;
            showParameter.CustomParams["Title"] = Title;
            showParameter.OpenStyle.ShowType = ShowType.Modal;

            view.ShowForm(showParameter, (result) =>
            {
                // A null ReturnData becomes an empty string, so a dialog closed without a result
                // counts as cancel; only the exact, case-sensitive text CONFIRM confirms.
                var confirmresult = result.ReturnData ?? "";
                bool confirm = confirmresult.ToString() == "CONFIRM";
                if (confirm)
                {
                    if (ConfirmAction != null)
                    {
                        ConfirmAction();
                    }
                }
                else
                {
                    if (CancelfirmAction != null)
                    {
                        CancelfirmAction();
                    }
                }
            });
            // Always returns true whatever the user chooses, so callers learn the choice only
            // through the actions.
            return true;
        }
    }
}
