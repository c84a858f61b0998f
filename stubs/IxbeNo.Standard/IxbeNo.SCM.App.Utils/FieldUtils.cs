// Stand-in for the platform maker's standard modules: field helpers of the supply chain.
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.SCM.App.Utils
{
    public static class FieldUtils
    {
        /// <summary>Sets a base data field of the row to the id and its loaded object (id 0: no object).</summary>
        public static void SetBaseDataFieldValue(Context ctx, BaseDataField field, DynamicObject data, long id)
        {
            if (id == 0)
            {
                data[field.PropertyName] = null;
                data[field.PropertyName + "_Id"] = 0L;
                return;
            }
            new Kingdee.BOS.Host.HostFormModel(ctx, null).Put(data, field, field.PropertyName, id);
        }
    }
}
