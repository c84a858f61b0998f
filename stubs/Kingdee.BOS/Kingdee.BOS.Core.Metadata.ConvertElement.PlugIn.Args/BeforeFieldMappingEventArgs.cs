// Stand-in for the host platform: raised before the conversion maps source fields onto target
// fields.
using System;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args
{
    public class BeforeFieldMappingEventArgs : EventArgs
    {
        public bool FireFieldMappingEvent { get; set; }
    }
}
