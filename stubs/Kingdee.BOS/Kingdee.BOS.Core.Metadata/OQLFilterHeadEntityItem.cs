// Stand-in for the host platform: a filter clause on the header entity.
using System;

namespace Kingdee.BOS.Core.Metadata
{
    [Serializable]
    public class OQLFilterHeadEntityItem
    {
        public string EntityKey { get; set; }
        public string FilterString { get; set; }
    }
}
