// Stand-in for the host platform: how a control of a form is laid out: its key.
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    [Serializable]
    public class ControlAppearance
    {
        public string Key { get; set; }
    }
}
