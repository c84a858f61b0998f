// Stand-in for the host platform: a date field's editor.
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class DateEdit : FieldEditor
    {
        public DateEdit(string key) : base(key) { }
    }
}
