// Stand-in for the host platform: a filter field made from a base data field.
using System;
using Kingdee.BOS.Core.Metadata.FieldElement;

namespace Kingdee.BOS.Core.CommonFilter
{
    [Serializable]
    public class FilterLookUpField : FilterField, IFilterLookUpField
    {
        public BaseDataField LookUpField { get; set; }
    }
}
