// Stand-in for the platform maker's standard modules: the supply chain's common service helper.
// It answers from the host database: an organization's default currency and exchange rate type from
// the accounting book of its default accounting system, and whether the organization has closed its
// stock initialisation (system profile STK / IsInvEndInitial) and its last stock closing date, and the operator (T_BD_OPERATORENTRY) a user
// is for an organization.
using System;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;

namespace IxbeNo.SCM.ServiceHelper
{
    public static class CommonServiceHelper
    {
        /// <summary>A system profile value of the organisation (T_BAS_SYSTEMPROFILE), else the default.</summary>
        public static object GetSystemProfile(Context ctx, long orgId, string category, string key, object defaultValue)
        {
            return new IxbeNo.SCM.Contracts.SystemProfileService().GetSystemProfile(ctx, orgId, category, key, defaultValue);
        }

        /// <summary>FCyForID (currency) and FRateType (exchange rate type) of the organization, or
        /// null when it belongs to no default accounting system.</summary>
        public static JSONObject GetDefCurrencyAndExchangeTypeByBizOrgID(Context ctx, long orgId)
        {
            string sql = @"SELECT TBA.FCURRENCYID, TBA.FEXCHANGERATETYPE FROM T_BD_ACCOUNTBOOK TBA
                INNER JOIN T_ORG_ACCOUNTSYSTEM TOA ON TOA.FACCTSYSTEMID = TBA.FACCTSYSTEMID
                INNER JOIN T_ORG_ACCTSYSENTRY TOAE ON TOAE.FACCTSYSTEMID = TBA.FACCTSYSTEMID
                INNER JOIN T_ORG_ACCTSYSDETAIL TOAD ON TOAD.FENTRYID = TOAE.FENTRYID
                WHERE TOA.FISDEFAULT = 1 AND TOAD.FSUBORGID = @orgId";
            using (IDataReader reader = DBUtils.ExecuteReader(ctx, sql, new SqlParam("@orgId", KDDbType.Int64, orgId)))
            {
                if (!reader.Read()) return null;
                var result = new JSONObject();
                result["FCyForID"] = reader["FCURRENCYID"];
                result["FRateType"] = reader["FEXCHANGERATETYPE"];
                return result;
            }
        }

        public static bool CheckForStockStartDate(Context ctx, long orgId)
        {
            string sql = "SELECT COUNT(1) FROM T_BAS_SYSTEMPROFILE WHERE FCATEGORY = 'STK' AND FKEY = 'IsInvEndInitial' AND FORGID = @orgId AND FVALUE = '1'";
            return DBUtils.ExecuteScalar<long>(ctx, sql, 0L, new SqlParam("@orgId", KDDbType.Int64, orgId)) > 0;
        }

        /// <summary>Whether the stock organisation has closed its stock initialisation (as CheckForStockStartDate).</summary>
        public static bool HaveStockInitCloseRecord(Context ctx, long orgId)
        {
            return CheckForStockStartDate(ctx, orgId);
        }

        /// <summary>The stock organisation's last stock closing date (T_STK_CLOSEPROFILE, category STK): one
        /// row FORGID, FCLOSEDATE, none when it never closed.</summary>
        public static DataTable GetStockOrgAcctLastCloseDate(Context ctx, string orgId)
        {
            string sql = "SELECT FORGID, MAX(FCLOSEDATE) AS FCLOSEDATE FROM T_STK_CLOSEPROFILE WHERE FCATEGORY = 'STK' AND FORGID = @orgId GROUP BY FORGID";
            return DBUtils.ExecuteDataSet(ctx, sql, new SqlParam("@orgId", KDDbType.Int64, Convert.ToInt64(orgId))).Tables[0];
        }

        /// <summary>The operator of the type (WHY: stock keeper...) in use at the organization whose staff
        /// is the user's linked person (T_SEC_USER.FLINKOBJECT), 0 when there is none.</summary>
        public static long GetUserOperatorId(Context ctx, long userId, long orgId, string operatorType)
        {
            string sql = @"SELECT A.FENTRYID FROM T_BD_OPERATORENTRY A INNER JOIN T_BD_STAFF S ON S.FSTAFFID = A.FSTAFFID
                INNER JOIN T_SEC_USER U ON U.FLINKOBJECT = S.FPERSONID
                WHERE U.FUSERID = @user AND A.FBIZORGID = @org AND A.FOPERATORTYPE = @type AND A.FISUSE = '1'";
            return DBUtils.ExecuteScalar<long>(ctx, sql, 0L, new SqlParam("@user", KDDbType.Int64, userId),
                new SqlParam("@org", KDDbType.Int64, orgId), new SqlParam("@type", KDDbType.String, operatorType));
        }
    }
}
