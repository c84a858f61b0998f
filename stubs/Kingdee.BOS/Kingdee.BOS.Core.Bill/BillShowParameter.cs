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
    }
}
