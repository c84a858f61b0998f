// Stand-in for the host platform: the source rows read for a draw (a target bill pulling from its
// sources), handed to the conversion plug-ins.
using System;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args
{
    public class GetDrawSourceDataEventArgs : EventArgs
    {
        public GetDrawSourceDataEventArgs(DynamicObjectCollection sourceData)
        {
            SourceData = sourceData;
        }

        public DynamicObjectCollection SourceData { get; private set; }
    }
}
