// Stand-in for the host platform: raised before a wizard moves from one step to another; a
// cancel keeps it on the old step.
using System;
using Kingdee.BOS.Core.DynamicForm.PlugIn.WizardForm;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args.WizardForm
{
    public class WizardStepChangingEventArgs : CancelEventArgs
    {
        public WizardStepChangingEventArgs(WizardStep oldWizardStep, WizardStep newWizardStep, WizardDirection upDownEnum)
        {
            OldWizardStep = oldWizardStep;
            NewWizardStep = newWizardStep;
            UpDownEnum = upDownEnum;
        }

        public WizardStep OldWizardStep { get; private set; }
        public WizardStep NewWizardStep { get; private set; }
        public WizardDirection UpDownEnum { get; private set; }
    }
}
