// Stand-in for the host platform: raised after a conversion linked its target rows to their source
// rows.
using System;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args
{
    public class CreateLinkEventArgs : EventArgs
    {
        public CreateLinkEventArgs(Context context, BusinessInfo sourceBusinessInfo, BusinessInfo targetBusinessInfo, ExtendedDataEntitySet targetExtendedDataEntities)
        {
            Context = context;
            SourceBusinessInfo = sourceBusinessInfo;
            TargetBusinessInfo = targetBusinessInfo;
            TargetExtendedDataEntities = targetExtendedDataEntities;
        }

        public Context Context { get; private set; }
        public BusinessInfo SourceBusinessInfo { get; private set; }
        public BusinessInfo TargetBusinessInfo { get; private set; }
        public ExtendedDataEntitySet TargetExtendedDataEntities { get; private set; }
    }
}
