// Stand-in for the host platform: the grid showing an entry.
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class EntryGrid : Control
    {
        public EntryGrid(string key) : base(key) { }

        public int FocusRow { get; set; }

        public void SetFocusRowIndex(int row)
        {
            FocusRow = row;
        }
    }
}
