/*
 * Reads user-to-store mapping data: the mapping record ids, the organisations linked to a user,
 * and whether the active mapping is flagged as a store.
 */
using Kingdee.BOS.Orm.DataEntity;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.Mobile.Core
{
	/// <summary>
	/// 用户门店映射接口实现
	/// </summary>
    public class UserDeptMapService : IxbeNo.DE.Mobile.Contracts.IUserDeptMapService
    {
        /// <summary>
        /// 获取用户门店映射表
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetUserDeptMap(Context ctx)
        {
            // Returns every mapping row's FID without the status filters that IsDeptShop applies.
            string sql = "select FID from T_MOB_UserDeptMap";
            return DBUtils.ExecuteDynamicObject(ctx, sql);
        }

        /// <summary>
        /// 获取用户组织
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetUserOrgs(Context ctx, long userId)
        {
            // The numeric userId is formatted straight into the SQL. A user with no linked
            // organisations gives an empty collection.
            string orgSql = string.Format(@"select FOrgId from T_SEC_USERORG where FUSERID = {0}", userId);
            return DBUtils.ExecuteDynamicObject(ctx, orgSql);
        }

        /// <summary>
        /// 是否门店
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public bool IsDeptShop(Context ctx)
        {
            string sql =
                string.Format(
                    "select FIsDeptShop from T_MOB_UserDeptMap where FDOCUMENTSTATUS = 'C' and FFORBIDSTATUS = 'A'");
            var data = DBUtils.ExecuteDynamicObject(ctx, sql);
            // Only the first row with document status 'C' and forbid status 'A' decides. No such
            // row, or a flag other than "1", gives false. The query has no ORDER BY, so which row
            // comes first is not fixed.
            if (data.Count > 0 && data[0]["FIsDeptShop"].ToString() == "1")
            {
                return true;
            }
            return false;
        }
    }
}
