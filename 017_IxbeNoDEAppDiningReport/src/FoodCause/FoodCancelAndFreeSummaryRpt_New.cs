/*
 * Builds a food cancellation summary report with one row per shop and food, including its
 * department, kind, subkind and type. The rows total ordered, cancelled, sold and net quantities
 * and amounts from His_POSBillFood_BusinessSum. On SQL Server, BuilderReportSqlAndTempTable joins
 * ViewTable, the condition from GetCustomFilterString and GroupByString into one statement, wraps
 * it with QryString's columns and a ROW_NUMBER sequence, and fills the report's temporary table
 * before the base class runs. Summary rows come from GetSummaryColumnInfo and GetSummaryColumsSQL,
 * which sum the totals and recompute average price and cancel rate from those sums.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.Report;

namespace IxbeNo.DE.App.Dining.Report.FoodCause
{
    /// <summary>
    /// 食品取消汇总报表—服务端插件（新）
    /// </summary>
    [Description("食品取消汇总报表—服务端插件（新）")]
    public class FoodCancelAndFreeSummaryRpt_New : SysReportBaseService
    {
        /// <summary>
        /// 初始化报表属性
        /// </summary>
        /// <today>2019-07-29</today>
        public override void Initialize()
        {
            // Drilling into a row opens this detail report.
            base.ReportProperty.DetailReportId = "JALMEREN_DE_shiFoodCancelRpt_New";
            base.ReportProperty.DetailReportType = ReportType.REPORT_NORMAL;
            base.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            base.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("食品取消汇总报表", "016003000000109"), base.Context.UserLocale.LCID);
            base.ReportProperty.SimpleAllCols = false;
            // Turns on group summary rows, whose columns are described by GetSummaryColumnInfo and
            // GetSummaryColumsSQL below.
            base.ReportProperty.IsGroupSummary = true;
            // Each listed quantity, amount and ratio takes its decimal places from the FDecimal
            // column, which QryString sets to 2. This is assigned before base.Initialize runs.
            base.ReportProperty.DecimalControlFieldList = this.DecimalControlList;
            base.Initialize();
        }

        /// <summary>
        /// Aggregated inner query that ends at its FROM clause, because
        /// BuilderReportSqlAndTempTable appends the WHERE and GROUP BY. Each sum wraps isnull so
        /// null values count as 0. Each ratio returns 0 when its divisor sums to 0, which avoids
        /// division by zero. For example, an order amount of 300 over an order quantity of 4 gives
        /// an FAvgPrice of 75.
        /// </summary>
        private string ViewTable
        {
            get
            {
                StringBuilder view = new StringBuilder();
                view.AppendLine(" select FShopID,FOrgNo,FOrgName,FFoodNo,FFoodName,FFoodDeptName,FFoodKindName,FFoodSubKindName,");
                view.AppendLine(" FFoodTypeName,FFoodDeptNo,FFoodKindNo,FFoodSubKindNo,FFoodTypeNo,");
                view.AppendLine(" sum(isnull(FOrderQty,0)) as FOrderQty,sum(isnull(FCancelQty,0)) as FCancelQty,");
                view.AppendLine(" sum(isnull(FSaleQty,0)) as FSaleQty,sum(isnull(FAbsQty,0)) as FAbsQty,");
                view.AppendLine(" sum(isnull(FOrderAmt,0)) as FOrderAmt,");
                view.AppendLine(" sum(isnull(FCancelAmt,0)) as FCancelAmt,sum(isnull(FSaleAmt,0)) as FSaleAmt,");
                view.AppendLine(" sum(isnull(FAbsAmt,0)) as FAbsAmt,sum(isnull(FDiscountAmt,0)) as FDiscountAmt,");
                view.AppendLine(" case when sum(isnull(FOrderQty,0))=0 then 0 else sum(isnull(FOrderAmt,0))/sum(isnull(FOrderQty,0)) end as FAvgPrice,");
                view.AppendLine(" case when sum(isnull(FAbsQty,0))=0  then 0 else sum(isnull(FAbsAmt,0))/sum(isnull(FAbsQty,0)) end as FNetAvgPrice,");
                view.AppendLine(" CASE WHEN sum(ISNULL(FOrderAmt,0))=0 THEN 0 ELSE sum(isnull(FCancelAmt,0))/sum(isnull(FOrderAmt,0)) END AS FCancelAmtRate");
                view.AppendLine(" from His_POSBillFood_BusinessSum  ");
                return view.ToString();

            }
        }
        /// <summary>
        /// Must list every non-aggregated column of ViewTable, or SQL Server rejects the grouped
        /// query.
        /// </summary>
        private string GroupByString

        {
            get {
                StringBuilder groupBy = new StringBuilder();
                groupBy.AppendLine("  group by FShopID,FOrgNo,FOrgName,FFoodNo,FFoodName,FFoodDeptName,");
                groupBy.AppendLine("FFoodKindName,FFoodSubKindName,FFoodTypeName,");
                groupBy.AppendLine("FFoodDeptNo,FFoodKindNo,FFoodSubKindNo,FFoodTypeNo");
                return groupBy.ToString();
            }
        }

        /// <summary>
        /// Outer column list read from the grouped result. FShopID is renamed FOrgId, the name the
        /// default sort below uses. The constant 2 becomes FDecimal, the precision column for
        /// DecimalControlList. Sale and net columns computed in ViewTable are not carried into the
        /// temp table.
        /// </summary>
        private string QryString
        {
            get {
                StringBuilder qrySql = new StringBuilder();
                qrySql.AppendLine("FShopID as FOrgId,FOrgName,FFoodNo,FFoodName,FFoodKindName,FFoodDeptNo,FFoodDeptName, FAvgPrice,");
                qrySql.AppendLine("FOrderQty,FCancelQty,FOrderAmt,FCancelAmt, FCancelAmtRate,2 FDecimal");
                return qrySql.ToString();
            }
        }

        /// <summary>
        /// 构建报表临时表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        /// <today>2019-07-30</today>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // The statement relies on T-SQL (newid, SELECT INTO, ROW_NUMBER), so on other
            // databases only the base method runs.
            bool isSqlServer = Context.DatabaseType == DatabaseType.MS_SQL_Server;
            if (isSqlServer)
            {
                FilterParameter Myfilter = filter.FilterParameter;
                string ROWID = "FROWID";
                string FOrgId = "FOrgId";
                // Placeholders: {0} row id column, {1} QryString, {2} sequence column, {3} temp
                // table, {4} ViewTable, {5} filter condition, {6} GROUP BY. FCancelQty>0 filters
                // source rows before grouping, so order and sale totals also count only rows that
                // had a cancellation.
                string SqlItem = @"/*dialect*/ SELECT *,{2} into {3} from (SELECT newid() {0},{1} FROM ( {4} where FCancelQty>0 and {5} {6} ) as T   ) tmp;";
                // With no user sort this yields "order by FOrgId", so the sequence becomes
                // "ROW_NUMBER() OVER(order by FOrgId) FIDENTITYID".
                string SortString = string.Format("order by {0}", Myfilter.SortString.Length > 0 ? Myfilter.SortString : FOrgId);
                // Kept in the inherited KSQL_SEQ; FIDENTITYID numbers the rows in the chosen sort
                // order.
                KSQL_SEQ = string.Format("ROW_NUMBER() OVER({0}) FIDENTITYID", SortString);
                SqlItem = string.Format(SqlItem, ROWID, QryString, KSQL_SEQ, tableName, ViewTable, GetFilterString(filter), GroupByString);
                // Runs as a batch built by BuildSQLArray, which subclasses can override to add
                // statements.
                DBUtils.ExecuteBatchWithTime(Context, BuildSQLArray(filter, tableName, SqlItem));
            }
            // Called on every database type, after the temp table has been filled on SQL Server.
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }

        /// <summary>
        /// 组建Sql语句集合
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        /// <param name="sql">初始Sql</param>
        /// <returns></returns>
        /// <today>2019-07-30</today>
        protected virtual List<string> BuildSQLArray(IRptParams filter, string tableName, string sql = "")
        {
            // Blank or whitespace SQL yields an empty list, so nothing is executed.
            List<string> list = new List<string>();
            if (!string.IsNullOrWhiteSpace(sql))
            {
                list.Add(sql);
            }
            return list;
        }

        protected string GetFilterString(IRptParams filter)
        {
            return GetCustomFilterString(filter);
        }

        /// <summary>
        /// 获取自定义字段过滤条件字符串
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        /// <today>2019-07-30</today>
        private string GetCustomFilterString(IRptParams filter)
        {
            // The three lists are read in parallel by index: the nth filter field maps to the nth
            // column with the nth type, so all three must keep eight entries in the same order.
            // Both dates map to FShopDay as lower and upper bounds, and the organization maps to
            // FSHOPID.
            List<string> fNameList = new List<string>()
                    {
                         "FOrgId","FBeginDate","FEndDate",
                        "FBeginFloorId,Number",
                        "FBeginRoomId,Number",
                        "FBeginFoodDeptId,Number",
                        "FBeginFoodKindId,Number","FBeginFoodId,Number"
                    };
            List<string> columnList = new List<string>()
                    {
                        "FSHOPID","FShopDay","FShopDay","FFloorNO","FRoomNO","FFoodDeptNo","FFoodKindNo","FFoodNO"
                    };
            List<FieldType> typeList = new List<FieldType>()
                    {
                        FieldType.Item,FieldType.BeginDate,FieldType.EndDate,FieldType.Item,
                        FieldType.Item,FieldType.Item,FieldType.Item,FieldType.Item
                    };
            // Calls the inherited overload taking the three lists; its result is placed after
            // FCancelQty>0 in the statement.
            return this.GetFilterString(filter, fNameList, columnList, typeList);
        }

        protected List<DecimalControlField> DecimalControlList
        {
            get
            {
                List<DecimalControlField> list = new List<DecimalControlField>();
                DecimalControlField item = null;
                //设置数量、金额小数精度
                List<string> fieldList = new List<string>()
                {
                    "FOrderQty","FCancelQty","FOrderAmt",
                    "FCancelAmt","FCancelAmtRate","FAvgPrice"
                };
                // Every field gets its own entry, all pointing at the same FDecimal column.
                foreach (var field in fieldList)
                {
                    item = new DecimalControlField();
                    item.ByDecimalControlFieldName = field;
                    item.DecimalControlFieldName = "FDecimal";
                    list.Add(item);
                }
                return list;
            }
        }

        /// <summary>
        /// 返回报表抬头（查询条件）
        /// 默认返回：日期范围
        /// 可根据业务需求，重载此方法
        /// </summary>
        /// <param name="filter">界面过滤参数</param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            var objFilter = filter.FilterParameter.CustomFilter;
            // Without an organization the base titles are returned, and none of the ranges below
            // are added.
            if (objFilter["FOrgId"] == null || string.IsNullOrWhiteSpace(objFilter["FOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }
            ReportTitles titles = new ReportTitles();
            if (this.GetDataByKey(objFilter, "FOrgId").Length > 0)
            {
                // Dates are added only when set; each is parsed and shown as a short date in the
                // current culture.
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(objFilter, "FBeginDate")))
                {
                    titles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(objFilter, "FBeginDate")).ToShortDateString());
                }
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(objFilter, "FEndDate")))
                {
                    titles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(objFilter, "FEndDate")).ToShortDateString());
                }
                // Once an organization is set, the five range titles are always added, each taken
                // from its matching filter field.
                titles.AddTitle("FFloorRange", this.GetMulFilterString(filter, "FBeginFloorId"));
                titles.AddTitle("FRoomRange", this.GetMulFilterString(filter, "FBeginRoomId"));
                titles.AddTitle("FFoodDeptRange", this.GetMulFilterString(filter, "FBeginFoodDeptId"));
                titles.AddTitle("FFoodKindRange", this.GetMulFilterString(filter, "FBeginFoodKindId"));
                titles.AddTitle("FFoodRange", this.GetMulFilterString(filter, "FBeginFoodId"));
            }
            return titles;
        }

        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> summaryFields = new List<SummaryField>();
            var sumFileds = new string[] {  "FOrderQty","FOrderAmt","FCancelQty","FCancelAmt" };
            // These two are AUTO because a summed price or rate is meaningless;
            // GetSummaryColumsSQL recomputes them from the summed totals.
            var authFileds = new string[] { "FAvgPrice", "FCancelAmtRate" };
            SummaryField field = null;
            foreach (var filed in sumFileds)
            {
                field = new SummaryField(filed, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                summaryFields.Add(field);
            }
            foreach (var filed in authFileds)
            {
                field = new SummaryField(filed, BOSEnums.Enu_SummaryType.AUTO);
                summaryFields.Add(field);
            }
            return summaryFields;
        }

        /// <summary>
        /// Turns the summary fields into a comma-separated SELECT list.
        /// </summary>
        protected override string GetSummaryColumsSQL(List<Kingdee.BOS.Core.Report.SummaryField> summaryFields)
        {
            StringBuilder item = new StringBuilder();
            foreach (SummaryField summaryField in summaryFields)
            {
                switch (summaryField.SummaryType)
                {
                    case BOSEnums.Enu_SummaryType.AUTO:
                        //均价 总金额/总数量
                        if (summaryField.Key== "FAvgPrice")
                        {
                            // Ratio of sums, not sum of ratios: rows with 100 over quantity 2 and
                            // 300 over quantity 2 give 400/4 = 100.
                            item.AppendFormat("{0}", "case when SUM(FOrderQty)=0 then 0 else SUM(FOrderAmt)/SUM(FOrderQty) end AS " + summaryField.Key);
                            item.Append(",");
                        }
                        //取消率 取消总金额/下单总金额
                        if (summaryField.Key== "FCancelAmtRate")
                        {
                            // For example, 10 cancelled of 100 and 30 of 300 give 40/400 = 0.1;
                            // the rate is 0 when there is no order amount.
                            item.AppendFormat("{0}", "case when SUM(FOrderAmt)=0 then 0 else sum(FCancelAmt)/SUM(FOrderAmt) end AS " + summaryField.Key);
                            item.Append(",");
                        }
                        break;
                    // AVG fields add no column.
                    case BOSEnums.Enu_SummaryType.AVG:
                        break;
                    case BOSEnums.Enu_SummaryType.SUM:
                        item.AppendFormat("{0}({1}) AS {1}", "SUM", summaryField.Key);
                        item.Append(",");
                        break;
                }
            }
            // Drops the comma left after the last column.
            item.Remove(item.Length - 1, 1);
            return item.ToString();
        }
    }
}
