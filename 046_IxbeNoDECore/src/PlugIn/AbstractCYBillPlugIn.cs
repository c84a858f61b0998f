/*
 * Bill plug-in base that, on PreOpenForm, lets the base class handle the event and then passes the
 * same arguments to CYLicenseVerifier.CheckViewOnlyOperation.
 */
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.SqlBuilder;

namespace IxbeNo.DE.Core.PlugIn
{
    public abstract class AbstractCYBillPlugIn : AbstractBillPlugIn
    {
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
            CYLicenseVerifier.CheckViewOnlyOperation(e);
        }
    }
}
