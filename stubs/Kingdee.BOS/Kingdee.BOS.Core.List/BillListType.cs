// Stand-in for the host platform: which bills a list shows (ListShowParameter.ListType).
namespace Kingdee.BOS.Core.List
{
    public enum BillListType
    {
        CurOrgBillList = 1
    }
}
