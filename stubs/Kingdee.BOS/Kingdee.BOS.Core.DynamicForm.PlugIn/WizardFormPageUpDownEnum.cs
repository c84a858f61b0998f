// Stand-in for the host platform: the way a wizard moves, by the name some plug-ins use (the values
// of UpDownEnum).
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args.WizardForm;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn
{
    public static class WizardFormPageUpDownEnum
    {
        public static readonly UpDownEnum Previous = UpDownEnum.Previous;
        public static readonly UpDownEnum Next = UpDownEnum.Next;
    }
}
