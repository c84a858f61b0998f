// Stand-in for the host platform: a form's progress bar; Start keeps the polling interval (seconds)
// the plug-in asked for.
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class ProgressBar : Control
    {
        public ProgressBar(string key) : base(key) { }

        public int Interval { get; private set; }

        public void Start(int interval)
        {
            Interval = interval;
        }
    }
}
