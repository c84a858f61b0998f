// Stand-in for the host platform: the host's side of a form view: set it up, load its data, click
// its menu, raise its custom events.
using System;

namespace Kingdee.BOS.Core.DynamicForm
{
    public interface IDynamicFormViewService
    {
        void Initialize(DynamicFormOpenParameter openParameter, object formServiceProvider);
        void CustomEvents(string key, string eventName, string eventArgs);
        void MainBarItemClick(string key);
        void ButtonClick(string key, string value);
        void LoadData();
    }
}
