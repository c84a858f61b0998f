// Stand-in for the host platform: a field that refers to records of another form.
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    public interface ILookUpField
    {
        DynamicObjectType RefFormDynamicObjectType { get; }
    }
}
