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

    /// <summary>The way the wizard moves: Next (1) or Previous (2); plug-ins compare it with its
    /// names or with the numbers.</summary>
    public struct UpDownEnum
    {
        public static readonly UpDownEnum Next = new UpDownEnum(1);
        public static readonly UpDownEnum Previous = new UpDownEnum(2);

        private readonly int value;

        private UpDownEnum(int value)
        {
            this.value = value;
        }

        public static implicit operator int(UpDownEnum direction)
        {
            return direction.value;
        }

        public override string ToString()
        {
            return value == 1 ? "Next" : "Previous";
        }
    }
}
