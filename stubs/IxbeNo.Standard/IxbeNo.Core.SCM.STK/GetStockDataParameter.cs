// Stand-in for the platform maker's standard modules: the filters of a stock data snapshot (on the
// stock bills' settings and on the balance query, per database kind).
namespace IxbeNo.Core.SCM.STK
{
    public class GetStockDataParameter
    {
        public string BillDataCommonFilter { get; set; }
        public string BalDataFilterForSql { get; set; }
        public string BalDataFilterForOracle { get; set; }
    }
}
