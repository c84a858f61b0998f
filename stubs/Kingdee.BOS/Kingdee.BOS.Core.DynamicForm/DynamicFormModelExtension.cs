// Stand-in for the host platform: a form model's value of a field in an entry row, converted to a type.
using System;

namespace Kingdee.BOS.Core.DynamicForm
{
    public static class DynamicFormModelExtension
    {
        /// <summary>The value of the field in the row as T; defValue when it is empty.</summary>
        public static T GetValue<T>(this IDynamicFormModel model, string key, int row, T defValue)
        {
            object v = model.GetValue(key, row);
            if (v == null || v is DBNull) return defValue;
            if (v is T) return (T)v;
            return (T)Convert.ChangeType(v, typeof(T));
        }
    }
}
