// Stand-in for the host platform: the parameters a bill form was opened with.
using System;
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Core.Bill
{
    [Serializable]
    public class BillOpenParameter : DynamicFormOpenParameter
    {
        public BillOpenParameter(string formId, string parentPageId) : base(formId, parentPageId) { }

        /// <summary>The group (list tree node) a new bill is made in.</summary>
        public string GroupId { get; set; }
        /// <summary>The parent bill's id, for a child bill.</summary>
        public long ParentId { get; set; }
        /// <summary>The ids of the list the bill was opened from.</summary>
        public IDList IdList { get; set; }
    }
}
