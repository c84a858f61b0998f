// Stand-in for the platform maker's standard modules: the keys of the finance modules' system
// parameters (system profile FKEY).
namespace IxbeNo.FIN.Core
{
    public static class SystemParaKeyConst
    {
        /// <summary>How the cost accounting spreads an expense over stock bills (0 by quantity, 1 by
        /// amount).</summary>
        public const string HS_AUTOALLOCTYPE = "AutoAllocType";

        /// <summary>The expense item material costs are booked against.</summary>
        public const string HS_MATERIALEXPID = "MaterialExpenseId";
    }
}
