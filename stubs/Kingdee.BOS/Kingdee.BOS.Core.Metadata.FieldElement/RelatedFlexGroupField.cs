// Stand-in for the host platform: a field filled from the referred form's flex group.
using System;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class RelatedFlexGroupField : BaseDataField
    {
        /// <summary>The flex form's type: the form the field looks up.</summary>
        public LookUpObject BDFlexType { get { return LookUpObject; } }

        /// <summary>The flex form's business metadata (the looked-up form's description; empty when the host has none).</summary>
        public BusinessInfo RelateFlexBusinessInfo
        {
            get
            {
                var meta = Kingdee.BOS.Host.FormMetadataStore.Find(LookUpObjectId);
                return meta == null ? new BusinessInfo() : meta.BusinessInfo;
            }
        }
    }
}
