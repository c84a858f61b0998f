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
        public LocaleValue Name { get { return new LocaleValue(BusinessInfo.GetForm().Name); } }
        /// <summary>The sub kind of the form's model (a list: None; the description's "ModelTypeSubId").</summary>
        public Kingdee.BOS.Core.Enums.BOSEnums.Enu_ModelTypeSub ModelTypeSubId { get; set; }
        private BusinessInfo businessInfo;
        private LayoutInfo layoutInfo;

        public BusinessInfo BusinessInfo
        {
            get { return businessInfo; }
            set { businessInfo = value; if (layoutInfo != null) layoutInfo.BusinessInfo = value; }
        }

        public LayoutInfo LayoutInfo
        {
            get { return layoutInfo; }
            set { layoutInfo = value; if (value != null) value.BusinessInfo = businessInfo; }
        }

        /// <summary>A copy's layout knows the copy's business info again.</summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void Relink(System.Runtime.Serialization.StreamingContext context)
        {
            if (layoutInfo != null) layoutInfo.BusinessInfo = businessInfo;
        }

        /// <summary>The form's layouts: the stand-in's descriptions have one each.</summary>
        public System.Collections.Generic.List<LayoutInfo> LayoutInfos
        {
            get { return new System.Collections.Generic.List<LayoutInfo> { LayoutInfo }; }
        }

        public LayoutInfo GetLayoutInfo()
        {
            return LayoutInfo;
        }
    }
}
