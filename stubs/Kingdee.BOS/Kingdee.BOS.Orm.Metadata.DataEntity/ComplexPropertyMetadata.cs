// Stand-in for the host platform: a complex (reference) property as registered on a DynamicObjectType.
using System;

namespace Kingdee.BOS.Orm.Metadata.DataEntity
{
    [Serializable]
    public class ComplexPropertyMetadata : DynamicComplexProperty
    {
        public ComplexPropertyMetadata(string name, DynamicObjectType complexType)
            : base(name, complexType)
        {
        }
    }
}
