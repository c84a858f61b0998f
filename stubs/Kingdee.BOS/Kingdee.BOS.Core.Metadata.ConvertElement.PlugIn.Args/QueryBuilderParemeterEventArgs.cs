// Stand-in for the host platform: raised before the conversion builds the query of the source
// bills' data.
using System;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args
{
    public class QueryBuilderParemeterEventArgs : EventArgs
    {
    }
}
