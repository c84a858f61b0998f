// Stand-in for the platform maker's standard modules: the cash module's service functions: an
// entity of a form by its key, and whether an organisation's cash bills make vouchers (the cash
// parameter CN_SystemParameter FIsPost, read as the host's system parameters; false when unset).
using System;
using IxbeNo.FIN.CN.App.Core;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.FIN.CN.App.ServicePlugIn
{
    public static class CNServiceCommonFun
    {
        public static DynamicObject GetDynamicObject(Context ctx, string formId, long id)
        {
            return CNCommonFunction.GetDynamicObjectByID(ctx, formId, id);
        }

        public static bool GetSysParaIsPostByOrg(Context ctx, long orgId)
        {
            return Convert.ToBoolean(SystemParameterServiceHelper.GetParamter(ctx, orgId, 0, "CN_SystemParameter", "FIsPost") ?? false);
        }
    }
}
