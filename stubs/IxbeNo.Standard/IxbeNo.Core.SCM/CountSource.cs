// Stand-in for the platform maker's standard modules: where a stock count input came from (its
// FSOURCE): made from a count scheme or from a cycle count plan.
namespace IxbeNo.Core.SCM
{
    public static class CountSource
    {
        public const string COUNTSCHEME = "1";
        public const string CYCLECOUNTPLAN = "2";
    }
}
