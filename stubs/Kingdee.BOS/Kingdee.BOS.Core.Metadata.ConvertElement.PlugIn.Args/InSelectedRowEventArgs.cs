// Stand-in for the host platform: raised so a conversion plug-in narrows the source rows chosen
// (SQL condition on the source keys).
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.List;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args
{
    public class InSelectedRowEventArgs : EventArgs
    {
        public InSelectedRowEventArgs(IEnumerable<ListSelectedRow> selectedRows, string pkKey, string inSelectedRowsSQL)
        {
            SelectedRows = selectedRows;
            PkKey = pkKey;
            InSelectedRowsSQL = inSelectedRowsSQL;
        }

        public IEnumerable<ListSelectedRow> SelectedRows { get; private set; }
        public string PkKey { get; private set; }
        public string InSelectedRowsSQL { get; set; }
    }
}
