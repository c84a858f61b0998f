// Stand-in for the host platform: the editor of a number field; keeps the decimal places a plug-in
// shows it with.
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class DecimalFieldEditor : FieldEditor
    {
        public DecimalFieldEditor(string key) : base(key) { }

        public short Scale
        {
            get { return CustomProperties.ContainsKey("Scale") ? (short)CustomProperties["Scale"] : (short)0; }
            set { CustomProperties["Scale"] = value; }
        }
    }
}
