/*
 * Builds the employee sales summary report: one row per shop and salesman with department,
 * totalling ordered, cancelled and sold quantities and amounts plus commission from
 * His_POSBillDefFoodType_EmployeeSum. On SQL Server, BuilderReportSqlAndTempTable assembles one
 * statement from ViewTable, GetFilterString, GroupByString and QryString, and uses it to fill the
 * report's temporary table with a row id and a sequence number. The base builder is then called on
 * every database type. Initialize links rows to a detail report, and the decimal and summary lists
 * cover the same seven measure columns.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Enums;
using IxbeNo.DE.Core.Report;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;

namespace IxbeNo.DE.App.Dining.Report
{
    [Description("员工销售汇总报表—服务端插件（新）")]
    public class EmployeeSalesSummaryRpt_New : SysReportBaseService
    {

        /// <summary>
        /// Drill-down from this report opens JALMEREN_DE_DA_SalesDetailRpt_New as a normal report.
        /// Group summary is turned on, and decimal control uses the list defined below.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            this.ReportProperty.DetailReportId = "JALMEREN_DE_DA_SalesDetailRpt_New";
            this.ReportProperty.DetailReportType = ReportType.REPORT_NORMAL;
            base.ReportProperty.SimpleAllCols = false;
            base.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.DecimalControlFieldList = DecimalControlList;
        }


        /// <summary>
        /// This inner query reads the raw source table. The WHERE condition is placed after this
        /// text and before GroupByString, so rows are filtered before they are summed, and the
        /// filter can use source columns such as FShopDay that are not in the select list.
        /// </summary>
        private string ViewTable {
            get {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select  FShopID,FOrgName,FSalesmanNo,FSalesmanName,FSalesmanDeptNo,FSalesmanDeptName,");
                sb.AppendLine(" SUM(FOrderQty) as FOrderQty,sum(FCancelQty) as FCancelQty,sum(FSaleQty) as FSaleQty,");
                sb.AppendLine(" sum(FOrderAmt) as FOrderAmt,sum(FCancelAmt) as FCancelAmt,sum(FSaleAmt) as FSaleAmt,sum(FCommissionAmt) as FCommissionAmt");   
                sb.AppendLine(" from His_POSBillDefFoodType_EmployeeSum");
                return sb.ToString();
            }
        }

        /// <summary>
        /// The grouping columns must match the non-aggregated columns selected in ViewTable, or SQL
        /// Server rejects the query.
        /// </summary>
        private string GroupByString {
            get {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" group by FShopID,FOrgName,FSalesmanNo,FSalesmanName,FSalesmanDeptNo,FSalesmanDeptName ");
                return sb.ToString();
            }
        }

        /// <summary>
        /// The outer select renames FShopID to FOrgId, which the default sort and the titles rely
        /// on. It fixes FDecimal at 2, so every column in DecimalControlList shows two decimal
        /// places.
        /// </summary>
        private string QryString {
            get {
                StringBuilder sb = new StringBuilder();               
                sb.AppendLine("FShopID as FOrgId,FOrgName,FSalesmanNo,FSalesmanName,FSalesmanDeptNo,FSalesmanDeptName, ");
                sb.AppendLine("FOrderQty,FCancelQty,FSaleQty,FOrderAmt,FCancelAmt,FSaleAmt,FCommissionAmt,2 FDecimal");
                return sb.ToString();
            }
        }



        /// <summary>
        /// Only SQL Server gets the dialect statement here. On other database types only the base
        /// builder runs.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            bool isDMS = Context.DatabaseType == DatabaseType.MS_SQL_Server;
            if (isDMS)
            {
                FilterParameter filterParameter = filter.FilterParameter;
                //序号字段
                string qryTable = "FROWID";                
                //排序字段
                string sortString = "FOrgId";               
                // The placeholders are filled as follows: {0} FROWID from newid(), {1} QryString,
                // {2} the ROW_NUMBER sequence, {3} the temp table, {4} ViewTable, {5} the filter
                // and {6} GroupByString. The keyword "where" is always written, so the filter text
                // must be a complete condition.
                string KSQL = "/*dialect*/ SELECT *,{2} into {3} from (SELECT newid() {0},{1} FROM ( {4} where  {5} {6} ) as T   ) tmp;";
                // A blank SortString gives "order by FOrgId". A SortString such as "FSaleAmt DESC"
                // gives "order by FSaleAmt DESC". The result numbers rows through FIDENTITYID.
                string insertString = string.Format("order by {0}", filterParameter.SortString.Length > 0 ? filterParameter.SortString : sortString);
                KSQL_SEQ = string.Format("ROW_NUMBER() OVER({0}) FIDENTITYID", insertString);
                KSQL = string.Format(KSQL, qryTable, QryString, KSQL_SEQ, tableName, ViewTable, this.GetFilterString(filter),GroupByString);               
                DBUtils.ExecuteBatchWithTime(this.Context, BuildSQLArray(filter, tableName, KSQL), 1, 300);
            }
            // Runs after the temp table has been filled on SQL Server, and it is the only step on
            // other database types.
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }

        /// <summary>
        /// Returns the given statement as a one-item batch. An empty or blank sql gives an empty
        /// list.
        /// </summary>
        protected virtual List<String> BuildSQLArray(IRptParams filter, string tableName, string sql = "")
        {
            List<String> sqlArray = new List<String>();
            if (!string.IsNullOrWhiteSpace(sql))
            {
                sqlArray.Add(sql);
            }
            return sqlArray;
        }

        /// <summary>
        /// 小数位数设置
        /// </summary>
        protected List<DecimalControlField> DecimalControlList
        {
            // A new list is built on every read, so changing one returned list does not affect
            // Initialize or later reads.
            get {
                List<DecimalControlField> decimalControlList = new List<DecimalControlField>();
                DecimalControlField decimalControlField = null;
                List<string> list = new List<string>()
                {
                    "FOrderQty",           
                    "FCancelQty",       
                    "FSaleQty",    
                    "FOrderAmt",       
                    "FCancelAmt",       
                    "FSaleAmt",       
                    "FCommissionAmt"
                };
                foreach (var item in list)
                {
                    decimalControlField = new DecimalControlField();
                    decimalControlField.ByDecimalControlFieldName = item;
                    decimalControlField.DecimalControlFieldName = "FDecimal";
                    decimalControlList.Add(decimalControlField);
                }
                return decimalControlList;
            }
        }

     
        /// <summary>
        /// The three lists are matched by position, with 12 entries each. The targets use summary
        /// column names such as FSHOPID, FSalesmanNo and FFoodDeptNo, which the detail report
        /// rewrites to its own names on drill-down.
        /// </summary>
        protected string GetFilterString(IRptParams filter)
        {
            List<string> fields = new List<string>() {
                     "FOrgId",
                     "FBeginDate",
                     "FEndDate",
                     "FBeginPeriodId,Number",
                     "FBeginUserDeptId,Number",
                     "FBeginUserId,FNumber",                     
                     "FBeginFloorId,Number",
                     "FBeginRoomId,Number",
                     "FBeginFoodDeptId,Number",
                     "FBeginFoodKindId,Number",
                     "FBeginFoodGroupId,Number",
                     "FBeginFoodId,Number"
                };
            List<string> targetFields = new List<string>() {
                     "FSHOPID",
                     "FShopDay",
                     "FShopDay",
                     "FTimePeriodNO",
                     "FSalesmanDeptNo",
                     "FSalesmanNo",                   
                     "FFloorNO",
                     "FRoomNO",
                     "FFoodDeptNo",
                     "FFoodKindNo",
                     "FFoodSubKindNo",
                     "FFoodNo"
                };
            List<FieldType> fieldTypeList = new List<FieldType>() {
                     FieldType.Number,
                     FieldType.BeginDate,
                     FieldType.EndDate,
                     FieldType.Number,
                     FieldType.Number,
                     FieldType.Number,                   
                     FieldType.Number,
                     FieldType.Number,
                     FieldType.Number,
                     FieldType.Number,
                     FieldType.Number,
                     FieldType.Number
                };
            return this.GetFilterString(filter, fields, targetFields, fieldTypeList, true);
        }

        /// <summary>
        /// Built the same way as the detail report's titles, but without the bill range, because
        /// this filter has no bill field.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject filterCustom = filter.FilterParameter.CustomFilter;
            if (filterCustom["FOrgId"] == null || string.IsNullOrWhiteSpace(filterCustom["FOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }
            ReportTitles titles = new ReportTitles();
            if (this.GetDataByKey(filterCustom, "FOrgId").Length > 0)
            {
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterCustom, "FBeginDate")))
                {
                    titles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(filterCustom, "FBeginDate")).ToShortDateString());
                }
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterCustom, "FEndDate")))
                {
                    titles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(filterCustom, "FEndDate")).ToShortDateString());
                }
                titles.AddTitle("FUserRange", this.GetMulFilterString(filter, "FBeginUserId"));
                titles.AddTitle("FPeriodRange", this.GetMulFilterString(filter, "FBeginPeriodId"));
                titles.AddTitle("FRoomRange", this.GetMulFilterString(filter, "FBeginRoomId"));
                titles.AddTitle("FFoodGrpRange", this.GetMulFilterString(filter, "FBeginFoodGroupId"));
                titles.AddTitle("FFoodDeptRange", this.GetMulFilterString(filter, "FBeginFoodDeptId"));
                titles.AddTitle("FFoodRange", this.GetMulFilterString(filter, "FBeginFoodId"));
                titles.AddTitle("FUserDeptRange", this.GetMulFilterString(filter, "FBeginUserDeptId"));
                titles.AddTitle("FFloorRange", this.GetMulFilterString(filter, "FBeginFloorId"));
                titles.AddTitle("FFoodKindRange", this.GetMulFilterString(filter, "FBeginFoodKindId"));
            }
            return titles;
        }

        /// <summary>
        /// Adds a sum total for each of the seven measure columns to the base summary columns, so
        /// the totals row matches the columns that are summed in ViewTable.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> list = base.GetSummaryColumnInfo(filter);
            string[] holdFields = new string[] {
                 "FOrderQty",
                 "FCancelQty",
                 "FSaleQty",
                 "FOrderAmt",
                 "FCancelAmt",
                 "FSaleAmt",
                 "FCommissionAmt"
             };
            SummaryField summaryField = null;
            foreach (string item in holdFields)
            {
                summaryField = new SummaryField(item, BOSEnums.Enu_SummaryType.SUM);
                list.Add(summaryField);
            }
            return list;
        }
    }
}
