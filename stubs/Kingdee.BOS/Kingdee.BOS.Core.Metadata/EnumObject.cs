// Stand-in for the host platform: the items of a drop-down list.
using System;

namespace Kingdee.BOS.Core.Metadata
{
    [Serializable]
    public class EnumObject
    {
        /// <summary>The type of the data object an enum object is kept on.</summary>
        public static readonly Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType EnumObjectType = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("EnumObject");

        public EnumObject(Kingdee.BOS.Orm.DataEntity.DynamicObject dataEntity) : this()
        {
        }

        public EnumObject()
        {
            Items = new Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<EnumItem>();
        }

        public Kingdee.BOS.Orm.DataEntity.DynamicObjectViewCollection<EnumItem> Items { get; private set; }
    }
}
