// Stand-in for the host platform: the editor of one field in one row.
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class FieldEditor : Control
    {
        public FieldEditor(string key) : base(key) { }
    }
}
