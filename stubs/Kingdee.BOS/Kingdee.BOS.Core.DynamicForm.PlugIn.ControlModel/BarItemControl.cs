// Stand-in for the host platform: a bar item of a form's menu.
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class BarItemControl : Control
    {
        public BarItemControl(string key) : base(key) { }

    }
}
