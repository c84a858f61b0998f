// Stand-in for the host platform: metadata attributes put on registered properties.
using System;

namespace Kingdee.BOS.Orm.DataEntity
{
    [Serializable]
    public abstract class MetadataAttributeBase : Attribute
    {
        public string Alias { get; set; }
    }

    [Serializable]
    public class SimplePropertyAttribute : MetadataAttributeBase
    {
        public SimplePropertyAttribute() { }

        public SimplePropertyAttribute(bool isPrimaryKey)
        {
            IsPrimaryKey = isPrimaryKey;
        }

        public bool IsPrimaryKey { get; set; }
        public System.Data.DbType DbType { get; set; }
        public string TableGroup { get; set; }
    }

    [Serializable]
    public class DbIgnoreAttribute : SimplePropertyAttribute
    {
    }
}
