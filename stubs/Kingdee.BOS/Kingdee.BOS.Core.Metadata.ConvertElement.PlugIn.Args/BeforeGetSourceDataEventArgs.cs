// Stand-in for the host platform: raised just before the conversion reads its source rows.
using System;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args
{
    public class BeforeGetSourceDataEventArgs : EventArgs
    {
        /// <summary>The source query; its condition as a plug-in left it.</summary>
        public Kingdee.BOS.Core.SqlBuilder.QueryObject QueryObject { get; set; } = new Kingdee.BOS.Core.SqlBuilder.QueryObject();
    }
}
