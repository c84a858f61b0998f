/*
 * Builds a flat report that compares estimated turnover with actual point-of-sale turnover for
 * each selected organization and each day of a date range, and supplies its titles and summary
 * columns. When the report data is built, GetBillData fills a session temp table with one row per
 * organization per day via InitTempTable. It then joins audited estimate entries and summed POS
 * bills onto those rows, keeps one estimate per organization and day, and writes the result into
 * the report table. GetBillData does this only on SQL Server. GetReportTitles and InitTempTable
 * read the organizations and dates from the custom filter.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.FIN.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.CentralDistribution.Report.PlugIn
{
    [System.ComponentModel.Description("预估与实际营业额对比表服务端插件")]
    public class EstimateAndActualDiffRpt : SysReportBaseService
    {
        /// <summary>
        /// User locale id as text, filled in Initialize.
        /// </summary>
        private string LCID;

        public override void Initialize()
        {
            base.Initialize();

            LCID = base.Context.UserLocale.LCID.ToString();

            //系统报表需要设定此属性，确定报表类型（简单、复杂、树形）
            this.ReportProperty.DetailReportType = ReportType.REPORTTYPE_NORMAL;

            //单据缺省列设置：True-启用，False-禁用
            this.ReportProperty.IsUIDesignerColumns = true;

            //开启高级汇总
            this.ReportProperty.IsGroupSummary = true;
        }

        /// <summary>
        /// The report table named tableName is filled by GetBillData before the base implementation
        /// runs.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            //获取单据数据
            GetBillData(filter, tableName);

            base.BuilderReportSqlAndTempTable(filter, tableName);
        }

        /// <summary>
        /// 动态设置报表标题行信息
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            ReportTitles reportTitles = new ReportTitles();
            DynamicObject dyFilter = filter.FilterParameter.CustomFilter;
            //所选组织
            string orgNames = GetOrgNameList(dyFilter);

            //开始日期
            DateTime varBeginDate = Convert.ToDateTime(GetDataByKey(dyFilter, "FBeginDate")).Date;

            //截止日期
            DateTime varEndDate = Convert.ToDateTime(GetDataByKey(dyFilter, "FEndDate")).Date;

            reportTitles.AddTitle("FOrgNames", orgNames);
            reportTitles.AddTitle("FBeginDate", varBeginDate.ToShortDateString());
            reportTitles.AddTitle("FEndDate", varEndDate.ToShortDateString());

            return reportTitles;
        }

        /// <summary>
        /// Only the three amount columns get SUM totals; FDiffRate gets no summary.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> list = new List<SummaryField>();

            //高级汇总设置
            string[] summaryKeys = new string[]
            {
                "FEstimateAmt","FBillAmt","FDiff"
            };

            SummaryField summaryField = null;
            foreach (var item in summaryKeys)
            {
                //汇总类型：合计
                summaryField = new SummaryField(item, BOSEnums.Enu_SummaryType.SUM);

                list.Add(summaryField);
            }

            return list;
        }

        private void GetBillData(IRptParams filter, string tableName)
        {
            Context ctx = this.Context;

            StringBuilder sbSql = new StringBuilder();

            string sqlBillData = string.Empty;

            // On any other database type nothing is written to tableName.
            if (ctx.DatabaseType == DatabaseType.MSSqlServer)
            {
                using (SessionScope session = new SessionScope())
                {
                    #region 获取预估营业额单据数据

                    // Estimate header joined to its entries, restricted to bills in status 'C';
                    // used below as a derived table aliased #ete.
                    sbSql.AppendLine("select et.FBILLSTATUS, et.FDATASOURCE, et.FBILLNO, et.FDATE, et.FORGID, ete.FESTIMATEAMOUNT, ete.FESTIMATEDATE");
                    sbSql.AppendLine("from T_DE_EstimateTurnover et");
                    sbSql.AppendLine("inner join T_DE_EstimateTurnoverEntry ete on et.FID = ete.FID");
                    sbSql.AppendLine("where et.FBILLSTATUS = 'C'");

                    sqlBillData = sbSql.ToString();
                    sbSql.Clear();

                    #endregion

                    #region 获取实际营业额

                    //创建临时表
                    string tempTableName = DBUtils.CreateSessionTemplateTable(ctx, "T_DE_EstimateTurnover", GetTempTableCreateSql());

                    //插入数据
                    InitTempTable(ctx, filter.FilterParameter.CustomFilter, tempTableName);

                    sbSql.AppendLine("select");
                    sbSql.AppendLine("#ete.FORGID as FOrgId,");
                    sbSql.AppendLine("#ete.FDate as FComputeDate, --计算出预估营业额的日期");
                    sbSql.AppendLine("#ete.FDATASOURCE as FDataSource, --数据来源");
                    sbSql.AppendLine("orgl.FNAME as FUseOrgName, --组织名称");
                    sbSql.AppendLine("tp.FDate as FEstimateDate, --预估日期");
                    // Missing estimates or POS amounts count as 0, and all amounts are cast to two
                    // decimals.
                    sbSql.AppendLine("CONVERT(decimal(11,2), ISNULL(#ete.FESTIMATEAMOUNT,0)) as FEstimateAmt, --预估金额");
                    sbSql.AppendLine("CONVERT(decimal(11,2), ISNULL(pb.BillAmt,0)) as FBillAmt, --实际金额");
                    sbSql.AppendLine("CONVERT(decimal(11,2), ISNULL(pb.BillAmt,0) - ISNULL(#ete.FESTIMATEAMOUNT,0)) as FDiff, --实际与预估的差值");
                    // The rate is diff divided by actual, times 100, and is 0 when actual is null
                    // or 0. Example: estimate 800 and actual 1000 give FDiff 200 and FDiffRate
                    // 20.00.
                    sbSql.AppendLine("(case when pb.BillAmt is null or pb.BillAmt = 0 then 0 else CONVERT(decimal(11,2), (pb.BillAmt - ISNULL(#ete.FESTIMATEAMOUNT,0)) / pb.BillAmt * 100) end) as FDiffRate --差异率");
                    sbSql.AppendLine($"from {tempTableName} as tp");
                    // Left joins from the temp table keep a row for every organization and day,
                    // even with no estimate or sales.
                    sbSql.AppendLine($"left join ({sqlBillData}) as #ete on #ete.FESTIMATEDATE = tp.FDate and #ete.FORGID = tp.FOrgId");
                    // POS bills are summed per shop, day and status, and only the status 'C' sum
                    // is matched to the organization and day.
                    sbSql.AppendLine($"left join (select ShopDay, sum(BillAmt) as BillAmt,FSHOPID, FDOCUMENTSTATUS from POS_BILLInfo group by ShopDay, FSHOPID, FDOCUMENTSTATUS) as pb " +
                        $"on pb.FSHOPID = tp.FOrgId and pb.ShopDay = tp.FDate and pb.FDOCUMENTSTATUS = 'C'");
                    // This is an inner join, so an organization with no name in the user's locale
                    // drops out of the result.
                    sbSql.AppendLine($"inner join T_ORG_ORGANIZATIONS_L as orgl on orgl.FORGID = tp.FOrgId and orgl.FLOCALEID = {ctx.UserLocale.LCID.ToString()}");

                    // When several estimate entries target the same organization and date, GroupId
                    // 1 marks the one with the highest FDataSource, then the latest FDate on the
                    // estimate bill.
                    string sqlOrderBill = $"select ROW_NUMBER()over(PARTITION by T1.FEstimateDate, T1.FOrgId order by T1.FDataSource desc, T1.FComputeDate desc) GroupId,* from ({sbSql.ToString()}) as T1";
                    // Only GroupId 1 rows are kept, numbered by organization name and estimate
                    // date into FIdentityId, and select-into creates tableName.
                    sqlOrderBill = $"/*dialect*/select ROW_NUMBER() OVER(ORDER BY T2.FUseOrgName, T2.FEstimateDate) as FIdentityId, T2.* into {tableName} from ({sqlOrderBill}) as T2 where GroupId = 1";
                    DBUtils.Execute(ctx, sqlOrderBill);

                    //删除临时表
                    DBUtils.DropSessionTemplateTable(ctx, tempTableName);

                    #endregion
                }
            }
        }

        /// <summary>
        /// 创建临时表Sql
        /// </summary>
        /// <returns></returns>
        private string GetTempTableCreateSql()
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine("(");
            // FId is an identity column, so the inserts in InitTempTable can give only the
            // organization and date without a column list.
            sbSql.AppendLine("FId int IDENTITY(1,1) not null,");
            sbSql.AppendLine("FOrgId int,");
            sbSql.AppendLine("FDate datetime");
            sbSql.AppendLine(")");

            return sbSql.ToString();
        }

        /// <summary>
        /// 插入日期区间日期范围(根据组织)
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dyFilter"></param>
        private void InitTempTable(Context ctx, DynamicObject dyFilter, string tempTableName)
        {
            //获取筛选的组织
            var ownerOrgList = dyFilter.GetValue<DynamicObjectCollection>("FOrgMul");

            //起始时间
            var beginDate = Convert.ToDateTime(GetDataByKey(dyFilter, "FBeginDate"));
            //结束时间
            var endDate = Convert.ToDateTime(GetDataByKey(dyFilter, "FEndDate"));

            List<string> sqlList = new List<string>();
            foreach (var orgItem in ownerOrgList)
            {
                var orgInfo = orgItem.GetValue<DynamicObject>("FOrgMul");

                // The range includes both ends. For example, two organizations over three days
                // give six inserts, and a begin date after the end date gives none.
                for (DateTime dateItem = beginDate; DateTime.Compare(dateItem, endDate) <= 0; dateItem = dateItem.AddDays(1))
                {
                    // The date is written as quoted text in the current culture's DateTime format.
                    sqlList.Add($"insert into {tempTableName} values ({orgInfo["Id"]}, '{dateItem}')");
                }
            }

            DBUtils.ExecuteBatch(ctx, sqlList, sqlList.Count);
        }

        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns the value as text, or an empty string when the object or value is null or
            // blank.
            return dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()) ? dy[key].ToString() : string.Empty;
        }

        private string GetOrgNameList(DynamicObject dyFilter)
        {
            string orgNameList = string.Empty;
            var orgList = dyFilter.GetValue<DynamicObjectCollection>("FOrgMul");
            foreach (var org in orgList)
            {
                var orgInfo = org.GetValue<DynamicObject>("FOrgMul");
                // Each organization adds ";[number]name", so two organizations build
                // ";[01]A;[02]B".
                orgNameList += $";[{orgInfo["Number"]}]{orgInfo["Name"]}";
            }

            // Drops the leading ";". With no organization selected the string is empty and
            // Substring(1) throws.
            return orgNameList.Substring(1);
        }
    }
}
