// Stand-in for the host platform: a mobile list view: the rows ticked, kept for the caller to read.
using System;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;

namespace Kingdee.BOS.Mobile.PlugIn.ControlModel
{
    public class MobileListViewControl : Control
    {
        private int[] selected = new int[0];

        public MobileListViewControl(string key) : base(key) { }

        public int[] GetSelectedRows()
        {
            return selected;
        }

        public void SetSelectRows(int[] rows)
        {
            selected = rows ?? new int[0];
            SetCustomPropertyValue("selected", string.Join(",", selected));
        }

        /// <summary>The "all ticked" mark of the list's head.</summary>
        public void setAllChecked(bool isChecked)
        {
            SetCustomPropertyValue("allChecked", isChecked);
        }
    }
}
