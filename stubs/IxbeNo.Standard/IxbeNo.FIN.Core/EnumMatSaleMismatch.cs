// Stand-in for the platform maker's standard modules: the accounting checks on sales outbound bills:
// the check item numbers of a sales bill without material consumption and without expanded cost card.
namespace IxbeNo.FIN.Core
{
    public enum EnumMatSaleMismatch
    {
        NullMat = 21,
        NullCostCard = 22
    }
}
