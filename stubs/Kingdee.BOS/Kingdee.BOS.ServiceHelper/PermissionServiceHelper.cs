// Stand-in for the host platform: the platform's permission service. This stand-in has no
// permission table: a user is a normal user, holds the permission only in the organisation they signed
// in to, and no data rules apply.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.Permission.Objects;

namespace Kingdee.BOS.ServiceHelper
{
    public static class PermissionServiceHelper
    {
        public static List<long> GetPermissionOrg(Context ctx, BusinessObject bizObject, string permissionItemId)
        {
            return new List<long> { ctx.CurrentOrganizationInfo.ID };
        }

        /// <summary>A function permission of a form: held, as the user holds it in the signed-in organisation.</summary>
        public static PermissionAuthResult FuncPermissionAuth(Context ctx, BusinessObject bizObject, string permissionItemId)
        {
            return new PermissionAuthResult { Passed = true };
        }

        public static List<UserType> AbtainUserType(Context ctx)
        {
            return new List<UserType> { UserType.Normal };
        }

        public static DataRuleFilterObject LoadDataRuleFilter(Context ctx, DataRuleFilterParamenter parameter)
        {
            return new DataRuleFilterObject();
        }
    }
}
