/*
 * Builds a supplier purchase summary on the report framework. Initialize sets the report
 * properties, and GetReportHeaders declares three columns whose keys match the aliases the SQL
 * produces. BuilderReportSqlAndTempTable runs a SELECT INTO the temp table the framework names.
 * The inner query comes from getViewString, which sums local-currency amounts per supplier over
 * the chosen bill types, with return rows negated. QryString supplies the outer column list, and a
 * ROW_NUMBER column fixes the row order; only Oracle and SQL Server run this custom statement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.SQL;
namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    public class SupplierPurchaseRpt_YH : SysReportBaseService
    {
        /// <summary>
        /// Each read returns a new empty list, so no field gets per-column decimal control from
        /// here; the query carries a constant FDecimal value of 2 instead.
        /// </summary>
        protected List<DecimalControlField> DecimalControlList
        {
            get
            {
                return new List<DecimalControlField>();
            }
        }
        /// <summary>
        /// The properties are set before base.Initialize runs. The report name is a literal wrapped
        /// in a LocaleValue for the user's LCID, and BillKeyFieldName is left empty.
        /// </summary>
        public override void Initialize()
        {
            base.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            base.ReportProperty.ReportName = new LocaleValue("供应商采购统计报表", base.Context.UserLocale.LCID);
            base.ReportProperty.BillKeyFieldName = "";
            base.ReportProperty.SimpleAllCols = false;
            base.ReportProperty.DecimalControlFieldList = this.DecimalControlList;
            base.Initialize();
        }
        /// <summary>
        /// Passes straight through to the base class, so this report adds no titles of its own.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return base.GetReportTitles(filter);
        }
        /// <summary>
        /// The three keys must match the aliases emitted by getViewString and QryString. Captions
        /// come from ResManager by resource ID, with the Chinese text as the default. FDecimal is
        /// selected but gets no header here.
        /// </summary>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader reportHeader = new ReportHeader();
            reportHeader.AddChild("FSUPPLIERNUMBER", new LocaleValue(ResManager.LoadKDString("供应商编码", "016032000000623", SubSystemType.DE, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            reportHeader.AddChild("FSUPPLIERNAME", new LocaleValue(ResManager.LoadKDString("供应商名称", "016032000000624", SubSystemType.DE, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            reportHeader.AddChild("FAMOUNTSUM", new LocaleValue(ResManager.LoadKDString("总计", "016032000000625", SubSystemType.DE, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return reportHeader;
        }
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // For any other database type the custom SELECT INTO is skipped.
            if (base.Context.DatabaseType == DatabaseType.Oracle || base.Context.DatabaseType == DatabaseType.MS_SQL_Server)
            {
                FilterParameter filterParameter = filter.FilterParameter;
                string sql = "SELECT {0},{1} into {2} FROM {3} ";
                // The filter's SortString is used as given; when it is empty, rows sort by
                // supplier number, giving "order by FSUPPLIERNUMBER".
                string orderBy = string.Format("order by {0}", (filterParameter.SortString.Length > 0) ? filterParameter.SortString : "FSUPPLIERNUMBER");
                // With the default sort this becomes "ROW_NUMBER() OVER(order by FSUPPLIERNUMBER)
                // FIDENTITYID", which numbers the temp table rows from 1 in sort order.
                this.KSQL_SEQ = string.Format("ROW_NUMBER() OVER({0}) FIDENTITYID", orderBy);
                // The result reads as "SELECT
                // FSUPPLIERNUMBER,FSUPPLIERNAME,FAMOUNTSUM,FDecimal,ROW_NUMBER() OVER(...)
                // FIDENTITYID into <tableName> FROM ( ... ) temp".
                sql = string.Format(sql, new object[]
                {
                    this.QryString,
                    this.KSQL_SEQ,
                    tableName,
                    this.getViewString(filter)
                });
                sql = string.Format("/*dialect*/ {0}", TransUtil.Translate(sql, (int)base.Context.DatabaseType));
                DBUtils.Execute(base.Context, sql);
            }
            // The base builder still runs after the branch above has already filled tableName.
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }
        /// <summary>
        /// Returns a derived table aliased temp. Its outer SELECT groups the UNION ALL of the
        /// selected branches and sums FAMOUNT per supplier. FBillTypeList is split again for each
        /// of the four checks.
        /// </summary>
        private string getViewString(IRptParams filter)
        {
            StringBuilder sql = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            bool hasSelect = false;
            sql.Append("SELECT FSUPPLIERNUMBER,FSUPPLIERNAME,SUM(FAMOUNT) FAMOUNTSUM,2 FDecimal  From ( ");
            // FBillTypeList is a comma-separated list of bill type IDs, and each branch adds its
            // SELECT only when its ID is in the list. If none match, an empty SELECT is used as the
            // inner query.
            if (customFilter["FBillTypeList"].ToString().Split(new char[]
            {
            ','
            }).Contains("5fb172652c004717bb08bfa85972982b"))
            {
                // hasSelect records that an earlier branch added a SELECT, so UNION ALL is placed only
                // between branches, never before the first.
                if (hasSelect)
                {
                    sql.Append(" UNION ALL ");
                }
                // Selects one row per stock-in entry, with the amount taken from FAMOUNT_LC in the
                // entry's _F table. LEFT JOINs keep entries even when the material, material group
                // or supplier name row is missing. The LCID is appended as a number.
                sql.Append(" SELECT CGBT.FSUPPLIERID,BS.FNUMBER FSUPPLIERNUMBER,BSL.FNAME FSUPPLIERNAME,CGMX.FMATERIALID,WLFZ.FNAME FMATERIALGROUPNAME,CGMXC.FAMOUNT_LC FAMOUNT");
                sql.Append(" FROM t_STK_InStock CGBT");
                sql.Append(" LEFT JOIN  T_STK_INSTOCKENTRY CGMX on CGBT.FID=CGMX.FID");
                sql.Append(" LEFT JOIN T_STK_INSTOCKENTRY_F CGMXC ON CGMXC.FENTRYID=CGMX.FENTRYID");
                sql.Append(" LEFT JOIN T_BD_MATERIAL WLID ON CGMX.FMATERIALID=WLID.FMATERIALID");
                sql.Append(" LEFT JOIN T_BD_MATERIALGROUP_L WLFZ ON WLFZ.FID=WLID.FMATERIALGROUP AND WLFZ.FLOCALEID=" + base.Context.UserLocale.LCID);
                sql.Append(" LEFT JOIN t_BD_Supplier BS ON CGBT.FSUPPLIERID=BS.FSUPPLIERID");
                sql.Append(" LEFT JOIN t_BD_Supplier_L BSL ON CGBT.FSUPPLIERID=BSL.FSUPPLIERID AND BSL.FLOCALEID=" + base.Context.UserLocale.LCID);
                // Only documents whose FDOCUMENTSTATUS is 'C' and FCANCELSTATUS is 'A' are
                // counted. The fixed FBILLTYPEID keeps this branch to its own bill type.
                sql.Append(" WHERE CGBT.FBILLTYPEID='5fb172652c004717bb08bfa85972982b' AND CGBT.FDOCUMENTSTATUS='C' AND CGBT.FCANCELSTATUS='A'");
                hasSelect = true;
            }
            if (customFilter["FBillTypeList"].ToString().Split(new char[]
            {
            ','
            }).Contains("a1ff32276cd9469dad3bf2494366fa4f"))
            {
                if (hasSelect)
                {
                    sql.Append(" UNION ALL ");
                }
                // Same shape as the branch above, except for the bill type ID in the WHERE.
                // Because each branch filters on a different ID, choosing both adds disjoint rows
                // and nothing is counted twice.
                sql.Append(" SELECT CGBT.FSUPPLIERID,BS.FNUMBER FSUPPLIERNUMBER,BSL.FNAME FSUPPLIERNAME,CGMX.FMATERIALID,WLFZ.FNAME FMATERIALGROUPNAME,CGMXC.FAMOUNT_LC FAMOUNT");
                sql.Append(" FROM t_STK_InStock CGBT");
                sql.Append(" LEFT JOIN  T_STK_INSTOCKENTRY CGMX on CGBT.FID=CGMX.FID");
                sql.Append(" LEFT JOIN T_STK_INSTOCKENTRY_F CGMXC ON CGMXC.FENTRYID=CGMX.FENTRYID");
                sql.Append(" LEFT JOIN T_BD_MATERIAL WLID ON CGMX.FMATERIALID=WLID.FMATERIALID");
                sql.Append(" LEFT JOIN T_BD_MATERIALGROUP_L WLFZ ON WLFZ.FID=WLID.FMATERIALGROUP AND WLFZ.FLOCALEID=" + base.Context.UserLocale.LCID);
                sql.Append(" LEFT JOIN t_BD_Supplier BS ON CGBT.FSUPPLIERID=BS.FSUPPLIERID");
                sql.Append(" LEFT JOIN t_BD_Supplier_L BSL ON CGBT.FSUPPLIERID=BSL.FSUPPLIERID AND BSL.FLOCALEID=" + base.Context.UserLocale.LCID);
                sql.Append(" WHERE CGBT.FBILLTYPEID='a1ff32276cd9469dad3bf2494366fa4f' AND CGBT.FDOCUMENTSTATUS='C' AND CGBT.FCANCELSTATUS='A'");
                hasSelect = true;
            }
            if (customFilter["FBillTypeList"].ToString().Split(new char[]
            {
            ','
            }).Contains("e3f4411a35224a0f94de42b352ddf92e"))
            {
                if (hasSelect)
                {
                    sql.Append(" UNION ALL ");
                }
                // Return entries from t_PUR_MRB are negated with 0-FAMOUNT_LC so that SUM
                // subtracts them. For example, a supplier with 1000 received and 200 returned gets
                // FAMOUNTSUM 800.
                sql.Append(" SELECT CGTBT.FSUPPLIERID,BS.FNUMBER FSUPPLIERNUMBER,BSL.FNAME FSUPPLIERNAME ,CGTMX.FMATERIALID,WLFZ.FNAME FMATERIALGROUPNAME,0-CGTMXC.FAMOUNT_LC FAMOUNT");
                sql.Append(" FROM t_PUR_MRB CGTBT");
                sql.Append(" LEFT JOIN t_PUR_MRBENTRY CGTMX on CGTBT.FID=CGTMX.FID");
                sql.Append(" LEFT JOIN t_PUR_MRBENTRY_F CGTMXC ON CGTMXC.FENTRYID=CGTMX.FENTRYID");
                sql.Append(" LEFT JOIN T_BD_MATERIAL WLID ON CGTMX.FMATERIALID=WLID.FMATERIALID");
                sql.Append(" LEFT JOIN T_BD_MATERIALGROUP_L WLFZ ON WLFZ.FID=WLID.FMATERIALGROUP AND WLFZ.FLOCALEID=" + base.Context.UserLocale.LCID);
                sql.Append(" LEFT JOIN t_BD_Supplier BS ON CGTBT.FSUPPLIERID=BS.FSUPPLIERID");
                sql.Append(" LEFT JOIN t_BD_Supplier_L BSL ON CGTBT.FSUPPLIERID=BSL.FSUPPLIERID AND BSL.FLOCALEID=" + base.Context.UserLocale.LCID);
                // Applies the same status and cancel filter as the stock-in branches, keyed to
                // this return bill type.
                sql.Append(" WHERE CGTBT.FBILLTYPEID='e3f4411a35224a0f94de42b352ddf92e' AND CGTBT.FDOCUMENTSTATUS='C' AND CGTBT.FCANCELSTATUS='A'");
                hasSelect = true;
            }
            if (customFilter["FBillTypeList"].ToString().Split(new char[]
            {
            ','
            }).Contains("583ed26e77664a9d8346e78aa917ce08"))
            {
                if (hasSelect)
                {
                    sql.Append(" UNION ALL ");
                }
                // Same as the previous return branch, with only the bill type ID in the WHERE
                // changed.
                sql.Append(" SELECT CGTBT.FSUPPLIERID,BS.FNUMBER FSUPPLIERNUMBER,BSL.FNAME FSUPPLIERNAME ,CGTMX.FMATERIALID,WLFZ.FNAME FMATERIALGROUPNAME,0-CGTMXC.FAMOUNT_LC FAMOUNT");
                sql.Append(" FROM t_PUR_MRB CGTBT");
                sql.Append(" LEFT JOIN t_PUR_MRBENTRY CGTMX on CGTBT.FID=CGTMX.FID");
                sql.Append(" LEFT JOIN t_PUR_MRBENTRY_F CGTMXC ON CGTMXC.FENTRYID=CGTMX.FENTRYID");
                sql.Append(" LEFT JOIN T_BD_MATERIAL WLID ON CGTMX.FMATERIALID=WLID.FMATERIALID");
                sql.Append(" LEFT JOIN T_BD_MATERIALGROUP_L WLFZ ON WLFZ.FID=WLID.FMATERIALGROUP AND WLFZ.FLOCALEID=" + base.Context.UserLocale.LCID);
                sql.Append(" LEFT JOIN t_BD_Supplier BS ON CGTBT.FSUPPLIERID=BS.FSUPPLIERID");
                sql.Append(" LEFT JOIN t_BD_Supplier_L BSL ON CGTBT.FSUPPLIERID=BSL.FSUPPLIERID AND BSL.FLOCALEID=" + base.Context.UserLocale.LCID);
                sql.Append(" WHERE CGTBT.FBILLTYPEID='583ed26e77664a9d8346e78aa917ce08' AND CGTBT.FDOCUMENTSTATUS='C' AND CGTBT.FCANCELSTATUS='A'");
                hasSelect = true;
            }
            if (!hasSelect)
            {
                // Keeps the derived table valid when no bill type matched. The columns mirror the
                // real branches, and WHERE 1=0 yields no rows, so the report comes out empty
                // instead of raising an SQL error.
                sql.Append(" SELECT CGBT.FSUPPLIERID,CGBT.FBILLNO FSUPPLIERNUMBER,CGBT.FBILLNO FSUPPLIERNAME,CGBT.FSUPPLIERID FMATERIALID,CGBT.FBILLNO FMATERIALGROUPNAME,0 FAMOUNT FROM t_STK_InStock CGBT WHERE 1=0");
            }
            // Grouping is by supplier number and name, not ID; names are taken only in the user's
            // locale, so each supplier has one name row.
            sql.Append(" )A  GROUP BY FSUPPLIERNUMBER,FSUPPLIERNAME ");
            // The alias lets the grouped query sit directly in the FROM clause of the SELECT INTO
            // built by BuilderReportSqlAndTempTable.
            return string.Format(" ({0}) temp", sql.ToString());
        }
        /// <summary>
        /// Outer column list for the SELECT INTO. Each name must exist in getViewString's result,
        /// and this order sets the temp table's column order, with FIDENTITYID appended after it.
        /// </summary>
        protected string QryString
        {
            get
            {
                StringBuilder columns = new StringBuilder();
                columns.Append("FSUPPLIERNUMBER");
                columns.Append(",FSUPPLIERNAME");
                columns.Append(",FAMOUNTSUM");
                columns.Append(",FDecimal");
                return columns.ToString();
            }
        }
        /// <summary>
        /// Returns an empty string for any filter.
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder where = new StringBuilder();
            return where.ToString();
        }
    }
}
