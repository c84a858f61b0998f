// Stand-in for the host platform: raised when a wizard moves from one step to the next or back.
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args.WizardForm
{
    public class WizardStepChangingEventArgs : CancelEventArgs
    {
        public WizardStepChangingEventArgs(WizardStep oldWizardStep, WizardStep newWizardStep, UpDownEnum upDownEnum)
        {
            OldWizardStep = oldWizardStep;
            NewWizardStep = newWizardStep;
            UpDownEnum = upDownEnum;
        }

        public WizardStep OldWizardStep { get; private set; }
        public WizardStep NewWizardStep { get; private set; }
        public UpDownEnum UpDownEnum { get; private set; }
    }

    /// <summary>One step (page) of a wizard, by its key.</summary>
    public class WizardStep
    {
        public string Key { get; set; }
    }

    public enum UpDownEnum
    {
        Previous, Next
    }
}
