// Stand-in for the host platform: the grid of an entry. The stand-in draws nothing: the focused and
// selected row is the model's current row of the entry; headers, focus settings, row colours and
// sorting are kept.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class EntryGrid : Control
    {
        public EntryGrid(string key) : base(key)
        {
            Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The model whose current row of the entry is the focused one (set by the host's view).</summary>
        public IDynamicFormModel Model { get; set; }
        public Dictionary<string, string> Headers { get; private set; }

        public int GetFocusRowIndex()
        {
            return Model == null ? 0 : Model.GetEntryCurrentRowIndex(Key);
        }

        public void SetFocusRowIndex(int row)
        {
            CustomProperties["FocusRowIndex"] = row;
        }

        /// <summary>The focused row, when the entry has rows.</summary>
        public int[] GetSelectedRows()
        {
            return Model == null || Model.GetEntryRowCount(Key) == 0 ? new int[0] : new[] { GetFocusRowIndex() };
        }

        /// <summary>Rows given a background colour (row, colour such as #FF0000).</summary>
        public void SetRowBackcolor(List<KeyValuePair<int, string>> rowColors)
        {
            foreach (var rc in rowColors) CustomProperties["backcolor[" + rc.Key + "]"] = rc.Value;
        }

        /// <summary>A row's text colour in one column (forecolor[COLUMN][ROW]).</summary>
        public void SetForecolor(string fieldKey, string color, int row)
        {
            CustomProperties["forecolor[" + fieldKey + "][" + row + "]"] = color;
        }

        /// <summary>Cells' text colours in one column (row, colour).</summary>
        public void SetCellsForecolor(string fieldKey, List<KeyValuePair<int, string>> rowColors)
        {
            foreach (var rc in rowColors) SetForecolor(fieldKey, rc.Value, rc.Key);
        }

        /// <summary>Whether the user may change the grid's column layout (kept as AllowLayoutSetting).</summary>
        public void SetAllowLayoutSetting(bool allow)
        {
            CustomProperties["AllowLayoutSetting"] = allow;
        }

        public void SetFireDoubleClickEvent(bool fire)
        {
            CustomProperties["FireDoubleClickEvent"] = fire;
        }

        /// <summary>The columns the grid keeps in its simplified view (SimplizationAllColumns: every column).</summary>
        public void SetSimplizationColumns(List<string> fieldKeys)
        {
            CustomProperties["SimplizationColumns"] = string.Join(",", fieldKeys);
        }

        public void SimplizationAllColumns()
        {
            CustomProperties["SimplizationColumns"] = "*";
        }

        /// <summary>Builds the grid's columns again from the entity's appearance (kept as
        /// DynamicList: the entity's key).</summary>
        public void CreateDyanmicList(Kingdee.BOS.Core.Metadata.ControlElement.EntityAppearance appearance)
        {
            CustomProperties["DynamicList"] = appearance == null ? null : appearance.Key;
        }

        /// <summary>Cells' background colours in one column (row, colour).</summary>
        public void SetCellsBackcolor(string fieldKey, List<KeyValuePair<int, string>> rowColors)
        {
            foreach (var rc in rowColors) SetBackcolor(fieldKey, rc.Value, rc.Key);
        }

        /// <summary>A cell's background colour (field, colour such as #FF0000, row).</summary>
        public void SetBackcolor(string fieldKey, string color, int row)
        {
            CustomProperties["backcolor:" + fieldKey + "[" + row + "]"] = color;
        }

        public void SetSort(List<KeyValuePair<string, EntryGridFieldSortOrder>> sortFields)
        {
            CustomProperties["sort"] = string.Join(",", sortFields.Select(s => s.Key + " " + s.Value));
        }

        public void UpdateHeader(string fieldKey, string caption)
        {
            Headers[fieldKey] = caption;
            CustomProperties["header:" + fieldKey] = caption;
        }
    }
}
