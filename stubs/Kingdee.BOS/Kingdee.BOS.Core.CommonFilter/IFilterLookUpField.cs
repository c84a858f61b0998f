// Stand-in for the host platform: a filter field that refers to records of another form.
using Kingdee.BOS.Core.Metadata.FieldElement;

namespace Kingdee.BOS.Core.CommonFilter
{
    public interface IFilterLookUpField
    {
        BaseDataField LookUpField { get; }
    }
}
