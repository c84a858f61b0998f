// Stand-in for the platform maker's standard modules: the stock reports' base, here only the kinds
// of stock report a report says it is (a receipt and issue detail, a value report).
using Kingdee.BOS.Contracts.Report;

namespace IxbeNo.SCM.App.Stock.Report
{
    public abstract class StockRptCommon : SysReportBaseService
    {
        public enum RptType
        {
            Detail,
            VALUEASSET,
        }
    }
}
