/*
 * Adds no members of its own, so all behavior comes from AbstractCYBillPlugIn.
 */
using System.ComponentModel;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("单据、基础资料查询用户组的加密插件")]
    public class QueryUserGroupForBill : AbstractCYBillPlugIn
    {

    }
}
