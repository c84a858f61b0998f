/*
 * Returns one user's effective function permissions within one organization, for mobile clients.
 * ExecuteService deserializes a PermissionArg and calls getPermissions. That method runs one query
 * joining grants, grant entries, enabled permission items, user-role and user-organization
 * relations, and business object types; getSqlWhere supplies its filter clause and parameters.
 * ConvertSqlResultToPermission copies each grouped row into a JSON object, and the array is
 * returned as a success response.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.WebApi.ServicesStub;
using IxbeNo.DE.App.Core.Mobile;
using System;
using System.Collections.Generic;
using System.Data;


namespace IxbeNo.DE.SCM.App.Core
{
    public class PermissionService
    {
        /// <summary>
        /// 查询授权
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public JSONObject ExecuteService(string parameter, Context ctx)
        {
            //反序列化
            PermissionArg arg = KDObjectConverter.DeserializeObject<PermissionArg>(parameter);
            DynamicObjectCollection permissions = getPermissions(ctx,arg);
            JSONArray result = new JSONArray();
            foreach (DynamicObject item in permissions)
            {
                result.Add(ConvertSqlResultToPermission(item));
            }
            //成功返回
            return MobileCommonService.WrapSuccess(result);
        }

        /// <summary>
        /// 按对象类型、权限项查询用户组织的权限状态
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="arg"></param>
        /// <returns></returns>
        public DynamicObjectCollection getPermissions(Context ctx, PermissionArg arg)
        {
            /// <summary>
            /// 筛选，按web端记录操作权限考虑，
            /// 角色管理员授权，把所有组织权限项都取统一为管理员设置的数据
            /// 用户具体分配组织，以用户及用户复制后的组织关系为准，
            /// 用户组织单元: 树根的内容 + 从角色管理员中授权的子组织
            /// </summary>
            /// <remarks>
            /// 参考权限信息表  V_SEC_USERORG_PERMISSION，此视图有性能问题，
            /// </remarks>
            List<SqlParam> paras = new List<SqlParam>();
            // The inner select lists every grant entry reachable from the user through roles in
            // the organization. The outer GROUP BY merges these to one row per object type and
            // permission item, keeping MIN(FPermissionStatus), so when several roles disagree the
            // smallest status wins. For example, statuses 1 and 0 give 0. Results are ordered by
            // object type.
            string strSql = $@"
select FObjectTypeId, FPermissionItemId, FPermissionItemName, MIN(FPermissionStatus) FRealPermissionStatus from (
select
ot.FID FObjectTypeId
,pitem.FITEMID FPermissionItemId
,pil.FNAME FPermissionItemName
,fpe.FPERMISSIONSTATUS FPermissionStatus
from t_sec_FuncPermission fp --授权
inner join t_sec_funcPermissionEntry fpe on fp.FItemID= fpe.FItemID --授权明细
inner join T_SEC_PERMISSIONITEM pitem on fpe.FPermissionItemID=pitem.FItemID and pitem.FFORBIDSTATUS = 'A' --权限项
inner join T_SEC_PERMISSIONITEM_l pil  on pitem.FItemID=pil.FItemID and pil.FLOCALEID=2052 --权限项多语言
inner join t_sec_userrolemap urm on urm.FROLEID=fp.FRoleID --用户角色关系
inner join T_SEC_USERORG uo on uo.FENTITYID=urm.FENTITYID --用户组织关系
inner join t_sec_User u on uo.FUserID=u.FUserID --用户
inner join t_org_organizations o on o.FOrgID=uo.FOrgID --组织
inner join t_meta_objectType ot on fp.FObjectTypeID=ot.FID and fdevtype!=2 --业务对象
{getSqlWhere(arg, paras)}
) t1
group by FObjectTypeId, FPermissionItemId, FPermissionItemName
order by FObjectTypeId
";
            DynamicObjectCollection permissions = DBUtils.ExecuteDynamicObject(ctx, strSql, null, null, CommandType.Text, paras.ToArray());
            return permissions;
        }

        /// <summary>
        /// 根据筛选条件构建sql语句
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private string getSqlWhere(PermissionArg arg, List<SqlParam> paras)
        {
            // UserId and OrgId are always applied as integers written into the text. A value of 0
            // is not skipped; it filters on id 0.
            string where = "where 1=1";
            where += $" and u.FUSERID = {arg.UserId}";
            where += $" and o.FORGID = {arg.OrgId}";
            // Optional filter. Each object type id gets a parameter named from the list's current
            // count (@ObjectTypeId0, @ObjectTypeId1, and so on), and a null entry is sent as an
            // empty string. A null or empty array adds no condition.
            if (arg.ObjectTypeIds != null && arg.ObjectTypeIds.Length > 0)
            {
                List<string> objectTypeIds = new List<string>();
                foreach (string objectTypeId in arg.ObjectTypeIds)
                {
                    string name = "@ObjectTypeId" + objectTypeIds.Count;
                    objectTypeIds.Add(name);
                    paras.Add(new SqlParam(name, KDDbType.String, objectTypeId ?? ""));
                }
                where += $" and ot.FID in ({string.Join(",", objectTypeIds)})";
            }
            // Same pattern as the object types above, using @PermissionItemId parameters matched
            // against pitem.FITEMID.
            if (arg.PermissionItemIds != null && arg.PermissionItemIds.Length > 0)
            {
                List<string> permissionIds = new List<string>();
                foreach (string permissionId in arg.PermissionItemIds)
                {
                    string name = "@PermissionItemId" + permissionIds.Count;
                    permissionIds.Add(name);
                    paras.Add(new SqlParam(name, KDDbType.String, permissionId ?? ""));
                }
                where += $" and pitem.FITEMID in ({string.Join(",", permissionIds)})";
            }
            return where;
        }
        /// <summary>
        /// 将SQL结果转换为Mobile的Permission对象
        /// </summary>
        /// <param name="permission"></param>
        /// <returns></returns>
        private JSONObject ConvertSqlResultToPermission(DynamicObject permission)
        {
            JSONObject result = new JSONObject();
            result.Put("FObjectTypeId", permission["FObjectTypeId"]);
            result.Put("FPermissionItemId", permission["FPermissionItemId"]);
            result.Put("FPermissionItemName", permission["FPermissionItemName"]);
            // FRealPermissionStatus is the MIN aggregate from the outer query, not a stored
            // column.
            result.Put("FRealPermissionStatus", permission["frealpermissionstatus"]);
            return result;
        }
    }
    /// <summary>
    /// Query arguments: UserId and OrgId always filter, and the two arrays optionally narrow the
    /// result to given object types and permission items.
    /// </summary>
    public class PermissionArg
    {
        /// <summary>
        /// 分页大小
        /// </summary>
        public int Limit { get; set; }
        /// <summary>
        /// 分页起始行
        /// </summary>
        public int StartRow { get; set; }
        /// <summary>
        /// 用户id
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// 组织id
        /// </summary>
        public int OrgId { get; set; }
        /// <summary>
        /// 业务对象
        /// </summary>
        public string[] ObjectTypeIds { get; set; }
        /// <summary>
        /// 权限项
        /// </summary>
        public string[] PermissionItemIds { get; set; }
    }
}
