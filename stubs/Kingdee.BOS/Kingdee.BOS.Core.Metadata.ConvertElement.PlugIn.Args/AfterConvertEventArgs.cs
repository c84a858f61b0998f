// Stand-in for the host platform: raised after a conversion made its target bills.
using System;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args
{
    public class AfterConvertEventArgs : EventArgs
    {
        public AfterConvertEventArgs(Context context, BusinessInfo sourceBusinessInfo, BusinessInfo targetBusinessInfo, ExtendedDataEntitySet result, object configuration)
        {
            Context = context;
            SourceBusinessInfo = sourceBusinessInfo;
            TargetBusinessInfo = targetBusinessInfo;
            Result = result;
            Configuration = configuration;
        }

        public Context Context { get; private set; }
        public BusinessInfo SourceBusinessInfo { get; private set; }
        public BusinessInfo TargetBusinessInfo { get; private set; }
        public ExtendedDataEntitySet Result { get; private set; }
        public object Configuration { get; private set; }
    }
}
