// Stand-in for the host platform: the base of wizard form plug-ins.
using System;
using Kingdee.BOS.Core.DynamicForm.PlugIn;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.WizardForm
{
    [Serializable]
    public abstract class AbstractWizardFormPlugIn : AbstractDynamicFormPlugIn
    {
    }
}
