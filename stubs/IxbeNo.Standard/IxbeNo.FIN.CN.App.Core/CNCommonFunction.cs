// Stand-in for the platform maker's standard modules: the cash module's common functions: a base
// data or bill entity of a form by its key, loaded by the host's data service.
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.FIN.CN.App.Core
{
    public static class CNCommonFunction
    {
        public static DynamicObject GetDynamicObjectByID(Context ctx, string formId, long id)
        {
            return BusinessDataServiceHelper.LoadSingle(ctx, id, MetaDataServiceHelper.Load(ctx, formId).BusinessInfo.GetDynamicObjectType());
        }
    }
}
