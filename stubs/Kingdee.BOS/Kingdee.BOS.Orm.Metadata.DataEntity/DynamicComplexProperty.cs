// Stand-in for the host platform: a property holding one referenced DynamicObject of its
// complex type.
using System;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Orm.Metadata.DataEntity
{
    [Serializable]
    public class DynamicComplexProperty : DynamicProperty
    {
        public DynamicComplexProperty(string name, DynamicObjectType complexType)
            : base(name, typeof(DynamicObject), null)
        {
            ComplexPropertyType = complexType;
        }
    }
}
