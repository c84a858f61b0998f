/*
 * Reads organization-level system parameters and finds which stock organizations, given directly
 * or through the organization column of bill rows, have an initialization flag set to '1'.
 * GetSystemProfile is static and deserializes a stored parameter record through form metadata to
 * pick out one value. The other four methods each build one SQL text, bind a single @LocaleID
 * parameter from the user's locale and map each result row to a BillOrgInfo. The methods share no
 * state and need no particular call order: two check the 'STK' key IsInvEndInitial and two check
 * the 'HS' key IsEndInitial through the accounting-system tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Serialization;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM.STK;
using IxbeNo.DE.Core;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
    /// Holds no fields, so the instance methods depend only on their arguments and the database.
    /// </summary>
    public class CommonService
    {
        /// <summary>
        /// Returns defvalue when the organization has no parameter row for this category or when
        /// key is null or empty; otherwise returns the key property of the deserialized record.
        /// category is used both as the parameter object id in the query and as the form id whose
        /// metadata is loaded.
        /// </summary>
        public static object GetSystemProfile(Context ctx, long orgId, string category, string key, object defvalue)
        {
            String sql = String.Format("select fparameters from {0} where forgid=@orgId and fparameterobjid=@objId",
                "T_BAS_SYSPARAMETER");
            List<SqlParam> pars = new List<SqlParam>()
            {
                new SqlParam("@orgId", DbType.Int64, orgId),
                new SqlParam("@objId", DbType.String, category)
            };
            // ExecuteScalar yields the first column of the first row, or null when no row matches.
            object obj = DBUtils.ExecuteScalar<object>(ctx, sql, null, pars.ToArray());
            if (obj == null)
            {
                return defvalue;
            }
            IMetaDataService servie = ServiceHelper.GetService<IMetaDataService>();
            // The metadata's BusinessInfo is what lets the binder map the stored fields onto
            // DynamicObject properties.
            FormMetadata metaData = (FormMetadata)servie.Load(ctx, category, true);

            BusinessInfo businessInfo = metaData.BusinessInfo;
            DcxmlBinder binder = new DynamicObjectDcxmlBinder(businessInfo);
            DcxmlSerializer serializer = new DcxmlSerializer(binder);
            // The binder reads values with a fixed culture (LCID 2052), not the user's locale, so
            // the stored text is parsed the same way for every caller.
            var locale = new CultureInfo(2052);
            binder.Culture = locale;
            DynamicObject extendedData = (DynamicObject)serializer.DeserializeFromString(obj.ToString(), null);
            // The record is deserialized before key is checked, so an empty key still pays for the
            // metadata load and parsing.
            if (!string.IsNullOrEmpty(key))
            {
                return extendedData[key];
            }
            return defvalue;
        }
        /// <summary>
        /// Returns one entry for each given organization whose 'STK' profile row, with account book
        /// 0, has IsInvEndInitial set to '1'. Organizations without that flag are simply missing
        /// from the result. For example, ids {100, 200} where only 200 has the flag give a single
        /// entry with OrgId 200 and BillId 0.
        /// </summary>
        public IEnumerable<BillOrgInfo> GetStockOrgInitClosed(Context ctx, IEnumerable<long> stockOrgIds)
        {
            var para = new List<BillOrgInfo>();
            // A null or empty sequence returns an empty list without querying. Count() enumerates
            // the sequence once more before string.Join does.
            if (stockOrgIds == null || stockOrgIds.Count() < 1)
                return para;

            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("SELECT T1.FNUMBER,T2.FNAME,T1.FORGID AS FSTOCKORGID FROM T_ORG_ORGANIZATIONS T1 ");
            // The locale value comes from the @LocaleID parameter bound below. The LEFT JOIN keeps
            // organizations that have no name in that locale, and their name becomes "".
            strSql.AppendFormat(
                "  LEFT JOIN T_ORG_ORGANIZATIONS_L T2 ON T1.FORGID = T2.FORGID  AND T2.FLOCALEID = @LocaleID ",
                ctx.UserLocale.LCID);
            // The ids are written into the SQL as a literal list, so {100, 200} becomes "IN
            // (100,200)".
            strSql.AppendFormat(" WHERE T1.FORGID IN ({0})  \n", string.Join(",", stockOrgIds));
            strSql.AppendLine(" AND EXISTS (SELECT 1 FROM T_BAS_SYSTEMPROFILE  ");
            strSql.AppendLine(
                "       WHERE FCATEGORY = 'STK' AND FACCOUNTBOOKID = 0 AND FORGID = T1.FORGID AND FKEY = 'IsInvEndInitial' AND FVALUE = '1') ");

            SqlParam sqlParam = new SqlParam("@LocaleID", DbType.Int32, ctx.UserLocale.LCID);

            using (IDataReader reader = DBUtils.ExecuteReader(ctx, strSql.ToString(), sqlParam))
            {
                while (reader.Read())
                {
                    var org = new BillOrgInfo()
                    {
                        BillId = 0,
                        BillType = "",
                        BillEntryId = 0,
                        OrgId = Convert.ToInt64(reader["FSTOCKORGID"]),
                        OrgNumber = reader["FNUMBER"] is DBNull ? "" : reader["FNUMBER"].ToString(),
                        OrgCurCultureName = reader["FNAME"] is DBNull ? "" : reader["FNAME"].ToString()
                    };
                    para.Add(org);
                }
                reader.Close();
            }
            return para;
        }
        /// <summary>
        /// Starts from the bill table named in para and links each bill to an organization through
        /// para.OrgFieldName. Only bills whose organization carries the 'STK' IsInvEndInitial flag
        /// are returned. Each entry carries BillId, the organization number and the name; OrgId
        /// keeps its default value.
        /// </summary>
        public IEnumerable<BillOrgInfo> GetBillStockOrgInitClosed(Context ctx, BillOrgReadArgs para)
        {
            var sourceOrgInfos = new List<BillOrgInfo>();
            if (para == null)
                return sourceOrgInfos;

            // An empty IdList joins to "", which returns the empty list before any SQL is built.
            string filterBillIds = string.Join(",", para.IdList);
            if (string.IsNullOrWhiteSpace(filterBillIds))
                return sourceOrgInfos;

            string tableName = para.TableName;
            string idColumn = para.IdFieldName;
            string orgColumn = para.OrgFieldName;
            string filterStr = para.Filter;

            StringBuilder strSql = new StringBuilder();
            strSql.AppendFormat("SELECT T1.FNUMBER,T2.FNAME,T3.{0} AS FBILLID FROM T_ORG_ORGANIZATIONS T1 \n", idColumn);
            strSql.AppendFormat(
                "  LEFT JOIN T_ORG_ORGANIZATIONS_L T2 ON T1.FORGID = T2.FORGID  AND T2.FLOCALEID = @LocaleID ",
                ctx.UserLocale.LCID);
            // The RIGHT JOIN starts from the bill rows, but the EXISTS test on T1.FORGID below
            // removes any bill whose organization is unmatched or lacks the flag.
            strSql.AppendFormat(" RIGHT JOIN {0} T3 ON T1.FORGID = T3.{1} ", tableName, orgColumn);
            strSql.AppendFormat(" WHERE T3.{0} IN ({1})  \n", idColumn, filterBillIds);
            // An empty filter appends nothing. A non-empty filter is wrapped in parentheses so
            // that an OR inside it stays within this one AND condition.
            strSql.AppendFormat(string.IsNullOrWhiteSpace(filterStr) ? "" : " AND ({0}) ", filterStr);
            strSql.AppendLine(" AND EXISTS (SELECT 1 FROM T_BAS_SYSTEMPROFILE  ");
            strSql.AppendLine(
                "       WHERE FCATEGORY = 'STK' AND FACCOUNTBOOKID = 0 AND FORGID = T1.FORGID AND FKEY = 'IsInvEndInitial' AND FVALUE = '1') ");

            SqlParam sqlParam = new SqlParam("@LocaleID", DbType.Int32, ctx.UserLocale.LCID);

            using (IDataReader reader = DBUtils.ExecuteReader(ctx, strSql.ToString(), sqlParam))
            {
                while (reader.Read())
                {
                    var org = new BillOrgInfo()
                    {
                        BillId = Convert.ToInt64(reader["FBILLID"]),
                        BillType = "",
                        BillEntryId = 0,
                        OrgNumber = reader["FNUMBER"] is DBNull ? "" : reader["FNUMBER"].ToString(),
                        OrgCurCultureName = reader["FNAME"] is DBNull ? "" : reader["FNAME"].ToString()
                    };
                    sourceOrgInfos.Add(org);
                }
                reader.Close();
            }
            return sourceOrgInfos;
        }
        /// <summary>
        /// A stock organization qualifies when it appears as a sub-organization (FSUBORGID) of an
        /// accounting-system entry with FACOUNTTYPE 1. That entry's main organization must also
        /// have the 'HS' IsEndInitial flag set to '1' for an account book of the same system with
        /// FBOOKTYPE 1. OrgId is the stock organization, but the number and name come from the main
        /// organization joined as T6. A stock organization can be returned several times when
        /// several entries or books match.
        /// </summary>
        public IEnumerable<BillOrgInfo> GetStockOrgHSClosed(Context ctx, IEnumerable<long> stockOrgIds)
        {
            var orgs = new List<BillOrgInfo>();
            if (stockOrgIds == null || stockOrgIds.Count() < 1)
                return orgs;
            SqlParam sqlParam = new SqlParam("@LocaleID", DbType.Int32, ctx.UserLocale.LCID);
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(
                "SELECT T3.FSUBORGID AS FSTOCKORGID, T6.FNUMBER, T7.FNAME \n ");
            strSql.AppendLine(
                "FROM T_ORG_ACCOUNTSYSTEM T1 INNER JOIN T_ORG_ACCTSYSENTRY T2 ON T1.FACCTSYSTEMID = T2.FACCTSYSTEMID ");
            strSql.AppendLine("INNER JOIN T_ORG_ACCTSYSDETAIL T3 ON T2.FENTRYID = T3.FENTRYID");
            strSql.AppendLine("INNER JOIN T_BD_ACCOUNTBOOK T4 ON T1.FACCTSYSTEMID = T4.FACCTSYSTEMID");
            strSql.AppendLine("INNER JOIN T_ORG_ORGANIZATIONS T6 ON T2.FMAINORGID = T6.FORGID");
            strSql.AppendLine(" LEFT JOIN T_ORG_ORGANIZATIONS_L T7 ON T6.FORGID = T7.FORGID AND T7.FLOCALEID = @LocaleID");
            strSql.AppendFormat("WHERE T2.FACOUNTTYPE = 1 AND T3.FSUBORGID IN ({0})  \n",
                string.Join(",", stockOrgIds));
            strSql.AppendLine(" AND T4.FBOOKTYPE = 1 AND T1.FDOCUMENTSTATUS = 'C' AND T2.FDOCUMENTSTATUS = 'C' AND T4.FDOCUMENTSTATUS = 'C' ");
            strSql.AppendLine("AND EXISTS (SELECT 1 FROM T_BAS_SYSTEMPROFILE T5 WHERE T5.FCATEGORY = 'HS' AND T5.FACCOUNTBOOKID = T4.FBOOKID AND T5.FORGID = T2.FMAINORGID AND FKEY = 'IsEndInitial' AND T5.FVALUE = '1' )");
            using (IDataReader reader = DBUtils.ExecuteReader(ctx, strSql.ToString(), sqlParam))
            {
                // A new object is created for each row, so the single variable declared outside
                // the loop never aliases list entries.
                BillOrgInfo org = null;
                while (reader.Read())
                {
                    org = new BillOrgInfo()
                    {
                        BillId = 0,
                        BillType = "",
                        BillEntryId = 0,
                        OrgId = Convert.ToInt64(reader["FSTOCKORGID"]),
                        OrgNumber = reader["FNUMBER"] is DBNull ? "" : reader["FNUMBER"].ToString(),
                        OrgCurCultureName = reader["FNAME"] is DBNull ? "" : reader["FNAME"].ToString()
                    };
                    orgs.Add(org);
                }
                reader.Close();
            }
            return orgs;
        }
        /// <summary>
        /// The bill-based form of the 'HS' check: it returns one entry for each bill row whose
        /// organization qualifies as in GetStockOrgHSClosed. OrgNumber and the name are those of
        /// the main accounting organization. OrgId is not set, and one bill can appear more than
        /// once when several books match.
        /// </summary>
        public IEnumerable<BillOrgInfo> GetBillStockOrgHSClosed(Context ctx, BillOrgReadArgs para)
        {
            var sourceOrgInfos = new List<BillOrgInfo>();
            if (para == null)
                return sourceOrgInfos;

            string filterBillIds = string.Join(",", para.IdList);
            if (string.IsNullOrWhiteSpace(filterBillIds))
                return sourceOrgInfos;

            string tableName = para.TableName;
            string idColumn = para.IdFieldName;
            string orgColumn = para.OrgFieldName;
            SqlParam sqlParam = new SqlParam("@LocaleID", DbType.Int32, ctx.UserLocale.LCID);
            StringBuilder strSql = new StringBuilder();
            strSql.AppendFormat(
                "SELECT T3.FSUBORGID AS FSTOCKORGID, T6.FNUMBER, T7.FNAME, T8.{0} AS FBILLID \n ",
                idColumn);
            strSql.AppendLine(
                "FROM T_ORG_ACCOUNTSYSTEM T1 INNER JOIN T_ORG_ACCTSYSENTRY T2 ON T1.FACCTSYSTEMID = T2.FACCTSYSTEMID ");
            strSql.AppendLine("INNER JOIN T_ORG_ACCTSYSDETAIL T3 ON T2.FENTRYID = T3.FENTRYID");
            strSql.AppendLine("INNER JOIN T_BD_ACCOUNTBOOK T4 ON T1.FACCTSYSTEMID = T4.FACCTSYSTEMID");
            strSql.AppendLine("INNER JOIN T_ORG_ORGANIZATIONS T6 ON T2.FMAINORGID = T6.FORGID");
            strSql.AppendLine(" LEFT JOIN T_ORG_ORGANIZATIONS_L T7 ON T6.FORGID = T7.FORGID AND T7.FLOCALEID = @LocaleID");
            // Bills are joined on the sub-organization, so the bill's organization column must
            // hold a stock organization id. The WHERE conditions on T2 and T4 keep only bills that
            // also have a qualifying accounting-system row.
            strSql.AppendFormat(" RIGHT JOIN {0} T8 ON T3.FSUBORGID = T8.{1}  ", tableName, orgColumn);
            strSql.AppendFormat("WHERE T2.FACOUNTTYPE = 1 AND T8.{0} IN ({1})  \n", idColumn, filterBillIds);
            strSql.AppendLine(" AND T4.FBOOKTYPE = 1 AND T1.FDOCUMENTSTATUS = 'C' AND T2.FDOCUMENTSTATUS = 'C' AND T4.FDOCUMENTSTATUS = 'C' ");
            strSql.AppendLine("AND EXISTS (SELECT 1 FROM T_BAS_SYSTEMPROFILE T5 WHERE T5.FCATEGORY = 'HS' AND T5.FACCOUNTBOOKID = T4.FBOOKID AND T5.FORGID = T2.FMAINORGID AND FKEY = 'IsEndInitial' AND T5.FVALUE = '1' )");

            using (IDataReader reader = DBUtils.ExecuteReader(ctx, strSql.ToString(), sqlParam))
            {
                while (reader.Read())
                {
                    var org = new BillOrgInfo()
                    {
                        BillId = Convert.ToInt64(reader["FBILLID"]),
                        BillType = "",
                        BillEntryId = 0,
                        OrgNumber = reader["FNUMBER"] is DBNull ? "" : reader["FNUMBER"].ToString(),
                        OrgCurCultureName = reader["FNAME"] is DBNull ? "" : reader["FNAME"].ToString()
                    };
                    sourceOrgInfos.Add(org);
                }
                reader.Close();
            }
            return sourceOrgInfos;
        }
    }
}
