// Stand-in for the host platform: raised for each target field the conversion maps; the plug-in may
// change the value written (MapValue).
using System;
using Kingdee.BOS.Core.Metadata.FieldElement;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args
{
    public class FieldMappingEventArgs : EventArgs
    {
        public Field TargetField { get; set; }
        public object MapValue { get; set; }
    }
}
