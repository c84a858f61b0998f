// Stand-in for the host platform: which bill (and entry row) an attachment belongs to.
using System;

namespace Kingdee.BOS.Core.Attachment
{
    [Serializable]
    public class AttachmentKey
    {
        public string BillType { get; set; }
        public string BillNo { get; set; }
        public string BillInterID { get; set; }
        public string EntryKey { get; set; }
        public string EntryInterID { get; set; }
    }
}
