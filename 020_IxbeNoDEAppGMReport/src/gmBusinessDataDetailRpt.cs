/*
 * Builds a catering business detail report from business data documents, which are filtered by
 * organization, date range and indicator class. BuilderReportSqlAndTempTable runs first and reads
 * the filter into the instance fields: either the report's own filter or the parent report's
 * current row when drilled into. It then fills a private temporary table with summed income and
 * cost amounts and their class percentages, and copies that table into the platform's table with a
 * row sequence. GetReportTitles reads the same fields, so it depends on the build having run.
 * CloseReportInstance drops the private table.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Report;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.SCM.App;
using Kingdee.BOS.Core.Enums;

namespace IxbeNo.DE.App.GM.Report
{
    /// <summary>
    /// 团餐营业明细报表服务器插件
    /// </summary>
    [Description("团餐营业明细报表服务器插件")]
    public class GmBusinessDataDetailRpt : SysReportBaseService
    {
        /// <summary>
        /// Holds the name of the private temporary table between CreateRptTbl and DropTmpTbl; an
        /// empty value means there is nothing to drop.
        /// </summary>
        private string tmpRptTbl = string.Empty; //数据底表
        /// <summary>
        /// Organization ids as numeric strings, joined unquoted into SQL IN lists by both the title
        /// and data queries.
        /// </summary>
        List<string> orgidList;
        string beginDate;
        string endDate;
        /// <summary>
        /// Indicator class entry ids with single quotes already doubled, so they can be placed
        /// inside quoted SQL IN lists.
        /// </summary>
        List<string> indClassList;

        /// <summary>
        /// True on the drill-down path, where no class filter is applied and the title lists every
        /// class of the two fixed assistant data groups.
        /// </summary>
        bool isIndClass;

        public override void Initialize()
        {
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.IsUIDesignerColumns = true; //是否固定所有列
            // Rows are keyed by organization id, the only identifier column the private table
            // carries into the result.
            this.ReportProperty.PrimaryKeyFieldName = "FOrgid"; // 主键字段   
            this.ReportProperty.SimpleAllCols = false;
            base.Initialize();
        }

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            ReportTitles titles = new ReportTitles();
            // Organizations are resolved to names in the user's locale, and repeated names are
            // joined with semicolons.
            DynamicObject filterParam = filter.FilterParameter.CustomFilter;
            //组织
            string sql = string.Format(@"select b.fname from T_ORG_Organizations a
                                        left join T_ORG_Organizations_l b on a.forgid=b.forgid
                                        where a.forgid in ({0}) and b.FLOCALEID = {1} ", string.Join(",", orgidList), this.Context.UserLocale.LCID);
            DynamicObjectCollection orgTxt = DBUtils.ExecuteDynamicObject(this.Context, sql);
            //指标类型
            string indHql = ""; //指标类型
            // A class filter exists only on the direct-filter path, so only then are the selected
            // entry ids translated.
            if (!isIndClass)
            {
                indHql = string.Format("SELECT  FDATAVALUE FROM T_BAS_ASSISTANTDATAENTRY_L WHERE FENTRYID IN ('{0}') and FLOCALEID = {1} ", string.Join("','", indClassList), this.Context.UserLocale.LCID);
            }
            else
            {
                // On the drill-down path, all entries of the two assistant data groups are listed
                // in number order instead.
                indHql = string.Format(@"SELECT a.FENTRYID,b.FDATAVALUE FROM T_BAS_ASSISTANTDATAENTRY a
                                        INNER JOIN T_BAS_ASSISTANTDATAENTRY_L b ON a.FENTRYID=b.FENTRYID
                                        WHERE fid IN ('5dae568da3928a', '5da7c7f4d69151')
                                        AND b.FLOCALEID={0}
                                        ORDER BY FNUMBER", this.Context.UserLocale.LCID);
            }
            DynamicObjectCollection indTxt = DBUtils.ExecuteDynamicObject(this.Context, indHql);
            List<string> orgs = new List<string>();
            foreach (DynamicObject item in orgTxt)
            {
                orgs.Add(item["fname"].ToString());
            }
            List<string> inds = new List<string>();
            foreach (DynamicObject item in indTxt)
            {
                inds.Add(item["FDATAVALUE"].ToString());
            }
            titles.AddTitle("FOrgIDList", string.Join(";", orgs));
            titles.AddTitle("FindClass", string.Join(";", inds));
            titles.AddTitle("FBeginDate", beginDate);
            titles.AddTitle("FEndDate", endDate);
            return titles;
        }


        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> list = new List<SummaryField>();
            // Only the amount column gets a grand total; percentages are not summed.
            SummaryField row = new SummaryField("FAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(row);
            return list;
        }


        public override void CloseReportInstance()
        {
            //临时数据表要删除
            DropTmpTbl();
            base.CloseReportInstance();
        }


        #region 算法实现

        /// <summary>
        /// 构建数据库，并销毁
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // The sort order is checked before it is spliced into the ROW_NUMBER clause. An empty
            // or rejected sort string falls back to organization id.
            using (SessionScope scope = new SessionScope())
            {
                try
                {
                    string sorderby = "";
                    if (filter.FilterParameter.SortString.Length > 0 && IsValidSortString(filter.FilterParameter.SortString))
                    {
                        sorderby = filter.FilterParameter.SortString;
                    }
                    else
                    {
                        sorderby = "FOrgid";
                    }

                    KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sorderby);
                    orgidList = new List<string>();
                    indClassList = new List<string>();
                    // A non-null parent filter means this report was opened from another report's
                    // row. In that case the report takes that row's organization and the parent's
                    // dates, and writes the dates back into its own filter.
                    var pfilter = filter.GetParentReportFilter();
                    if (pfilter != null)
                    {
                        var pRow = filter.GetParentReportCurrentRow();
                        orgidList.Add(Convert.ToInt64(pRow["FOrgID"]).ToString());
                        filter.FilterParameter.CustomFilter["FBeginDate"] = pfilter.CustomFilter["FBeginDate"];
                        filter.FilterParameter.CustomFilter["FEndDate"] = pfilter.CustomFilter["FEndDate"];
                        beginDate = Convert.ToDateTime(pfilter.CustomFilter["FBeginDate"]).ToShortDateString();
                        endDate = Convert.ToDateTime(pfilter.CustomFilter["FEndDate"]).ToShortDateString();
                        isIndClass = true;
                    }
                    else
                    {
                        // Organizations come from the multi-select field's FOrgid_id values, and
                        // dates are reduced to short date strings for the SQL text.
                        DynamicObject filterParam = filter.FilterParameter.CustomFilter;
                        beginDate = Convert.ToDateTime(filterParam["FBeginDate"]).ToShortDateString();
                        endDate = Convert.ToDateTime(filterParam["FEndDate"]).ToShortDateString();
                        DynamicObjectCollection cols = filterParam["FOrgid"] as DynamicObjectCollection;
                        foreach (DynamicObject item in cols)
                        {
                            orgidList.Add(Convert.ToInt64(item["FOrgid_id"]).ToString());
                        }
                        //指标分类
                        string[] str = filterParam["FIndicatorsClass"].ToString().Split(',');
                        for (int i = 0; i < str.Count(); i++)
                        {
                            indClassList.Add(str[i].ToString().Replace("'", "''"));
                        }
                        isIndClass = false;
                    }
                    //清空之前数据
                    this.DropTmpTbl();
                    //创建过滤数据临时表
                    CreateRptTbl();


                    //获取过滤数据表
                    System.Data.DataTable dt = CreateDt(this.tmpRptTbl);
                    //获取源数据并写入临时表
                    QueryDataAndSetDt(dt);
                    //临时表结构重写查询过程
                    string seqTableSql = $@"/*dialect*/select {KSQL_SEQ},a.* into {tableName}
                                        from (select * from {this.tmpRptTbl}) a
                                        ";
                    DBUtils.Execute(Context, seqTableSql);
                    //执行基类的构建数据库
                    base.BuilderReportSqlAndTempTable(filter, tableName);
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message);
                }
            }
        }

        /// <summary>
        /// 排序字符串只允许“字段名 [ASC|DESC]”的逗号分隔列表
        /// </summary>
        /// <param name="sortString"></param>
        /// <returns></returns>
        private static bool IsValidSortString(string sortString)
        {
            // Each comma part must be one or two tokens: a column name made only of letters,
            // digits, underscores or dots, and an optional ASC or DESC. For example, "FOrgid DESC,
            // t.FAmt" passes. An empty part such as in "a,,b" fails, as does any part containing a
            // semicolon or parenthesis.
            foreach (string part in sortString.Split(','))
            {
                string[] tokens = part.Trim().Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length == 0 || tokens.Length > 2)
                {
                    return false;
                }
                if (!tokens[0].All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.'))
                {
                    return false;
                }
                if (tokens.Length == 2
                    && !tokens[1].Equals("ASC", StringComparison.OrdinalIgnoreCase)
                    && !tokens[1].Equals("DESC", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 内存数据写入数据集并加入到数据库
        /// </summary>
        /// <param name="dt"></param>
        private void QueryDataAndSetDt(System.Data.DataTable dt)
        {
            //指标分类
            string indHql = "";
            // With no class filter, the extra condition stays empty and the {3} slot adds nothing.
            if (!isIndClass)
            {
                indHql = $"AND indClass IN ('{string.Join("','", indClassList)}')";
            }

            // Doubled braces survive interpolation as {0}..{4}, which string.Format then fills
            // with organization ids, begin date, end date, class condition and locale. Income
            // entries are always marked '1', while cost entries carry their own flag. Only flagged
            // rows of documents with status C and cancel status A are summed per organization,
            // class and project.
            string hql = $@"/*dialect*/ SELECT FORGID,indClass,indProject,entc.FDATAVALUE as classname,entp.FDATAVALUE as projectname,SUM(amt) AS amt
                          FROM  ( SELECT    a.FORGID ,
										a.FDATE ,
										a.fid ,
										b.FINCOMEINDICATORS AS indClass ,
										b.FINCOMETIMES AS indProject ,
										b.FActualShopAmt AS amt,
										a.FDOCUMENTSTATUS,
										a.FCANCELSTATUS,
										'1' AS FISCALCUTE
								  FROM      T_GM_BusData a
											LEFT JOIN T_GM_BusDataIncomeEntry b ON a.FID = b.FID
								  UNION ALL
								  SELECT    a.FORGID ,
										a.FDATE ,
										a.fid ,
										c.FINDICATORCLASS AS indClass ,
										c.FIDICATORPROJECT AS indProject ,
										c.FCostAmt AS amt,
										a.FDOCUMENTSTATUS,
										a.FCANCELSTATUS,
										c.FISCALCUTE
								  FROM      T_GM_BusData a
											LEFT JOIN T_GM_BusDataCostEntry c ON a.FID = c.FID
								) t 
								LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L entc ON t.indClass=entc.FENTRYID and entc.FLOCALEID = {{4}}
								LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L entp ON t.indProject=entp.FENTRYID and entp.FLOCALEID = {{4}}
								WHERE FORGID IN ({{0}}) AND FDATE >= '{{1}}' AND FDATE <='{{2}}' {{3}} AND FDOCUMENTSTATUS='C' AND FCANCELSTATUS='A' AND FISCALCUTE='1'
					  GROUP BY  FORGID ,indClass,indProject,entc.FDATAVALUE,entp.FDATAVALUE
                      ORDER BY t.FORGID";
            string sql = string.Format(hql, string.Join(",", orgidList), beginDate, endDate, indHql, this.Context.UserLocale.LCID);
            DynamicObjectCollection dyds = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(this.Context, sql);
            // Each result row becomes one staged row that keeps the class and project names, not
            // their ids. The rate starts at 0 and is filled in by the update below.
            int lens = dyds.Count();

            if (lens > 0)
            {
                foreach (DynamicObject dy in dyds)
                {
                    DataRow row = dt.NewRow();
                    row["FOrgid"] = Convert.ToInt32(dy["FORGID"]);
                    row["FIndicatorsClass"] = dy["classname"].ToString();
                    row["FIndicatorsProject"] = dy["projectname"].ToString();
                    row["FAmt"] = Convert.ToDecimal(dy["amt"]);
                    row["FIndicateRate"] = 0;
                    dt.Rows.Add(row);
                }
            }
            // The DataTable is named after the temporary table, so the rows are inserted there.
            // The call also runs when no rows were read.
            Kingdee.BOS.App.Data.DBUtils.BulkInserts(Context, dt);


            //计算指标分类占比
            if (lens > 0)
            {
                // Each row's share of its organization and class total, as a percent with two
                // decimals. For example, a class total of 200 and a row of 50 give 25.00; a zero
                // total gives 0. Grouping is by class name, because the id is not stored.
                string updatesql = $@"/*dialect*/ UPDATE t1
                                                    SET FIndicateRate = (case t2.Amount when 0 THEN 0 ELSE Convert(decimal(18,2),t1.FAmt/t2.Amount*100) end)
                                                    from {tmpRptTbl} AS t1
                                                    inner join (
                                                    select FOrgid,FIndicatorsClass,SUM(FAmt) as Amount from {tmpRptTbl}
                                                    where 1=1 
                                                    GROUP by FOrgid,FIndicatorsClass
                                                    )  t2
                                                    on t1.FOrgid=t2.FOrgid AND t1.FIndicatorsClass=t2.FIndicatorsClass";
                // Runs with the ambient transaction suppressed, as the table creation does.
                using (var tran = new KDTransactionScope(System.Transactions.TransactionScopeOption.Suppress))
                {
                    DBUtils.Execute(this.Context, updatesql);
                    tran.Complete();
                }
            }
        }

        /// <summary>
        /// 创建源数据的临时表
        /// </summary>
        private void CreateRptTbl()
        {
            // The platform supplies a fresh temporary table name for each build.
            IDBService ids = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            tmpRptTbl = ids.CreateTemporaryTableName(this.Context);
            // FGUID has a NEWID() default and is absent from the DataTable, so the database fills
            // it. The other column names and types match CreateDt.
            string createTableSql = $@" CREATE TABLE {tmpRptTbl} ( 
                    FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()) ,    --行唯一标识
                    FOrgid  INT NOT NULL DEFAULT(0),                 --组织id 
                    FIndicatorsClass VARCHAR(50) NOT NULL DEFAULT(''), --指标分类
                    FIndicatorsProject VARCHAR(50) NOT NULL DEFAULT(''),--指标项目
                    FAmt DECIMAL(23,2)  NOT NULL DEFAULT(0),  --金额
                    FIndicateRate DECIMAL(23,2)  NOT NULL DEFAULT(0)  --指标分类占比
                    )";
            //创建源数据的临时表
            using (var tran = new KDTransactionScope(System.Transactions.TransactionScopeOption.Suppress))
            {
                DBUtils.Execute(this.Context, createTableSql);
                tran.Complete();
            }
        }

        /// <summary>
        /// 创建返回的源表结构
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private System.Data.DataTable CreateDt(string tableName)
        {
            // Column names must match the temporary table's columns, because these rows are bulk
            // inserted into it.
            System.Data.DataTable dt = new System.Data.DataTable(tableName);

            DataColumn FOrgid = new DataColumn("FOrgid", typeof(int));
            DataColumn FIndicatorsClass = new DataColumn("FIndicatorsClass", typeof(string));
            DataColumn FIndicatorsProject = new DataColumn("FIndicatorsProject", typeof(string));
            DataColumn FAmt = new DataColumn("FAmt", typeof(decimal));
            DataColumn FIndicateRate = new DataColumn("FIndicateRate", typeof(decimal));

            dt.Columns.Add(FOrgid);
            dt.Columns.Add(FIndicatorsClass);
            dt.Columns.Add(FIndicatorsProject);
            dt.Columns.Add(FAmt);
            dt.Columns.Add(FIndicateRate);
            return dt;
        }

        /// <summary>
        /// 删除临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            // The field is cleared before the drop, so a second call, as from CloseReportInstance
            // after a rebuild, has nothing to remove.
            List<string> tables = new List<string>();
            if (!string.IsNullOrWhiteSpace(tmpRptTbl))
            {
                tables.Add(tmpRptTbl);
                tmpRptTbl = "";
            }
            if (tables.Count > 0)
            {
                // Drops through the temporary table service, which takes a set of names and
                // receives at most one here.
                var tmpService = IxbeNo.SCM.App.ServiceHelper.GetService<ITemporaryTableService>();
                tmpService.DropTable(this.Context, new HashSet<string>(tables));
            }
        }
        #endregion
    }

}
