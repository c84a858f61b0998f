// Stand-in for the platform maker's standard modules: the check item numbers of the errors met when the
// in/out stock return bills are made, as the error form numbers its blocks: no cost (1), vouchers already made (2),
// inventory period closed (5).
namespace IxbeNo.FIN.Core
{
    public enum EnumCreateInOutReturnError
    {
        NoCost = 1,
        HaveCredence = 2,
        InvClosed = 5
    }
}
