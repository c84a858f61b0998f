// Stand-in for the host platform: raised when the focus moves to another cell of an entry grid.
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class EntryCellFocuedEventArgs : EventArgs
    {
        public EntryCellFocuedEventArgs(string newFieldKey, int newRow)
        {
            NewFieldKey = newFieldKey;
            NewRow = newRow;
        }

        public string NewFieldKey { get; private set; }
        public int NewRow { get; private set; }
    }
}
