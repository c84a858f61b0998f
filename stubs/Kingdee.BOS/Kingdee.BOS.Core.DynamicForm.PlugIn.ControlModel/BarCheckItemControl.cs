// Stand-in for the host platform: a bar item that is ticked or not.
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class BarCheckItemControl : BarItemControl
    {
        public BarCheckItemControl(string key) : base(key) { }

        public bool Checked { get; set; }
    }
}
