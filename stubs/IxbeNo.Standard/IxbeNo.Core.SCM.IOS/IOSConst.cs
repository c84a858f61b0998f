// Stand-in for the platform maker's standard modules: inter-organisation settlement constants: the
// transfer business types across organisations (FTRANSFERBIZTYPE values).
namespace IxbeNo.Core.SCM.IOS
{
    public static class IOSConst
    {
        public static class EnumConstBizType
        {
            public const string OverOrg_Transfer = "OverOrgTransfer";
            public const string OverOrg_Sale = "OverOrgSale";
            public const string OverOrg_Purchase = "OverOrgPurchase";
        }
    }
}
