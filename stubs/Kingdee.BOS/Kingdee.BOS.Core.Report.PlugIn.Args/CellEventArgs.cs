// Stand-in for the host platform: a click on a report grid cell: the row and the column key.
using System;
using Kingdee.BOS.Core.Report;

namespace Kingdee.BOS.Core.Report.PlugIn.Args
{
    public class CellEventArgs : EventArgs
    {
        public CellEventArgs(int row, ReportHeader header)
        {
            CellRowIndex = row;
            Header = header;
        }

        public int CellRowIndex { get; private set; }
        public ReportHeader Header { get; private set; }
    }
}
