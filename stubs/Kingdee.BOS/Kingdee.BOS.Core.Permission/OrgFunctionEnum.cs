// Stand-in for the host platform: the business functions an organisation holds (its FORGFUNCTIONS
// lists their numbers: 101 sales, 102 purchase, 103 stock).
namespace Kingdee.BOS.Core.Permission
{
    public enum OrgFunctionEnum
    {
        SaleOrg = 101,
        PurchaseOrg = 102,
        StockOrg = 103
    }
}
