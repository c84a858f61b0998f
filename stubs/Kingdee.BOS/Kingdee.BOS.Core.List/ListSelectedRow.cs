// Stand-in for the host platform: a row chosen in a list.
using System;

namespace Kingdee.BOS.Core.List
{
    [Serializable]
    public class ListSelectedRow
    {
        public ListSelectedRow(string primaryKeyValue, string entryPrimaryKeyValue, int rowKey, string formId)
        {
            PrimaryKeyValue = primaryKeyValue;
            EntryPrimaryKeyValue = entryPrimaryKeyValue;
            RowKey = rowKey;
            FormID = formId;
            Selected = true;
        }

        public string PrimaryKeyValue { get; set; }
        public string EntryPrimaryKeyValue { get; set; }
        public int RowKey { get; set; }
        public string FormID { get; set; }
        public string BillNo { get; set; }
        /// <summary>The row's bill type (its bill's FBILLTYPEID).</summary>
        public string BillTypeID { get; set; }
        public string Number { get; set; }
        /// <summary>The list row's values, by column.</summary>
        public Kingdee.BOS.Orm.DataEntity.DynamicObject DataRow { get; set; }
        public string EntryEntityKey { get; set; }
        /// <summary>The row's name (its bill's name column).</summary>
        public string Name { get; set; }
        /// <summary>Ticked: the rows a list returns are the ticked ones.</summary>
        public bool Selected { get; set; }
    }
}
