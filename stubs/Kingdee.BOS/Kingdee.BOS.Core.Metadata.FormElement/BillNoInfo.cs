// Stand-in for the host platform: a bill number handed out by the platform's numbering service.
using System;

namespace Kingdee.BOS.Core.Metadata.FormElement
{
    [Serializable]
    public class BillNoInfo
    {
        public string BillNo { get; set; }
    }
}
