/*
 * This links card operations and buttons on the form to methods of the FCUSTOMCONTROL client
 * control. ReadCardID asks the control to read a card. WriteCard sends the form's FNumber to the
 * control to be written. Whatever the control sends back through CustomEvents is stored in
 * FNumber. A read therefore fills the field that a later write sends.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    public class CardReader : AbstractDynamicFormPlugIn
    {
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            object[] parameter = new object[1];
            string operation;
            // Only ReadCardID and WriteCard lead to a control call, and every other operation
            // returns without action.
            if ((operation = e.Operation.Operation) != null)
            {
                if (!(operation == "ReadCardID"))
                {
                    if (!(operation == "WriteCard"))
                    {
                        return;
                    }
                }
                else
                {
                    // A read sends an empty one-slot argument array, because the reply comes back
                    // through CustomEvents.
                    base.View.GetControl("FCUSTOMCONTROL").InvokeControlMethod("DoCustomMethod", new object[] { "ReadCardID", parameter });
                    return;
                }
                // The raw FNumber value is sent, so a null value stays null.
                parameter[0] = base.View.Model.GetValue("FNumber");
                base.View.GetControl("FCUSTOMCONTROL").InvokeControlMethod("DoCustomMethod", new object[] { "WriteCard", parameter });
            }
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            object[] parameter = new object[1];
            string str;
            // Button keys are upper-cased, so FREADID reads a card and FWRITESTRING writes one.
            // Other buttons do nothing.
            if ((str = e.Key.ToUpper()) != null)
            {
                if (!(str == "FREADID"))
                {
                    if (!(str == "FWRITESTRING"))
                    {
                        return;
                    }
                }
                else
                {
                    base.View.GetControl("FCUSTOMCONTROL").InvokeControlMethod("DoCustomMethod", new object[] { "ReadCardID", parameter });
                    return;
                }
                // Unlike the operation path, an empty FNumber is sent here as an empty string.
                parameter[0] = Convert.ToString(base.View.Model.GetValue("FNumber"));
                base.View.GetControl("FCUSTOMCONTROL").InvokeControlMethod("DoCustomMethod", new object[] { "WriteCard", parameter });
            }
        }

        public override void CustomEvents(CustomEventsArgs e)
        {
            base.CustomEvents(e);
            if (e.Key == "FCUSTOMCONTROL")
            {
                // The control's event payload overwrites FNumber. After a read, FNumber therefore
                // holds the card id.
                base.View.Model.SetValue("FNumber", e.EventArgs);
            }
        }

        
    }
}
