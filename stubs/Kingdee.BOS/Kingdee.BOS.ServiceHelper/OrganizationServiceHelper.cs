// Stand-in for the host platform: organizations linked by a business relation (t_org_bizrelation of
// a relation type, its entries pairing an organization with a related one).
using System;
using System.Linq;
using Kingdee.BOS.App.Data;

namespace Kingdee.BOS.ServiceHelper
{
    public static class OrganizationServiceHelper
    {
        /// <summary>The organizations related to orgId by the relation type (the related side when
        /// isPositive, the other side otherwise).</summary>
        public static object[] GetOrgByBizRelationship(Context ctx, string orgId, string bizRelationTypeId, bool isPositive)
        {
            if (string.IsNullOrEmpty(orgId)) return new object[0];
            string sql = isPositive
                ? "SELECT TOBE.FRELATIONORGID AS FORGID FROM t_org_bizrelationEntry TOBE INNER JOIN t_org_bizrelation TOB ON TOB.FBIZRELATIONID = TOBE.FBIZRELATIONID WHERE TOB.FBRTYPEID = @type AND TOBE.FORGID = @org"
                : "SELECT TOBE.FORGID AS FORGID FROM t_org_bizrelationEntry TOBE INNER JOIN t_org_bizrelation TOB ON TOB.FBIZRELATIONID = TOBE.FBIZRELATIONID WHERE TOB.FBRTYPEID = @type AND TOBE.FRELATIONORGID = @org";
            return DBUtils.ExecuteDynamicObject(ctx, sql, null, null, System.Data.CommandType.Text,
                new SqlParam("@type", KDDbType.String, bizRelationTypeId), new SqlParam("@org", KDDbType.String, orgId))
                .Select(o => o["FORGID"]).ToArray();
        }

        /// <summary>The organizations related to orgId (the related side) by the relation type.</summary>
        public static object[] GetOrgByBizRelationship(Context ctx, long orgId, long bizRelationTypeId)
        {
            return GetOrgByBizRelationship(ctx, orgId.ToString(), bizRelationTypeId.ToString(), true);
        }

        /// <summary>The same by ids; the last flag (default relations only) is not told apart.</summary>
        public static object[] GetOrgByBizRelationship(Context ctx, long orgId, long bizRelationTypeId, bool isPositive, bool isDefault = false)
        {
            return GetOrgByBizRelationship(ctx, orgId.ToString(), bizRelationTypeId.ToString(), isPositive);
        }

        /// <summary>For each source base data object, its copy allocated to the destination organisation
        /// (same master id, that use organisation): FSOURCEID, FDESTID. Materials (BD_MATERIAL) only.</summary>
        public static Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection GetAllocatedDestInfo(Context ctx,
            System.Collections.Generic.List<Kingdee.BOS.BusinessEntity.Organizations.AllocateSourceInfo> infos, bool isAll)
        {
            var result = new Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection(null);
            foreach (var info in infos.Where(i => i.FormId == "BD_MATERIAL"))
            {
                foreach (var o in DBUtils.ExecuteDynamicObject(ctx,
                    "SELECT S.FMATERIALID AS FSOURCEID, D.FMATERIALID AS FDESTID FROM T_BD_MATERIAL S INNER JOIN T_BD_MATERIAL D ON D.FMASTERID = S.FMASTERID WHERE S.FMATERIALID = @src AND D.FUSEORGID = @org",
                    null, null, System.Data.CommandType.Text,
                    new SqlParam("@src", KDDbType.Int64, Convert.ToInt64(info.SourceId)), new SqlParam("@org", KDDbType.Int64, Convert.ToInt64(info.DestOrgId))))
                    result.Add(o);
            }
            return result;
        }

        /// <summary>The organisation row (T_ORG_ORGANIZATIONS) of the id; null when there is none.</summary>
        public static Kingdee.BOS.BusinessEntity.Organizations.Organization ReadOrgInfoByOrgId(Context ctx, long orgId)
        {
            var row = DBUtils.ExecuteDynamicObject(ctx, "SELECT * FROM T_ORG_ORGANIZATIONS WHERE FORGID = @org", null, null,
                System.Data.CommandType.Text, new SqlParam("@org", KDDbType.Int64, orgId)).FirstOrDefault();
            return row == null ? null : new Kingdee.BOS.BusinessEntity.Organizations.Organization(row);
        }
    }
}
