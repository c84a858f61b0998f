// Stand-in for the host platform: the wizard's step buttons by the numbers of UpDownEnum.
namespace Kingdee.BOS.Business.PlugIn.Args
{
    public enum SetpButtonEnum
    {
        Next = 1,
        Pre = 2
    }
}
