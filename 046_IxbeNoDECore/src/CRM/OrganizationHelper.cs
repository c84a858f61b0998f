/*
 * Keeps organization names keyed by organization id in one static dictionary behind a single
 * instance, filled from the organization name table for one locale. GetOrgName and GetAllOrgList
 * take the same lock and rebuild the whole dictionary through InitOrgList. GetOrgName rebuilds on
 * any id it cannot find, and GetAllOrgList rebuilds only when the dictionary is empty.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.Core.CRM
{
    /// <summary>
    /// CRM组织缓存工具类
    /// </summary>
    public class OrganizationHelper
    {
        private static readonly OrganizationHelper instance = new OrganizationHelper();

        private static Dictionary<long, string> orgList = new Dictionary<long, string>();

        private static object lockobj = new object();

        private OrganizationHelper()
        { 
        }

        /// <summary>
        /// 获取单实例
        /// </summary>
        public static OrganizationHelper Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 初始化组织列表信息
        /// </summary>
        /// <param name="ctx"></param>
        private void InitOrgList(Context ctx)
        {
            try
            {
                // Cleared before reloading so the rebuilt rows replace the old ones, since Add
                // throws on a key that is already present.
                orgList.Clear();
                string sql = string.Format("select FORGID, FNAME from T_ORG_ORGANIZATIONS_L where FLOCALEID=2052");
                DynamicObjectCollection queryVal = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, new SqlParam[0]);
                foreach (DynamicObject row in queryVal)
                {
                    orgList.Add(Convert.ToInt64(row["FORGID"]), Convert.ToString(row["FNAME"]));
                }
            }
            catch (Exception ex)
            {
                // A failed query or a duplicate id is only logged. The dictionary is then left
                // empty or partly filled, so lookups report those names as empty strings.
                Logger.Error("CY_OrganizationHelper", "InitOrgList", ex);
            }
        }

        /// <summary>
        /// 根据id获取名称
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public string GetOrgName(Context ctx, long orgId)
        {
            if (orgId <= 0)
            {
                return string.Empty;
            }

            lock (lockobj)
            {
                // An unknown id reloads the full table, so an id that does not exist hits the
                // database again on every call.
                if (!orgList.ContainsKey(orgId))
                {
                    InitOrgList(ctx);
                }

                if (!orgList.ContainsKey(orgId))
                {
                    return string.Empty;
                }

                return orgList[orgId];
            }
        }

        /// <summary>
        /// 获取所有组织
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public Dictionary<long, string> GetAllOrgList(Context ctx)
        {            
            lock (lockobj)
            {
                if(orgList.Count <= 0)
                {
                    InitOrgList(ctx);
                }
            }
            return orgList;
        }
    }
}
