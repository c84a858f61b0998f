// Stand-in for the host platform: a report column or a group of columns: key, caption, type and its
// child columns, in order.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.Report
{
    [Serializable]
    public class ListHeader
    {
        public ListHeader()
        {
            Childs = new List<ListHeader>();
        }

        public string Key { get; set; }
        public LocaleValue Caption { get; set; }
        public SqlStorageType ColType { get; set; }
        public bool Visible { get; set; } = true;
        public List<ListHeader> Childs { get; private set; }

        public ListHeader AddChild(string key, LocaleValue caption, SqlStorageType colType = SqlStorageType.Sqlvarchar, bool visible = true)
        {
            var h = new ListHeader { Key = key, Caption = caption, ColType = colType, Visible = visible };
            Childs.Add(h);
            return h;
        }

        /// <summary>A group of columns; its caption and children are set by the caller.</summary>
        public ListHeader AddChild()
        {
            var h = new ListHeader();
            Childs.Add(h);
            return h;
        }
    }
}
