// Stand-in for the host platform: the kinds of tax rule: the tax rate of purchases (Tax), of sales
// (OutTax), and a tax combination (TaxCombination).
namespace Kingdee.BOS.Business.Bill.Service.Tax
{
    public enum TaxType
    {
        Tax = 1,
        OutTax = 2,
        TaxCombination = 3
    }
}
