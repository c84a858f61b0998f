// Stand-in for the host platform: the way a wizard moves, by the other names plug-ins use: Down to the
// next step, Up to the one before (the values of UpDownEnum).
namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args.WizardForm
{
    public static class UpDown
    {
        public static readonly UpDownEnum Up = UpDownEnum.Previous;
        public static readonly UpDownEnum Down = UpDownEnum.Next;
    }
}
