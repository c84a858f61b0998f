// Stand-in for the platform maker's standard modules: the manufacturing module's common service. A
// kind of base data with a control policy (a T_ORG_BDCtrlPolicy row for its form) is assigned to
// the organisations by it; one without is shared by all.
using System;
using IxbeNo.MFG.Contracts;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Enums;

namespace IxbeNo.MFG.App
{
    public class CommonService : ICommonService
    {
        public BOSEnums.Enu_BaseDataPolicyType GetBaseDataPolicyType(Context ctx, string formId)
        {
            int policies = DBUtils.ExecuteScalar(ctx, "SELECT COUNT(1) FROM T_ORG_BDCtrlPolicy WHERE FBASEDATATYPEID = @FormId", 0,
                new SqlParam("@FormId", KDDbType.String, formId));
            return policies > 0 ? BOSEnums.Enu_BaseDataPolicyType.AssignConManage : BOSEnums.Enu_BaseDataPolicyType.SharedConManage;
        }
    }
}
