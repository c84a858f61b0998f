// Stand-in for the host platform: helpers about a form's operations: the permission item a bar item
// (menu button) is checked against, read from the bar item's operation.
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.BarElement;

namespace Kingdee.BOS.Core.Metadata.FormElement
{
    public static class FormOperation
    {
        public static string GetPermissionItemIdByMenuBar(IDynamicFormView view, BarItem barItem)
        {
            return barItem == null ? null : barItem.PermissionItemId;
        }
    }
}
