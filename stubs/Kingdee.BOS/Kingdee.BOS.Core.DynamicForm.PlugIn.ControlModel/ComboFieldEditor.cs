// Stand-in for the host platform: the editor of a drop-down field; keeps the items a plug-in sets (and
// shows their values among its settings).
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class ComboFieldEditor : FieldEditor
    {
        public ComboFieldEditor(string key) : base(key)
        {
            Items = new List<EnumItem>();
        }

        public List<EnumItem> Items { get; private set; }

        public void SetComboItems(List<EnumItem> items)
        {
            Items = items ?? new List<EnumItem>();
            CustomProperties["items"] = string.Join(",", Items.Select(i => i.Value));
        }
    }
}
