// Stand-in for the platform maker's standard modules: field helpers of the supply chain.
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.SCM.App.Utils
{
    public static class FieldUtils
    {
        /// <summary>Sets a base data field of the row to the id and its loaded object.</summary>
        public static void SetBaseDataFieldValue(Context ctx, BaseDataField field, DynamicObject data, long id)
        {
            data[field.PropertyName + "_Id"] = id;
            DBServiceHelper.LoadReferenceObject(ctx, new[] { data }, data.DynamicObjectType, false);
        }
    }
}
