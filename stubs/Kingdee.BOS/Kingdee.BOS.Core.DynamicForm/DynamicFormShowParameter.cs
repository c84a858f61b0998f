// Stand-in for the host platform: what a plug-in asks the host to show.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm
{
    [Serializable]
    public class DynamicFormShowParameter
    {
        public DynamicFormShowParameter()
        {
            CustomParams = new Dictionary<string, string>();
            CustomComplexParams = new Dictionary<string, object>();
            OpenStyle = new OpenStyle();
            PageId = Guid.NewGuid().ToString();
        }

        public string FormId { get; set; }
        public string PageId { get; set; }
        public string ParentPageId { get; set; }
        public OperationStatus Status { get; set; }
        public OpenStyle OpenStyle { get; set; }
        public Dictionary<string, string> CustomParams { get; private set; }
        public Dictionary<string, object> CustomComplexParams { get; private set; }
        public string PermissionItemId { get; set; }
        /// <summary>Whether several rows may be chosen in the shown form.</summary>
        public bool MultiSelect { get; set; }
        /// <summary>Whether the host calls the plug-in back only when the shown form closes.</summary>
        public bool SyncCallBackAction { get; set; }
        public string SubSystemId { get; set; }
        /// <summary>The organisation a base data list shows the data of (0: none), or several, comma-separated.</summary>
        public long UseOrgId { get; set; }
        public string MutilListUseOrgId { get; set; }
        /// <summary>The layout the form is shown in (none: the form's own).</summary>
        public string LayoutId { get; set; }
        /// <summary>The shown form's title.</summary>
        public string Caption { get; set; }
        /// <summary>Plug-ins added to the shown form for this showing only.</summary>
        public List<Kingdee.BOS.Core.Metadata.FormElement.PlugIn> DynamicPlugins { get; private set; } = new List<Kingdee.BOS.Core.Metadata.FormElement.PlugIn>();
        /// <summary>The context the form is opened in.</summary>
        public Context Context { get; set; }
    }
}
