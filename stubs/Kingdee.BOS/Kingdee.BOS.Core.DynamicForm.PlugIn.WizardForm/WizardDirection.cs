// Stand-in for the host platform: the way a wizard moves: Down to the next step, Up to the one before.
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.WizardForm
{
    public enum WizardDirection
    {
        Up = 0,
        Down = 1,
    }
}
