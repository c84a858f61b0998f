// Stand-in for the host platform: what a plug-in asks the host to show when it opens a bill.
using System;
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Core.Bill
{
    [Serializable]
    public class BillShowParameter : DynamicFormShowParameter
    {
        public object PKey { get; set; }
        public string DefaultBillTypeId { get; set; }
        /// <summary>How the bill came to be opened (a push, a copy...).</summary>
        public Kingdee.BOS.Core.Metadata.CreateFrom CreateFrom { get; set; }
        /// <summary>Whether the bill form offers moving to the previous and next bills.</summary>
        public bool AllowNavigation { get; set; } = true;
    }
}
