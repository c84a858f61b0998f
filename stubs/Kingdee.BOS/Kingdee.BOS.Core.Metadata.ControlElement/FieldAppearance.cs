// Stand-in for the host platform: how a field appears on a form's layout: its key, its entity and
// the field, how it shows its value, its height, the container it sits in, whether it has an edit (lookup)
// button; a proxy appearance stands for another field's control.
using System;
using Kingdee.BOS.Core.Metadata.FieldElement;

namespace Kingdee.BOS.Core.Metadata.ControlElement
{
    [Serializable]
    public class FieldAppearance : ControlAppearance
    {
        /// <summary>How the field shows its value (a date's pattern).</summary>
        public string DisplayFormatString { get; set; }
        /// <summary>The pattern the editor takes input in.</summary>
        public string Mask { get; set; }
        public string EntityKey { get; set; }
        public Field Field { get; set; }
        public int Height { get; set; }
        /// <summary>The key of the container (panel) the control sits in; none: its entity's place.</summary>
        public string Container { get; set; }
        public bool ShowEditButton { get; set; }
    }

    [Serializable]
    public class ProxyFieldAppearance : FieldAppearance
    {
        public FieldAppearance ControlFieldAppearance { get; set; }
    }
}
