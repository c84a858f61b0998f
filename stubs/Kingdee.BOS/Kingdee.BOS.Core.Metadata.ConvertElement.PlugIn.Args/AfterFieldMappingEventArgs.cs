// Stand-in for the host platform: raised after the conversion mapped the fields of its target
// bills.
using System;
using Kingdee.BOS.Core;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args
{
    public class AfterFieldMappingEventArgs : EventArgs
    {
        public AfterFieldMappingEventArgs(ExtendedDataEntitySet targetExtendDataEntitySet)
        {
            TargetExtendDataEntitySet = targetExtendDataEntitySet;
        }

        public ExtendedDataEntitySet TargetExtendDataEntitySet { get; private set; }
        public Kingdee.BOS.Core.Metadata.BusinessInfo TargetBusinessInfo { get; set; }
    }
}
