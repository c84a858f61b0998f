// Stand-in for the host platform: the query a conversion reads its source rows by; a plug-in may
// replace its condition (SQLWhere).
namespace Kingdee.BOS.Core.SqlBuilder
{
    public class QueryObject
    {
        public string SQLWhere { get; set; }
    }
}
