// Stand-in for the host platform: the base of the ORM's metadata elements, by name.
using System;

namespace Kingdee.BOS.Orm.Metadata.DataEntity
{
    [Serializable]
    public abstract class DynamicMetadata
    {
        public string Name { get; protected set; }
    }
}
