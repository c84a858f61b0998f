// Stand-in for the host platform: raised while the web client builds a control of a form: the
// control's description (its key) and the properties it is built with.
using System;
using Kingdee.BOS.JSON;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class CreateControlEventArgs : EventArgs
    {
        public CreateControlEventArgs(ControlAppearance controlAppearance, JSONObject control)
        {
            ControlAppearance = controlAppearance;
            Control = control;
        }

        public ControlAppearance ControlAppearance { get; private set; }
        public JSONObject Control { get; private set; }
    }
}
