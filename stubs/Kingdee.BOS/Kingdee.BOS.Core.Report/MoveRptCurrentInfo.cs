// Stand-in for the host platform: a built page of a paged report: the work table it was built into.
namespace Kingdee.BOS.Core.Report
{
    public class MoveRptCurrentInfo
    {
        public string TableName { get; set; }
    }
}
