// Stand-in for the host platform: a bill offered in the push/draw dialog.
using System;

namespace Kingdee.BOS.Core.Metadata.ConvertElement
{
    [Serializable]
    public class ConvertBillElement
    {
        public string FormID { get; set; }
        public LocaleValue Name { get; set; }
    }
}
