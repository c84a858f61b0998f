// Stand-in for the host platform: a form's layout; holds its appearance.
using System;
using Kingdee.BOS.Core.Metadata.FormElement;

namespace Kingdee.BOS.Core.Metadata
{
    [Serializable]
    public class LayoutInfo
    {
        private readonly FormAppearance appearance = new FormAppearance();

        public string Id { get; set; }

        public FormAppearance GetFormAppearance()
        {
            return appearance;
        }
    }
}
