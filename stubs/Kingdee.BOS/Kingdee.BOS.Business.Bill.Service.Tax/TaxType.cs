// Stand-in for the host platform: the kinds of tax rule (the product names no member yet).
namespace Kingdee.BOS.Business.Bill.Service.Tax
{
    public enum TaxType
    {
    }
}
