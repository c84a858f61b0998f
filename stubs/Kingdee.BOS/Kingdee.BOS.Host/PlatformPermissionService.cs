// Stand-in for the host platform: the permission service: answers as PermissionServiceHelper does.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.Host
{
    public class PlatformPermissionService : IPermissionService
    {
        public PermissionAuthResult FuncPermissionAuth(Context ctx, BusinessObject bizObject, string permissionItemId)
        {
            return PermissionServiceHelper.FuncPermissionAuth(ctx, bizObject, permissionItemId);
        }
        public List<long> GetPermissionOrg(Context ctx, BusinessObject bizObject, string permissionItemId)
        {
            return PermissionServiceHelper.GetPermissionOrg(ctx, bizObject, permissionItemId);
        }
    }
}
