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
        /// <summary>Opens the lookup of a base data field as its button would.</summary>
        void F7ButtonClick(string key, string value, int row);
        void LoadData();
        /// <summary>Sets a field's value as an entry in the form would.</summary>
        void UpdateValue(string key, int row, object value);
        /// <summary>Sets a base data field by its id.</summary>
        void SetItemValueByID(string key, object id, int row);
        /// <summary>Sets a base data field by its number.</summary>
        void SetItemValueByNumber(string key, string number, int row);
    }
}
