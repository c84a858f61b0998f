/*
 * Builds a member-card upgrade/downgrade report for the platform's report framework.
 * BuilderReportSqlAndTempTable calls GetRptData, which creates a scratch table name in tmpRptTbl
 * and fills it with per-day, per-target-card-type up and down counts; GetWhere supplies the filter
 * conditions. It then copies the GetRptFieldSql columns plus a sequence column into the
 * framework's table and truncates the scratch table. GetReportHeaders and GetReportTitles describe
 * the columns and filter captions, and GetDataByKey turns every filter read into a plain string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.App.CRM.Report
{
    /// <summary>
    /// 会员卡升降级报表
    /// </summary>
    [Description("会员卡升降级报表")]
    public class DE_CRM_CardLvlUpRpt : SysReportBaseService
    {
        /// <summary>
        /// Scratch table name shared between GetRptData, which assigns it, and
        /// BuilderReportSqlAndTempTable, which reads from and truncates it; it is empty until
        /// GetRptData runs.
        /// </summary>
        protected string tmpRptTbl = String.Empty;
        public override void Initialize()
        {
            // Report properties are set before base.Initialize so the base sees them.
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue("会员卡升降级报表", base.Context.UserLocale.LCID);
            base.Initialize();
        }
        /// <summary>
        /// 获取报表标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject filterDyn = filter.FilterParameter.CustomFilter;
            ReportTitles reportTitle = new ReportTitles();

            //日期段
            if (!String.IsNullOrWhiteSpace(GetDataByKey(filterDyn, "FBeginDate")))
            {
                // A begin or end date caption is added only when that filter value is non-blank,
                // so an open range yields no caption for that side.
                reportTitle.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(filterDyn, "FBeginDate")).ToShortDateString());
            }
            if (!String.IsNullOrWhiteSpace(GetDataByKey(filterDyn, "FEndDate")))
            {
                reportTitle.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(filterDyn, "FEndDate")).ToShortDateString());
            }

            // The card type caption uses the display value FDataValue of the selected object, not
            // its Id.
            if (filterDyn["FCardTypeId"] != null)
                reportTitle.AddTitle("FCardTypeId", ((DynamicObject)filterDyn["FCardTypeId"])["FDataValue"].ToString());
            return reportTitle;
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            var filterObj = filter.FilterParameter.ColumnInfo;
            DynamicObject filterCusterm = filter.FilterParameter.CustomFilter;

            // These keys must match the column names produced by GetRptFieldSql, since the
            // framework pairs headers with result columns by name.
            header.AddChild("FDate", new LocaleValue(ResManager.LoadKDString("日期", "016024000000465"), base.Context.UserLocale.LCID),
                Kingdee.BOS.SqlStorageType.Sqlvarchar, true);
            header.AddChild("FCardTypeName", new LocaleValue(ResManager.LoadKDString("目标卡类别", "016024000000473"), base.Context.UserLocale.LCID),
                Kingdee.BOS.SqlStorageType.Sqlvarchar, true);
            header.AddChild("UpSum", new LocaleValue(ResManager.LoadKDString("升级数量", "016024000000499"), base.Context.UserLocale.LCID),
                Kingdee.BOS.SqlStorageType.SqlInt, true);
            header.AddChild("DownSum", new LocaleValue(ResManager.LoadKDString("降级数量", "016024000000499"), base.Context.UserLocale.LCID),
                Kingdee.BOS.SqlStorageType.SqlInt, true);

            return header;
        }

        /// <summary>
        /// 生成报表sql
        /// </summary>
        /// <param name="filter">报表过滤条件</param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            DynamicObject filterObjs = filter.FilterParameter.CustomFilter;
            // KSQL_SEQ is a base-class template; formatting it with this order gives the sequence
            // column rows are numbered by, date first, then card type.
            KSQL_SEQ = string.Format(KSQL_SEQ, " FDate, FCardTypeId ASC");
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"/*dialect*/");
            // GetRptData must be appended before the SELECT so that tmpRptTbl already has its name
            // and contents when the result statement reads FROM it.
            sbSql.AppendLine(GetRptData(filter));
            //报表结果集
            sbSql.AppendLine(" SELECT ");
            sbSql.AppendLine(GetRptFieldSql());
            sbSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2} ", KSQL_SEQ, tableName, tmpRptTbl));
            DBUtils.Execute(base.Context, sbSql.ToString());
            sbSql.Clear();
            //清除临时表数据
            sbSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));
            DBUtils.Execute(base.Context, sbSql.ToString());
        }

        private string GetRptData(IRptParams filter)
        {
            var service = ServiceHelper.GetService<IDBService>();
            // The new name is stored in the field rather than returned, because
            // BuilderReportSqlAndTempTable needs it after this call.
            this.tmpRptTbl = service.CreateTemporaryTableName(base.Context);
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append(@"SELECT aa.*,bb.FDataValue as FCardTypeName ");
            sbSql.AppendLine(string.Format(" INTO {0}", this.tmpRptTbl));
            sbSql.Append(@"
                        FROM (
                            select fdate,fcardtypeid,SUM(upsum) upsum,SUM(downsum) downsum
                            from (
	                            select CONVERT(varchar(10),fdate,111) fdate , fnewcardtypeid fcardtypeid, count(fid) as upsum ,downsum = 0
	                            from  t_Crm_CardLvlUpLog 
	                            where fupdowntype = 0 ");
            // The same filter text is applied to both halves of the union so up and down counts
            // cover identical ranges.
            sbSql.Append(string.Format(@" {0} ", this.GetWhere(filter)));
            sbSql.Append(@"
                                group by CONVERT(varchar(10),fdate,111) , fnewcardtypeid
	                            union all
	                            select CONVERT(varchar(10),fdate,111) fdate , fnewcardtypeid fcardtypeid, upsum = 0 , count(fid) as downsum 
	                            from  t_Crm_CardLvlUpLog 
	                            where fupdowntype = 1 ");
            sbSql.Append(string.Format(@" {0} ", this.GetWhere(filter)));
            // The outer SUM merges the two halves. For example, 3 type-0 logs and 1 type-1 log for
            // one day and card type become one row with upsum 3 and downsum 1.
            sbSql.Append(@"
                                group by CONVERT(varchar(10),fdate,111) , fnewcardtypeid
                            ) t
                            group by fdate,fcardtypeid ) aa
                    ");

            // A left join keeps count rows whose card type has no matching entry in the fixed
            // assistant-data set (status 'C', forbid status 'A', locale 2052); their FCardTypeName
            // is then null.
            sbSql.Append(@"
                        left join (select e.FEntryId as FCardTypeId, ISNULL(el.FDATAVALUE, '') FDataValue
                        from T_BAS_ASSISTANTDATA t
                        left join T_BAS_ASSISTANTDATAENTRY e on e.FID = t.FID
                        left join T_BAS_ASSISTANTDATAENTRY_L el on el.FENTRYID = e.FENTRYID and el.FLOCALEID = 2052
                        where t.FID in ('a5e912a75ed143d39d8eb68cb4008208') and e.FDOCUMENTSTATUS = 'C' and e.FFORBIDSTATUS = 'A'
		               ) bb on aa.fcardtypeid = bb.FCardTypeId
                    ");
            return string.Format("({0}) ", String.Format(sbSql.ToString(), base.Context.UserLocale.LCID));
        }

        /// <summary>
        /// 构建过滤条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder sbWhere = new StringBuilder();
            DynamicObject filterObj = filter.FilterParameter.CustomFilter;
            var parentFilter = filter.GetParentReportFilter();
            //日期段
            if (this.GetDataByKey(filterObj, "FBeginDate").Length > 0)
            {
                // Single quotes are doubled because the value is spliced into the SQL text.
                sbWhere.AppendLine(string.Format(" AND FDATE >= '{0}'", filterObj["FBeginDate"].ToString().Replace("'", "''")));
            }
            if (this.GetDataByKey(filterObj, "FEndDate").Length > 0)
            {
                // The end bound is exclusive and one day past the end date, so rows at any time on
                // the end date itself are included.
                sbWhere.AppendLine(string.Format(" AND FDATE < DATEADD(DAY,1,'{0}') ", filterObj["FEndDate"].ToString().Replace("'", "''")));
            }

            // This checks that the selected object's string form is non-blank, then that its Id
            // exists, before filtering on the new card type.
            if (this.GetDataByKey(filterObj, "FCardTypeId").Length > 0)
                if (((DynamicObject)filterObj["FCardTypeId"])["Id"] != null)
                    sbWhere.AppendLine(string.Format(" AND FNewCardTypeId = '{0}' ", ((DynamicObject)filterObj["FCardTypeId"])["Id"].ToString().Replace("'", "''")));
            // Clearing QuickFilterString changes the shared filter as a side effect each time this
            // runs, and it runs once per union half.
            filter.FilterParameter.QuickFilterString = "";
            return sbWhere.ToString();
        }

        /// <summary>
        /// 组装报表字段SQL
        /// </summary>
        /// <returns></returns>
        protected string GetRptFieldSql()
        {

            StringBuilder sbSql = new StringBuilder();
            // The trailing commas must line up with BuilderReportSqlAndTempTable, which appends ",
            // sequence" after the last column.
            sbSql.AppendLine(" FDate, ");
            sbSql.AppendLine(" FCardTypeName, ");
            sbSql.AppendLine(" UpSum, ");
            sbSql.AppendLine(" DownSum ");
            return sbSql.ToString();
        }


        /// <summary>
        /// 关闭报表
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// 保留小数位数
        /// </summary>
        protected void SetDecimalControl()
        {
            List<DecimalControlField> list = new List<DecimalControlField>();
            DecimalControlField dd = new DecimalControlField();
            // Links the FPosBillAmt column's decimal places to the value in the FDecimal column.
            dd.ByDecimalControlFieldName = "FPosBillAmt";
            dd.DecimalControlFieldName = "FDecimal";
            list.Add(dd);
            this.ReportProperty.DecimalControlFieldList = list;
        }

        /// <summary>
        /// Builds a range caption as "Number(Name)--Number(Name)". A missing side is left blank
        /// around the "--", and if neither side has a Number the localized "全部" text is returned.
        /// </summary>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string title = string.Empty;
            if (this.GetDataByKey(from, "Number").Length > 0 && this.GetDataByKey(to, "Number").Length > 0)
            {
                title = String.Format("{0}({1})", this.GetDataByKey(from, "Number"), this.GetDataByKey(from, "Name"));
                title += "--";
                title += String.Format("{0}({1})", this.GetDataByKey(to, "Number"), this.GetDataByKey(to, "Name"));
            }
            else if (this.GetDataByKey(from, "Number").Length > 0)
            {
                title = String.Format("{0}({1})", this.GetDataByKey(from, "Number"), this.GetDataByKey(from, "Name"));
                title += "--";
            }
            else if (this.GetDataByKey(to, "Number").Length > 0)
            {
                title = "--";
                title += String.Format("{0}({1})", this.GetDataByKey(to, "Number"), this.GetDataByKey(to, "Name"));
            }
            else
            {
                title = ResManager.LoadKDString("全部", "016053000000042");
            }
            return title;
        }

        /// <summary>
        /// Returns an empty string when the object is null, the key's value is null or whitespace,
        /// or the lookup throws (for instance on an unknown key), so callers can test Length &gt; 0
        /// instead of checking for null.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            string value = string.Empty;
            try
            {
                if (dy != null)
                {
                    if (dy[key] != null)
                    {
                        if (!string.IsNullOrWhiteSpace(dy[key].ToString()))
                        {
                            value = dy[key].ToString();
                        }
                    }
                }
            }
            catch
            {
                value = string.Empty;
            }
            return value;
        }
    }
}
