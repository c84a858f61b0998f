// Stand-in for the host platform: a control of a form; settings made on it are kept for the caller
// to read.
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class Control
    {
        public Control(string key)
        {
            Key = key;
            Visible = true;
            Enabled = true;
            CustomProperties = new System.Collections.Generic.Dictionary<string, object>();
        }

        public string Key { get; private set; }
        public virtual bool Visible { get; set; }
        public virtual bool Enabled { get; set; }
        public string Text { get; set; }
        public Kingdee.BOS.Core.Metadata.ControlElement.ControlAppearance ControlAppearance { get; } = new Kingdee.BOS.Core.Metadata.ControlElement.ControlAppearance();
        public System.Collections.Generic.Dictionary<string, object> CustomProperties { get; private set; }

        /// <summary>Puts the input focus on the control; kept as the custom property "focus".</summary>
        public void SetFocus()
        {
            CustomProperties["focus"] = true;
        }

        public void SetTop(int top)
        {
            CustomProperties["top"] = top;
        }

        public void SetLeft(int left)
        {
            CustomProperties["left"] = left;
        }

        /// <summary>The value a display control shows.</summary>
        public void SetValue(object value)
        {
            SetCustomPropertyValue("value", value);
        }

        public void SetCustomPropertyValue(string name, object value)
        {
            CustomProperties[name] = value;
        }

        /// <summary>Enables or disables the control (the key names the control itself).</summary>
        public void SetEnabled(string key, bool enabled)
        {
            Enabled = enabled;
        }

        /// <summary>Calls a method of the client control; kept as a custom property "method:NAME" with its arguments.</summary>
        public void InvokeControlMethod(string methodName, params object[] args)
        {
            CustomProperties["method:" + methodName] = string.Join(",", args ?? new object[0]);
        }
    }
}
