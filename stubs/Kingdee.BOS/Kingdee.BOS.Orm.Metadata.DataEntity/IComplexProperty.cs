// Stand-in for the host platform: a property holding an object of a complex (referenced) type.
namespace Kingdee.BOS.Orm.Metadata.DataEntity
{
    public interface IComplexProperty
    {
        DynamicObjectType ComplexPropertyType { get; }
    }
}
