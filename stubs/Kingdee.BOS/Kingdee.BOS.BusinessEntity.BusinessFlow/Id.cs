// Stand-in for the host platform: the key of a business flow row: its table number and entry id.
using System;

namespace Kingdee.BOS.BusinessEntity.BusinessFlow
{
    [Serializable]
    public class Id
    {
        public string Tbl { get; set; }
        public long EId { get; set; }
    }
}
