/*
 * Server-side plugin for the food sales summary list report, which totals rows of
 * His_POSBillFood_BusinessSum per shop and food hierarchy. Initialize registers the detail report
 * and the decimal mapping. BuilderReportSqlAndTempTable nests ViewTable, the WHERE text from
 * GetFilterString and GroupByString inside a QryString projection. On SQL Server it writes the
 * result, with a row GUID and a sequence number, into the table named by tableName before calling
 * the base method. GetFilterString can first overwrite the organization and dates from a parent
 * report's current row, which narrows a drill-down to one shop and day. GetReportTitles and
 * GetSummaryColumnInfo supply the header and the summed total columns.
 */
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IxbeNo.DE.Core.Report;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using System.Text;
using Kingdee.BOS.Contracts;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 食品销售汇总报表服务端插件
    /// </summary>
    [Description("食品销售汇总报表服务端插件（新）")]
    public class FoodSalesSummaryRpt_New : SysReportBaseService
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            this.ReportProperty.DetailReportId = "JALMEREN_DE_DA_FoodSalesDetailRpt_New";
            this.ReportProperty.DetailReportType = ReportType.REPORT_LIST;
            this.ReportProperty.ReportType = ReportType.REPORT_LIST;
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("营业汇总报表", "016003000000109", SubSystemType.FIN), base.Context.UserLocale.LCID);
            this.ReportProperty.SimpleAllCols = false;
            ReportProperty.IsGroupSummary = true;
            // DecimalControlList builds a new list on each read, and every column maps to
            // FDecimal. QryString emits FDecimal as the constant 2, so all quantities, amounts and
            // prices show two decimals.
            this.ReportProperty.DecimalControlFieldList = this.DecimalControlList;
            base.Initialize();
        }

        /// <summary>
        /// 报表数据sql
        /// </summary>
        private string ViewTable
        {
            get
            {
                // This is the inner aggregation query. Nulls count as zero before summing, and the
                // text ends right after the FROM clause so the caller can append the WHERE
                // condition and GroupByString.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("select FShopID,FOrgName,FFoodNo,FFoodName,FFoodDeptName,FFoodKindName,FFoodSubKindName,");
                sb.AppendLine("FFoodTypeName,FFoodDeptNo,FFoodKindNo,FFoodSubKindNo,FFoodTypeNo,");
                sb.AppendLine("sum(isnull(FOrderQty,0)) as FOrderQty,sum(isnull(FCancelQty,0)) as FCancelQty,");
                sb.AppendLine("sum(isnull(FSaleQty,0)) as FSaleQty,sum(isnull(FAbsQty,0)) as FAbsQty,");
                sb.AppendLine("sum(isnull(FOrderAmt,0)) as FOrderAmt,");
                sb.AppendLine("sum(isnull(FCancelAmt,0)) as FCancelAmt,sum(isnull(FSaleAmt,0)) as FSaleAmt,");
                sb.AppendLine("sum(isnull(FAbsAmt,0)) as FAbsAmt,sum(isnull(FDiscountAmt,0)) as FDiscountAmt,");
                sb.AppendLine("sum(isnull(FDiscedAmt,0)) as FDiscedAmt,sum(isnull(FDiscAmt,0)) as FDiscAmt,");
                // Averages come from the group totals, not from per-row prices, and drop to 0 when
                // the quantity total is 0. For example, sale amounts 100 and 50 over quantities 4
                // and 2 give 150/6 = 25.
                sb.AppendLine("case when sum(isnull(FSaleQty,0))=0 then 0 else sum(isnull(FSaleAmt,0))/sum(isnull(FSaleQty,0)) end as FAvgPrice,");
                // FNetAvgPrice follows the same rule, dividing the FAbsAmt total by the FAbsQty
                // total.
                sb.AppendLine("case when sum(isnull(FAbsQty,0))=0  then 0 else sum(isnull(FAbsAmt,0))/sum(isnull(FAbsQty,0)) end as FNetAvgPrice");
                sb.AppendLine("from His_POSBillFood_BusinessSum  ");
                return sb.ToString();
            }
        }

        /// <summary>
        /// 报表分组
        /// </summary>
        private string GroupByString
        {
            get
            {
                // Lists every non-aggregated column selected by ViewTable, so a column added there
                // must also be added here for the grouped query to run.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" group by FShopID,FOrgName,FFoodNo,FFoodName,FFoodDeptName,");
                sb.AppendLine("FFoodKindName,FFoodSubKindName,FFoodTypeName,");
                sb.AppendLine("FFoodDeptNo,FFoodKindNo,FFoodSubKindNo,FFoodTypeNo");
                return sb.ToString();
            }
        }

        /// <summary>
        /// 字段列表
        /// </summary>
        private string QryString
        {
            get
            {
                // Outer projection over the grouped rows. FShopID is renamed FOrgId, which is the
                // default sort key when the temp table is numbered.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("FShopID as FOrgId,FOrgName,FFoodNo,FFoodName,FFoodDeptName,FFoodKindName,FFoodSubKindName, ");
                sb.AppendLine("FFoodTypeName,FFoodDeptNo,FFoodKindNo,FFoodSubKindNo,FFoodTypeNo,");
                sb.AppendLine("FAvgPrice,FNetAvgPrice,FOrderQty,FCancelQty,FSaleQty,FAbsQty,FOrderAmt,FCancelAmt,");
                sb.AppendLine("FSaleAmt,FAbsAmt,FDiscountAmt,FDiscedAmt,FDiscAmt,2 FDecimal");
                return sb.ToString();
            }
        }

        /// <summary>
        /// The result set is written into the table named by tableName rather than returned.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            //创建一个临时表
            bool isSqlServer = this.Context.DatabaseType == DatabaseType.MS_SQL_Server;
            // The table is built here only on SQL Server, because the statement uses SQL Server
            // syntax (newid, SELECT ... INTO). On other databases this method only calls the base
            // implementation.
            if (isSqlServer)
            {
                var fp = filter.FilterParameter;
                string columnServre = "FROWID";
                string defaultOrderBy = "FOrgId";
                // Placeholders: {0} row-id column name, {1} QryString, {2} numbering expression,
                // {3} target table, {4} ViewTable, {5} filter, {6} GroupByString. The innermost
                // text therefore reads ViewTable where filter group by ..., wrapped as T and then
                // tmp.
                string strSql = "/*dialect*/ SELECT *,{2} into {3} from (SELECT newid() {0},{1} FROM ( {4} where {5} {6} ) as T   ) tmp;";
                // A sort string from the filter takes priority; otherwise rows are numbered by
                // FOrgId, the alias visible at the outer SELECT where ROW_NUMBER is evaluated.
                var wheres = string.Format("order by {0}", fp.SortString.Length > 0 ? fp.SortString : defaultOrderBy);
                // The numbering expression is stored in KSQL_SEQ and also written into the SELECT.
                // Each row gets an FIDENTITYID counting up from 1 in sort order, alongside its
                // random FROWID.
                KSQL_SEQ = string.Format("ROW_NUMBER() OVER({0}) FIDENTITYID", wheres);
                strSql = string.Format(strSql, columnServre, this.QryString, KSQL_SEQ, tableName, this.ViewTable, GetFilterString(filter), this.GroupByString);
                // The statement goes through BuildSQLArray first, so an override can add
                // statements to the same batch.
                DBUtils.ExecuteBatchWithTime(Context, BuildSQLArray(filter, tableName, strSql), 1, 300);
            }

            // Called on every database type, after any SQL Server table has been filled.
            base.BuilderReportSqlAndTempTable(filter, tableName);

        }


        /// <summary>
        /// Wraps the given statement in a list, or returns an empty list when the statement is null
        /// or blank. Because it is virtual, subclasses can add or replace statements here.
        /// </summary>
        protected virtual List<string> BuildSQLArray(IRptParams filter, string tableName, string sql = "")
        {
            List<string> sqlList = new List<string>();
            if (!string.IsNullOrWhiteSpace(sql))
            {
                sqlList.Add(sql);
            }
            return sqlList;
        }


        protected string GetFilterString(IRptParams filter)
        {
            #region 过滤条件

            //检查是否由父报表过滤过来；只要父报表在轴上/轴下有值，都要代入到当前报表的过滤范围
            FilterParameter parentCustomFilter = filter.GetParentReportFilter();
            // Stays null unless the report was opened from a parent report.
            Dictionary<string, object> parentCustomValue = null;
            if (parentCustomFilter != null)
            {
                //列表报表的汇总行QueryCurrentRowData函数无法正确获取
                parentCustomValue = filter.GetParentReportCurrentRow();
                // The parent's current row is only used when it contains FSHOPID and FShopDay;
                // a summary row from a list parent may not provide them.
                if (parentCustomValue != null && parentCustomValue.ContainsKey("FSHOPID") && parentCustomValue.ContainsKey("FShopDay"))
                {
                    // The parent's shop and business day replace the organization and both date
                    // bounds, narrowing this report to that single day. The values are written
                    // into the shared CustomFilter, so any later reader of the same filter object
                    // sees the parent values.
                    filter.FilterParameter.CustomFilter["FOrgId"] = parentCustomValue["FSHOPID"];
                    //父报表是跟班核算，营业汇总的经营日要回填到当前报表
                    filter.FilterParameter.CustomFilter["FBeginDate"] = parentCustomValue["FShopDay"];
                    filter.FilterParameter.CustomFilter["FEndDate"] = parentCustomValue["FShopDay"];
                }
            }

            // The three lists are parallel: entry i of the filter keys maps to column i and type
            // i. For example, FBeginDate pairs with FShopDay and DATETIME_SH, and FEndDate pairs
            // with FShopDay again and DATETIME_EH, so both dates bound the same column. Keep all
            // three lists in step when adding a condition.
            List<string> lstFilterField = new List<string>()
            {
            "FOrgId",
            "FBeginDate",
            "FEndDate",
            "FBeginFoodDeptId,Number",
            "FBeginFoodKindId,Number",
            "FBeginFoodGroupId,Number",
            "FBeginFoodId,Number"
            };
            List<string> lstTableFild = new List<string>()
            {
                "FShopID",
                "FShopDay",
                "FShopDay",
                "FFoodDeptNo",
                "FFoodKindNo",
                "FFoodSubKindNo",
                "FFoodNo"
            };
            List<FieldType> lstParam = new List<FieldType>()
            {
                 FieldType.STRING,
                 FieldType.DATETIME_SH,
                 FieldType.DATETIME_EH,
                 FieldType.STRING,
                 FieldType.STRING,
                 FieldType.STRING,
                 FieldType.STRING
            };

            // Calls the overload that takes the three lists. Its result is placed after WHERE in
            // BuilderReportSqlAndTempTable.
            return this.GetFilterString(filter, lstFilterField, lstTableFild, lstParam, true);

            #endregion
        }

        protected List<DecimalControlField> DecimalControlList
        {
            get
            {
                // Rebuilt on each read, with a new DecimalControlField per column so that entries
                // do not share one object. The thirteen names include both average-price columns.
                List<DecimalControlField> decimalList = new List<DecimalControlField>();
                DecimalControlField field = null;
                List<string> listDecimalContrl = new List<string>()
                {
                    "FOrderQty",
                    "FCancelQty",
                    "FSaleQty",
                    "FAbsQty",
                    "FOrderAmt",
                    "FCancelAmt",
                    "FSaleAmt",
                    "FAbsAmt",
                    "FDiscountAmt",
                    "FDiscedAmt",
                    "FDiscAmt",
                    "FAvgPrice",
                    "FNetAvgPrice"
                };
                foreach (string item in listDecimalContrl)
                {
                    field = new DecimalControlField();
                    field.ByDecimalControlFieldName = item;
                    field.DecimalControlFieldName = "FDecimal";
                    decimalList.Add(field);
                }
                return decimalList;
            }
        }

        /// <summary>
        /// 报表标题，用于非列表报表自定义表头
        /// </summary>
        /// <param name="filter">过滤条件(包含条件默认值)</param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Titles appear only when FOrgId is set. Both dates must then convert, since
            // Convert.ToDateTime rejects the empty text GetDataByKey gives for a missing value.
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // The food scope titles come from GetMulFilterString on the begin keys only, not from
            // begin/end pairs formatted by GetTitleScrope.
            ReportTitles title = new ReportTitles();
            //库存组织
            if (GetDataByKey(customFilter, "FOrgId").Length > 0)
            {
                //开始日期
                title.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
                //截止日期
                title.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate")).ToShortDateString());
                //美食部门范围
                title.AddTitle("FFoodDeptScope", this.GetMulFilterString(filter, "FBeginFoodDeptId"));
                //美食大类范围
                title.AddTitle("FFoodKindScope", this.GetMulFilterString(filter, "FBeginFoodKindId"));
                //美食小类范围
                title.AddTitle("FFoodSubTypeScope", this.GetMulFilterString(filter, "FBeginFoodGroupId"));
                //美食范围
                title.AddTitle("FFoodScope", this.GetMulFilterString(filter, "FBeginFoodId"));
            }
            return title;
        }

        /// <summary>
        /// 汇总行设置，汇总行列设置
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<Kingdee.BOS.Core.Report.SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Eleven columns are totalled. FAvgPrice and FNetAvgPrice are left out because adding
            // up row averages would not give an average price.
            List<SummaryField> lstSummaryField = new List<SummaryField>();
            SummaryField field = new SummaryField("FOrderQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(field);
            SummaryField field2 = new SummaryField("FOrderAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(field2);
            SummaryField field3 = new SummaryField("FCancelQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(field3);
            SummaryField field4 = new SummaryField("FCancelAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(field4);
            SummaryField field5 = new SummaryField("FSaleQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(field5);
            SummaryField field6 = new SummaryField("FSaleAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(field6);
            SummaryField field7 = new SummaryField("FDiscountAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(field7);
            SummaryField field8 = new SummaryField("FAbsQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(field8);
            SummaryField field9 = new SummaryField("FAbsAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(field9);
            SummaryField field10 = new SummaryField("FDiscedAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(field10);
            SummaryField field11 = new SummaryField("FDiscAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryField.Add(field11);

            return lstSummaryField;
        }

        /// <summary>
        /// 按key获取动态对象中的参数值
        /// </summary>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // A null object, a null value or whitespace text all return empty text, so callers can
            // test Length > 0 instead of checking for null.
            if (dy != null && dy[key] != null && !String.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取标题显示过滤条件范围(编码 名称--编码 名称)
        /// </summary>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            // Each numbered bound is written as Number(Name), and the bounds are joined by "--".
            // For example, a from bound of 01/Fish alone gives "01(Fish)--".
            string scroe = string.Empty;
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                scroe = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                scroe += "--";
                scroe += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                scroe = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                scroe += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                scroe = "--";
                scroe += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                // When neither bound has a Number, the range shows the localized "all" text from
                // the FIN resources.
                scroe = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.FIN);
            }
            return scroe;
        }
    }
}
