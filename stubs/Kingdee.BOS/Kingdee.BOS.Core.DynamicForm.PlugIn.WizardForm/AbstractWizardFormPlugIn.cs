// Stand-in for the host platform: the base of wizard form plug-ins.
using System;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args.WizardForm;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.WizardForm
{
    [Serializable]
    public abstract class AbstractWizardFormPlugIn : AbstractDynamicFormPlugIn
    {
        public virtual void WizardStepChanging(WizardStepChangingEventArgs e) { }
    }
}
