// Stand-in for the platform maker's standard modules: a stock bill entry a payable entry is hooked to
// (the destination of a hook), with the share of the payable's amount it takes.
namespace IxbeNo.FIN.HS.App.Core
{
    public class StockBill
    {
        public long ExpenseId { get; set; }
        public long SettleOrg { get; set; }
        public string BillType { get; set; }
        public long InterID { get; set; }
        public long EntryID { get; set; }
        public decimal HookQty { get; set; }
        public string CostFactors { get; set; }
        public decimal SrcExchangeRate { get; set; }
        public long SrcExchangeRateType { get; set; }
        public long SrcCurrencyID { get; set; }
        public long SrcEntryID { get; set; }
        public decimal SrcHookAmount { get; set; }
        public decimal SrcHookAPAllAmount { get; set; }
    }
}
