// Stand-in for the platform maker's standard modules: the check item numbers of the errors met when the
// in/out stock return bills are made: no cost, vouchers already made, inventory period closed.
namespace IxbeNo.FIN.Core
{
    public enum EnumCreateInOutReturnError
    {
        NoCost = 11,
        HaveCredence = 12,
        InvClosed = 13
    }
}
