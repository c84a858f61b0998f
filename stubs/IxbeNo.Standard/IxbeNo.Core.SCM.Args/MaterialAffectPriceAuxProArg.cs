// Stand-in for the platform maker's standard modules: an auxiliary property of a material that takes
// part in price list matching, and its value type (2: text; other types refer to base data).
using System;

namespace IxbeNo.Core.SCM.Args
{
    [Serializable]
    public class MaterialAffectPriceAuxProArg
    {
        public long AuxPropertyId { get; set; }
        public int AuxPropertyValueType { get; set; }
    }
}
