// Stand-in for the platform maker's standard modules: the names of a purchase bill's properties (and
// of some of its field keys) that the pricing plug-in base reads and writes.
namespace IxbeNo.SCM.App.Pur.ServicePlugIn.GetPrice
{
    public class FieldsPropertyConfig
    {
        public string EntryPropName { get; set; }
        public string FinancePropName { get; set; }
        public string PriceListPropName { get; set; }
        public string DiscountPropName { get; set; }
        public string DiscountKey { get; set; }
        public string DiscountListPropName { get; set; }
        public string PriceTimePointPropName { get; set; }
        public string DatePropName { get; set; }
        public string MaterialPropName { get; set; }
        public string GiveAwayPropName { get; set; }
        public string GiveAwayKey { get; set; }
        public string AuxPropIdPropName { get; set; }
        public string TaxRatePropName { get; set; }
        public string QtyPropName { get; set; }
        public string UnitIdPropName { get; set; }
        public string PriceCoefficientPropName { get; set; }
        public string TaxPricePropName { get; set; }
        public string PricePropName { get; set; }
        public string TaxNetPricePropName { get; set; }
        public string DiscountRatePropName { get; set; }
        public string FPriceUnitIdKey { get; set; }
        public string SysPricePropName { get; set; }
        public string UpperPricePropName { get; set; }
        public string LowerPricePropName { get; set; }
        public string IsIncludedTaxPropName { get; set; }
        public string IsPriceExcludeTaxPropName { get; set; }
        public string ExchangeRatePropName { get; set; }
        public string AmountPropName { get; set; }
        public string TaxCombinationPropName { get; set; }
        public string TaxAmountPropName { get; set; }
        public string AllAmountLCPropName { get; set; }
        public string TaxAmountLCPropName { get; set; }
        public string AmountLCPropName { get; set; }
        public string AllAmountPropName { get; set; }
        public string BillTaxAmountLCPropName { get; set; }
        public string BillTaxAmountPropName { get; set; }
        public string BillAmountLCPropName { get; set; }
        public string BillAmountPropName { get; set; }
        public string BillAllAmountLCPropName { get; set; }
        public string BillAllAmountPropName { get; set; }
    }
}
