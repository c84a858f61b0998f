// Stand-in for the host platform: raised when a conversion starts, with its rule and the target
// bill's metadata.
using System;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args
{
    public class InitVariableEventArgs : EventArgs
    {
        public ConvertRuleElement Rule { get; set; }
        public BusinessInfo SourceBusinessInfo { get; set; }
        public BusinessInfo TargetBusinessInfo { get; set; }
    }
}
