// Stand-in for the host platform: a form's metadata: its business info and layout.
using System;
using Kingdee.BOS.Core.Metadata.FormElement;

namespace Kingdee.BOS.Core.Metadata
{
    [Serializable]
    public class FormMetadata
    {
        public FormMetadata()
        {
            BusinessInfo = new BusinessInfo();
            LayoutInfo = new LayoutInfo();
        }

        public string Id { get { return BusinessInfo.GetForm().Id; } }
        public BusinessInfo BusinessInfo { get; set; }
        public LayoutInfo LayoutInfo { get; set; }

        public LayoutInfo GetLayoutInfo()
        {
            return LayoutInfo;
        }
    }
}
