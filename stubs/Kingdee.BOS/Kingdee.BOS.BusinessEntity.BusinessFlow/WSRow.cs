// Stand-in for the host platform: a write-back row: the source row it writes to (its key) and the
// amount still to be written.
using System;

namespace Kingdee.BOS.BusinessEntity.BusinessFlow
{
    [Serializable]
    public class WSRow<TId>
    {
        public TId Id { get; set; }
        public decimal Val { get; set; }
    }
}
