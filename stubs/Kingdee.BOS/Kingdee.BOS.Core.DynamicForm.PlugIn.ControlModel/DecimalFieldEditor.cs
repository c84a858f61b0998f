// Stand-in for the host platform: the editor of a number field; keeps the decimal places a plug-in
// shows it with.
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class DecimalFieldEditor : FieldEditor
    {
        public DecimalFieldEditor(string key) : base(key) { }

        /// <summary>The field's appearance; the host puts the form's field in it.</summary>
        public new Kingdee.BOS.Core.Metadata.ControlElement.DecimalFieldAppearance ControlAppearance { get; } = new Kingdee.BOS.Core.Metadata.ControlElement.DecimalFieldAppearance();

        public short Scale
        {
            get { return CustomProperties.ContainsKey("Scale") ? (short)CustomProperties["Scale"] : (short)0; }
            set { CustomProperties["Scale"] = value; }
        }
    }
}
