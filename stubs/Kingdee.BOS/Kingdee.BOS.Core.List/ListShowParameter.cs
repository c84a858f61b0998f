// Stand-in for the host platform: what a plug-in asks the host to show when it opens a list.
using System;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Core.List
{
    [Serializable]
    public class ListShowParameter : DynamicFormShowParameter
    {
        public bool IsShowQuickFilter { get; set; }
        public bool IsIsolationOrg { get; set; }
        public int ListType { get; set; }
        public bool IsLookUp { get; set; }
        public bool IsShowApproved { get; set; }
        public bool IsShowUsed { get; set; }
        public bool IsShowFilter { get; set; }
        public bool HideListMenu { get; set; }
        /// <summary>The organisation the list is opened for, and the several ones (comma separated).</summary>
        public long UseOrgId { get; set; }
        public string MutilListUseOrgId { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public ListRegularFilterParameter ListFilterParameter { get; set; } = new ListRegularFilterParameter();
    }
}
