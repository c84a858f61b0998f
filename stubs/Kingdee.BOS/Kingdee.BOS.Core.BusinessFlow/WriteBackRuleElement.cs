// Stand-in for the host platform: a business flow's write-back rule, known by its id.
namespace Kingdee.BOS.Core.BusinessFlow
{
    public class WriteBackRuleElement
    {
        public string Id { get; set; }
    }
}
