// Stand-in for the maker's manufacturing module: a form's open parameter read as the type asked for
// (the default when the form was not given it).
using Kingdee.BOS.Core.DynamicForm;

namespace IxbeNo.Core.MFG.Utils
{
    public static class MFGBillUtil
    {
        public static T GetParam<T>(IDynamicFormView view, string key, T defValue)
        {
            object value = view.OpenParameter.GetCustomParameter(key);
            return value is T ? (T)value : defValue;
        }
    }
}
