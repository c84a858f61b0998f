/*
 * Builds the set-meal sales summary by running one SQL Server statement that aggregates rows of
 * His_POSBillDefFoodType_MealSum and writes them into the temporary table named by the caller.
 * Initialize registers the drill-down detail report and the decimal rules.
 * BuilderReportSqlAndTempTable then joins ViewTable, the WHERE text from GetFilterString and
 * GroupByString, wraps the result in QryString's column list and numbers the rows. GetFilterString
 * can overwrite the custom filter with a parent report's shop and day, and GetReportTitles later
 * reads that same custom filter for the header. The helpers at the end turn filter objects into
 * "number(name)" title text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;   //描述属性所需的命名空间
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core.Report;
using IxbeNo.SCM.Contracts;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// Server-side summary report service: it keeps only rows with FFoodTypeNo=3 and produces one
    /// row per shop and food item, grouped on the item's department, kind, sub-kind and type
    /// columns.
    /// </summary>
    [Description("套餐销售汇总报表服务端插件（新）")]
    public class DE_TALNOVEL_SetMealSaleSummary_New : SysReportBaseService
    {

        /// <summary>
        /// Runs before any query, so the decimal rules from DecimalControlList are read once here.
        /// Drilling into a row opens the list report JALMEREN_DE_TALNOVEL_SetMealSaleDetail_New,
        /// and the report name is loaded in the user's locale.
        /// </summary>
        public override void Initialize()
        {
            base.ReportProperty.DetailReportId = "JALMEREN_DE_TALNOVEL_SetMealSaleDetail_New";
            base.ReportProperty.DetailReportType = ReportType.REPORT_LIST;
            base.ReportProperty.ReportType = ReportType.REPORT_LIST; //报表类型
            base.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("食品销售汇总报表", "016003000000109",
                        SubSystemType.POS), base.Context.UserLocale.LCID);
            base.ReportProperty.SimpleAllCols = false;//是否汇总（合计行）
            base.ReportProperty.IsGroupSummary = true;
            base.ReportProperty.DecimalControlFieldList = DecimalControlList;
        }
        //销售汇总表
        private string ViewTable
        {
            // Returns the aggregate SELECT without WHERE or GROUP BY, because the caller appends
            // both, so this text must end with its FROM clause. Every measure is wrapped in isnull
            // before summing, so NULL values count as 0.
            get
            {

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("select FShopID,FOrgName,FFoodNo,FFoodName,FFoodDeptName,FFoodKindName,FFoodSubKindName,");
                sb.AppendLine("FFoodTypeName,FFoodDeptNo,FFoodKindNo,FFoodSubKindNo,FFoodTypeNo,");
                sb.AppendLine("sum(isnull(FOrderQty,0)) as FOrderQty,sum(isnull(FCancelQty,0)) as FCancelQty,");
                sb.AppendLine("sum(isnull(FSaleQty,0)) as FSaleQty,sum(isnull(FAbsQty,0)) as FAbsQty,");
                sb.AppendLine("sum(isnull(FOrderAmt,0)) as FOrderAmt,");
                sb.AppendLine("sum(isnull(FCancelAmt,0)) as FCancelAmt,sum(isnull(FSaleAmt,0)) as FSaleAmt,");
                sb.AppendLine("sum(isnull(FAbsAmt,0)) as FAbsAmt,sum(isnull(FDiscountAmt,0)) as FDiscountAmt,");

                // Average price is total sale amount divided by total sale quantity, with a zero
                // quantity yielding 0 instead of a division error. For example, FSaleAmt rows of
                // 50 and 70 with FSaleQty of 1 and 3 give 120 / 4 = 30.
                sb.AppendLine("case when sum(isnull(FSaleQty,0))=0 then 0 else sum(isnull(FSaleAmt,0))/sum(isnull(FSaleQty,0)) end as FAvgPrice,");
                // Net average applies the same rule to the FAbs columns; when FAbsQty sums to 0
                // the result is 0.
                sb.AppendLine("case when sum(isnull(FAbsQty,0))=0  then 0 else sum(isnull(FAbsAmt,0))/sum(isnull(FAbsQty,0)) end as FNetAvgPrice");
                sb.AppendLine("from His_POSBillDefFoodType_MealSum  ");

                return sb.ToString();
            }
        }

        //汇总字符
        private string GroupByString
        {
            // Lists the same twelve non-aggregated columns that ViewTable selects, which SQL
            // Server requires for a grouped query. A column added to ViewTable's plain list must
            // also be added here.
            get
            {
                StringBuilder sbFileds = new StringBuilder();
                sbFileds.AppendLine(" group by FShopID,FOrgName,FFoodNo,FFoodName,FFoodDeptName,");
                sbFileds.AppendLine("FFoodKindName,FFoodSubKindName,FFoodTypeName,");
                sbFileds.AppendLine("FFoodDeptNo,FFoodKindNo,FFoodSubKindNo,FFoodTypeNo");

                return sbFileds.ToString();
            }
        }
        //查询字符
        private string QryString
        {
            // Outer column list, read from the grouped subquery T. FShopID is renamed FOrgId,
            // which is also the default sort column. The constant 2 FDecimal supplies the column
            // that every decimal rule points to.
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("FShopID as FOrgId,FOrgName,FFoodNo,FFoodName,FFoodDeptName,FFoodKindName,FFoodSubKindName, ");
                sb.AppendLine("FFoodTypeName,FFoodDeptNo,FFoodKindNo,FFoodSubKindNo,FFoodTypeNo,");
                sb.AppendLine("FAvgPrice,FNetAvgPrice,FOrderQty,FCancelQty,FSaleQty,FAbsQty,FOrderAmt,FCancelAmt,");
                sb.AppendLine("FSaleAmt,FAbsAmt,FDiscountAmt,2 FDecimal");

                return sb.ToString();
            }
        }
        /// <summary>
        /// Fills tableName only when the database is SQL Server; on any other database type no rows
        /// are written here and only the base implementation runs.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            bool sqlserver = this.Context.DatabaseType == DatabaseType.Sqlserver;

            if (sqlserver)
            {
                FilterParameter fp = filter.FilterParameter;
                string rowIdName = "FROWID";
                string defaultOrderField = "FOrgId";
                // Placeholders: {0} row-id column, {1} outer columns, {2} row-number expression,
                // {3} target table, {4} aggregate select, {5} filter, {6} group by. The innermost
                // level filters on FFoodTypeNo=3 and groups, the middle level adds newid() as
                // FROWID, and the outer SELECT INTO creates the table with FIDENTITYID added.
                string sqlRowId = "/*dialect*/ SELECT *,{2} into {3} from (SELECT newid() {0},{1} FROM ( {4} where FFoodTypeNo=3 and {5} {6} ) as T   ) tmp;";
                // The user's sort from the filter is used when present; otherwise FOrgId is used.
                // For example, an empty SortString gives ROW_NUMBER() OVER(order by FOrgId)
                // FIDENTITYID, so the row numbers follow the displayed order.
                string strOrder = string.Format("order by {0}", fp.SortString.Length > 0 ? fp.SortString : defaultOrderField);
                KSQL_SEQ = string.Format("ROW_NUMBER() OVER({0}) FIDENTITYID", strOrder);
                // The filter text is placed directly after "and", and the group-by text follows
                // it.
                sqlRowId = string.Format(sqlRowId, rowIdName, this.QryString, KSQL_SEQ, tableName, this.ViewTable, this.GetFilterString(filter), this.GroupByString);
                // The statement passes through BuildSQLArray so that a derived report can add
                // statements to the same batch.
                DBUtils.ExecuteBatchWithTime(base.Context, this.BuildSQLArray(filter, tableName, sqlRowId), 1, 300);
            }
            // The base call runs after the temporary table has been filled, on every database
            // type.
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }
        /// <summary>
        /// Returns a one-element list holding sql, or an empty list when sql is null or whitespace.
        /// The method is virtual, so derived reports can extend the batch.
        /// </summary>
        protected virtual List<string> BuildSQLArray(IRptParams filter, string tableName, string sql = "")
        {
            List<string> sqlArray = new List<string>();
            if (!string.IsNullOrWhiteSpace(sql))
            {
                sqlArray.Add(sql);
            }
            return sqlArray;
        }

        //取过滤条件
        protected string GetFilterString(IRptParams filter)
        {
            // When the report is opened from a parent report, the clicked row's FSHOPID and
            // FShopDay replace the org and both date bounds in the custom filter, so the result
            // covers that shop on that single day. If the row lacks either key, the user's own
            // filter stays. GetReportTitles later reads the changed values.
            FilterParameter parentFilter = filter.GetParentReportFilter();
            if (parentFilter != null)
            {
                Dictionary<string, object> parentRow = filter.GetParentReportCurrentRow();
                if (parentRow != null && parentRow.ContainsKey("FSHOPID") && parentRow.ContainsKey("FShopDay"))
                {
                    filter.FilterParameter.CustomFilter["FOrgId"] = parentRow["FSHOPID"];
                    filter.FilterParameter.CustomFilter["FBeginDate"] = parentRow["FShopDay"];
                    filter.FilterParameter.CustomFilter["FEndDate"] = parentRow["FShopDay"];
                }
            }
            //生成条件语句
            List<string> strParaNames = new List<string>();
            // 变量一
            strParaNames.AddRange(new string[]
            {
                "FOrgId", "FBeginDate", "FEndDate",
                "FBeginFoodDeptId,Number",
                "FBeginFoodKindId,Number",
                "FBeginFoodGroupId,Number",
                "FBeginFoodId,Number"
            });
            // 变量二
            List<string> fieldNames = new List<string>() { };
            // Matched by position with strParaNames and the types list. For example, the fourth
            // entry ties the Number of filter item FBeginFoodDeptId to column FFoodDeptNo as a
            // string, and FBeginDate and FEndDate both target FShopDay with BeginDateType and
            // EndDateType.
            fieldNames.AddRange(new string[]{
                "FShopID", "FShopDay", "FShopDay",
                "FFoodDeptNo",
                "FFoodKindNo",
                "FFoodSubKindNo",
                "FFoodNo"
            });
            // Seven types, one for each position above. When a filter item is added, all three
            // lists must keep the same length and order.
            List<FieldType> types = new List<FieldType>();
            types.AddRange(new FieldType[]
            {
                 FieldType.StringType, FieldType.BeginDateType, FieldType.EndDateType,
                FieldType.StringType, FieldType.StringType,FieldType.StringType,FieldType.StringType
            });
            // The inherited overload turns the three parallel lists into the condition text that
            // follows "FFoodTypeNo=3 and" in the generated SQL.
            string filterString = this.GetFilterString(filter, strParaNames, fieldNames, types, true);

            return filterString;
        }

        // 小数设置
        protected List<DecimalControlField> DecimalControlList
        {
            // Builds a new list on every read. Each of the eleven numeric columns takes its
            // decimal places from the FDecimal column that QryString sets to 2.
            get
            {
                List<DecimalControlField> lstDecimalControlField = new List<DecimalControlField>();
                List<string> lstDecimalField = new List<string>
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
                    "FAvgPrice",
                    "FNetAvgPrice"
                };
                DecimalControlField decimalControlField = null;
                foreach (string field in lstDecimalField)
                {
                    decimalControlField = new DecimalControlField();
                    decimalControlField.ByDecimalControlFieldName = field;
                    decimalControlField.DecimalControlFieldName = "FDecimal";
                    lstDecimalControlField.Add(decimalControlField);
                }
                return lstDecimalControlField;
            }
        }


        /// <summary>
        /// The header is filled only when an org is set in the custom filter; otherwise an empty
        /// ReportTitles is returned. Both dates go through Convert.ToDateTime, so with an org set
        /// they must hold parseable values. Each scope title comes from the inherited
        /// GetMulFilterString for the matching filter key.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject dyFilter = filter.FilterParameter.CustomFilter;

            ReportTitles reportTitle = new ReportTitles();
            //FOrgNo,FForgName--》组织
            if (this.GetDataByKey(dyFilter, "FOrgId").Length > 0)
            {
                //FBeginDate--》起始日期
                reportTitle.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(dyFilter, "FBeginDate")).ToShortDateString());
                //FEndDate--》截止日期
                reportTitle.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(dyFilter, "FEndDate")).ToShortDateString());
                //FFoodDeptFromNo，FFoodDeptFromName---》部门
                reportTitle.AddTitle("FFoodDeptScope", this.GetMulFilterString(filter, "FBeginFoodDeptId"));
                //FFoodKindFromNo，FFoodKindFromName---》类别
                reportTitle.AddTitle("FFoodKindScope", this.GetMulFilterString(filter, "FBeginFoodKindId"));
                //FFoodGroupFromNo,FFoodGroupFromName--》系
                reportTitle.AddTitle("FFoodGroupScope", this.GetMulFilterString(filter, "FBeginFoodGroupId"));
                //FFoodFromNo--》
                reportTitle.AddTitle("FFoodScope", this.GetMulFilterString(filter, "FBeginFoodId"));
            }
            return reportTitle;
        }

        /// <summary>
        /// Nine columns are totalled with SUM. FAvgPrice and FNetAvgPrice are not in the list,
        /// since adding per-row averages does not produce an average.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> summaryFields = new List<SummaryField>();
            SummaryField summaryField = new SummaryField("FOrderQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FOrderAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FCancelQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FCancelAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FSaleQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FSaleAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FDiscountAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FAbsQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FAbsAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            return summaryFields;
        }

        /// <summary>
        /// 根据键取数据
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns the value's string form only when the object, the value and its text are all
            // present and non-blank; every other case gives string.Empty. Callers therefore test
            // Length > 0 rather than null.
            if (dy != null && dy[key] != null && (!string.IsNullOrWhiteSpace(dy[key].ToString())))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取动态对象过滤范围
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string strResult = string.Empty; //返回结果
            // Chooses one of four forms by which side has a Number. Both sides give "01(Dept
            // A)--05(Dept E)", only from gives "01(Dept A)--", only to gives "--05(Dept E)", and
            // neither gives the localized 全部 (all) text. Name is not required, so a missing Name
            // yields "01()".
            if (this.GetDataByKey(from, "Number").Length > 0 && this.GetDataByKey(to, "Number").Length > 0)
            {
                //生成格式：FNUMBER(FNAME)--FNUMBER(FNAME)
                strResult = string.Format("{0}({1})", this.GetDataByKey(from, "Number"), this.GetDataByKey(from, "Name"));
                strResult += "--";
                strResult += string.Format("{0}({1})", this.GetDataByKey(to, "Number"), this.GetDataByKey(to, "Name"));
            }
            else if (this.GetDataByKey(from, "Number").Length > 0)
            {
                //生成格式：FNUMBER(FNAME)--
                strResult = string.Format("{0}({1})", this.GetDataByKey(from, "Number"), this.GetDataByKey(from, "Name"));
                strResult += "--";
            }
            else if (this.GetDataByKey(to, "Number").Length > 0)
            {
                //生成格式：--FNUMBER(FNAME)
                strResult = "--";
                strResult += string.Format("{0}({1})", this.GetDataByKey(to, "Number"), this.GetDataByKey(to, "Name"));
            }
            else
            {
                strResult = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.POS);
            }
            return strResult;
        }
        /// <summary>
        /// 获取动态对象
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected string GetTitle(DynamicObject obj)
        {
            string strResult = string.Empty; //返回结果
            // Single-object form of the same rule: "01(Dept A)" when a Number exists, otherwise
            // the localized 全部 text; a missing Name again leaves empty parentheses.
            if (this.GetDataByKey(obj, "Number").Length > 0)
            {
                //生成格式：FNUMBER(FNAME)
                strResult = string.Format("{0}({1})", this.GetDataByKey(obj, "Number"), this.GetDataByKey(obj, "Name"));
            }
            else
            {
                strResult = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.POS);
            }
            return strResult;
        }
    }
}
