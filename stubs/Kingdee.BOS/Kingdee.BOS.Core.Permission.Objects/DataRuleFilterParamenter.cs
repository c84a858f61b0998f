// Stand-in for the host platform: what a data-rule lookup asks about.
using System;

namespace Kingdee.BOS.Core.Permission.Objects
{
    public class DataRuleFilterParamenter
    {
        public DataRuleFilterParamenter(string formId)
        {
            FormId = formId;
        }

        public string FormId { get; set; }
        public string PermissionItemId { get; set; }
        public bool IsLookUp { get; set; }
        public Kingdee.BOS.Core.Metadata.BusinessInfo BusinessInfo { get; set; }
    }
}
