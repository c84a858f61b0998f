/*
 * Builds a per-organization summary of card journal rows from T_CRM_CARDJOURNALACCOUNT: opening
 * balance, period income, period expense and closing balance, each split into principal and gift,
 * with every amount column summed as a total. The platform asks for titles and headers, then calls
 * BuilderReportSqlAndTempTable, which sends one native SQL batch. In that batch, GetRptData's
 * statement writes the grouped rows into a new temporary table named in the shared field
 * tmpRptTbl, and a second SELECT copies the display columns and a row sequence into the platform's
 * table. GetWhere turns the custom filter's organization list and date range into conditions, and
 * with no organization the report is empty. The temporary table's rows are truncated after the
 * copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System.Transactions;
using Kingdee.BOS.Orm;
using IxbeNo.DE.Core.Report;

namespace IxbeNo.DE.App.CRM.Report
{
    [Description("储值消费结算汇总报表")]
    public class DE_CRM_StoreConsSummaryRpt : SysReportBaseService
    {
        /// <summary>
        /// Name of the temporary table that holds the grouped rows. GetRptData sets it on every
        /// build, and the SELECT and TRUNCATE that follow read it, so GetRptData must run before
        /// them.
        /// </summary>
        protected string tmpRptTbl = string.Empty;
        public override void Initialize()
        {
            // Group summary is enabled. It goes with the SUM fields returned by
            // GetSummaryColumnInfo.
            base.ReportProperty.IsGroupSummary = true;
            base.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            base.ReportProperty.ReportName = new LocaleValue("储值消费结算汇总报表", this.Context.UserLocale.LCID);
            SetDecimalControl();
            base.Initialize();
        }

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject dyFilter = filter.FilterParameter.CustomFilter;
            // When no organization is chosen, the base titles are returned. GetWhere would also
            // return no rows in that case.
            if (dyFilter["FDoneOrgId"] == null || string.IsNullOrWhiteSpace(dyFilter["FDoneOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }
            ReportTitles result = new ReportTitles();
            // A date title is added only when the filter holds a non-blank value. The value is
            // parsed with Convert.ToDateTime and shown in the current culture's short date format.
            if (!string.IsNullOrWhiteSpace(GetDataByKey(dyFilter, "FBeginDate")))
            {
                result.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(dyFilter, "FBeginDate")).ToShortDateString());
            }
            if (!string.IsNullOrWhiteSpace(GetDataByKey(dyFilter, "FEndDate")))
            {
                result.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(dyFilter, "FEndDate")).ToShortDateString());
            }
            return result;
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();

            var columnInfo = filter.FilterParameter.ColumnInfo;
            DynamicObject parameter = filter.FilterParameter.CustomFilter;

            // The organization name comes first. Four two-level groups follow, each with principal
            // and gift children whose keys match the SQL aliases built in GetRptData.
            header.AddChild("FDoneOrgName", new LocaleValue(ResManager.LoadKDString("业务发生组织", "016024000000476", SubSystemType.CRM), this.Context.UserLocale.LCID));
            ListHeader openingBalanceHeader = header.AddChild();
            openingBalanceHeader.Caption = new LocaleValue(ResManager.LoadKDString("期初余额", "016024000000478", SubSystemType.CRM), this.Context.UserLocale.LCID);
            // The same resource keys supply the principal and gift captions in all four groups.
            openingBalanceHeader.AddChild("FLASTPRINCIPALBALANCE", new LocaleValue(ResManager.LoadKDString("本金", "016024000000479", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            openingBalanceHeader.AddChild("FLASTPRESENTBALANCE", new LocaleValue(ResManager.LoadKDString("赠送", "016024000000480", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            
            ListHeader incomeHeader = header.AddChild();
            incomeHeader.Caption = new LocaleValue(ResManager.LoadKDString("本期收入", "016024000000482", SubSystemType.CRM), this.Context.UserLocale.LCID);
            incomeHeader.AddChild("FREALFILLINGAMOUNT", new LocaleValue(ResManager.LoadKDString("本金", "016024000000479", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            incomeHeader.AddChild("FPRESENTAMOUNT", new LocaleValue(ResManager.LoadKDString("赠送", "016024000000480", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            
            ListHeader expenseHeader = header.AddChild();
            expenseHeader.Caption = new LocaleValue(ResManager.LoadKDString("本期支出", "016024000000483", SubSystemType.CRM), this.Context.UserLocale.LCID);
            expenseHeader.AddChild("FRELCONSUMEAMOUNT", new LocaleValue(ResManager.LoadKDString("本金", "016024000000479", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            expenseHeader.AddChild("FPRESENTCONSUMEAMOUNT", new LocaleValue(ResManager.LoadKDString("赠送", "016024000000480", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);


            ListHeader closingBalanceHeader = header.AddChild();
            closingBalanceHeader.Caption = new LocaleValue(ResManager.LoadKDString("期末结余", "016024000000485", SubSystemType.CRM), this.Context.UserLocale.LCID);
            closingBalanceHeader.AddChild("FPRINCIPALBALANCE", new LocaleValue(ResManager.LoadKDString("本金", "016024000000479", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            closingBalanceHeader.AddChild("FPRESENTBALANCE", new LocaleValue(ResManager.LoadKDString("赠送", "016024000000480", SubSystemType.CRM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);            
            return header;
        }

        /// <summary>
        /// 构建报表相关的SQL及临时表
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // KSQL_SEQ is used as a format string. Filling its placeholder with FDoneOrgId DESC
            // numbers the rows by organization id, highest first.
            this.KSQL_SEQ = string.Format(this.KSQL_SEQ, " FDoneOrgId DESC ");

            StringBuilder strSql = new StringBuilder();
            // Marks the batch as native SQL, because it uses SELECT INTO and DATEADD.
            strSql.AppendLine("/*dialect*/");

            // GetRptData has to come first: it sets tmpRptTbl, which the copy below reads, and
            // returns the statement that fills that table.
            strSql.AppendLine(this.GetRptData(filter));

            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(this.GetRptFieldSql());
            // The sequence expression is added as one more column, and SELECT INTO creates
            // tableName from the grouped rows.
            strSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2} ", KSQL_SEQ, tableName, tmpRptTbl));

            // Both statements run in one call, so the temporary table exists before the copy reads
            // it.
            DBUtils.Execute(Context, strSql.ToString());

            strSql.Clear();
            // After the copy, the temporary rows are removed with TRUNCATE, which leaves the table
            // itself in place.
            strSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));
            DBUtils.Execute(Context, strSql.ToString());
        }

        private string GetRptData(IRptParams filter)
        {
            // A new temporary table name is taken on each call and stored in tmpRptTbl for the
            // caller.
            IDBService dbService = ServiceHelper.GetService<Kingdee.BOS.Contracts.IDBService>();
            tmpRptTbl = dbService.CreateTemporaryTableName(this.Context);
            StringBuilder strSql = new StringBuilder();
            strSql.Append(@"SELECT * ");
            strSql.AppendLine(string.Format(" INTO {0}", tmpRptTbl));
            strSql.Append(@"
                            FROM ( ");
            // The inner query groups journal rows by organization id, number and name. Its aliases
            // are the names GetRptFieldSql and the headers use.
            strSql.Append(@"SELECT  CFO.FDoneOrgId,CFO.FDoneOrgNo,CFO.FDoneOrgName");
            strSql.Append(@",sum(CF.FLASTPRINCIPALBALANCE) FLASTPRINCIPALBALANCE,sum(CF.FLASTPRESENTBALANCE) FLASTPRESENTBALANCE");
            //修改充值金额改为取修改金额+充值金额
            strSql.Append(@",case when sum(FMODUPRINCIPALAMT)>0 then sum(FMODUPRINCIPALAMT)+sum(CF.FREALFILLINGAMOUNT) else sum(CF.FREALFILLINGAMOUNT) end FREALFILLINGAMOUNT");
            // Gift income follows the same rule as principal income above: a modification total is
            // added only when it is positive. For example, modifications of 50 with fillings of
            // 200 give 250, while modifications of -30 leave 200.
            strSql.Append(@",case when sum(FMODUPRESENTAMT)>0 then sum(FMODUPRESENTAMT)+sum(CF.FPRESENTAMOUNT) else sum(CF.FPRESENTAMOUNT) end FPRESENTAMOUNT");
            // Expense takes the opposite branch. A negative modification total replaces the whole
            // figure, so -30 gives -30 whatever was consumed. Otherwise principal expense is
            // consumption plus actual refunds, added per row before SUM, so a row where either
            // value is NULL adds nothing.
            strSql.Append(@",case when sum(FMODUPRINCIPALAMT)<0 then sum(FMODUPRINCIPALAMT) else sum(CF.FRELCONSUMEAMOUNT+CF.FACTUALREFUNDAMOUNT) end FRELCONSUMEAMOUNT");
            // Gift expense uses the same rule as principal expense, with no refund term.
            strSql.Append(@",case when sum(FMODUPRESENTAMT)<0 then sum(FMODUPRESENTAMT) else sum(CF.FPRESENTCONSUMEAMOUNT) end FPRESENTCONSUMEAMOUNT");
            strSql.Append(@",sum(CF.FPRINCIPALBALANCE) FPRINCIPALBALANCE,sum(CF.FPRESENTBALANCE) FPRESENTBALANCE");
            // Every row carries the constant 2 in FDecimal. SetDecimalControl names this column as
            // the precision source for the amount columns.
            strSql.Append(@",2 FDecimal ");
            strSql.Append(@" FROM T_CRM_CARDJOURNALACCOUNT CF");

            // Organization names come from a left join to the localized table. The {0} placeholder
            // is filled later with the user's LCID, so an organization with no name in that locale
            // still appears, with a NULL name.
            strSql.Append(@" INNER JOIN (SELECT A.FORGID FDoneOrgId,FNUMBER FDoneOrgNo,FNAME FDoneOrgName FROM T_ORG_ORGANIZATIONS a LEFT JOIN T_ORG_ORGANIZATIONS_L al ON a.FORGID=al.FORGID AND AL.FLocaleID={0}) CFO ON CF.FOrgID=CFO.FDoneOrgId");
            // Only journal rows with status 'C' and operation type 'A' or 'B' are counted.
            strSql.Append(@" WHERE CF.FDOCUMENTSTATUS='C' and CF.Foptype in ('A','B') ");
            // GetWhere's conditions come before GROUP BY, so organization and dates limit the
            // journal rows before they are summed.
            strSql.Append(string.Format(@" {0} ", GetWhere(filter)));
            strSql.Append(@"
                            GROUP BY  
              CFO.FDoneOrgId,CFO.FDoneOrgNo,CFO.FDoneOrgName 
                        ) as a");

            // The platform filter string applies to the grouped result, aliased a, so it can refer
            // to the summed columns. The whole statement is then formatted with the LCID and
            // wrapped in parentheses.
            if (!string.IsNullOrEmpty(filter.FilterParameter.FilterString))
            {
                strSql.Append(string.Format(" WHERE {0} ", filter.FilterParameter.FilterString));
            }
            //把复杂语句包成一个临时表
            return string.Format("({0}) ", string.Format(strSql.ToString(), this.Context.UserLocale.LCID));
        }

        /// <summary>
        /// 为取数SQL添加sqlWhere过滤条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder strWhere = new StringBuilder();

            DynamicObject filterParameter = filter.FilterParameter.CustomFilter;
            var parentFilterParameter = filter.GetParentReportFilter();

            // Organization ids are passed through GetIdList. With none selected, the always-false
            // condition leaves the report empty.
            if (this.GetDataByKey(filterParameter, "FDoneOrgId").Length > 0)
            {
                strWhere.AppendLine(string.Format(" AND CFO.FDoneOrgId IN ({0}) ", this.GetIdList(filterParameter["FDoneOrgId"].ToString())));
            }
            else
            {
                strWhere.AppendLine(" AND 1<>1 ");
            }

            if (this.GetDataByKey(filterParameter, "FBeginDate").Length > 0)
            {
                // The begin date is inclusive and includes its time of day.
                strWhere.AppendLine(string.Format(" AND FDATE >= '{0}'", this.GetSqlDate(filterParameter["FBeginDate"])));
            }

            if (this.GetDataByKey(filterParameter, "FEndDate").Length > 0)
            {
                // The end date uses DATEADD with a strict less-than, so the whole end day is kept.
                // An end date of day D keeps rows before midnight at the start of day D+1.
                strWhere.AppendLine(string.Format(" AND FDATE < DATEADD(DAY,1,'{0}') ", this.GetSqlDate(filterParameter["FEndDate"])));
            }
            
            // 不需要再针对快捷查询字段进行过滤
            filter.FilterParameter.QuickFilterString = "";

            return strWhere.ToString();
        }

        private string GetIdList(string ids)
        {
            List<string> result = new List<string>();
            // Splits on commas, trims spaces and single quotes, and keeps only entries that parse
            // as long, rewritten in invariant form. For example, "'101', 102,abc" gives "101,102".
            foreach (string id in ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                long value;
                if (long.TryParse(id.Trim().Trim('\''), out value))
                {
                    result.Add(value.ToString(CultureInfo.InvariantCulture));
                }
            }
            // When no id is valid, it returns "0", so the IN list is never empty.
            return result.Count > 0 ? string.Join(",", result) : "0";
        }

        private string GetSqlDate(object value)
        {
            DateTime date;
            // A DateTime is formatted directly. Any other value is turned into a string and parsed
            // with the current culture, and a value that cannot be parsed gives an empty string.
            if (value is DateTime)
            {
                // The invariant format keeps the literal the same whatever the server culture is.
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            if (DateTime.TryParse(Convert.ToString(value), out date))
            {
                return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取动态对象列集合
        /// </summary>
        /// <returns></returns>
        protected string GetRptFieldSql()
        {
            // Columns copied to the platform table. FDoneOrgId, FDoneOrgNo and FDecimal remain
            // only in the temporary table.
            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine(" FDoneOrgName");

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

        /// <summary>
        /// 关闭报表
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }

        protected void SetDecimalControl()
        {
            // Builds one entry for each amount column, each naming FDecimal as the field that
            // gives the decimal places.
            List<DecimalControlField> fields = new List<DecimalControlField>();
            DecimalControlField dec = new DecimalControlField();
            List<string> columns = new List<string> { "FLASTPRINCIPALBALANCE", "FLASTPRESENTBALANCE",
                "FREALFILLINGAMOUNT", "FPRESENTAMOUNT", "FRELCONSUMEAMOUNT", "FPRESENTCONSUMEAMOUNT", "FPRINCIPALBALANCE", "FPRESENTBALANCE"};
            foreach (var field in columns)
            {
                dec = new DecimalControlField();
                dec.ByDecimalControlFieldName = field;
                dec.DecimalControlFieldName = "FDecimal";
                fields.Add(dec);
            }
        }

        /// <summary>
        /// 获取合计列信息
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // The same eight amount columns shown in the headers are each given a SUM summary.
            List<SummaryField> columnList = new List<SummaryField>();
            string[] columns = new string[] { "FLASTPRINCIPALBALANCE", "FLASTPRESENTBALANCE",
                "FREALFILLINGAMOUNT", "FPRESENTAMOUNT", "FRELCONSUMEAMOUNT", "FPRESENTCONSUMEAMOUNT", "FPRINCIPALBALANCE", "FPRESENTBALANCE"};
            SummaryField summaryFieldAll = null;
            foreach (var item in columns)
            {
                summaryFieldAll = new SummaryField(item, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                columnList.Add(summaryFieldAll);
            }
            return columnList;
        }

        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            // Builds a range caption of the form number(name)--number(name). The range is decided
            // by Number alone. For example, from 01 named A with an empty "to" gives "01(A)--",
            // and a blank name gives "01()". When both ends are empty, the localized "all" text is
            // used.
            string title = string.Empty;
            if (this.GetDataByKey(from, "Number").Length > 0 && this.GetDataByKey(to, "Number").Length > 0)
            {
                title = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                title += "--";
                title += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (this.GetDataByKey(from, "Number").Length > 0)
            {
                title = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                title += "--";
            }
            else if (this.GetDataByKey(to, "Number").Length > 0)
            {
                title = "--";
                title += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                title = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.CRM);
            }

            return title;
        }

        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns the value's string form, or empty when the object or value is null or blank,
            // or when reading throws. This lets callers test Length without a null check.
            string result = string.Empty;
            try
            {
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    result = dy[key].ToString();
                }
            }
            catch
            {
                result = string.Empty;
            }
            return result;
        }
    }
}
