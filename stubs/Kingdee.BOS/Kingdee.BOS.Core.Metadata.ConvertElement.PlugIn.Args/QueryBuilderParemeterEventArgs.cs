// Stand-in for the host platform: raised so a conversion plug-in changes the query of the source
// data.
using System;
using Kingdee.BOS.Core.SqlBuilder;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args
{
    public class QueryBuilderParemeterEventArgs : EventArgs
    {
        public QueryBuilderParemeter QueryBuilderParemeter { get; set; } = new QueryBuilderParemeter();
    }
}
