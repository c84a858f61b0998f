// Stand-in for the platform maker's standard modules: the finance module's common functions, read
// from the host database: the default accounting system (T_ORG_ACCOUNTSYSTEM.FISDEFAULT), an
// organisation's accounting (main) organisation and its default accounting policy
// (T_ORG_ACCTSYSENTRY/T_ORG_ACCTSYSDETAIL), a subsystem's start and current period (system profile
// FCATEGORY = subsystem, keys IsEndInitial, CurrentYear, CurrentPeriod, per organisation, system and
// policy), the default purchase expense item (profile HS / DefaultPurchaseExpenseId) and exchange
// rates (T_BD_RATE); a business bill's vouchers (t_bas_Voucher: FSourceBillKey the bill's form, FSourceBillID
// its key, FVoucherID the business voucher, FGlVoucherID the general ledger voucher it went on to).
using System;
using System.Collections.Generic;
using IxbeNo.Core.FIN;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;

namespace IxbeNo.FIN.App.Core
{
    public static class CommonFunction
    {
        public static long GetDefaultAccountSystemID(Context ctx)
        {
            return DBUtils.ExecuteScalar<long>(ctx, "SELECT FACCTSYSTEMID FROM T_ORG_ACCOUNTSYSTEM WHERE FISDEFAULT = 1", 0L);
        }

        /// <summary>The accounting organisation the organisation belongs to in the default accounting
        /// system; 0 when none.</summary>
        public static long GetMainOrgIDBySubOrgID(Context ctx, long orgId)
        {
            string sql = @"SELECT E.FMAINORGID FROM T_ORG_ACCTSYSENTRY E
                INNER JOIN T_ORG_ACCTSYSDETAIL D ON D.FENTRYID = E.FENTRYID
                INNER JOIN T_ORG_ACCOUNTSYSTEM S ON S.FACCTSYSTEMID = E.FACCTSYSTEMID
                WHERE D.FSUBORGID = @OrgId ORDER BY S.FISDEFAULT DESC";
            return DBUtils.ExecuteScalar<long>(ctx, sql, 0L, new SqlParam("@OrgId", KDDbType.Int64, orgId));
        }

        public static long GetDefaultAccountPolicyID(Context ctx, long mainOrgId, long acctSystemId)
        {
            string sql = "SELECT FDEFACCTPOLICYID FROM T_ORG_ACCTSYSENTRY WHERE FMAINORGID = @OrgId AND FACCTSYSTEMID = @SystemId";
            return DBUtils.ExecuteScalar<long>(ctx, sql, 0L, new SqlParam("@OrgId", KDDbType.Int64, mainOrgId), new SqlParam("@SystemId", KDDbType.Int64, acctSystemId));
        }

        /// <summary>Whether the subsystem (e.g. "HS") has closed its initialisation for the
        /// organisation, accounting system and policy.</summary>
        public static bool IsSystemStarted(Context ctx, long acctSystemId, long orgId, long acctPolicyId, string subSystem)
        {
            return "1" == Profile(ctx, acctSystemId, orgId, acctPolicyId, subSystem, "IsEndInitial");
        }

        /// <summary>The subsystem's current year and period; (0, 0) when it has none.</summary>
        public static Tuple<int, int> GetSystemCurrYearPeriod(Context ctx, long acctSystemId, long orgId, long acctPolicyId, string subSystem)
        {
            return Tuple.Create(Convert.ToInt32(Profile(ctx, acctSystemId, orgId, acctPolicyId, subSystem, "CurrentYear") ?? "0"),
                Convert.ToInt32(Profile(ctx, acctSystemId, orgId, acctPolicyId, subSystem, "CurrentPeriod") ?? "0"));
        }

        public static long GetDefaultPurchaseExpenseID(Context ctx)
        {
            return Convert.ToInt64(Profile(ctx, 0, 0, 0, "HS", "DefaultPurchaseExpenseId") ?? "0");
        }

