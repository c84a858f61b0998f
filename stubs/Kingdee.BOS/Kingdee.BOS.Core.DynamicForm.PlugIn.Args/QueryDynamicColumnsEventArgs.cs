// Stand-in for the host platform: raised when a print template asks a data source for the columns
// it adds at print time.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class QueryDynamicColumnsEventArgs : EventArgs
    {
        public QueryDynamicColumnsEventArgs(string dataSourceId)
        {
            DataSourceId = dataSourceId;
            DynamicColumns = new List<DynamicColumn>();
        }

        public string DataSourceId { get; private set; }
        public List<DynamicColumn> DynamicColumns { get; set; }
    }
}
