// Stand-in for the platform maker's standard modules: the finance module's common service helper:
// an organization's default currency and exchange rate type, as the supply chain's helper reads them;
// over the finance common functions (IxbeNo.FIN.App.Core.CommonFunction) and the host database's
// system profile (T_BAS_SYSTEMPROFILE: FCATEGORY = subsystem, FKEY, FVALUE per organisation,
// accounting system and policy): a subsystem's ended initialisation (IsEndInitial = 1), its start
// (StartYear, StartPeriod) and current (CurrentYear, CurrentPeriod) year and period. A year has the
// periods 1 to 12.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IxbeNo.FIN.App.Core;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.FIN.ServiceHelper
{
    public static class CommonServiceHelper
    {
        /// <summary>FCyForID and FRateType of the organization, or null (acctType is not told apart).</summary>
        public static JSONObject GetDefCurrencyAndExchangeTypeByBizOrgID(Context ctx, long orgId, int acctType)
        {
            return IxbeNo.SCM.ServiceHelper.CommonServiceHelper.GetDefCurrencyAndExchangeTypeByBizOrgID(ctx, orgId);
        }

        public static long GetDefaultAccountSystemID(Context ctx)
        {
            return CommonFunction.GetDefaultAccountSystemID(ctx);
        }

        public static long GetMainOrgIDBySubOrgID(Context ctx, long orgId)
        {
            return CommonFunction.GetMainOrgIDBySubOrgID(ctx, orgId);
        }

        public static long GetDefaultAccountPolicyID(Context ctx, long mainOrgId, long acctSystemId)
        {
            return CommonFunction.GetDefaultAccountPolicyID(ctx, mainOrgId, acctSystemId);
        }

        /// <summary>The cost accounting dimensions (T_HS_CALDIMENSIONS: FDIMENSIONID, FACCTSYSTEMID,
        /// FFINORGID, FACCTPOLICYID).</summary>
        public static DynamicObjectCollection GetCalDimensionsData(Context ctx)
        {
            return DBUtils.ExecuteDynamicObject(ctx, "SELECT FDIMENSIONID, FACCTSYSTEMID, FFINORGID, FACCTPOLICYID FROM T_HS_CALDIMENSIONS");
        }

        /// <summary>The policies (FAcctPolicyID) whose subsystem initialisation has ended for the
        /// accounting system and any of the organisations (ids separated by ',').</summary>
        public static DynamicObjectCollection GetEndInitedPolicy(Context ctx, long acctSystemId, string acctOrgIds, string subSystem)
        {
            long[] orgs = acctOrgIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToArray();
            var ps = orgs.Select((id, i) => new SqlParam("@Org" + i, KDDbType.Int64, id)).ToList();
            ps.Add(new SqlParam("@SystemId", KDDbType.Int64, acctSystemId));
            ps.Add(new SqlParam("@Category", KDDbType.String, subSystem));
            string sql = string.Format(@"SELECT DISTINCT FACCTPOLICYID AS FAcctPolicyID FROM T_BAS_SYSTEMPROFILE
                WHERE FCATEGORY = @Category AND FKEY = 'IsEndInitial' AND FVALUE = '1' AND FACCTSYSTEMID = @SystemId AND FORGID IN ({0})",
                orgs.Length == 0 ? "NULL" : string.Join(",", ps.Take(orgs.Length).Select(p => p.Name)));
            return DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, ps.ToArray());
        }

        /// <summary>The years from the subsystem's start year to its current one.</summary>
        public static List<string> GetAcctYear(Context ctx, long acctSystemId, long orgId, long acctPolicyId, bool onlyStarted, string subSystem)
        {
            int start = Profile(ctx, acctSystemId, orgId, acctPolicyId, subSystem, "StartYear");
            int current = Math.Max(start, Profile(ctx, acctSystemId, orgId, acctPolicyId, subSystem, "CurrentYear"));
            if (start == 0) return new List<string>();
            return Enumerable.Range(start, current - start + 1).Select(y => y.ToString()).ToList();
        }

        /// <summary>The periods of the year from the start period (in the start year) up to the current
        /// one (in the current year; all twelve with onlyStarted false).</summary>
        public static List<string> GetAccountPeriod(Context ctx, long acctSystemId, long orgId, long acctPolicyId, int year, bool onlyStarted, string subSystem)
        {
            int first = 1, last = 12;
            if (year == Profile(ctx, acctSystemId, orgId, acctPolicyId, subSystem, "StartYear")) first = Profile(ctx, acctSystemId, orgId, acctPolicyId, subSystem, "StartPeriod");
            if (onlyStarted && year == Profile(ctx, acctSystemId, orgId, acctPolicyId, subSystem, "CurrentYear")) last = Profile(ctx, acctSystemId, orgId, acctPolicyId, subSystem, "CurrentPeriod");
            return first < 1 || last < first ? new List<string>() : Enumerable.Range(first, last - first + 1).Select(p => p.ToString()).ToList();
        }

        /// <summary>Whether the subsystem is enabled for the dimension (it has a start year).</summary>
        public static bool IsSystemEnabled(Context ctx, long acctSystemId, long orgId, long acctPolicyId, string subSystem)
        {
            return Profile(ctx, acctSystemId, orgId, acctPolicyId, subSystem, "StartYear") > 0;
        }

        /// <summary>Whether the subsystem's initialisation has ended for the dimension.</summary>
        public static bool IsEndInit(Context ctx, long orgId, long acctSystemId, long acctPolicyId, string subSystem)
        {
            return CommonFunction.IsSystemStarted(ctx, acctSystemId, orgId, acctPolicyId, subSystem);
        }

        /// <summary>The subsystem's current year and period (CurYear, CurPeriod); null when it has none.</summary>
        public static JSONObject GetSystemCurYearPeriod(Context ctx, long acctSystemId, long orgId, long acctPolicyId, string subSystem)
        {
            Tuple<int, int> current = CommonFunction.GetSystemCurrYearPeriod(ctx, acctSystemId, orgId, acctPolicyId, subSystem);
            if (current.Item1 == 0) return null;
            var result = new JSONObject();
            result["CurYear"] = current.Item1;
            result["CurPeriod"] = current.Item2;
            return result;
        }

        /// <summary>Whether the accounting system is the main (default) one.</summary>
        public static bool IsMainAcctSystem(Context ctx, long acctSystemId)
        {
            return acctSystemId != 0 && CommonFunction.GetDefaultAccountSystemID(ctx) == acctSystemId;
        }

        /// <summary>The subsystem's profile rows (FKEY, FVALUE) for the dimension.</summary>
        public static DynamicObjectCollection GetSystemEnableInfo(Context ctx, long acctSystemId, long orgId, long acctPolicyId, string subSystem)
        {
            return DBUtils.ExecuteDynamicObject(ctx, @"SELECT FKEY, FVALUE FROM T_BAS_SYSTEMPROFILE WHERE FCATEGORY = @Category
                AND FORGID = @OrgId AND FACCTSYSTEMID = @SystemId AND FACCTPOLICYID = @PolicyId", null, null, CommandType.Text,
                new SqlParam("@Category", KDDbType.String, subSystem), new SqlParam("@OrgId", KDDbType.Int64, orgId),
                new SqlParam("@SystemId", KDDbType.Int64, acctSystemId), new SqlParam("@PolicyId", KDDbType.Int64, acctPolicyId));
        }

        /// <summary>The organisations where the user holds the form's permission item.</summary>
        public static List<long> GetPermissionOrgIdList(Context ctx, string formId, string permissionItemId)
        {
            return Kingdee.BOS.ServiceHelper.PermissionServiceHelper.GetPermissionOrg(ctx, new Kingdee.BOS.Core.Permission.BusinessObject { Id = formId }, permissionItemId);
        }

        internal static int Profile(Context ctx, long acctSystemId, long orgId, long acctPolicyId, string category, string key)
        {
            string sql = @"SELECT FVALUE FROM T_BAS_SYSTEMPROFILE WHERE FCATEGORY = @Category AND FKEY = @Key
                AND FORGID = @OrgId AND FACCTSYSTEMID = @SystemId AND FACCTPOLICYID = @PolicyId";
            string value = DBUtils.ExecuteScalar<string>(ctx, sql, null, new SqlParam("@Category", KDDbType.String, category), new SqlParam("@Key", KDDbType.String, key),
                new SqlParam("@OrgId", KDDbType.Int64, orgId), new SqlParam("@SystemId", KDDbType.Int64, acctSystemId), new SqlParam("@PolicyId", KDDbType.Int64, acctPolicyId));
            return Convert.ToInt32(value ?? "0");
        }
    }
}
