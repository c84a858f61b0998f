// Stand-in for the host platform: a quantity field of a bill: held in the unit its ControlFieldKey
// names, and converted from the base quantity field it names (BaseQtyFieldKey).
using System;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class QtyField : DecimalField
    {
        public string BaseQtyFieldKey { get; set; }
    }
}
