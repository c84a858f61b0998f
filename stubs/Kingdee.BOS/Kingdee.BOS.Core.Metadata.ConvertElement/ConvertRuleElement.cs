// Stand-in for the host platform: one bill conversion rule (source bill to target bill) of the
// conversion metadata.
using System;

namespace Kingdee.BOS.Core.Metadata.ConvertElement
{
    [Serializable]
    public class ConvertRuleElement
    {
        public string Key { get; set; }
        public bool IsDefault { get; set; }
    }
}
