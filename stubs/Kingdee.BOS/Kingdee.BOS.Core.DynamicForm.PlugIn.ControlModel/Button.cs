// Stand-in for the host platform: a button on a form (shown and enabled as Control keeps them).
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class Button : Control
    {
        public Button(string key) : base(key) { }
    }
}
