// Stand-in for the platform maker's standard modules: a payable entry as the purchase hook matches it
// (the source of a hook).
namespace IxbeNo.FIN.HS.App.Core
{
    public class Invoice
    {
        public long SettleOrg { get; set; }
        public string BillType { get; set; }
        public long InterID { get; set; }
        public long EntryID { get; set; }
        public decimal HookQty { get; set; }
        public decimal HookAmount { get; set; }
        public decimal HookAPAllAmount { get; set; }
        public long ExpenseId { get; set; }
        public long CurrencyId { get; set; }
        public decimal ExchangeRate { get; set; }
        public long ExchangeRateType { get; set; }
    }
}
