// Stand-in for the platform maker's standard modules: the options of the stock reports' filters, as
// the filter stores them (numbers after the stock daily report's opening price sources 1-3: latest
// receipt, latest issue, opening average; 1 and 2 of the receipt and issue price source: the bill's
// cost price, the opening price).
namespace IxbeNo.SCM.App.Stock.Report
{
    public class StockRptEnums
    {
        /// <summary>What a summary's rows are summed by.</summary>
        public enum Enu_SummaryBasis
        {
        }

        /// <summary>Which quantity gives the stock unit's quantity: the base quantity converted.</summary>
        public enum Enu_StockQtyRule
        {
            BaseQty = 1,
        }

        /// <summary>Where the opening price comes from: a zero-cost opening, or the inventory
        /// accounting's stock (its price, its average).</summary>
        public enum Enu_QcSrcPrice
        {
            零成本期初 = 4,
            PriceHsStockQty = 5,
            AvgHsStockQty = 6,
        }

        /// <summary>Where the price of a period's receipts and issues comes from: the opening price.</summary>
        public enum Enu_IoSrcPrice
        {
            QCPrice = 2,
            期初价 = QCPrice,
        }
    }
}
