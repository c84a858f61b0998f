// Stand-in for the host platform: an entity's change state: dirty once a value is set after it was read.
using System;

namespace Kingdee.BOS.Orm.DataEntity
{
    [Serializable]
    public class DataEntityState
    {
        public bool DataEntityDirty { get; private set; } = true;

        public void SetDirty(bool dirty)
        {
            DataEntityDirty = dirty;
        }
    }
}
