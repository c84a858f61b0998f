// Stand-in for the host platform: raised after a draw conversion read its source rows.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args
{
    public class GetDrawSourceDataEventArgs : EventArgs
    {
        public List<DynamicObject> SourceData { get; set; } = new List<DynamicObject>();
    }
}
