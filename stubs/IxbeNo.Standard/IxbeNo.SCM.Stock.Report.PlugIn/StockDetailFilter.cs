// Stand-in for the platform maker's standard modules: the stock detail report's filter form plug-in;
// the product's subclass adds nothing to it.
using Kingdee.BOS.Core.CommonFilter.PlugIn;

namespace IxbeNo.SCM.Stock.Report.PlugIn
{
    public class StockDetailFilter : AbstractCommonFilterPlugIn
    {
    }
}
