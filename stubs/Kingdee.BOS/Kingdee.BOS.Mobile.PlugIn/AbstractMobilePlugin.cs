// Stand-in for the host platform: the base of mobile form plug-ins. A mobile form is a form as any
// other to the host, which raises the form events on it and, for a label tapped, LabelClick.
using System;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Mobile.PlugIn.Args;

namespace Kingdee.BOS.Mobile.PlugIn
{
    [Serializable]
    public abstract class AbstractMobilePlugin : AbstractDynamicFormPlugIn
    {
        public virtual void LabelClick(LabelClickEventArgs e) { }
    }
}
