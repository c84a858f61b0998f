// Stand-in for the host platform: one source bill type to target bill type pair of a bill type map.
using System;

namespace Kingdee.BOS.Core.Metadata.ConvertElement
{
    [Serializable]
    public class BillTypeMapElement
    {
        public string SourceBillTypeId { get; set; }
        public string TargetBillTypeId { get; set; }
    }
}
