// Stand-in for the host platform: reads a field's value from a bill's data by the field key (a base
// data field gives the id of the record it refers to).
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.Util
{
    public static class CalcExprParser
    {
        public static object GetExpressionValue(DynamicObject dataEntity, BusinessInfo businessInfo, string entityKey, Context ctx, string fieldKey)
        {
            var field = businessInfo.GetField(fieldKey);
            object value = dataEntity[field == null ? fieldKey : field.PropertyName];
            var refObject = value as DynamicObject;
            return refObject == null ? value : refObject["Id"];
        }
    }
}
