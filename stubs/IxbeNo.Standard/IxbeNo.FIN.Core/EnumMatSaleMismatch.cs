// Stand-in for the platform maker's standard modules: the accounting checks on sales outbound bills:
// the check item numbers (as the error form numbers its blocks) of a sales bill without material consumption (3)
// and without expanded cost card (4).
namespace IxbeNo.FIN.Core
{
    public enum EnumMatSaleMismatch
    {
        NullMat = 3,
        NullCostCard = 4
    }
}
