// Stand-in for the host platform: a print job of a form: its bills with their templates.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.NotePrint
{
    [Serializable]
    public class PrintJob
    {
        public PrintJob()
        {
            PrintJobItems = new List<PrintJobItem>();
        }

        public string Id { get; set; }
        public string FormId { get; set; }
        public bool IsMergedPrint { get; set; }
        public List<PrintJobItem> PrintJobItems { get; set; }
    }
}
