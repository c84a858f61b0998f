/*
 * Dynamic-form plug-in base that runs CYLicenseVerifier.CheckViewOnlyOperation on PreOpenForm,
 * after the base class has handled the event.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using IxbeNo.DE.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;

namespace IxbeNo.DE.Core.PlugIn
{
    public abstract class AbstractCYDynamicFormPlugIn : AbstractDynamicFormPlugIn
    {
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
            CYLicenseVerifier.CheckViewOnlyOperation(e);
        }
    }
}
