/*
 * Builds a stored-value card settlement report by organization and business date, with opening
 * balance, period income, period expense and closing balance groups, each split into principal and
 * gift amounts. When the report is built, BuilderReportSqlAndTempTable first calls GetRptData,
 * which stores a new temporary table name in the shared tmpRptTbl field and fills that table from
 * card journal rows restricted by GetWhere. The outer statement then copies the display columns
 * plus a sequence column into the platform-supplied table, and the intermediate table is
 * truncated. Initialize registers precision control for the amount columns, and
 * GetSummaryColumnInfo sums the same columns.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
namespace IxbeNo.DE.App.CRM.Report
{
    /// <summary>
    ///【储值消费结算明细-自定义报表】
    /// </summary>
    [System.ComponentModel.Description("储值消费结算明细报表")]
    public class DE_CRM_StoreConsDetailRpt : SysReportBaseService
    {
        public override void Initialize()
        {
            // Group summaries are switched on here, so the sums from GetSummaryColumnInfo take
            // part in grouping; precision control is registered before the base initialization
            // runs.
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue("储值消费结算明细报表", base.Context.UserLocale.LCID);
            this.SetDecimalControl();
            base.Initialize();
        }
        /// <summary>
        /// 自定义单据表头信息
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // Without a chosen organization the platform's default titles are returned. Otherwise
            // only begin and end date titles are added, each only when GetDataByKey finds a
            // non-blank value.
            if (customFilter["FDoneOrgId"] == null || string.IsNullOrWhiteSpace(customFilter["FDoneOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }
            ReportTitles reportTitles = new ReportTitles();
            if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FBeginDate")))
            {
                reportTitles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
            }
            if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FEndDate")))
            {
                reportTitles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FEndDate")).ToShortDateString());
            }
            return reportTitles;
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader reportHeader = new ReportHeader();
            var columnInfo = filter.FilterParameter.ColumnInfo;
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // Each AddChild key must match a column name from GetRptFieldSql, because the grid
            // reads its columns from the table filled in BuilderReportSqlAndTempTable.
            reportHeader.AddChild("FDoneOrgName", new LocaleValue(ResManager.LoadKDString("业务发生组织", "016024000000476", SubSystemType.FI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            reportHeader.AddChild("FDate", new LocaleValue(ResManager.LoadKDString("业务日期", "016024000000477", SubSystemType.FI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqldatetime, true);
            // Caption-only parent headers group a principal and a gift column under one heading,
            // in the order opening balance, period income, period expense, closing balance.
            ListHeader openingBalanceHeader = reportHeader.AddChild();
            openingBalanceHeader.Caption = new LocaleValue(ResManager.LoadKDString("期初余额", "016024000000478", SubSystemType.FI, new object[0]), base.Context.UserLocale.LCID);
            openingBalanceHeader.AddChild("FLASTPRINCIPALBALANCE", new LocaleValue(ResManager.LoadKDString("本金", "016024000000479", SubSystemType.FI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            openingBalanceHeader.AddChild("FLASTPRESENTBALANCE", new LocaleValue(ResManager.LoadKDString("赠送", "016024000000480", SubSystemType.FI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            ListHeader incomeHeader = reportHeader.AddChild();
            incomeHeader.Caption = new LocaleValue(ResManager.LoadKDString("本期收入", "016024000000482", SubSystemType.FI, new object[0]), base.Context.UserLocale.LCID);
            incomeHeader.AddChild("FREALFILLINGAMOUNT", new LocaleValue(ResManager.LoadKDString("本金", "016024000000479", SubSystemType.FI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            incomeHeader.AddChild("FPRESENTAMOUNT", new LocaleValue(ResManager.LoadKDString("赠送", "016024000000480", SubSystemType.FI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            ListHeader expenseHeader = reportHeader.AddChild();
            expenseHeader.Caption = new LocaleValue(ResManager.LoadKDString("本期支出", "016024000000483", SubSystemType.FI, new object[0]), base.Context.UserLocale.LCID);
            expenseHeader.AddChild("FRELCONSUMEAMOUNT", new LocaleValue(ResManager.LoadKDString("本金", "016024000000479", SubSystemType.FI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            expenseHeader.AddChild("FPRESENTCONSUMEAMOUNT", new LocaleValue(ResManager.LoadKDString("赠送", "016024000000480", SubSystemType.FI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            ListHeader closingBalanceHeader = reportHeader.AddChild();
            closingBalanceHeader.Caption = new LocaleValue(ResManager.LoadKDString("期末结余", "016024000000485", SubSystemType.FI, new object[0]), base.Context.UserLocale.LCID);
            closingBalanceHeader.AddChild("FPRINCIPALBALANCE", new LocaleValue(ResManager.LoadKDString("本金", "016024000000479", SubSystemType.FI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            closingBalanceHeader.AddChild("FPRESENTBALANCE", new LocaleValue(ResManager.LoadKDString("赠送", "016024000000480", SubSystemType.FI, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            return reportHeader;
        }
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // Fills the placeholder of the base sequence template with an ordering by organization
            // id descending. The result becomes the extra column appended after the display
            // fields.
            this.KSQL_SEQ = string.Format(this.KSQL_SEQ, " FDoneOrgId DESC ");

            StringBuilder sql = new StringBuilder();
            // The batch uses database-specific syntax such as SELECT INTO and DATEADD, so it is
            // marked as native dialect.
            sql.AppendLine("/*dialect*/");
            // GetRptData must be appended before the outer SELECT, because it assigns tmpRptTbl,
            // which the FROM clause below names.
            sql.AppendLine(this.GetRptData(filter));
            sql.AppendLine(" SELECT ");
            sql.AppendLine(this.GetRptFieldSql());
            // Only the display columns and the sequence reach tableName. The sequence ordering
            // reads FDoneOrgId from the intermediate table even though that column is not copied.
            sql.AppendLine(string.Format(" , {0} INTO {1} FROM {2} ", this.KSQL_SEQ, tableName, this.tmpRptTbl));
            DBUtils.Execute(base.Context, sql.ToString());
            sql.Clear();
            // Once its rows are copied, the intermediate table is emptied. The table itself is not
            // dropped here.
            sql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));
            DBUtils.Execute(base.Context, sql.ToString());
        }

        /// <summary>
        /// Name of the intermediate temporary table. It is empty until GetRptData assigns a fresh
        /// name on each build, and BuilderReportSqlAndTempTable reads it afterwards.
        /// </summary>
        protected string tmpRptTbl = string.Empty;       

        private string GetRptData(IRptParams filter)
        {
            IDBService iDBService = ServiceHelper.GetService<IDBService>();
            this.tmpRptTbl =  iDBService.CreateTemporaryTableName(base.Context);
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT * ");
            sql.AppendLine(string.Format(" INTO {0}", tmpRptTbl));
            sql.Append(@"
                            FROM ( ");
            // Organization number and name come from the joined organization subquery. The name is
            // taken from the localized rows for the user's language.
            sql.Append("SELECT  CFO.FDoneOrgId,CFO.FDoneOrgNo,CFO.FDoneOrgName,FDate");
            sql.Append(",FLASTPRINCIPALBALANCE,FLASTPRESENTBALANCE");
            // Adjustment amounts replace journal amounts by sign: a positive adjustment counts as
            // income and a negative one as expense. Example: a principal adjustment of 50 gives
            // income 50 and expense of consume plus refund. An adjustment of -30 gives income from
            // FREALFILLINGAMOUNT and expense -30. An adjustment of 0 takes the journal values in
            // both columns.
            sql.Append(",case when FMODUPRINCIPALAMT>0 then FMODUPRINCIPALAMT else CF.FREALFILLINGAMOUNT end FREALFILLINGAMOUNT");
            sql.Append(",case when FMODUPRESENTAMT>0 then FMODUPRESENTAMT else CF.FPRESENTAMOUNT end FPRESENTAMOUNT");
            sql.Append(",case when FMODUPRINCIPALAMT<0 then FMODUPRINCIPALAMT else CF.FRELCONSUMEAMOUNT+CF.FACTUALREFUNDAMOUNT end FRELCONSUMEAMOUNT");
            sql.Append(",case when FMODUPRESENTAMT<0 then FMODUPRESENTAMT else CF.FPRESENTCONSUMEAMOUNT end FPRESENTCONSUMEAMOUNT");
            sql.Append(",FPRINCIPALBALANCE,FPRESENTBALANCE");
            // Constant precision column. SetDecimalControl points every amount column at FDecimal,
            // so the amounts are controlled to two decimals.
            sql.Append(",2 FDecimal ");
            sql.Append(" FROM T_CRM_CARDJOURNALACCOUNT CF");
            // The LEFT JOIN keeps organizations that have no name row in the user's language;
            // their name is null. The {0} placeholder is filled with the user's locale id by the
            // final string.Format.
            sql.Append(" INNER JOIN (SELECT A.FORGID FDoneOrgId,FNUMBER FDoneOrgNo,FNAME FDoneOrgName FROM T_ORG_ORGANIZATIONS a LEFT JOIN T_ORG_ORGANIZATIONS_L al ON a.FORGID=al.FORGID AND AL.FLocaleID={0}) CFO ON CF.FOrgID=CFO.FDoneOrgId");
            // Only journal rows with document status C and operation type A or B are included.
            sql.Append(" WHERE CF.FDOCUMENTSTATUS='C' and CF.Foptype in ('A','B') ");
            sql.Append(string.Format(" {0} ", this.GetWhere(filter)));
            sql.Append(@"
                           ) as a");
            // The platform filter string applies to the outer result, so its conditions see the
            // aliased columns produced by the inner query.
            if (!string.IsNullOrEmpty(filter.FilterParameter.FilterString))
            {
                sql.Append(string.Format(" WHERE {0} ", filter.FilterParameter.FilterString));
            }
            // Substitutes the locale id into the statement and wraps it in parentheses. The result
            // is prepended to the outer SELECT.
            return string.Format("({0}) ", string.Format(sql.ToString(), base.Context.UserLocale.LCID));
        }
        private string GetWhere(IRptParams filter)
        {
            StringBuilder whereString = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            var parentCustomFilter = filter.GetParentReportFilter();
            // Organization ids are reduced to parsed numbers. If none remain, the 1<>1 condition
            // returns an empty report instead of all organizations.
            string orgIds = GetIdList(GetDataByKey(customFilter, "FDoneOrgId"));
            if (orgIds.Length > 0)
            {
                whereString.AppendLine(string.Format(" AND CFO.FDoneOrgId IN ({0}) ", orgIds));
            }
            else
            {
                whereString.AppendLine(" AND 1<>1 ");
            }
            if(GetDataByKey(customFilter, "FBeginDate").Length > 0)
            {
                // The begin date is an inclusive lower bound, written as a full timestamp.
                whereString.AppendLine(string.Format(" AND FDATE >= '{0}'", Convert.ToDateTime(customFilter["FBeginDate"]).ToString("yyyy-MM-dd HH:mm:ss")));
            }
            if (GetDataByKey(customFilter, "FEndDate").Length > 0)
            {
                // The upper bound is one day after the end date and is exclusive. With a midnight
                // end date, every row dated on that day is included.
                whereString.AppendLine(string.Format(" AND FDATE < DATEADD(DAY,1,'{0}') ", Convert.ToDateTime(customFilter["FEndDate"]).ToString("yyyy-MM-dd HH:mm:ss")));
            }
            // Clears the quick filter string on the shared filter parameters as a side effect each
            // time the where clause is built.
            filter.FilterParameter.QuickFilterString = "";
            return whereString.ToString();
        }
        /// <summary>
        /// 仅保留逗号分隔的数字ID
        /// </summary>
        private string GetIdList(string ids)
        {
            // Example: "'101', 102,abc" gives "101,102". Quotes and spaces are trimmed, entries
            // that do not parse as long are dropped, and empty input yields an empty string.
            // Re-serializing each parsed value means only digits and a sign reach the SQL.
            List<string> idList = new List<string>();
            foreach (string id in ids.Split(','))
            {
                long value;
                if (long.TryParse(id.Trim().Trim('\''), out value))
                {
                    idList.Add(value.ToString());
                }
            }
            return string.Join(",", idList);
        }
        protected string GetRptFieldSql()
        {
            StringBuilder strSql = new StringBuilder();
            // Column order and names must stay aligned with the header keys in GetReportHeaders.
            strSql.AppendLine(" FDoneOrgName,FDate");
            strSql.AppendLine(",FLASTPRINCIPALBALANCE");
            strSql.AppendLine(",FLASTPRESENTBALANCE");
            strSql.AppendLine(",FREALFILLINGAMOUNT");
            strSql.AppendLine(",FPRESENTAMOUNT");
            strSql.AppendLine(",FRELCONSUMEAMOUNT");
            strSql.AppendLine(",FPRESENTCONSUMEAMOUNT");
            strSql.AppendLine(",FPRINCIPALBALANCE");
            strSql.AppendLine(",FPRESENTBALANCE");
            return strSql.ToString();
        }
        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// 精确度控制
        /// </summary>
        protected void SetDecimalControl()
        {
            List<DecimalControlField> decimalControls = new List<DecimalControlField>();
            DecimalControlField dcf = new DecimalControlField();
            // Each of the eight amount columns gets its own DecimalControlField naming FDecimal as
            // the column that holds its precision. The first dcf created above is replaced on the
            // loop's first pass.
            List<string> lsFieldName = new List<string>() { "FLASTPRINCIPALBALANCE", "FLASTPRESENTBALANCE", "FREALFILLINGAMOUNT", "FPRESENTAMOUNT", "FRELCONSUMEAMOUNT", "FPRESENTCONSUMEAMOUNT", "FPRINCIPALBALANCE", "FPRESENTBALANCE" };
            foreach (string fieldName in lsFieldName)
            {
                dcf = new DecimalControlField();
                dcf.ByDecimalControlFieldName = fieldName;
                dcf.DecimalControlFieldName = "FDecimal";
                decimalControls.Add(dcf);
            }
            this.ReportProperty.DecimalControlFieldList = decimalControls;
        }
        /// <summary>
        /// 获取查询范围显示内容
        /// </summary>
        /// <param name="from">单据头对象(fromdate/org/user)</param>
        /// <param name="to">单据头对象</param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string textShow = string.Empty;
            // Builds "number(name)--number(name)" from the two ends of a range, leaving an empty
            // side when that end has no number. For example, only a from end gives "N1(A)--". When
            // neither end has a number, the localized text for "all" is returned.
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                textShow = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                textShow += "--";
                textShow += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                textShow = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                textShow += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                textShow = "--";
                textShow += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                textShow = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.FI, new object[0]);
            }
            return textShow;
        }
        /// <summary>
        /// 后续添加单位我的按钮，需要验空，所以需要自定义getdatabykey方法
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            string textShow = string.Empty;
            try
            {
                // Returns the value's string form. It returns empty when the object is null, the
                // value is null or whitespace, or reading the key throws. Callers test Length > 0
                // on this result rather than checking for null.
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    textShow = dy[key].ToString();
                }
            }
            catch
            {
                textShow = string.Empty;
            }
            return textShow;
        }
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> list = new List<SummaryField>();
            // These are the same eight amount columns that get precision control. Each is summed,
            // and the opening and closing balances are added up across rows like the period
            // amounts.
            string[] fields = { "FLASTPRINCIPALBALANCE", "FLASTPRESENTBALANCE", "FREALFILLINGAMOUNT", "FPRESENTAMOUNT", "FRELCONSUMEAMOUNT", "FPRESENTCONSUMEAMOUNT", "FPRINCIPALBALANCE", "FPRESENTBALANCE" };
            SummaryField field = null;
            foreach (string fieldName in fields)
            {
                field = new SummaryField(fieldName, BOSEnums.Enu_SummaryType.SUM);
                list.Add(field);
            }
            return list;
        }
    }

}
