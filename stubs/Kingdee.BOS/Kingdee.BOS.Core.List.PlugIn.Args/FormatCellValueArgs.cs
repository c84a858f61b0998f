// Stand-in for the host platform: the host asking how a list cell is shown: the column, the row's
// data and the value; the plug-in sets the text to show (FormateValue).
using System;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.List.PlugIn.Args
{
    public class FormatCellValueArgs : EventArgs
    {
        public ListHeader Header { get; set; }
        public DynamicObject DataRow { get; set; }
        public object Value { get; set; }
        public string FormateValue { get; set; }
    }
}
