// Stand-in for the host platform: the items of a drop-down list.
using System;

namespace Kingdee.BOS.Core.Metadata
{
    [Serializable]
    public class EnumObject
    {
        public EnumObject()
        {
            Items = new Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<EnumItem>();
        }

        public Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<EnumItem> Items { get; private set; }
    }
}
