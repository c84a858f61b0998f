// Stand-in for the host platform: the way a wizard moves, by the names some plug-ins use: Down to
// the next step, Up to the one before (the values of UpDownEnum).
using System;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args.WizardForm;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.WizardForm
{
    public static class WizardDirection
    {
        public static readonly UpDownEnum Up = UpDownEnum.Previous;
        public static readonly UpDownEnum Down = UpDownEnum.Next;
    }
}
