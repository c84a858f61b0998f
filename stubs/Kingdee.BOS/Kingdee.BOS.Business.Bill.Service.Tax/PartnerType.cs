// Stand-in for the host platform: whom a bill deals with, for its tax rule.
namespace Kingdee.BOS.Business.Bill.Service.Tax
{
    public enum PartnerType
    {
        Supplier = 1,
        Customer = 2
    }
}
