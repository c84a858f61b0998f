// Stand-in for the host platform: a decimal field of a bill, with its decimal places and digits.
using System;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class DecimalField : Field
    {
        public int FieldScale { get; set; }
        /// <summary>How many digits the value holds in all.</summary>
        public int FieldPrecision { get; set; }
        /// <summary>The value is shown with the places it really has, not padded to FieldScale.</summary>
        public bool DisplayByReallyPrecision { get; set; }
    }
}
