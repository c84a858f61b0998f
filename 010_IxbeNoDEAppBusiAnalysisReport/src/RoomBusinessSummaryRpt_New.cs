/*
 * Server-side plugin for a room business summary report. It totals bill counts, guests and amounts
 * per room from His_PosBill_RoomSum for the filtered shops, days, periods, floors, room types,
 * rooms and invoice state. On SQL Server, BuilderReportSqlAndTempTable combines ViewTable,
 * GetFilterString and GroupByString into one aggregate, wraps it with QryString to add a row key,
 * attendance and a fixed precision column, numbers the rows and writes them into the framework's
 * report table; the base class build then runs on every database type. Initialize registers
 * DecimalControlList, so listed columns take their precision from that FDecimal column.
 * GetSummaryColumnInfo and GetSummaryColumsSQL define the total rows and recompute the ratio
 * columns from summed parts. When the report is opened as a drill-down, the parent row's shop and
 * day replace the organization and date filters.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    [Description("房台营业汇总报表服务端插件（新）")]
    public class RoomBusinessSummaryRpt_New : SysReportBaseService
    {
        #region initialze
        public override void Initialize()
        {
            base.Initialize();
            //报表类型
            base.ReportProperty.ReportType = Kingdee.BOS.Core.Report.ReportType.REPORT_NORMAL;
            //报表名称
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("房台营业汇总报表",
                "016003000000320", SubSystemType.REPORTCENTER), this.Context.UserLocale.LCID);

            // The two summary flags and the decimal control list set here are read by the
            // framework when it renders totals and formats amount columns.
            this.ReportProperty.SimpleAllCols = false; // 报表前端展示合计列配置生效
            this.ReportProperty.IsGroupSummary = true; //每页合计
            this.ReportProperty.DecimalControlFieldList = this.DecimalControlList; // 启用小数控制字段：小数控制字段列表内的金额字段列使用小数控制key所指定的小数位数
        }

        #endregion

        #region 取数service

        /// <summary>
        /// Aggregates per room; the WHERE from GetFilterString and then GroupByString are appended
        /// directly after this FROM. Averages return 0 on a zero divisor: with FBillAmt 600, 4
        /// persons and 2 bills, FAverageAmt is 150 and FSingleAmt is 300.
        /// </summary>
        private string ViewTable
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select FShopID,FOrgName,FRoomNo,FRoomName,FRoomTypeNo,FRoomTypeName,FFloorNo,FFloorName,");
                sb.AppendLine(" FRoomSeatCount,sum(FBillCount) as FBillCount,sum(FPersonCount) as FPersonCount,sum(FFoodNetSaleAmt) as FFoodNetSaleAmt,");
                sb.AppendLine(" sum(FFoodSaleAmt) as FFoodSaleAmt,sum(FServAmt) as FServAmt,sum(FRoomAmt) as FRoomAmt,sum(FDiscountAmt) as FDiscountAmt,");
                sb.AppendLine(" sum(FBillAmt) as FBillAmt,sum(FDebitAmt) as FDebitAmt,sum(FCreditAmt) as FCreditAmt,sum(FInvAmt) as FInvAmt,");
                sb.AppendLine(" case when sum(FPersonCount)=0 then 0 else	sum(FBillAmt)/sum(FPersonCount) end as FAverageAmt,case when sum(FBillCount)=0 then 0 else sum(FBillAmt)/sum(FBillCount) end as FSingleAmt");
                sb.AppendLine(" from His_PosBill_RoomSum");
                return sb.ToString();
            }
        }

        private string GroupByString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Groups by every non-aggregated column in ViewTable's select list; adding a plain
                // column there requires adding it here too.
                sb.AppendLine("  group by FShopID,FOrgName,FRoomNo,FRoomName,FRoomTypeNo,FRoomTypeName,FFloorNo,FFloorName,FRoomSeatCount ");
                return sb.ToString();
            }
        }

        private string QryString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("FShopID as FOrgId,FOrgName,FRoomNo,FRoomName,FRoomTypeNo,FRoomTypeName,FFloorNo,FFloorName, ");
                sb.AppendLine("FRoomSeatCount,FBillCount,FPersonCount,FFoodNetSaleAmt,FFoodSaleAmt,FServAmt,FRoomAmt,FDiscountAmt,FBillAmt,FDebitAmt,FCreditAmt,");
                // Attendance is persons per seat, computed in decimal(8,2) so integer division
                // does not truncate: 6 persons on 8 seats gives 0.75, and a null or zero seat
                // count gives 0. FDecimal is the constant 2 on every row and is the precision
                // column named in DecimalControlList.
                sb.AppendLine("FInvAmt,FAverageAmt,FSingleAmt,case when isnull(FRoomSeatCount,0)=0 then 0 else	convert(decimal(8,2),FPersonCount)/convert(decimal(8,2),FRoomSeatCount) end as FAttendance ,2 FDecimal");
                return sb.ToString();
            }
        }


        /// <summary>
        /// 构建报表数据及临时表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(Kingdee.BOS.Core.Report.IRptParams filter, string tableName)
        {
            // The statement below uses SQL Server syntax such as newid(), convert and isnull, so
            // it is built only on SQL Server; other database types get only the base build.
            bool isSqlServer = base.Context.DatabaseType == DatabaseType.MS_SQL_Server;
            if (isSqlServer)
            {
                FilterParameter clsFilterParameter = filter.FilterParameter;
                string ksqlForeignKeys = "FROWID";
                string ksqlDimFields = "FOrgId";
                // Placeholders: {0} is the row key filled by newid(), {1} the QryString columns,
                // {2} the row-number column, {3} the target table, {4} the aggregate view, {5} the
                // filter condition and {6} the GROUP BY.
                string sqlFormat = @"/*dialect*/ SELECT *,{2} into {3} from (SELECT newid() {0},{1} FROM ( {4} where  {5} {6} ) as T   ) tmp;";
                // The user's sort string is used when one is set; otherwise rows are ordered by
                // FOrgId, which QryString aliases from FShopID so it is visible to the outer
                // query.
                string orderByColumn = string.Format("order by {0}", (clsFilterParameter.SortString.Length > 0 ? clsFilterParameter.SortString : ksqlDimFields));
                this.KSQL_SEQ = string.Format("ROW_NUMBER() OVER({0}) FIDENTITYID", orderByColumn);
                sqlFormat = string.Format(sqlFormat, ksqlForeignKeys, this.QryString, this.KSQL_SEQ, tableName, this.ViewTable, this.GetFilterString(filter), this.GroupByString);
                // BuildSQLArray supplies the statement list, so a subclass can add statements
                // around the main one.
                DBUtils.ExecuteBatchWithTime(this.Context, this.BuildSQLArray(filter, tableName, sqlFormat), 1, 300);
            }
            // Called on every database type, after the SQL Server statement when that branch ran.
            base.BuilderReportSqlAndTempTable(filter, tableName);

        }

        /// <summary>
        /// Returns a list holding only the given statement, or an empty list when it is blank;
        /// override to run more statements in the same batch.
        /// </summary>
        protected virtual List<string> BuildSQLArray(Kingdee.BOS.Core.Report.IRptParams filter, string tableName, string sql = "")
        {
            var execSql = new List<string>();
            if (!string.IsNullOrWhiteSpace(sql))
            {
                execSql.Add(sql);
            }
            return execSql;
        }

        /// <summary>
        /// 基础资料的范围查询，构建查询的条件字符串
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected string GetFilterString(Kingdee.BOS.Core.Report.IRptParams filter)
        {
            //当前父报表的行数据转化为参数，再发起过滤条件的查询。  常见场景在：钻取子报表！
            var parentReportFilter = filter.GetParentReportFilter();
            // For a drill-down from a parent report, the parent row's shop and its single business
            // day overwrite the custom filter, so the begin and end dates both become that day.
            if (parentReportFilter != null)
            {
                var rowData = filter.GetParentReportCurrentRow(); // 当前父报表的行数据
                filter.FilterParameter.CustomFilter["FOrgId"] = rowData["FSHOPID"];
                filter.FilterParameter.CustomFilter["FBeginDate"] = rowData["FShopDay"];
                filter.FilterParameter.CustomFilter["FEndDate"] = rowData["FShopDay"];
            }

            // The three lists are matched by position and each holds eight entries: filter key,
            // database column and filter kind. Adding a filter requires an entry in all three at
            // the same index.
            var fieldNames = new List<string>() { "FOrgId", "FBeginDate", "FEndDate", "FBeginPeriodId,Number", "FBeginFloorId,Number", "FBeginRoomTypeId,Number", "FBeginRoomId,Number", "FInvState" };
            var dbFieldNames = new List<string>() { "FShopID", "FShopDay",  "FShopDay", "FTimePeriodNo", "FFloorNO", "FRoomTypeNo", "FRoomNO","FInvState" };
            var type = new List<FieldType>() { FieldType.BaseDataFilter, FieldType.BeginDateFilter, FieldType.EndDateFilter, FieldType.BaseDataFilter, FieldType.BaseDataFilter, FieldType.BaseDataFilter, FieldType.BaseDataFilter,FieldType.BaseDataFilter };

            return this.GetFilterString(filter, fieldNames, dbFieldNames, type, true);

        }

        #endregion

        #region 小数控制
        /// <summary>
        /// Builds a new list on each read. Every listed column takes its displayed precision from
        /// the row's FDecimal value, which QryString sets to 2.
        /// </summary>
        protected List<DecimalControlField> DecimalControlList
        {
            get
            {
                var list = new List<DecimalControlField>();
                DecimalControlField decimalControlField = null;
                List<string> colKeys = new List<string>() { "FRoomSeatCount", "FBillCount", "FPersonCount", "FFoodNetSaleAmt", "FFoodSaleAmt", "FServAmt", "FRoomAmt", "FDiscountAmt", "FDiscountAmt", "FBillAmt", "FDebitAmt", "FCreditAmt", "FInvAmt", "FAverageAmt", "FSingleAmt", "FAttendance" };

                foreach (var key in colKeys)
                {
                    decimalControlField = new DecimalControlField();
                    decimalControlField.ByDecimalControlFieldName = key;
                    decimalControlField.DecimalControlFieldName = "FDecimal";
                    list.Add(decimalControlField);
                }

                return list;
            }

        }
        #endregion

        /// <summary>
        /// 返回报表头和表尾
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return this.BuildRptTitle(filter);
        }

        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            var reportTitles = new ReportTitles();
            // Titles are added only when an organization is selected; the date titles then parse
            // the begin and end values directly with Convert.ToDateTime.
            if (GetDataByKey(customFilter, "FOrgId").Length > 0)
            {
                reportTitles.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());  //开始日期
                reportTitles.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate")).ToShortDateString());//截止日期
                reportTitles.AddTitle("FPeriodScope", this.GetMulFilterString(filter, "FBeginPeriodId"));
                reportTitles.AddTitle("FFloorScope", this.GetMulFilterString(filter, "FBeginFloorId"));
                reportTitles.AddTitle("FRoomTypeScope", this.GetMulFilterString(filter, "FBeginRoomTypeId"));
                reportTitles.AddTitle("FRoomScope", this.GetMulFilterString(filter, "FBeginRoomId"));
                reportTitles.AddTitle("FInvState", this.GetEnmString(filter, "FInvState"));
            }
            return reportTitles;
        }

        #region 按照小数控制字段精度对当前汇总行/列加总结果进行取舍
        /// <summary>
        /// 拼接汇总的列SQL
        /// </summary>       
        /// <returns></returns>
        protected override string GetSummaryColumsSQL(List<SummaryField> summaryFields)
        {
            // Each emitted aggregate is followed by a comma, so the final comma is removed after
            // the loop. For AUTO, only the three ratio keys produce a column, and any other AUTO
            // key contributes nothing.
            var strSql = new StringBuilder();
            foreach (SummaryField summaryField in summaryFields)
            {
                switch (summaryField.SummaryType)
                {
                    case BOSEnums.Enu_SummaryType.AUTO:
                        if (summaryField.Key == "FAverageAmt")
                        {
                            // Ratios are recomputed from summed parts rather than summed: rows of
                            // 100 for 2 persons and 300 for 4 persons give 400/6, about 66.67, not
                            // 50+75.
                            strSql.AppendFormat(" case when isnull(sum(FPersonCount),0) = 0 then 0 else isnull(sum(FBillAmt),0)/ isnull(sum(FPersonCount),0) end AS {0}", summaryField.Key);
                            strSql.Append(",");
                        }
                        else if (summaryField.Key == "FAttendance")
                        {
                            // Casting both sums to decimal(8,2) keeps the fractional attendance;
                            // 10 persons over 16 seats gives 0.625, and a zero or null seat total
                            // gives 0.
                            strSql.AppendFormat(" case when isnull(sum(FRoomSeatCount),0) =0 then 0 else sum(convert(decimal(8,2),FPersonCount)) / sum(convert(decimal(8,2),FRoomSeatCount)) end  AS {0}", summaryField.Key);
                            strSql.Append(",");
                        }
                        else if (summaryField.Key == "FSingleAmt")
                        {
                            strSql.AppendFormat("case when sum(FBillCount) = 0 then 0 else isnull(sum(FBillAmt),0)/sum(FBillCount) end  AS {0}", summaryField.Key);
                            strSql.Append(",");
                        }
                        break;
                    case BOSEnums.Enu_SummaryType.NoSUMMARY:
                        break;
                    case BOSEnums.Enu_SummaryType.SUM:
                        strSql.AppendFormat("SUM({0}) AS {0}", summaryField.Key);
                        strSql.Append(",");
                        break;
                    case BOSEnums.Enu_SummaryType.COUNT:
                        strSql.AppendFormat("Count(*) AS {0}", summaryField.Key);
                        strSql.Append(",");
                        break;
                    case BOSEnums.Enu_SummaryType.MAX:
                        strSql.AppendFormat("MAX({0}) AS {0}", summaryField.Key);
                        strSql.Append(",");
                        break;
                    case BOSEnums.Enu_SummaryType.MIN:
                        strSql.AppendFormat("MIN({0}) AS {0}", summaryField.Key);
                        strSql.Append(",");
                        break;
                    case BOSEnums.Enu_SummaryType.AVG:
                        // AVG is rounded to 10 decimal places before display precision is applied.
                        strSql.AppendFormat("ROUND(AVG({0}),10) AS {0}", summaryField.Key);
                        strSql.Append(",");
                        break;
                    default:
                        break;
                }
            }
            // 移除最后一个 ,
            strSql.Remove(strSql.Length - 1, 1);
            return strSql.ToString();
        }

        /// <summary>
        /// 列汇总配置
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Twelve columns are plain sums. The three ratio columns use AUTO, so
            // GetSummaryColumsSQL derives them from the summed bill amount, bill count, person
            // count and seat count.
            List<SummaryField> summaryFields = new List<SummaryField>();
            SummaryField summaryField = new SummaryField("FRoomSeatCount", BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FBillCount", BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FPersonCount", BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FFoodSaleAmt", BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FFoodNetSaleAmt", BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FServAmt", BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FRoomAmt", BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FDiscountAmt", BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FBillAmt", BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FDebitAmt", BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FCreditAmt", BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FInvAmt", BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FAverageAmt", BOSEnums.Enu_SummaryType.AUTO);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FAttendance", BOSEnums.Enu_SummaryType.AUTO);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FSingleAmt", BOSEnums.Enu_SummaryType.AUTO);
            summaryFields.Add(summaryField);
            return summaryFields;
        }
        #endregion

        #region 页头显示相关

        /// <summary>
        /// 获得数据对象key值
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {

            // Returns an empty string for a null object, a null value or a whitespace value;
            // exceptions from the indexer, such as for an unknown key, reach the caller.
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 根据档案标识获取查询范围字段信息
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            // Formats a range as Number(Name)--Number(Name), with an open end when only one side
            // has a number, or returns the localized "all" text when neither side does.
            string where = String.Empty;
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                where = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                where += "--";
                where += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));

            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                where = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                where += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                where = "--";
                where += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                where = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.REPORTCENTER);
            }
            return where;
        }

        #endregion

    }
}
