// Stand-in for the host platform: a field that refers to records of another form.
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    public interface ILookUpField
    {
        DynamicObjectType RefFormDynamicObjectType { get; }
        /// <summary>The referred form's number and name, as properties of its loaded rows.</summary>
        Field NumberProperty { get; }
        Field NameProperty { get; }
    }
}
