/*
 * Builds a per-organization summary report for a date range, covering business income, cost
 * categories, profit, profit margin and meal counts, as a server-side plugin of the report
 * framework. BuilderReportSqlAndTempTable reads the filter into the organization list and date
 * fields. It then drops any earlier work table, creates a new one with CreateRptTbl, fills it
 * through QueryDataAndSetDt, and copies it into the framework's table with a row number.
 * GetReportTitles reads those same fields, so the build must run before it. CreateDt's column list
 * sets the shape of the bulk-inserted rows and also serves as the whitelist of sortable columns,
 * and CloseReportInstance drops the work table.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using ServiceHelper = Kingdee.BOS.App.ServiceHelper;

namespace IxbeNo.DE.App.GM.Report
{
    /// <summary>
    /// 团餐营业汇总报表
    /// </summary>
    [Description("团餐营业汇总报表服务器插件")]
    public class GmBusinessDataSumRpt : SysReportBaseService
    {
        /// <summary>
        /// Name of the work table made by CreateRptTbl. An empty value means no table exists, and
        /// DropTmpTbl uses that to decide whether there is anything to drop.
        /// </summary>
        private string tmpRptTbl = string.Empty;
        /// <summary>
        /// Organization ids as digit strings, filled from the filter in
        /// BuilderReportSqlAndTempTable. They are joined with commas into the IN lists of both the
        /// title query and the data query, and the field is null until the first build.
        /// </summary>
        private List<string> orgidList;
        /// <summary>
        /// Short date strings of the filter range, used as title text and as the inclusive FDATE
        /// bounds in the data query.
        /// </summary>
        private string beginDate;
        private string endDate;
        public override void Initialize()
        {
            // Report properties are set before base.Initialize runs.
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.IsUIDesignerColumns = true;
            base.Initialize();
        }
        //返回表头的信息
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            ReportTitles result = new ReportTitles();

            var customFilter = filter.FilterParameter.CustomFilter;

            // Looks up organization names in the current user's locale. The locale test sits in
            // WHERE, so an organization with no name row for that LCID drops out instead of
            // showing a null. This depends on orgidList having been filled by
            // BuilderReportSqlAndTempTable.
            string orgSql = string.Format(@"select b.fname from T_ORG_Organizations a
                                        left join T_ORG_Organizations_l b on a.forgid=b.forgid
                                        where a.forgid in ({0}) and b.FLOCALEID = {1} ", string.Join(",", orgidList), this.Context.UserLocale.LCID);
            DynamicObjectCollection orgdatas = DBUtils.ExecuteDynamicObject(this.Context, orgSql);
            List<string> fnames = new List<string>();
            foreach (DynamicObject item in orgdatas)
            {
                fnames.Add(item["fname"].ToString());
            }
            // Names are joined with ';', so two organizations A and B give "A;B".
            result.AddTitle("FOrgIDList", string.Join(";", fnames));

            result.AddTitle("FBeginDate", beginDate);

            result.AddTitle("FEndDate", endDate);

            return result;
        }

        //构建汇总列信息，实现GetSummaryColumnInfo方法，指定需要汇总的列
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // All 18 columns listed below are totalled with SUM. The rank columns, FProfitMargin
            // and FReceivableRestAmt are not listed, so they get no total.
            var result = new List<SummaryField>();

            SummaryField currentField = new SummaryField("FBussinessIncome",
                  Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(currentField);

            currentField = new SummaryField("FCost",
                  Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(currentField);

            currentField = new SummaryField("FWbdkIncome",
                  Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(currentField);

            currentField = new SummaryField("FYydkCost",
                  Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(currentField);

            currentField = new SummaryField("FActualIncome",
                  Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(currentField);

            currentField = new SummaryField("FMealNumber",
                  Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(currentField);

            currentField = new SummaryField("FFoodCost",
                  Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(currentField);

            currentField = new SummaryField("FWageCost",
                  Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(currentField);

            currentField = new SummaryField("FShopCost",
                  Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(currentField);

            currentField = new SummaryField("FUtilitiesCost",
                  Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(currentField);

            currentField = new SummaryField("FJfglCost",
                  Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(currentField);

            currentField = new SummaryField("FGsglCost",
                  Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(currentField);

            currentField = new SummaryField("FYwtdCost",
                  Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(currentField);

            currentField = new SummaryField("FYyglCost",
                 Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(currentField);

            currentField = new SummaryField("FGdzczjCost",
                 Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(currentField);

            currentField = new SummaryField("FTaxCost",
                 Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(currentField);

            currentField = new SummaryField("FJxfhCost",
                 Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(currentField);

            currentField = new SummaryField("FProfits",
                 Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(currentField);

            return result;
        }
        public override void CloseReportInstance()
        {
            // Drops the work table before the base class releases the instance. DropTmpTbl does
            // nothing when no table name is held.
            DropTmpTbl();

            base.CloseReportInstance();
        }
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            using (var scope = new SessionScope()) // 支持多工厂会话级别数据隔离
            {
                try
                {
                    //默认使用sql2005以上的语法格式进行处理数据，此处的sql具体语法根据数据库类型 采用效适sql书签。
                    //使用脚本服务进行动态建临时表，可使用此技术
                    string sortBy = "";
                    // A user sort string is screened by GetValidSortString; with no sort string,
                    // rows are numbered by organization id.
                    if (filter.FilterParameter.SortString.Length > 0)
                    {
                        sortBy = this.GetValidSortString(filter.FilterParameter.SortString);
                    }
                    else
                    {
                        sortBy = "FOrgid";
                    }
                    // KSQL_SEQ holds the row-number expression used by the SELECT INTO below,
                    // giving every row an FIDENTITYID in sort order. For example, with "FCost
                    // DESC" the highest-cost organization gets 1.
                    KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sortBy);


                    var customFilter = filter.FilterParameter.CustomFilter;
                    // Both dates become short date strings in the current culture's format; they
                    // feed the SQL bounds and the titles.
                    beginDate = Convert.ToDateTime(customFilter["FBeginDate"]).ToShortDateString();
                    endDate = Convert.ToDateTime(customFilter["FEndDate"]).ToShortDateString();
                    // The organization filter is a multi-select collection, and each entry's
                    // FOrgid_id is passed through Int64 to give a plain digit string for the IN
                    // list.
                    DynamicObjectCollection OrgidCol = customFilter["FOrgid"] as DynamicObjectCollection;
                    orgidList = new List<string>();
                    foreach (DynamicObject item in OrgidCol)
                    {
                        orgidList.Add(Convert.ToInt64(item["FOrgid_id"]).ToString());
                    }

                    // Drops any work table left by an earlier run on this instance before a new
                    // one is created.
                    this.DropTmpTbl();

                    this.CreateRptTbl();
                    {
                        // The DataTable is named after the work table, so the bulk insert in
                        // QueryDataAndSetDt writes into the table just created.
                        DataTable resultDt = CreateDt(tmpRptTbl);

                        this.QueryDataAndSetDt(resultDt);

                        // SELECT INTO creates tableName from the work table and puts FIDENTITYID
                        // in front of all work-table columns, FGUID included.
                        string sql = string.Format(@"/*dialect*/select {0},a.* into {1}
                                        from (select * from {2}) a
                                        ", KSQL_SEQ, tableName, tmpRptTbl);
                        DBUtils.Execute(this.Context, sql);

                        // The base call runs only after tableName exists and is filled.
                        base.BuilderReportSqlAndTempTable(filter, tableName);
                    }


                }
                catch (Exception ex)
                {
                    // Any failure is rethrown as a new Exception that carries only the original
                    // message.
                    throw new Exception(ex.Message);
                }
            }

        }

        /// <summary>
        /// Accepts the sort string only when every comma-separated part is a single column name,
        /// optionally followed by ASC or DESC. The column must be one of CreateDt's columns or
        /// FGUID; any other shape replaces the whole string with FOrgid. For example, "FCost DESC,
        /// FOrgid" is returned unchanged, while "FCost DESC, x", "FCost DESC NULLS" or "FCost," (an
        /// empty last part) all yield "FOrgid".
        /// </summary>
        private string GetValidSortString(string sortString)
        {
            // An unnamed DataTable is built only to read its column names.
            DataTable columns = CreateDt(string.Empty);
            foreach (string part in sortString.Split(','))
            {
                // Splitting on spaces, tabs and line breaks with empty entries removed makes
                // "FCost   desc" two tokens.
                string[] tokens = part.Trim().Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length == 0 || tokens.Length > 2)
                    return "FOrgid";
                if (!columns.Columns.Contains(tokens[0]) && !string.Equals(tokens[0], "FGUID", StringComparison.OrdinalIgnoreCase))
                    return "FOrgid";
                if (tokens.Length == 2 && !string.Equals(tokens[1], "ASC", StringComparison.OrdinalIgnoreCase) && !string.Equals(tokens[1], "DESC", StringComparison.OrdinalIgnoreCase))
                    return "FOrgid";
            }
            return sortString;
        }

        private void QueryDataAndSetDt(DataTable dt)
        {

            // The query has three nested levels. The innermost UNION ALL turns each business-data
            // header into income rows (amount in inamt, meal count in qty, FISCALCUTE fixed to
            // '1') and cost rows (amount in outamt, FISCALCUTE taken from the cost entry). It
            // keeps only the chosen organizations and dates with FDOCUMENTSTATUS 'C',
            // FCANCELSTATUS 'A' and FISCALCUTE '1'. The middle level groups by organization and
            // indicator class and spreads each class code into its own column, and the outer level
            // collapses everything to one row per organization.
            string queryDataSql = string.Format(@"/*dialect*/ SELECT  
		DENSE_RANK()over(ORDER BY inamt DESC)AS inamtseq,
		DENSE_RANK()over(ORDER BY outamt DESC)AS outamtseq,
		DENSE_RANK()over(ORDER BY lramt DESC)AS lramtseq,
		DENSE_RANK()over(ORDER BY lrl DESC)AS lrlseq,
		DENSE_RANK()over(ORDER BY qty DESC)AS qtyseq,
		*
        FROM(SELECT FORGID,
			SUM(inamt) AS inamt, --实际营业收入
			SUM(outamt) AS outamt, -- 实际总费用
			(SUM(inamt)-SUM(outamt))AS lramt,--利润
			CASE SUM(inamt) WHEN 0 THEN 0 ELSE CONVERT(decimal(18,2),(SUM(inamt)-SUM(outamt))/SUM(inamt)*100) END AS lrl,--利润率
			SUM(qty) AS qty,--用餐人数
			SUM(canfei) AS canfei,  --餐费
			SUM(fother) AS fother,  --其它收入
			SUM(scl)  AS scl,  --食材类
			SUM(gz)  AS gz,  --工资
			SUM(sdf)  AS sdf,  --水电费
			SUM(yyfy)  AS yyfy,  --营业费用
			SUM(jfglf)  AS jfglf,  --甲方管理费
			SUM(gsglf)  AS gsglf,  --公司管理费
			SUM(ywtd)  AS ywtd,  --业务提点
			SUM(yyglf)  AS yyglf,  --运营管理费
			SUM(gdzczj)  AS gdzczj,  --固定资产折旧
			SUM(sj)  AS sj,  --税金
			SUM(mll)  AS mll,  --毛利率
            SUM(wbdksr)  AS wbdksr,  --外包档口收入
            SUM(yydktd)  AS yydktd,  --运营档口提点
            SUM(jxfh)  AS jxfh,  --绩效分红
            SUM(yszk)  AS yszk,  --应收账款
            SUM(yhdk)  AS yhdk  --已还货款
			FROM   (SELECT  FORGID,indClass,
							SUM(inamt) AS inamt,
							SUM(outamt) AS outamt,
							SUM(qty) AS qty,--用餐人数
							SUM(CASE WHEN indClass='5dae5855a3928e' THEN inamt ELSE 0 END) AS canfei,  --餐费
							SUM(CASE WHEN indClass='5dae5887a39290' THEN inamt ELSE 0 END) AS fother,  --其它收入
							SUM(CASE WHEN indClass='5da7c9edd69153' THEN outamt ELSE 0 END) AS scl,  --食材类
							SUM(CASE WHEN indClass='5da8195ed69159' THEN outamt ELSE 0 END) AS gz,  --工资
							SUM(CASE WHEN indClass='5daa77f8a644e1' THEN outamt ELSE 0 END) AS sdf,  --水电费
							SUM(CASE WHEN indClass='5daa783fa644e3' THEN outamt ELSE 0 END) AS yyfy,  --营业费用
							SUM(CASE WHEN indClass='5daa788da644e5' THEN outamt ELSE 0 END) AS jfglf,  --甲方管理费
							SUM(CASE WHEN indClass='5daa78baa644e7' THEN outamt ELSE 0 END) AS gsglf,  --公司管理费
							SUM(CASE WHEN indClass='5daa7900a644e9' THEN outamt ELSE 0 END) AS ywtd,  --业务提点
							SUM(CASE WHEN indClass='5daa791ca644eb' THEN outamt ELSE 0 END) AS yyglf,  --运营管理费
							SUM(CASE WHEN indClass='5daa793da644ed' THEN outamt ELSE 0 END) AS gdzczj,  --固定资产折旧
							SUM(CASE WHEN indClass='5daa7951a644ef' THEN outamt ELSE 0 END) AS sj,  --税金
							SUM(CASE WHEN indClass='5dae6c0ba392aa' THEN outamt ELSE 0 END) AS mll,  --毛利率
                        SUM(CASE WHEN indClass='5dae6c98a391b1' THEN outamt ELSE 0 END) AS wbdksr,  --外包档口收入
                        SUM(CASE WHEN indClass='5dae6cf2a392b4' THEN outamt ELSE 0 END) AS yydktd,  --运营档口提点
                            SUM(CASE WHEN indClass='5dae6c57a392ac' THEN outamt ELSE 0 END) AS jxfh,  --绩效分红
                            SUM(CASE WHEN indClass='5dae6d71a392b8' THEN outamt ELSE 0 END) AS yszk,  --应收账款
                            SUM(CASE WHEN indClass='5dae6d97a392ba' THEN outamt ELSE 0 END) AS yhdk   --已还货款
			               
					  FROM      ( SELECT    a.FORGID ,
											a.FDATE ,
											a.fid ,
											b.FINCOMEINDICATORS AS indClass ,
											b.FINCOMETIMES AS indProject ,
											b.FActualShopAmt AS inamt,
											0 AS outamt,
											b.FACTUALMEALQTY AS qty,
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
											0 AS inamt,
											c.FCostAmt AS outamt,
											0 AS qty,
											a.FDOCUMENTSTATUS,
											a.FCANCELSTATUS,
											c.FISCALCUTE
								  FROM      T_GM_BusData a
											LEFT JOIN T_GM_BusDataCostEntry c ON a.FID = c.FID
								) t WHERE FORGID IN ({0}) AND FDATE >= '{1}' AND FDATE <='{2}' AND  FDOCUMENTSTATUS='C' AND FCANCELSTATUS='A' AND FISCALCUTE='1'
					  GROUP BY  FORGID ,indClass) tt  GROUP BY  FORGID) ttt", string.Join(",", orgidList), beginDate, endDate);
            // lrl is profit divided by income times 100 as decimal(18,2), or 0 when income is 0;
            // for example, income 1000 and cost 850 give lramt 150 and lrl 15.00. DENSE_RANK ranks
            // in descending order with shared ranks and no gaps, so incomes 500, 300, 300, 100
            // rank 1, 2, 2, 3.
            DynamicObjectCollection dataCol = DBUtils.ExecuteDynamicObject(this.Context, queryDataSql);
            DataRow objRow;
            foreach (DynamicObject item in dataCol)
            {
                // One DataRow is built per organization. FGUID is not a DataTable column, so the
                // work table's NEWID default fills it.
                objRow = dt.NewRow();
                objRow["FOrgid"] = Convert.ToInt32(item["FORGID"]);
                // The five Seq columns carry the dense ranks computed in SQL.
                objRow["FBussinessIncomeSeq"] = Convert.ToInt32(item["inamtseq"]);
                objRow["FCostSeq"] = Convert.ToInt32(item["outamtseq"]);
                objRow["FProfitSeq"] = Convert.ToInt32(item["lramtseq"]);
                objRow["FProfitMarginSeq"] = Convert.ToInt32(item["lrlseq"]);
                objRow["FMealNumberSeq"] = Convert.ToInt32(item["qtyseq"]);
                objRow["FBussinessIncome"] = Convert.ToDecimal(item["inamt"]);
                objRow["FCost"] = Convert.ToDecimal(item["outamt"]);
                objRow["FWbdkIncome"] = Convert.ToDecimal(item["wbdksr"]);
                objRow["FYydkCost"] = Convert.ToDecimal(item["yydktd"]);
                // Actual income is total income minus the wbdksr amount plus the yydktd amount,
                // for example 1000 - 200 + 50 = 850. Both of those come from cost-side amounts of
                // their indicator classes.
                objRow["FActualIncome"] = Convert.ToDecimal(item["inamt"]) - Convert.ToDecimal(item["wbdksr"]) + Convert.ToDecimal(item["yydktd"]);
                objRow["FMealNumber"] = Convert.ToInt32(item["qty"]);
                objRow["FFoodCost"] = Convert.ToDecimal(item["scl"]);
                objRow["FWageCost"] = Convert.ToDecimal(item["gz"]);
                objRow["FShopCost"] = Convert.ToDecimal(item["yyfy"]);
                objRow["FUtilitiesCost"] = Convert.ToDecimal(item["sdf"]);
                objRow["FJfglCost"] = Convert.ToDecimal(item["jfglf"]);
                objRow["FGsglCost"] = Convert.ToDecimal(item["gsglf"]);
                objRow["FYwtdCost"] = Convert.ToDecimal(item["ywtd"]);
                objRow["FYyglCost"] = Convert.ToDecimal(item["yyglf"]);
                objRow["FGdzczjCost"] = Convert.ToDecimal(item["gdzczj"]);
                objRow["FTaxCost"] = Convert.ToDecimal(item["sj"]);
                objRow["FJxfhCost"] = Convert.ToDecimal(item["jxfh"]);
                // Profit and margin are copied from SQL rather than recomputed, so they rest on
                // total income and not on FActualIncome.
                objRow["FProfits"] = Convert.ToDecimal(item["lramt"]);
                objRow["FProfitMargin"] = Convert.ToDecimal(item["lrl"]);
                // The receivable balance is yszk minus yhdk, for example 800 - 300 = 500.
                objRow["FReceivableRestAmt"] = (Convert.ToDecimal(item["yszk"]) - Convert.ToDecimal(item["yhdk"]));
                objRow["FQueryDetail"] = ("查看");

                dt.Rows.Add(objRow);
            }
            // Writes all collected rows in one bulk operation into the table named by dt, which is
            // tmpRptTbl. With no matching data the table stays empty.
            DBUtils.BulkInserts(this.Context, dt);

        }

        private void CreateRptTbl()
        {
            // The work table's name comes from the platform's DB service.
            IDBService service = ServiceHelper.GetService<IDBService>();
            this.tmpRptTbl = service.CreateTemporaryTableName(this.Context);
            // Columns match CreateDt by name and order after FGUID. Every column is NOT NULL with
            // a default, and FGUID defaults to NEWID() because the bulk-inserted DataTable has no
            // such column.
            var dbSql = string.Format(@" CREATE TABLE {0} ( 
                    FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()) ,    --行唯一标识
                    FOrgid  INT NOT NULL DEFAULT(0),                 --组织id 
                    FBussinessIncomeSeq  INT NOT NULL DEFAULT(0),    --营业收入排名
                    FCostSeq INT NOT NULL DEFAULT(0),    --成本排名
                    FProfitSeq INT NOT NULL DEFAULT(0),    --利润排名
                    FProfitMarginSeq INT NOT NULL DEFAULT(0),    --利润率排名
                    FMealNumberSeq INT NOT NULL DEFAULT(0),    --用餐人次排名
                    FBussinessIncome DECIMAL(23,2)  NOT NULL DEFAULT(0),  --实际总营业收入
                    FCost DECIMAL(23,2)  NOT NULL DEFAULT(0),  --实际总费用
                    FWbdkIncome DECIMAL(23,2)  NOT NULL DEFAULT(0), --外包档口收入
                    FYydkCost DECIMAL(23,2)  NOT NULL DEFAULT(0), --运营档口提点
                    FActualIncome DECIMAL(23,2)  NOT NULL DEFAULT(0), --实际收入
                    FMealNumber INT NOT NULL DEFAULT(0),  --用餐人数
                    FFoodCost DECIMAL(23,2)  NOT NULL DEFAULT(0),  --食材费
                    FWageCost DECIMAL(23,2)  NOT NULL DEFAULT(0),  --工资费
                    FShopCost DECIMAL(23,2)  NOT NULL DEFAULT(0),  --营业费用
                    FUtilitiesCost DECIMAL(23,2)  NOT NULL DEFAULT(0),  --水电费
                    FJfglCost DECIMAL(23,2)  NOT NULL DEFAULT(0),  --甲方管理费
                    FGsglCost DECIMAL(23,2)  NOT NULL DEFAULT(0),  --公司管理费
                    FYwtdCost DECIMAL(23,2)  NOT NULL DEFAULT(0),  --业务提点
                    FYyglCost DECIMAL(23,2)  NOT NULL DEFAULT(0),  --运营管理费
                    FGdzczjCost DECIMAL(23,2)  NOT NULL DEFAULT(0),  --固定资产折旧
                    FTaxCost DECIMAL(23,2)  NOT NULL DEFAULT(0),  --税金
                    FJxfhCost DECIMAL(23,2)  NOT NULL DEFAULT(0),  --绩效分红
                    FProfits DECIMAL(23,2)  NOT NULL DEFAULT(0),  --利润
                    FProfitMargin DECIMAL(23,2)  NOT NULL DEFAULT(0),  --利润率%
                    FReceivableRestAmt DECIMAL(23,2)  NOT NULL DEFAULT(0),  --应收账款余额
                    FQueryDetail VARCHAR(36) NOT NULL DEFAULT('查看')   --查询明细
                    )", this.tmpRptTbl);
            // Suppress runs the CREATE TABLE outside any ambient transaction, so the table does
            // not depend on that transaction's outcome.
            using (KDTransactionScope tran = new KDTransactionScope(System.Transactions.TransactionScopeOption.Suppress))
            {
                DBUtils.Execute(this.Context, dbSql);
                tran.Complete();
            }
        }

        /// <summary>
        /// Column names and types here must agree with CreateRptTbl, since rows built on this table
        /// are bulk-inserted there. The same names form the sort whitelist in GetValidSortString,
        /// where tableName is empty because only the names are needed.
        /// </summary>
        private DataTable CreateDt(string tableName)
        {
            DataTable table = new DataTable(tableName);
            DataColumn orgidColumn = new DataColumn("FOrgid", typeof(Int32));
            DataColumn bussinessIncomeSeqColumn = new DataColumn("FBussinessIncomeSeq", typeof(Int32));
            DataColumn costSeqColumn = new DataColumn("FCostSeq", typeof(Int32));
            DataColumn profitSeqColumn = new DataColumn("FProfitSeq", typeof(Int32));
            DataColumn profitMarginSeqColumn = new DataColumn("FProfitMarginSeq", typeof(Int32));
            DataColumn mealNumberSeqColumn = new DataColumn("FMealNumberSeq", typeof(Int32));
            DataColumn bussinessIncomeColumn = new DataColumn("FBussinessIncome", typeof(decimal));
            DataColumn costColumn = new DataColumn("FCost", typeof(decimal));
            DataColumn wbdkIncomeColumn = new DataColumn("FWbdkIncome", typeof(decimal));
            DataColumn yydkCostColumn = new DataColumn("FYydkCost", typeof(decimal));
            DataColumn actualIncomeColumn = new DataColumn("FActualIncome", typeof(decimal));
            DataColumn mealNumberColumn = new DataColumn("FMealNumber", typeof(Int32));
            DataColumn foodCostColumn = new DataColumn("FFoodCost", typeof(decimal));
            DataColumn wageCostColumn = new DataColumn("FWageCost", typeof(decimal));
            DataColumn shopCostColumn = new DataColumn("FShopCost", typeof(decimal));
            DataColumn utilitiesCostColumn = new DataColumn("FUtilitiesCost", typeof(decimal));
            DataColumn jfglCostColumn = new DataColumn("FJfglCost", typeof(decimal));

            DataColumn gsglCostColumn = new DataColumn("FGsglCost", typeof(decimal));
            DataColumn ywtdCostColumn = new DataColumn("FYwtdCost", typeof(decimal));
            DataColumn yyglCostColumn = new DataColumn("FYyglCost", typeof(decimal));
            DataColumn gdzczjCostColumn = new DataColumn("FGdzczjCost", typeof(decimal));
            DataColumn taxCostColumn = new DataColumn("FTaxCost", typeof(decimal));
            DataColumn jxfhCostColumn = new DataColumn("FJxfhCost", typeof(decimal));
            DataColumn profitsColumn = new DataColumn("FProfits", typeof(decimal));
            DataColumn profitMarginColumn = new DataColumn("FProfitMargin", typeof(decimal));
            DataColumn receivableRestAmtColumn = new DataColumn("FReceivableRestAmt", typeof(decimal));
            DataColumn queryDetailColumn = new DataColumn("FQueryDetail", typeof(string));


            // Columns are added in the work table's column order after FGUID.
            table.Columns.Add(orgidColumn);
            table.Columns.Add(bussinessIncomeSeqColumn);
            table.Columns.Add(costSeqColumn);
            table.Columns.Add(profitSeqColumn);
            table.Columns.Add(profitMarginSeqColumn);
            table.Columns.Add(mealNumberSeqColumn);
            table.Columns.Add(bussinessIncomeColumn);
            table.Columns.Add(costColumn);
            table.Columns.Add(wbdkIncomeColumn);
            table.Columns.Add(yydkCostColumn);
            table.Columns.Add(actualIncomeColumn);
            table.Columns.Add(mealNumberColumn);
            table.Columns.Add(foodCostColumn);
            table.Columns.Add(wageCostColumn);
            table.Columns.Add(shopCostColumn);
            table.Columns.Add(utilitiesCostColumn);
            table.Columns.Add(jfglCostColumn);
            table.Columns.Add(gsglCostColumn);
            table.Columns.Add(ywtdCostColumn);
            table.Columns.Add(yyglCostColumn);
            table.Columns.Add(gdzczjCostColumn);
            table.Columns.Add(taxCostColumn);
            table.Columns.Add(jxfhCostColumn);
            table.Columns.Add(profitsColumn);
            table.Columns.Add(profitMarginColumn);
            table.Columns.Add(receivableRestAmtColumn);
            table.Columns.Add(queryDetailColumn);

            return table;
        }

        /// <summary>
        /// tmpRptTbl is cleared as soon as it is taken, so calling this twice in a row drops the
        /// table at most once.
        /// </summary>
        protected void DropTmpTbl()
        {
            var dropTables = new List<string>();
            if (!string.IsNullOrWhiteSpace(this.tmpRptTbl))
            {
                dropTables.Add(this.tmpRptTbl);
                this.tmpRptTbl = "";
            }
            if (dropTables.Count > 0)
            {
                // The drop goes through the temporary-table service with a set of names, which
                // here holds at most one.
                ITemporaryTableService tempService = IxbeNo.SCM.App.ServiceHelper.GetService<ITemporaryTableService>();
                tempService.DropTable(this.Context, new HashSet<string>(dropTables));
            }
        }
    }
}
