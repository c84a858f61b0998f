/*
 * Builds a settlement-method summary report for dining shops. It gives one row per shop business
 * day from POS_BILL_SHOPDAY, with fixed totals plus one amount column for each settlement type
 * listed in T_BD_SETTLETYPE. BuilderReportSqlAndTempTable drives the work: GetColumns loads the
 * settlement types into dynamicObjs, GetWhere turns the organisation and date filter into SQL, and
 * GetData pivots POS_BILL_PAYDATA payments into a session temp table, whose rows are then copied
 * with a row number into the platform's table. GetReportHeaders, GetSortString and
 * GetSummaryColumnInfo read the same dynamicObjs, so they depend on GetColumns having run on this
 * instance first. Every dynamic column is named F plus the settlement number.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.Dining.Report
{
    [Description("营业结算方式统计报表—服务端插件")]
    public class BizSummaryNewRpt : SysReportBaseService
    {
        /// <summary>
        /// Turning on group summary makes the platform total the fields returned by
        /// GetSummaryColumnInfo; the report properties are set before base.Initialize runs.
        /// </summary>
        public override void Initialize()
        {
            base.ReportProperty.IsGroupSummary = true;
            base.ReportProperty.ReportType = Kingdee.BOS.Core.Report.ReportType.REPORTTYPE_NORMAL;
            base.ReportProperty.ReportName = new LocaleValue("营业结算方式统计报表", base.Context.UserLocale.LCID);
            base.Initialize();
        }
        /// <summary>
        /// Starts as FOrgId and gets the checked user sort appended in
        /// BuilderReportSqlAndTempTable; the result orders the ROW_NUMBER that fills FIDENTITYID.
        /// Being a field, it keeps what earlier calls on the same instance appended.
        /// </summary>
        string sumOrderby = "FOrgId";
        /// <summary>
        /// Settlement types from GetColumns, each row giving BLNCTYPE (the settlement number) and
        /// BLNCTYPENAME (the name in the user's locale, or the number when that locale has no
        /// name); null until GetColumns runs.
        /// </summary>
        private DynamicObjectCollection dynamicObjs;
        /// <summary>
        /// Reads the custom filter but adds no title entries, so the report gets an empty title
        /// set.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            var customFilter = filter.FilterParameter.CustomFilter;

            return new ReportTitles();
        }

        /// <summary>
        /// Column keys must match the temp-table columns from CreateTempTableSql; FOrgId gets no
        /// header. Each settlement type adds a decimal column keyed F plus its number and captioned
        /// with its name, so dynamicObjs must already be filled.
        /// </summary>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader reportHeader = new ReportHeader();
            reportHeader.AddChild("FNumber", new LocaleValue(ResManager.LoadKDString("组织编号", "016032000000623", SubSystemType.BOS, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            reportHeader.AddChild("FName", new LocaleValue(ResManager.LoadKDString("组织名称", "016032000000623", SubSystemType.BOS, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            reportHeader.AddChild("FShopDay", new LocaleValue(ResManager.LoadKDString("营业日期", "016032000000624", SubSystemType.BOS, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlSmalldatetime, true);
            reportHeader.AddChild("FWDay", new LocaleValue(ResManager.LoadKDString("星期", "016032000000625", SubSystemType.BOS, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            reportHeader.AddChild("FBillNum", new LocaleValue(ResManager.LoadKDString("TC(账单数)", "016032000000626", SubSystemType.BOS, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FDiscAmt", new LocaleValue(ResManager.LoadKDString("折扣价", "016032000000627", SubSystemType.BOS, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FDiscPeramt", new LocaleValue(ResManager.LoadKDString("单折扣", "016032000000628", SubSystemType.BOS, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FBillAmt", new LocaleValue(ResManager.LoadKDString("营业额", "016032000000629", SubSystemType.BOS, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FCashAmt", new LocaleValue(ResManager.LoadKDString("现金净额", "016032000000630", SubSystemType.BOS, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FInvAmt", new LocaleValue(ResManager.LoadKDString("发票金额", "016032000000631", SubSystemType.BOS, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FTakIngBillAmt", new LocaleValue(ResManager.LoadKDString("营收金额", "016032000000632", SubSystemType.BOS, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FNotTakIngBillAmt", new LocaleValue(ResManager.LoadKDString("非营收金额", "016032000000633", SubSystemType.BOS, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FTakeOutServerAmt", new LocaleValue(ResManager.LoadKDString("外卖配送费", "016032000000634", SubSystemType.BOS, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FTakeOutDiscAmt", new LocaleValue(ResManager.LoadKDString("外卖折扣金额", "016032000000635", SubSystemType.BOS, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            // 动态结算方式
            foreach (var item in this.dynamicObjs)
            {
                reportHeader.AddChild($"F{item["BLNCTYPE"].ToString()}", new LocaleValue($"{item["BLNCTYPENAME"].ToString()}"), SqlStorageType.SqlDecimal, true);
            }

            return reportHeader;
        }

        /// <summary>
        /// GetColumns must run before GetSortString and the temp-table build, because the sort
        /// whitelist, the table layout and the pivot list all come from dynamicObjs.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            var customFilter = filter.FilterParameter.CustomFilter;
            var where = GetWhere(filter);
            GetColumns();
            if (filter.FilterParameter.SortString.Length > 0)
            {
                var sortString = GetSortString(filter.FilterParameter.SortString);
                if (sortString.Length > 0)
                {
                    sumOrderby = sumOrderby + "," + sortString;
                }
            }
            // Example: a sort string "FBillAmt desc" is checked into "[FBillAmt] DESC", giving
            // ROW_NUMBER() OVER(ORDER BY FOrgId,[FBillAmt] DESC ) FIDENTITYID. When no sort item
            // passes the whitelist, sumOrderby stays as it was.
            KSQL_SEQ = String.Format(@"ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);

            // The session scope holds the session temp table created below, which is dropped
            // inside it once its rows are copied.
            using (new Kingdee.BOS.App.Data.SessionScope())
            {
                // CreateTempTableSql supplies the parenthesised column list; the call returns the
                // generated table name that GetData and the copy both use.
                var tcurresbillTbl = DBUtils.CreateSessionTemplateTable(
                                                this.Context,
                                                "T_POS_BILLDATA",
                                                 CreateTempTableSql()
                                                );
                
                // GetData needs the table to exist and must fill it before the copy below.
                GetData(tcurresbillTbl, where);
                
                System.Text.StringBuilder strSql = new StringBuilder();
                // SELECT ... INTO creates tableName from the filled temp table, putting the
                // FIDENTITYID sequence in front of all its columns.
                strSql.AppendLine(string.Format(@"SELECT {0},* INTO {1} FROM {2} ", KSQL_SEQ, tableName, tcurresbillTbl));
                DBUtils.Execute(Context, strSql.ToString());

                DBUtils.DropSessionTemplateTable(this.Context, tcurresbillTbl);

            }
        }

        /// <summary>
        /// Quotes a name as a bracketed SQL Server identifier, doubling any closing bracket: a]b
        /// becomes [a]]b]. Every settlement number and sort column placed in SQL goes through here.
        /// </summary>
        private static string ColumnIdentifier(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Rebuilds the user's sort string from known parts only. Allowed columns are the fixed
        /// report columns plus F and each settlement number, matched without regard to case. Each
        /// comma-separated item may end in ASC or DESC after a space or tab, and that word is kept
        /// in upper case. Items naming any other column are dropped. Example: " fbillamt desc ,
        /// Foo" gives "[fbillamt] DESC".
        /// </summary>
        private string GetSortString(string sortString)
        {
            var columns = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "FOrgId", "FNumber", "FName", "FShopDay", "FWDay", "FBillNum", "FDiscAmt", "FDiscPeramt", "FBillAmt",
                "FCashAmt", "FInvAmt", "FTakIngBillAmt", "FNotTakIngBillAmt", "FTakeOutServerAmt", "FTakeOutDiscAmt"
            };
            foreach (var item in this.dynamicObjs)
            {
                columns.Add("F" + item["BLNCTYPE"].ToString());
            }
            var items = new List<string>();
            foreach (var part in sortString.Split(','))
            {
                var column = part.Trim();
                var direction = string.Empty;
                // pos > 0 needs a column name before the last blank; a lone word such as DESC is
                // taken as a column name and then fails the whitelist check.
                int pos = column.LastIndexOfAny(new[] { ' ', '\t' });
                if (pos > 0)
                {
                    var last = column.Substring(pos + 1);
                    if (last.Equals("ASC", StringComparison.OrdinalIgnoreCase) || last.Equals("DESC", StringComparison.OrdinalIgnoreCase))
                    {
                        direction = " " + last.ToUpperInvariant();
                        column = column.Substring(0, pos).Trim();
                    }
                }
                if (columns.Contains(column))
                {
                    items.Add(ColumnIdentifier(column) + direction);
                }
            }
            return string.Join(",", items);
        }

        /// <summary>
        /// Loads the settlement types that become dynamic columns into dynamicObjs. The left join
        /// on the user's LCID picks the localized name, falling back to the number. A type is left
        /// out when any of its localized rows, in any locale, carries one of the listed names.
        /// Grouping by number and name keeps one row per such pair.
        /// </summary>
        private void GetColumns()
        { 
            StringBuilder sqlBuilder = new StringBuilder();
            // One column per settlement number, named in the user's language, leaving out the non-POS
            // methods named in the list below.
            sqlBuilder.AppendLine(" select a.FNUMBER as BLNCTYPE,ISNULL(b.FNAME,a.FNUMBER) as BLNCTYPENAME ");
            sqlBuilder.AppendLine(" from T_BD_SETTLETYPE a");
            sqlBuilder.AppendLine(" left join T_BD_SETTLETYPE_L b");
            sqlBuilder.AppendLine(" on a.FID = b.FID and b.FLOCALEID = @LocaleId");
            sqlBuilder.AppendLine(" where a.FID not in (select FID from T_BD_SETTLETYPE_L where FNAME in ('现金支票','转账支票','银行转账','信汇','商业承兑汇票','银行承兑汇票','信用证','应收票据背书','内部利息结算','票据退票','集中结算'))");
            sqlBuilder.AppendLine(" group by a.FNUMBER,b.FNAME");
            this.dynamicObjs = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(base.Context, sqlBuilder.ToString(), null, null, System.Data.CommandType.Text, new SqlParam("@LocaleId", KDDbType.Int32, base.Context.UserLocale.LCID));
        }

        /// <summary>
        /// Inserts into the temp table one row per distinct set of shop-day values, with payment
        /// amounts summed per settlement type. The inner query joins each shop-day summary to its
        /// payment rows by date and shop and adds the org number; SqlWhere goes inside it and
        /// refers to alias a. PIVOT sums FPayAmt by FPaymentID into one column per settlement
        /// number, and the outer select renames each to F plus the number. Shop days without a
        /// payment row drop out through the inner join, and payment IDs outside the list are not
        /// counted.
        /// </summary>
        private void GetData(string tmpRptTbl, string SqlWhere)
        {
            // All three lists walk dynamicObjs in the same order, so insert targets, select
            // expressions and pivot columns line up by position; each is joined straight after a
            // comma, so at least one settlement type is assumed.
            string pvtSQL = CreatePvtSQL();
            string colSQL = CreateColumnSQL();
            string colName = CreateColumnNameSQL();

            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.AppendLine("/*dialect*/insert into  " + tmpRptTbl);
            sqlBuilder.AppendFormat(" (FNumber,FName,FShopDay,FWDay,FBillNum,FDiscAmt,FDiscPeramt,FBillAmt,FCashAmt,FInvAmt,FTakIngBillAmt,FNotTakIngBillAmt,FTakeOutServerAmt,FTakeOutDiscAmt,{0})", colName);
            // 动态
            sqlBuilder.AppendFormat(@"  select FNumber,FName,FShopDay,FWDay,FBillNum,FDiscAmt,FDiscPeramt,FBillAmt,FCashAmt,FInvAmt,FTakIngBillAmt,FNotTakIngBillAmt,FTakeOutServerAmt,FTakeOutDiscAmt,{0} from  (  ", colSQL);
            sqlBuilder.AppendLine("  select org.FNUMBER,a.FName,a.FShopDay,a.FWDay,a.FBillNum,a.FDiscAmt,a.FDiscPeramt,a.FBillAmt,a.FCashAmt,");
            sqlBuilder.AppendLine("  a.FInvAmt,a.FTakIngBillAmt,a.FNotTakIngBillAmt,a.FTakeOutServerAmt,a.FTakeOutDiscAmt,b.FPaymentID,b.FBillAmt as FPayAmt");
            sqlBuilder.AppendLine("  from POS_BILL_SHOPDAY a");
            sqlBuilder.AppendLine("  inner join POS_BILL_PAYDATA b");
            sqlBuilder.AppendLine("  on a.FShopDay = b.FShopDate and a .FShopID = b.FShopID");
            sqlBuilder.AppendLine("  inner join T_ORG_ORGANIZATIONS org on a.FShopID = org.FORGID");
            sqlBuilder.AppendLine("  " + SqlWhere + ")  p PIVOT");
            sqlBuilder.AppendLine("   (sum(FPayAmt) for FPaymentID in (" + pvtSQL + ")) AS pvt");

            DBUtils.ExecuteDynamicObject(base.Context, sqlBuilder.ToString());
        }

        /// <summary>
        /// Target column names for the insert: [F&lt;number&gt;] for each settlement type, joined
        /// with commas.
        /// </summary>
        private string CreateColumnNameSQL()
        {
            List<string> colSQL = new List<string>();
            foreach (var item in this.dynamicObjs)
            {
                colSQL.Add(ColumnIdentifier("F" + item["BLNCTYPE"].ToString()));
            }
            return string.Join(",", colSQL);
        }

        /// <summary>
        /// Outer select list: each pivot column [&lt;number&gt;] wrapped in ISNULL(...,0) and
        /// renamed [F&lt;number&gt;], so a settlement type with no payment on a shop day shows 0
        /// instead of null.
        /// </summary>
        private string CreateColumnSQL()
        {
            List<string> colSQL = new List<string>();
            foreach (var item in this.dynamicObjs)
            {

                colSQL.Add(string.Format(" ISNULL({0},0) as {1}", ColumnIdentifier(item["BLNCTYPE"].ToString()), ColumnIdentifier("F" + item["BLNCTYPE"].ToString())));

            }
            return string.Join(",", colSQL);
        }

        /// <summary>
        /// The PIVOT IN list: each settlement number as a bracketed identifier; payments are only
        /// counted where FPaymentID equals one of these numbers.
        /// </summary>
        private string CreatePvtSQL()
        {
            List<string> colSQL = new List<string>();
            foreach (var item in this.dynamicObjs)
            {
              
                colSQL.Add(ColumnIdentifier(item["BLNCTYPE"].ToString()));

            }
            return string.Join(",", colSQL);
        }

        /// <summary>
        /// Column definitions passed to CreateSessionTemplateTable, wrapped in parentheses. Fixed
        /// amounts are DECIMAL(23,2); each settlement type adds ,[F&lt;number&gt;] DECIMAL(23, 2)
        /// DEFAULT 0 after the last fixed column, which is why the comma leads on the dynamic
        /// lines.
        /// </summary>
        private string CreateTempTableSql()
        {
            StringBuilder s = new StringBuilder();
            s.AppendLine("  (");
            s.AppendLine("   FOrgId int NULL ,");
            s.AppendLine("   FNumber varchar(60) NULL ,");
            s.AppendLine("   FName varchar(100) NULL ,");
            s.AppendLine("   FShopDay DATETIME NULL ,");
            s.AppendLine("   FWDay varchar(4) NULL ,");
            s.AppendLine("   FBillNum int NULL ,");
            s.AppendLine("   FDiscAmt  DECIMAL(23,2) NULL ,");
            s.AppendLine("   FDiscPeramt  DECIMAL(23,2) NULL ,");
            s.AppendLine("   FBillAmt  DECIMAL(23,2) NULL ,");
            s.AppendLine("   FCashAmt  DECIMAL(23,2) NULL ,");
            s.AppendLine("   FInvAmt  DECIMAL(23,2) NULL ,");
            s.AppendLine("   FTakIngBillAmt  DECIMAL(23,2) NULL ,");
            s.AppendLine("   FNotTakIngBillAmt  DECIMAL(23,2) NULL ,");
            s.AppendLine("   FTakeOutServerAmt  DECIMAL(23,2) NULL ,");
            s.AppendLine("   FTakeOutDiscAmt  DECIMAL(23,2) NULL ");
            //动态结算方式
            foreach (var item in this.dynamicObjs)
            {
                s.AppendFormat("   ,{0} DECIMAL(23, 2) DEFAULT 0 ", ColumnIdentifier("F" + item["BLNCTYPE"].ToString()));
            }
            s.AppendLine("  )");


            return s.ToString();
        }

        /// <summary>
        /// Builds the WHERE clause placed inside GetData's subquery, referring to the shop-day
        /// table by alias a; the 1=1 start lets every condition begin with "and".
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder where = new StringBuilder();
            where.AppendLine(" where 1=1 ");
            //组织
            var orgIds = GetMuliteBaseDataValues(filter, "FOrgId", "Id");
            var orgIdFiltersql = string.Join(",", orgIds);
            // With no organisation chosen, the joined list is empty and no organisation condition
            // is added, so all shops are included.
            if (!string.IsNullOrWhiteSpace(orgIdFiltersql))
            {
                where.AppendFormat(@" and a.FShopID in ({0}) ", orgIdFiltersql).AppendLine();
            }
            //过滤
            var BeginDate = Convert.ToDateTime(filter.FilterParameter.CustomFilter["FBeginDate"]);
            // Both dates pass through Convert.ToDateTime, which gives DateTime.MinValue for a null
            // value. The BETWEEN below includes both ends and writes each date with
            // DateTime.ToString(), so the literal follows the current culture's format.
            var EndDate = Convert.ToDateTime(filter.FilterParameter.CustomFilter["FEndDate"]);
            where.AppendFormat(" and a.FSHOPDAY between '{0}' and '{1}' ", BeginDate.ToString(), EndDate.ToString()).AppendLine();

            return where.ToString();
        }

        /// <summary>
        /// Returns, as text, the propertyKey value of each base-data object picked in a
        /// multi-select filter field. The field's value is read as a DynamicObjectCollection whose
        /// rows hold the object under the same fieldKey; when the value is missing or not such a
        /// collection, the list is empty. Being virtual, it can be overridden by a subclass.
        /// </summary>
        protected virtual IList<string> GetMuliteBaseDataValues(IRptParams pRptParams, string fieldKey, string propertyKey)
        {
            var chargeOrgSelValue = pRptParams.FilterParameter.CustomFilter[fieldKey] as DynamicObjectCollection;
            var ids = new List<string>();
            if (chargeOrgSelValue != null && chargeOrgSelValue.Any())
            {
                ids.AddRange(chargeOrgSelValue.Select(org => org[fieldKey] as DynamicObject).Select(tmp => tmp[propertyKey].ToString()));
            }
            return ids;
        }

        /// <summary>
        /// Lists the columns the platform sums for group totals: the fixed numeric columns plus
        /// F&lt;number&gt; for each settlement type, matching the header keys, so dynamicObjs must
        /// already be filled.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> summaryField = new List<SummaryField>();
            SummaryField sf = new SummaryField("FBillNum", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryField.Add(sf);
            sf = new SummaryField("FDiscAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryField.Add(sf);
            sf = new SummaryField("FDiscPeramt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryField.Add(sf);
            sf = new SummaryField("FBillAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryField.Add(sf);
            sf = new SummaryField("FCashAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryField.Add(sf);
            sf = new SummaryField("FInvAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryField.Add(sf);
            sf = new SummaryField("FTakIngBillAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryField.Add(sf);
            sf = new SummaryField("FNotTakIngBillAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryField.Add(sf);
            sf = new SummaryField("FTakeOutServerAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryField.Add(sf);
            sf = new SummaryField("FTakeOutDiscAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryField.Add(sf);
            //动态字段 SUM
            foreach (var item in this.dynamicObjs)
            {
                sf = new SummaryField($"F{item["BLNCTYPE"].ToString()}", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                summaryField.Add(sf);
            }
            return summaryField;
        }

    }
}
