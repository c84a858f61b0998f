// Stand-in for the host platform: how a barcode (QR code) control appears: the text it encodes.
using System;

namespace Kingdee.BOS.Core.Metadata.ControlElement
{
    [Serializable]
    public class BarcodeAppearance : Appearance
    {
        public string DataBound { get; set; }
    }
}
