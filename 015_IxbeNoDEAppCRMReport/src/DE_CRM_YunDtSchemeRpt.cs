/*
 * Lists marketing schemes of three kinds (whole-order food gift, food buy-and-give, and customer
 * discount). A scheme is listed when it has FCBYUNDT '1', document status 'C', forbid status 'A',
 * and dates that overlap the filter range, with one row per scheme and applicable organization.
 * BuilderReportSqlAndTempTable runs the steps in a fixed order. CreateTmpTbl names a temporary
 * table. InsertTmpTbl calls GetWhere to fill the shared fields orgFilterWhere and dateFilterWhere,
 * then unions the three scheme tables into that table. SendDataToSysTbl copies the rows with a row
 * sequence into the platform table, and the temporary rows are then truncated.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Core.Report;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using System.Text;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.App.CRM.Report
{
    [Description("云店通营销方案生效查询报表服务插件")]
    [HotUpdate()]
    public class DE_CRM_YunDtSchemeRpt : SysReportBaseService
    {
        /// <summary>
        /// Temporary table name set by CreateTmpTbl and read by the insert, the copy and the
        /// truncate.
        /// </summary>
        protected string tmpRptTbl = string.Empty;
        /// <summary>
        /// Organization condition. It starts empty and GetWhere sets it only when an organization
        /// is chosen. It is placed inside each branch's organization subquery.
        /// </summary>
        protected string orgFilterWhere = string.Empty;
        /// <summary>
        /// Date overlap condition, which GetWhere rebuilds on each call.
        /// </summary>
        protected string dateFilterWhere = string.Empty;
        public override void Initialize()
        {
            // Group summary is off, and this class defines no summary columns.
            base.ReportProperty.IsGroupSummary = false;
            base.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            base.ReportProperty.ReportName = new LocaleValue("云店通营销方案生效查询报表", this.Context.UserLocale.LCID);
            base.Initialize();
        }

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject dyFilter = filter.FilterParameter.CustomFilter;

            // When no organization is chosen, the base titles are returned. The date titles are
            // added only for non-blank values.
            if (dyFilter["FApplyOrgId"] == null || string.IsNullOrWhiteSpace(dyFilter["FApplyOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }

            ReportTitles result = new ReportTitles();

            if (!string.IsNullOrWhiteSpace(this.GetDataByKey(dyFilter, "FBeginDate")))
            {
                result.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(dyFilter, "FBeginDate")).ToShortDateString());
            }
            if (!string.IsNullOrWhiteSpace(this.GetDataByKey(dyFilter, "FEndDate")))
            {
                result.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(dyFilter, "FEndDate")).ToShortDateString());
            }
            return result;
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();

            var columnInfo = filter.FilterParameter.ColumnInfo;
            DynamicObject parameter = filter.FilterParameter.CustomFilter;

            // Header keys match the aliases in the temporary table. FGUID, the ids and FFormId are
            // copied to the report table but get no header here.
            header.AddChild("FApplyOrgName", new LocaleValue("适用组织", this.Context.UserLocale.LCID));
            header.AddChild("FNumber", new LocaleValue("方案编码", this.Context.UserLocale.LCID));
            header.AddChild("FTypeName", new LocaleValue("方案类型", this.Context.UserLocale.LCID));
            header.AddChild("FName", new LocaleValue("方案名称", this.Context.UserLocale.LCID));
            header.AddChild("FCreateOrgName", new LocaleValue("创建组织", this.Context.UserLocale.LCID));
            header.AddChild("FBeginDate", new LocaleValue("方案开始时间", this.Context.UserLocale.LCID), SqlStorageType.SqlDatetime);
            header.AddChild("FEndDate", new LocaleValue("方案结束时间", this.Context.UserLocale.LCID), SqlStorageType.SqlDatetime);
            return header;
        }

        /// <summary>
        /// 构建报表相关的SQL及临时表
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // The order matters: the table name must exist before the insert uses it, and the copy
            // reads what the insert wrote.
            CreateTmpTbl();
            InsertTmpTbl(filter);
            SendDataToSysTbl(filter, tableName);
            //清空数据
            StringBuilder strSql = new StringBuilder();
            // Only the rows are removed; the temporary table itself remains.
            strSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));
            DBUtils.Execute(this.Context, strSql.ToString());
        }

        /// <summary>
        /// 创建临时表
        /// </summary>
        private void CreateTmpTbl()
        {
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            // Each build takes a new temporary table name.
            tmpRptTbl = dbService.CreateTemporaryTableName(this.Context);
        }

        /// <summary>
        /// 插入临时表
        /// </summary>
        /// <param name="filter"></param>
        private void InsertTmpTbl(IRptParams filter)
        {
            StringBuilder strSql = new StringBuilder();
            // GetWhere must run before the SQL below, which formats both shared condition fields
            // into it.
            GetWhere(filter);
            strSql.AppendLine("/*dialect*/");

            strSql.AppendLine(string.Format("select * INTO {0}", tmpRptTbl));
            // Each branch right-joins a scheme table to its own applicable-organization entity,
            // with {0} limiting those organizations. The WHERE clause on the scheme columns then
            // drops entity rows with no matching scheme. Each row gets a NEWID() key, a fixed type
            // caption and the scheme's form id. Names come from localized rows with locale id
            // 2052.
            strSql.AppendLine(string.Format(" from \r\n                                  (\r\nselect NEWID() as FGUID,b.FAPPLYORGID as FApplyOrgId ,b.FNAME as FApplyOrgName,tcg.FNUMBER,'整单送食品方案' as FTypeName,tcgl.FNAME as FName,\r\ntcg.FCREATEORGID as FCreateOrgId,c.FNAME as FCreateOrgName,tcg.FSTARTDATE as FBeginDate,tcg.FENDDATE as FEndDate,'DE_CRM_GiftFoodScheme' as FFormId\r\n from T_CRM_GiftFoodScheme tcg\r\n left join T_CRM_GiftFoodScheme_L tcgl on tcgl.FID=tcg.FID\r\n right join(select FID ,FAPPLYORGID,a.FNAME from T_CRM_ZdsspApplyOrgEntity tcz left join T_ORG_ORGANIZATIONS_L a on a.FORGID=tcz.FAPPLYORGID and a.FLOCALEID=2052 where 1=1 {0}) b  on b.FID= tcg.FID\r\n left join T_ORG_ORGANIZATIONS_L c on c.FORGID= tcg.FCREATEORGID and c.FLOCALEID=2052\r\nwhere tcg.FCBYUNDT='1' and  tcg.FDOCUMENTSTATUS='C' and tcg.FFORBIDSTATUS='A' {1}\r\n\r\n union all\r\n\r\n select NEWID() as FGUID,b.FAPPLYORGID as FApplyOrgId ,b.FNAME as FApplyOrgName,tcg.FNUMBER,'食品买送方案' as FTypeName,tcgl.FNAME as FName,\r\ntcg.FCREATEORGID as FCreateOrgId,c.FNAME as FCreateOrgName,tcg.FSTARTDATE as FBeginDate,tcg.FENDDATE as FEndDate,'DE_CRM_BuyTakeSendScheme' as FFormId\r\n from T_CRM_BuySendScheme tcg\r\n left join T_CRM_BuySendScheme_L tcgl on tcgl.FID=tcg.FID\r\n right join(select FID ,FAPPLYORGID,a.FNAME from T_CRM_SpmsApplyOrgEntity tcz left join T_ORG_ORGANIZATIONS_L a on a.FORGID=tcz.FAPPLYORGID and a.FLOCALEID=2052 where  1=1 {0}) b  on b.FID= tcg.FID\r\n left join T_ORG_ORGANIZATIONS_L c on c.FORGID= tcg.FCREATEORGID and c.FLOCALEID=2052\r\nwhere tcg.FCBYUNDT='1' and  tcg.FDOCUMENTSTATUS='C' and tcg.FFORBIDSTATUS='A' {1}\r\n\r\n union all\r\n\r\n  select NEWID() as FGUID,b.FAPPLYORGID as FApplyOrgId ,b.FNAME as FApplyOrgName,tcg.FNUMBER,'客户折扣优惠方案' as FTypeName,tcgl.FNAME as FName,\r\ntcg.FCREATEORGID as FCreateOrgId,c.FNAME as FCreateOrgName,tcg.FSTARTDATE as FBeginDate,tcg.FENDDATE as FEndDate,'DE_CRM_Normal_DiscPrefScheme' as FFormId\r\n from T_CRM_Normal_DiscPrefScheme tcg\r\n left join T_CRM_Normal_DiscPrefScheme_L tcgl on tcgl.FID=tcg.FID\r\n right join(select FID ,FAPPLYORGID,a.FNAME from T_CRM_KhzkyhApplyOrgEntity tcz left join T_ORG_ORGANIZATIONS_L a on a.FORGID=tcz.FAPPLYORGID and a.FLOCALEID=2052 where   1=1 {0}) b  on b.FID= tcg.FID\r\n left join T_ORG_ORGANIZATIONS_L c on c.FORGID= tcg.FCREATEORGID and c.FLOCALEID=2052\r\nwhere tcg.FCBYUNDT='1' and  tcg.FDOCUMENTSTATUS='C' and tcg.FFORBIDSTATUS='A' {1}\r\n                                   ) as tt\r\n                                  ", orgFilterWhere, dateFilterWhere));

            DBUtils.Execute(this.Context, strSql.ToString());
        }

        /// <summary>
        /// 为取数SQL添加sqlWhere过滤条件
        /// </summary>
        /// <param name="filter"></param>
        private void GetWhere(IRptParams filter)
        {
            DynamicObject filterParameter = filter.FilterParameter.CustomFilter;
            var parentFilterParameter = filter.GetParentReportFilter();

            string stime = "";
            // Without an end date, the upper bound is DateTime.MaxValue in short date form.
            // Without a begin date, the lower bound stays empty.
            string etime = DateTime.MaxValue.ToShortDateString();
            if (this.GetDataByKey(filterParameter, "FApplyOrgId").Length > 0)
            {
                // Only one organization id is supported, and it is converted to a number before it
                // is placed in the SQL.
                orgFilterWhere = string.Format(" AND tcz.FAPPLYORGID = {0} ", Convert.ToInt64(filterParameter["FApplyOrgId"]));
            }
            if (this.GetDataByKey(filterParameter, "FBeginDate").Length > 0)
            {
                DateTime d = Convert.ToDateTime(filterParameter["FBeginDate"]);
                stime = d.ToShortDateString();
            }
            if (this.GetDataByKey(filterParameter, "FEndDate").Length > 0)
            {
                etime= Convert.ToDateTime(filterParameter["FEndDate"]).ToShortDateString();
            }
            // The three branches keep a scheme that starts inside the range, spans the whole
            // range, or ends inside it. For a range of day 10 to day 20, a scheme from day 5 to
            // day 25 matches the middle branch, and one from day 15 to day 30 matches the first.
            dateFilterWhere = string.Format(" AND ((tcg.FSTARTDATE>='{0}' and tcg.FSTARTDATE<='{1}') or (tcg.FSTARTDATE<='{0}' and tcg.FENDDATE>='{1}') \r\nor (tcg.FENDDATE>='{0}' and tcg.FENDDATE<='{1}'))",stime,etime);
            // 不需要再针对快捷查询字段进行过滤
            filter.FilterParameter.QuickFilterString = "";
        }

        /// <summary>
        /// 发送数据到SysTbl
        /// </summary>
        private void SendDataToSysTbl(IRptParams filter, string tableName)
        {
            StringBuilder strSql = new StringBuilder();

            string seqSql;
            // The user's sort string orders the row sequence when one is given; otherwise rows are
            // ordered by FApplyOrgId.
            if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(filter.FilterParameter.SortString))
            {
                seqSql = string.Format(KSQL_SEQ, filter.FilterParameter.SortString);
            }
            else
            {
                seqSql = string.Format(KSQL_SEQ, "FApplyOrgId ");
            }

            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(this.GetRptFieldSql());
            strSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2} ", seqSql, tableName, tmpRptTbl));

            // The platform filter string is applied to the temporary table's columns during the
            // copy.
            if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(filter.FilterParameter.FilterString))
            {
                strSql.AppendLine(string.Format(" WHERE {0} ", filter.FilterParameter.FilterString));
            }
            DBUtils.Execute(this.Context, strSql.ToString());
        }

        /// <summary>
        /// 获取动态对象列集合
        /// </summary>
        /// <returns></returns>
        private string GetRptFieldSql()
        {
            // Every column in the temporary table is copied, including FGUID and FFormId, which
            // have no header.
            return @"
               FGUID,
               FApplyOrgId, 
               FApplyOrgName,
               FNumber,
               FName,              
               FTypeName,
               FBeginDate, 
               FEndDate,
               FCreateOrgId,
               FCreateOrgName,
               FFormId";
        }
    }
}
