// Stand-in for the host platform: a simple (value) property as registered on a DynamicObjectType.
using System;

namespace Kingdee.BOS.Orm.Metadata.DataEntity
{
    [Serializable]
    public class SimplePropertyMetadata : DynamicProperty
    {
        public SimplePropertyMetadata(string name, Type propertyType, object defaultValue)
            : base(name, propertyType, defaultValue)
        {
        }
    }
}
