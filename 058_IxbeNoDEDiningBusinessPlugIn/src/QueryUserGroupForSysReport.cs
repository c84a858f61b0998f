/*
 * Adds no members of its own, so all behavior comes from AbstractCYSysReportPlugIn.
 */
using System.ComponentModel;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("简单账表查询用户组的加密插件")]
    public class QueryUserGroupForSysReport : AbstractCYSysReportPlugIn
    {

    }
}
