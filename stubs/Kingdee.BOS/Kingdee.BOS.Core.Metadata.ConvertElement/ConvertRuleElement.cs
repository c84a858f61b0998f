// Stand-in for the host platform: one bill conversion rule (source bill to target bill) of the
// conversion metadata.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.Metadata.FormElement;

namespace Kingdee.BOS.Core.Metadata.ConvertElement
{
    [Serializable]
    public class ConvertRuleElement
    {
        public string Key { get; set; }
        public bool IsDefault { get; set; }
        public string SourceFormId { get; set; }
        public string TargetFormId { get; set; }
        /// <summary>Target property = source property of the header, as the rule's field mapping sets it.</summary>
        public Dictionary<string, string> FieldMap { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>The rule's policies (a bill type map from the description's "BillTypeMap").</summary>
        public List<ConvertPolicyElement> Policies { get; set; } = new List<ConvertPolicyElement>();
        /// <summary>The business services run on the target bills, in order (action ids from the description's "BusinessServices").</summary>
        public List<FormBusinessService> BusinessServices { get; set; } = new List<FormBusinessService>();
    }
}
