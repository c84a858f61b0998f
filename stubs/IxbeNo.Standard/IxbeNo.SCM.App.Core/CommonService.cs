// Stand-in for the platform maker's standard modules: the supply chain's SQL helpers: the joins of a
// report's rows to base data kept per using organisation (master id and using organisation of the
// row's organisation) and to the views of multi-kind base data (kind and id); the stock
// organisations' last stock closing dates (T_STK_CLOSEPROFILE, category STK) and dropping a work table.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;

namespace IxbeNo.SCM.App.Core
{
    public static class CommonService
    {
        /// <summary>JOIN table alias ON alias.FMASTERID = main.field AND alias.FUSEORGID = main.orgField.</summary>
        public static string GetItemJoinSql(Context ctx, string mainAlias, string tableName, string alias, string formId, string fieldName, string orgFieldName, string joinType = "INNER")
        {
            return string.Format(" {0} JOIN {1} {2} ON {2}.FMASTERID = {3}.{4} AND {2}.FUSEORGID = {3}.{5} ", joinType, tableName, alias, mainAlias, fieldName, orgFieldName);
        }

        /// <summary>JOIN view alias ON alias.FFORMID = main.typeField AND alias.FITEMID = main.idField,
        /// and, when isUseOrg, the view row's using organisation is the row's organisation.</summary>
        public static string GetMultiItemJoinSql(Context ctx, string mainAlias, string viewName, string alias, string typeFieldName, string idFieldName, string orgFieldName, string joinType, bool isUseOrg)
        {
            string sql = string.Format(" {0} JOIN {1} {2} ON {2}.FFORMID = {3}.{4} AND {2}.FITEMID = {3}.{5}", joinType, viewName, alias, mainAlias, typeFieldName, idFieldName);
            if (isUseOrg) sql += string.Format(" AND {0}.FUSEORGID = {1}.{2}", alias, mainAlias, orgFieldName);
            return sql + " ";
        }

        /// <summary>The joins' organisation filters for shared base data: base data here is kept per using
        /// organisation, so the filters stay as they are.</summary>
        public static void GetBaseDataShareString(Context ctx, ref string stockOrgFilter, ref string keeperFilter, ref string ownerFilter)
        {
        }

        public static Dictionary<long, DateTime> GetStkCloseDate(Context ctx, List<long> orgIds)
        {
            var result = new Dictionary<long, DateTime>();
            if (orgIds == null || orgIds.Count == 0) return result;
            var ps = orgIds.Select((id, i) => new SqlParam("@Org" + i, KDDbType.Int64, id)).ToArray();
            string sql = string.Format("SELECT FORGID, MAX(FCLOSEDATE) AS FCLOSEDATE FROM T_STK_CLOSEPROFILE WHERE FCATEGORY = 'STK' AND FORGID IN ({0}) GROUP BY FORGID",
                string.Join(",", ps.Select(p => p.Name)));
            foreach (var row in DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, ps))
            {
                result[Convert.ToInt64(row["FORGID"])] = Convert.ToDateTime(row["FCLOSEDATE"]);
            }
            return result;
        }

        public static void DropTmpTable(Context ctx, string tableName)
        {
            DBUtils.DropSessionTemplateTable(ctx, tableName);
        }
    }
}