        /// <summary>The rate of the rate type converting one currency into another on the date; 1 for
        /// the same currency, 0 when no rate is set.</summary>
        public static decimal GetExchangeBusRate(Context ctx, long fromCurrencyId, long toCurrencyId, long rateTypeId, DateTime date)
        {
            if (fromCurrencyId == toCurrencyId) return 1m;
            string sql = @"SELECT FEXCHANGERATE FROM T_BD_RATE WHERE FCYFORID = @From AND FCYTOID = @To AND FRATETYPEID = @RateType
                AND FBEGDATE <= @Date AND FENDDATE >= @Date";
            return DBUtils.ExecuteScalar<decimal>(ctx, sql, 0m, new SqlParam("@From", KDDbType.Int64, fromCurrencyId), new SqlParam("@To", KDDbType.Int64, toCurrencyId),
                new SqlParam("@RateType", KDDbType.Int64, rateTypeId), new SqlParam("@Date", KDDbType.DateTime, date.Date));
        }

        /// <summary>A condition keeping materials whose property (the field of the alias) is kept in
        /// stock: not a feature, virtual or configured material (4, 5, 9).</summary>
        public static string GetMaterialPropertyFilter(string alias, string fieldName)
        {
            return string.Format(" {0}.{1} NOT IN ('4','5','9') ", alias, fieldName);
        }

        /// <summary>A new index name for a work table.</summary>
        public static string GetTempTableIndexName(string prefix)
        {
            return prefix + "IDX_" + Guid.NewGuid().ToString("N").Substring(0, 20).ToUpperInvariant();
        }

        /// <summary>The vouchers of the bills of the form; a bill whose voucher has not gone on to a
        /// general ledger voucher can be unaudited (its voucher is deleted along).</summary>
        public static List<BizBillVoucherInfor> GetBizBillVoucherInfor(Context ctx, string formId, List<long> billIds)
        {
            var result = new List<BizBillVoucherInfor>();
            string sql = "SELECT FSourceBillID, FSOURCEBILLNO, FVoucherID, FGlVoucherID FROM t_bas_Voucher WHERE FSourceBillKey = @FormId AND FSourceBillID = @BillId";
            foreach (long billId in billIds)
            {
                foreach (var row in DBUtils.ExecuteDynamicObject(ctx, sql, null, null, System.Data.CommandType.Text,
                    new SqlParam("@FormId", KDDbType.String, formId), new SqlParam("@BillId", KDDbType.Int64, billId)))
                {
                    long gl = row["FGlVoucherID"] == null || row["FGlVoucherID"] is DBNull ? 0 : Convert.ToInt64(row["FGlVoucherID"]);
                    result.Add(new BizBillVoucherInfor { BillPKID = billId, BillNo = Convert.ToString(row["FSOURCEBILLNO"]), VoucherID = Convert.ToInt64(row["FVoucherID"]), GlVoucherID = gl, CanUnAudit = gl == 0 });
                }
            }
            return result;
        }

        /// <summary>Deletes the business vouchers of the bills of the form.</summary>
        public static void DeleteBizBillBizVoucher(Context ctx, string formId, List<long> billIds)
        {
            foreach (long billId in billIds)
            {
                DBUtils.Execute(ctx, "DELETE FROM t_bas_Voucher WHERE FSourceBillKey = @FormId AND FSourceBillID = @BillId",
                    new[] { new SqlParam("@FormId", KDDbType.String, formId), new SqlParam("@BillId", KDDbType.Int64, billId) });
            }
        }

        private static string Profile(Context ctx, long acctSystemId, long orgId, long acctPolicyId, string category, string key)
        {
            string sql = @"SELECT FVALUE FROM T_BAS_SYSTEMPROFILE WHERE FCATEGORY = @Category AND FKEY = @Key
                AND FORGID = @OrgId AND FACCTSYSTEMID = @SystemId AND FACCTPOLICYID = @PolicyId";
            return DBUtils.ExecuteScalar<string>(ctx, sql, null, new SqlParam("@Category", KDDbType.String, category), new SqlParam("@Key", KDDbType.String, key),
                new SqlParam("@OrgId", KDDbType.Int64, orgId), new SqlParam("@SystemId", KDDbType.Int64, acctSystemId), new SqlParam("@PolicyId", KDDbType.Int64, acctPolicyId));
        }
    }
}
