// Stand-in for the host platform: the base of plug-ins that take part in building a form's controls
// for the web client. The host raises CreateControl for each control; the base builds nothing more.
using System;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn
{
    [Serializable]
    public abstract class AbstractDynamicWebFormBuilderPlugIn
    {
        public virtual void CreateControl(CreateControlEventArgs e) { }
    }
}
