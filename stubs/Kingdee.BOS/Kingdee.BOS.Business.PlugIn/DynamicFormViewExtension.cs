// Stand-in for the host platform: a form view's field made editable (true) or locked (false).
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Business.PlugIn
{
    public static class DynamicFormViewExtension
    {
        public static void LockField(this IDynamicFormView view, string key, bool enabled)
        {
            view.StyleManager.SetEnabled(key, "LockField", enabled);
        }
    }
}
