// Stand-in for the platform maker's standard modules: the manufacturing module's value conversion
// helper: a value as the type asked for, the default for null, DBNull or a value that does not convert.
using System;

namespace IxbeNo.Core.MFG.EntityHelper
{
    public static class ObjectConvertExtension
    {
        public static T ConvertTo<T>(this object value, T defaultValue)
        {
            if (value == null || value == DBNull.Value) return defaultValue;
            if (value is T) return (T)value;
            try
            {
                return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return defaultValue;
            }
        }
    }
}
