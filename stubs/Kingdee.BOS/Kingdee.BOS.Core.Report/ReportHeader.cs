// Stand-in for the host platform: the columns of a report: key, caption, type, in order; a column
// may hold child columns.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.Report
{
    [Serializable]
    public class ReportHeader
    {
        public ReportHeader()
        {
            Childs = new List<ReportHeader>();
        }

        public string Key { get; set; }
        public LocaleValue Caption { get; set; }
        public SqlStorageType ColType { get; set; }
        public List<ReportHeader> Childs { get; private set; }

        public ReportHeader AddChild(string key, LocaleValue caption, SqlStorageType colType = SqlStorageType.Sqlvarchar, bool visible = true)
        {
            var h = new ReportHeader { Key = key, Caption = caption, ColType = colType };
            Childs.Add(h);
            return h;
        }
    }
}
