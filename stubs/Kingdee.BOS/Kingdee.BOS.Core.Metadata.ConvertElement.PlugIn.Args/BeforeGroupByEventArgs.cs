// Stand-in for the host platform: raised before the conversion groups source rows into target bills
// (by the header group key).
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args
{
    public class BeforeGroupByEventArgs : EventArgs
    {
        public BeforeGroupByEventArgs(List<DynamicObject> sourceData, string headGroupKey)
        {
            SourceData = sourceData;
            HeadGroupKey = headGroupKey;
        }

        public List<DynamicObject> SourceData { get; set; }
        public string HeadGroupKey { get; set; }
        public Kingdee.BOS.Core.Metadata.ConvertElement.GroupByMode GroupByMode { get; set; } = Kingdee.BOS.Core.Metadata.ConvertElement.GroupByMode.All;
    }
}
