// Stand-in for the host platform: what a plug-in asks the host to show when it opens a list.
using System;
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Core.List
{
    [Serializable]
    public class ListShowParameter : DynamicFormShowParameter
    {
        public bool IsShowQuickFilter { get; set; }
        public bool IsIsolationOrg { get; set; }
        public int ListType { get; set; }
        public ListRegularFilterParameter ListFilterParameter { get; set; } = new ListRegularFilterParameter();
    }
}
