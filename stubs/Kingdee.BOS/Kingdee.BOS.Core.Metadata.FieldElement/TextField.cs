// Stand-in for the host platform: a text field of a form (a described field of type string): the
// characters it accepts (DataScope, empty: any) and its editor's length.
using System;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class TextField : Field
    {
        public string DataScope { get; set; }
        public int Editlen { get; set; }
    }
}
