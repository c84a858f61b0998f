// Stand-in for the host platform: how a field appears on a form's layout: its key, its entity and
// the field; a proxy appearance stands for another field's control.
using System;
using Kingdee.BOS.Core.Metadata.FieldElement;

namespace Kingdee.BOS.Core.Metadata.ControlElement
{
    [Serializable]
    public class FieldAppearance
    {
        public string Key { get; set; }
        public string EntityKey { get; set; }
        public Field Field { get; set; }
    }

    [Serializable]
    public class ProxyFieldAppearance : FieldAppearance
    {
        public FieldAppearance ControlFieldAppearance { get; set; }
    }
}
