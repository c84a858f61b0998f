// Stand-in for the platform maker's standard modules: whether a price list row is in force again after
// an adjustment is restored (0) or not (1).
namespace IxbeNo.SCM.Purchase.Business.PlugIn
{
    public enum RestoreState
    {
        Available = 0,
        NotAvailable = 1
    }
}
