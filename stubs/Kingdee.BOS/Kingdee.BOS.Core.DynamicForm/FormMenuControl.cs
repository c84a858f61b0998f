// Stand-in for the host platform: a menu bar of a form as a plug-in reaches it; clicking an item
// raises that bar item's click on the form.
using System;

namespace Kingdee.BOS.Core.DynamicForm
{
    public class FormMenuControl
    {
        private readonly Action<string> click;

        public FormMenuControl(string key, Action<string> click)
        {
            Key = key;
            this.click = click;
        }

        public string Key { get; private set; }

        public void ItemClick(string itemKey)
        {
            click(itemKey);
        }
    }
}
