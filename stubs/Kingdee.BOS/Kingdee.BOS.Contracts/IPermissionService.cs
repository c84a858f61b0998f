// Stand-in for the host platform: the permission service, as ServiceFactory serves it.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Permission;

namespace Kingdee.BOS.Contracts
{
    public interface IPermissionService
    {
        PermissionAuthResult FuncPermissionAuth(Context ctx, BusinessObject bizObject, string permissionItemId);
        List<long> GetPermissionOrg(Context ctx, BusinessObject bizObject, string permissionItemId);
    }
}
