// Stand-in for the host platform: raised before the conversion maps the fields; FireFieldMappingEvent
// asks for OnFieldMapping on each mapped field.
using System;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args
{
    public class BeforeFieldMappingEventArgs : EventArgs
    {
        public bool FireFieldMappingEvent { get; set; }
    }
}
