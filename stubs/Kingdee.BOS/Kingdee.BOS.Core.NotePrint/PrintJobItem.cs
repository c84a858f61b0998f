// Stand-in for the host platform: one bill of a print job, printed with a note template.
using System;

namespace Kingdee.BOS.Core.NotePrint
{
    [Serializable]
    public class PrintJobItem
    {
        public PrintJobItem(string billId, string templateId, string entryId)
        {
            BillId = billId;
            TemplateId = templateId;
            EntryId = entryId;
        }

        public string BillId { get; set; }
        public string TemplateId { get; set; }
        public string EntryId { get; set; }
    }
}
