// Stand-in for the host platform: an organization field, with the business relation type that links
// it to another organization field of the bill.
using System;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class OrgField : BaseDataField
    {
        public string OrgBizRel { get; set; }
        public string OrgBizRelField { get; set; }
        /// <summary>The business function an organization must have to be set here (empty: any).</summary>
        public string OrgFuncs { get; set; }
        /// <summary>1 when the field holds the bill's main organization.</summary>
        public int IsMainOrg { get; set; }
    }
}
