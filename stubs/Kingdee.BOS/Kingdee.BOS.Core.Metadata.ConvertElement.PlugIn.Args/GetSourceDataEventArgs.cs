// Stand-in for the host platform: raised after the conversion read its source rows.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args
{
    public class GetSourceDataEventArgs : EventArgs
    {
        public GetSourceDataEventArgs(List<DynamicObject> sourceData)
        {
            SourceData = sourceData;
        }

        public List<DynamicObject> SourceData { get; set; }
    }
}
