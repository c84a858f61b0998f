// Stand-in for the host platform: the form element of a form's metadata.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.Metadata.FormElement
{
    [Serializable]
    public class Form
    {
        public string Id { get; set; }
        public string Name { get; set; }
    public bool SupportPermissionControl { get; set; }
        public object FormGroups { get; set; }
        public string PkFieldName { get; set; } = "FID";
    }
}
