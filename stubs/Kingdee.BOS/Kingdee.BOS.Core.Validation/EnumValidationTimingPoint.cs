// Stand-in for the host platform: the operations a validator can be bound to (TimingPointString).
namespace Kingdee.BOS.Core.Validation
{
    public enum EnumValidationTimingPoint
    {
        tbSave, tbSubmit, tbSplitSave
    }
}
