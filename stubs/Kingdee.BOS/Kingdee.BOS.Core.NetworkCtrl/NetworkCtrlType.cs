// Stand-in for the host platform: kinds of network (concurrency) control.
namespace Kingdee.BOS.Core.NetworkCtrl
{
    public enum NetworkCtrlType
    {
        BUSINESSOBJECT = 1,
        UNITIACTION = 2,
        BUSINESSOBJECT_OPERATION = 3,
        BusinessObjOperateMutex = BUSINESSOBJECT_OPERATION,
        CloseSystem = 4,
        MoveCardBalanceCarry = 5,
    }
}
