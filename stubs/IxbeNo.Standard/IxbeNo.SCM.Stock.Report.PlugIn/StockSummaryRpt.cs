// Stand-in for the platform maker's standard modules: the stock summary report's form plug-in; the
// amount permission as the detail report's.
namespace IxbeNo.SCM.Stock.Report.PlugIn
{
    public class StockSummaryRpt : StockDetailRpt
    {
    }
}
