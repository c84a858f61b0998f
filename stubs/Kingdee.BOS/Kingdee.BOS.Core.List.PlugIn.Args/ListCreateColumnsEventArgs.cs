// Stand-in for the host platform: raised when a list makes its grid columns; each column is a
// JSONObject (dataIndex, visible...) a plug-in may change.
using System;
using Kingdee.BOS.JSON;

namespace Kingdee.BOS.Core.List.PlugIn.Args
{
    public class ListCreateColumnsEventArgs : EventArgs
    {
        public ListCreateColumnsEventArgs(JSONArray columns)
        {
            Columns = columns;
        }

        public JSONArray Columns { get; private set; }
    }
}
