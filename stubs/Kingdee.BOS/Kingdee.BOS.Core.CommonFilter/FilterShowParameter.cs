// Stand-in for the host platform: what a plug-in asks the host to show as a form's filter: the
// filter form (FormId) for the form it filters (BillFormId).
using System;
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Core.CommonFilter
{
    [Serializable]
    public class FilterShowParameter : DynamicFormShowParameter
    {
        public string BillFormId { get; set; }
    }
}
