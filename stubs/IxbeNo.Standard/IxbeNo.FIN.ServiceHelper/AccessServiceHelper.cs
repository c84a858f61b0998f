// Stand-in for the platform maker's standard modules: the finance module's permission check of a
// form's permission item, answered as the host's permission service answers: held in the
// organisation the user signed in to.
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.FIN.ServiceHelper
{
    public static class AccessServiceHelper
    {
        public static PermissionAuthResult PermissionAuth(Context ctx, string subSystemId, string formId, string permissionItemId)
        {
            var result = PermissionServiceHelper.FuncPermissionAuth(ctx, new BusinessObject { Id = formId, SubSystemId = subSystemId }, permissionItemId);
            var org = new Organization { Id = ctx.CurrentOrganizationInfo.ID };
            org.AllowAction.Add(new PermissionAction { key = permissionItemId, Setting = result.Passed ? PermissionActionType.Allow : PermissionActionType.Deny });
            result.OrgActions.Add(org);
            return result;
        }
    }
}
