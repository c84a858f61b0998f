// Stand-in for the host platform: a click on a report grid cell: the row and the column key.
using System;

namespace Kingdee.BOS.Core.Report.PlugIn.Args
{
    public class CellEventArgs : EventArgs
    {
        public CellEventArgs(int row, string header)
        {
            CellRowIndex = row;
            Header = header;
        }

        public int CellRowIndex { get; private set; }
        public string Header { get; private set; }
    }
}
