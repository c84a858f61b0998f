// Stand-in for the host platform: a group of a form's rows (the group tree a list shows): its id and the
// field holding each row's group.
using System;

namespace Kingdee.BOS.Core.Metadata.FormElement
{
    [Serializable]
    public class FormGroup
    {
        public string Id { get; set; }
        public Kingdee.BOS.Core.Metadata.FieldElement.Field GroupField { get; set; }
    }
}
