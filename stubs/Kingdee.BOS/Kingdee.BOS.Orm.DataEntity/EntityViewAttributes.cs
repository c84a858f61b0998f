// Stand-in for the host platform: the markers generated entity views put on their classes and
// properties (what a property refers to, that it has no column, its precision, ...). They carry
// what they are given and do nothing more.
using System;

namespace Kingdee.BOS.Orm.DataEntity
{
    public class KDPropertyAttribute : Attribute { }

    public class KDNoColumnAttribute : Attribute { }

    public class SysDataEntityAttribute : Attribute { }

    public class KDObjectRefAttribute : Attribute
    {
        public KDObjectRefAttribute(Type referenceType) { ReferenceType = referenceType; }
        public Type ReferenceType { get; private set; }
    }

    public class KDEntityTypeAttribute : Attribute
    {
        public KDEntityTypeAttribute(Type entityType) { EntityType = entityType; }
        public Type EntityType { get; private set; }
    }

    public class KDPrecisionAttribute : Attribute
    {
        public KDPrecisionAttribute(string precisionKey) { PrecisionKey = precisionKey; }
        public string PrecisionKey { get; private set; }
    }

    public class InternalAccessAttribute : Attribute
    {
        public InternalAccessAttribute(bool isInternal) { IsInternal = isInternal; }
        public bool IsInternal { get; private set; }
    }

    public class DynamicServiceAttribute : Attribute
    {
        public DynamicServiceAttribute(string serviceName) { ServiceName = serviceName; }
        public string ServiceName { get; private set; }
    }
}
