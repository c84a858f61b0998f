// Stand-in for the host platform: the operation being run, by its code and id; and the permission
// item a bar item (menu button) is checked against, read from the bar item's operation.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.BarElement;

namespace Kingdee.BOS.Core.Metadata.FormElement
{
    [Serializable]
    public class FormOperation
    {
        public string Operation { get; set; }
        public LocaleValue OperationName { get; set; }
        public long OperationId { get; set; }
        public string Id { get; set; }
        /// <summary>The operation's service plug-ins (a custom operation's, from the form description).</summary>
        public List<PlugIn> PlugIns { get; } = new List<PlugIn>();

        /// <summary>The operation ids of the standard operations (OperationId).</summary>
        public const long Operation_New = 1;
        public const long Operation_Save = 2;
        public const long Operation_DoNothing = 3;
        public const long Operation_Close = 4;
        public const long Operation_Draft = 5;
        public const long Operation_Audit = 6;
        public const long Operation_Push = 7;
        public const long Operation_StatusConvert = 8;
        public const long Operation_First = 9;
        public const long Operation_Previous = 10;
        public const long Operation_Next = 11;
        public const long Operation_Last = 12;

        /// <summary>The id of a standard operation by its code (Operation_CODE); 0 for another.</summary>
        public static long IdOf(string operation)
        {
            var f = typeof(FormOperation).GetField("Operation_" + operation, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.IgnoreCase);
            return f == null ? 0 : Convert.ToInt64(f.GetValue(null));
        }

        public static string GetPermissionItemIdByMenuBar(IDynamicFormView view, BarItem barItem)
        {
            return barItem == null ? null : barItem.PermissionItemId;
        }
    }
}
