// Stand-in for the host platform: a column of a list or report grid: key, caption, storage type, in
// order; a column may group child columns under its caption.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.List
{
    [Serializable]
    public class ListHeader
    {
        public ListHeader()
        {
            Childs = new List<ListHeader>();
            Visible = true;
        }

        public string Key { get; set; }
        /// <summary>The field the column shows (its key where none was given).</summary>
        public string FieldName { get { return fieldName ?? Key; } set { fieldName = value; } }
        private string fieldName;
        public LocaleValue Caption { get; set; }
        public SqlStorageType ColType { get; set; }
        public bool Visible { get; set; }
        /// <summary>Equal neighbouring cells of the column are shown merged.</summary>
        public bool Mergeable { get; set; }
        /// <summary>The column's place in the grid.</summary>
        public int ColIndex { get; set; }
        public List<ListHeader> Childs { get; private set; }

        /// <summary>A new group column, its key and caption set afterwards.</summary>
        public ListHeader AddChild()
        {
            var h = new ListHeader();
            Childs.Add(h);
            return h;
        }

        public ListHeader AddChild(string key, LocaleValue caption, SqlStorageType colType = SqlStorageType.Sqlvarchar, bool visible = true)
        {
            var h = new ListHeader { Key = key, Caption = caption, ColType = colType, Visible = visible };
            Childs.Add(h);
            return h;
        }

        public List<ListHeader> GetChilds()
        {
            return Childs;
        }
    }
}
