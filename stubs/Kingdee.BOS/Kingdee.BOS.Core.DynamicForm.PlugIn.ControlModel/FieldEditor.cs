// Stand-in for the host platform: the editor of one field in one row.
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class FieldEditor : Control
    {
        public FieldEditor(string key) : base(key) { }

        /// <summary>The caption the plug-in gave the field.</summary>
        public string Title { get; private set; }

        public void SetTitle(string title)
        {
            Title = title;
        }

        /// <summary>How a text field with a button takes its input.</summary>
        public enum TextEditStyle
        {
        }
    }
}
