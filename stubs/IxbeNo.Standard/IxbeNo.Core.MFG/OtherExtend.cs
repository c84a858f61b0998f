// Stand-in for the platform maker's standard modules: the manufacturing module's value conversion,
// called as a plain static method (as ObjectConvertExtension.ConvertTo).
using System;
using IxbeNo.Core.MFG.EntityHelper;

namespace IxbeNo.Core.MFG
{
    public static class OtherExtend
    {
        public static T ConvertTo<T>(object value, T defaultValue)
        {
            return value.ConvertTo(defaultValue);
        }
    }
}
