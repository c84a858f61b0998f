// Stand-in for the host platform: a tab control; keeps the selected tab and the tabs a plug-in hid.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class TabControl : Control
    {
        public TabControl(string key) : base(key)
        {
            HiddenItems = new List<string>();
        }

        public int SelectedIndex
        {
            get { return CustomProperties.ContainsKey("SelectedIndex") ? (int)CustomProperties["SelectedIndex"] : 0; }
            set { CustomProperties["SelectedIndex"] = value; }
        }

        public List<string> HiddenItems { get; private set; }

        /// <summary>Whether choosing a tab raises TabItemSelectedChange on the plug-ins.</summary>
        public void SetFireSelChanged(bool fire)
        {
            CustomProperties["FireSelChanged"] = fire;
        }

        public void HideTabItem(string key)
        {
            HiddenItems.Add(key);
            CustomProperties["hidden"] = string.Join(",", HiddenItems);
        }
    }
}
