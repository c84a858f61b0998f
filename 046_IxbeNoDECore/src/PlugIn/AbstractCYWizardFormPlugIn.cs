/*
 * Wizard form base class whose open step runs the base handler first and then passes the same open
 * arguments to CYLicenseVerifier.CheckViewOnlyOperation.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.WizardForm;

namespace IxbeNo.DE.Core.PlugIn
{
    public abstract class AbstractCYWizardFormPlugIn : AbstractWizardFormPlugIn
    {
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
            CYLicenseVerifier.CheckViewOnlyOperation(e);
        }
    }
}
