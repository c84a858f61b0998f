// Stand-in for the host platform: a collection (entry) property as registered on a DynamicObjectType.
using System;

namespace Kingdee.BOS.Orm.Metadata.DataEntity
{
    [Serializable]
    public class CollectionPropertyMetadata : DynamicCollectionProperty
    {
        public CollectionPropertyMetadata(string name, DynamicObjectType itemType)
            : base(name, itemType)
        {
        }
    }
}
