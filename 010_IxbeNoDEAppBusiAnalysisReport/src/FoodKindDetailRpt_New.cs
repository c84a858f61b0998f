/*
 * Builds a bill-level business report that breaks sales down by food category, on top of a shared
 * food-category report base. The query column list, column headers, decimal-precision rules and
 * summary sums are all generated from the same CrossKindInfo.Item1 tuples, so each category column
 * appears in all four places under one field name. GetFilterString takes the filter either from
 * the clicked row of a parent report or from the user's own filter keys.
 * BuilderReportSqlAndTempTable rewrites the weekday sort before the base class builds the
 * temporary table.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.Report;
using IxbeNo.FIN.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// Each CrossKindInfo.Item1 tuple is read as (label, sales field, net-sales field). Item1 only
    /// prefixes header text, while Item2 and Item3 serve as column names in the query, headers,
    /// precision list and summaries.
    /// </summary>
    [Description("食品类别营业明细报表服务端插件（新）"), DisplayName("食品类别营业明细报表服务端插件（新）")]
    public class FoodKindDetailRpt_New : FoodKindRptCommon_New
    {
        /// <summary>
        /// 系统初始化
        /// </summary>
        public override void Initialize()
        {
            // Names the report this one is linked to as its detail report.
            this.ReportProperty.DetailReportId = "JALMEREN_DE_DA_BizSummaryRpt_New";
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL; // 动态列，ReportType.REPORTTYPE_DYNCCONTROL,动态列报表, 如果要使用动态表头。改为动态列报表
            base.Initialize();
        }

        protected override string Caption
        {
            get
            {
                // Looks up the localized caption by resource key, using the Chinese text as the
                // default.
                return ResManager.LoadKDString("食品类别营业明细报表", "016032000000661", SubSystemType.K3, new object[0]);// 食品类别营业明细报表
            }
        }

        /// <summary>
        /// 界面上第一个界面之外的标识字段
        /// </summary>
        protected override string BillKeyFieldName
        {
            // Rows are keyed by organization id, which is also the first selected column and the
            // first default sort column.
            get { return "FOrgID"; }
        }


        protected override string QryString
        {
            get
            {
                StringBuilder genSql = new StringBuilder();
                genSql.Append("FOrgID");
                genSql.Append(",FOrgName");
                genSql.Append(",FShopDay");
                // FDateName keeps only the last character of the weekday name, and FDateNameIndex
                // keeps the weekday number. Both depend on the session's SQL Server language and
                // DATEFIRST settings.
                genSql.Append(",RIGHT(DATENAME(DW, FShopDay),1) FDateName");
                genSql.Append(",Datepart(DW, FShopDay) FDateNameIndex");
                genSql.Append(",FTimePeriodName");
                genSql.Append(",FBILLNO");
                genSql.Append(",FFloorNo");
                genSql.Append(",FFloorName");
                genSql.Append(",FRoomNo");
                genSql.Append(",FRoomName");
                genSql.Append(",FActionTimeTime");
                genSql.Append(",FDoneTimeTime");

                // Each category adds two amount columns in tuple order. With no categories, only
                // the fixed columns and the totals are selected.
                foreach (Tuple<string, string, string> kindTuple in CrossKindInfo.Item1)
                {
                    genSql.AppendFormat(",{0}", kindTuple.Item2);
                    genSql.AppendFormat(",{0}", kindTuple.Item3);
                }

                genSql.Append(", FTotal");
                genSql.Append(", FFoodDiscAmt");
                // FDecimal is selected so that DecimalControlList can use it as the per-row
                // precision source for the amount columns.
                genSql.Append(",FDecimal");

                return genSql.ToString();
            }
        }
        public override string GetTableName()
        {
            base.GetTableName();
            return base.GetTableName();
        }
        public FoodKindDetailRpt_New() : base()
        {
            // Without a user sort, rows are ordered by organization and then business day.
            this.DefaultOrder = "FOrgID,FShopDay";
        }


        /// <summary>
        /// 生成过滤条件
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>SQL字符串</returns>
        protected override string GetFilterString(IRptParams filter)
        {
            // 锚点联动
            FilterParameter parentReportFilter = filter.GetParentReportFilter();
            // Drill-down path: this runs only when a parent report passed a non-blank quick
            // filter, and the parent's current row must then contain FOrgID and FShopDay.
            if (parentReportFilter != null && !string.IsNullOrWhiteSpace(parentReportFilter.QuickFilterString))
            {
                Dictionary<string, object> current = filter.GetParentReportCurrentRow();
                // Both dates are set to the clicked row's business day, so the date titles show a
                // single-day range.
                filter.FilterParameter.CustomFilter["FBeginDate"] = current["FShopDay"];
                filter.FilterParameter.CustomFilter["FEndDate"] = current["FShopDay"];
                // Parent field names are mapped to this report's names. For example, "FShopID = 5"
                // becomes "FOrgID = 5", while "FShopID" with no trailing space is left unchanged.
                // The result is ANDed with the conditions built for the row's organization and
                // day, and CustomParams is cleared before this string is returned instead of the
                // user-filter mapping.
                string str = string.Format("{0} And {1} and {2}",
                    parentReportFilter.QuickFilterString.Replace("FShopID ", "FOrgID ").Replace("FOrgNo", "FOrgNumber"),
                    this.GetSingleByKey(current, "FOrgID"),
                    this.GetSingleByKey(current, "FShopDay"));

                ((Dictionary<string, object>)filter.CustomParams).Clear();
                return str;
            }

            // 自行刷新条件
            string btrim = " ";
            var userFilter = filter.FilterParameter.CustomFilter;

            // These three lists are parallel by index: filter key, query column and range type.
            // For example, FBeginDate and FEndDate both map to FShopDay, as MonthRange and
            // MonthRangeEnd. Adding a filter means adding one entry to each list in the same
            // position.
            List<string> totalkey = new List<string>() { "FOrgId", "FBeginDate", "FEndDate", "FBeginBillId" };

            List<string> keyMapping = new List<string>() { "FOrgId", "FShopDay", "FShopDay", "FBillNO" };

            List<FieldType> fieldType = new List<FieldType>() { FieldType.OrgRange, FieldType.MonthRange, FieldType.MonthRangeEnd, FieldType.EmunRange };

            // The base overload turns the mapped keys into the SQL condition string that is
            // returned.
            btrim = this.GetFilterString(filter, totalkey, keyMapping, fieldType, true);
            return btrim;
        }

        protected override List<DecimalControlField> DecimalControlList
        {
            get
            {
                // Entries are appended to the base list. Each amount column takes its displayed
                // precision from the FDecimal value of its own row.
                List<DecimalControlField> List = base.DecimalControlList;
                DecimalControlField control = null;

                List<string> mainkindField = new List<string>();
                mainkindField.Add("FTotal");
                mainkindField.Add("FSchemeDeductedAmt");
                foreach (var field in mainkindField)
                {
                    control = new DecimalControlField();
                    control.ByDecimalControlFieldName = field;
                    control.DecimalControlFieldName = "FDecimal";
                    List.Add(control);
                }

                // Both amount columns of every food category get the same precision control as the
                // totals.
                foreach (var kindTuple in CrossKindInfo.Item1)
                {
                    control = new DecimalControlField();
                    control.ByDecimalControlFieldName = kindTuple.Item2;
                    control.DecimalControlFieldName = "FDecimal";
                    List.Add(control);

                    control = new DecimalControlField();
                    control.ByDecimalControlFieldName = kindTuple.Item3;
                    control.DecimalControlFieldName = "FDecimal";
                    List.Add(control);
                }

                return List;
            }
        }

        /// <summary>
        /// 报表标题(存放查询日期或者多栏目的列名)
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            var userFilter = filter.FilterParameter.CustomFilter;
            // With no organization selected, the base titles are used unchanged.
            if (userFilter["FOrgId"] == null ||
                string.IsNullOrWhiteSpace(userFilter["FOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }

            ReportTitles reportTitles = new ReportTitles();
            // Date titles are added only for non-blank values. A value that cannot be parsed as a
            // date makes Convert.ToDateTime throw, so bad input surfaces as an error.
            if (this.GetDataByKey(userFilter, "FOrgId").Length > 0)
            {
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(userFilter, "FBeginDate")))
                {
                    reportTitles.AddTitle("FBeginDate",
                        Convert.ToDateTime(this.GetDataByKey(userFilter, "FBeginDate")).ToShortDateString());
                }
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(userFilter, "FEndDate")))
                {
                    reportTitles.AddTitle("FEndDate",
                        Convert.ToDateTime(this.GetDataByKey(userFilter, "FEndDate")).ToShortDateString());
                }
                // Shows the selected bill-number range as text.
                reportTitles.AddTitle("FBillRange", this.GetEnmString(filter, "FBeginBillId"));
            }
            return reportTitles;
        }

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // Sorting by FDateName would order rows by the weekday name's last character, so it is
            // rewritten to the numeric weekday. For example, "FDateName DESC" becomes
            // "Datepart(DW, FShopDay) DESC". Only occurrences followed by a space are replaced.
            filter.FilterParameter.SortString = filter.FilterParameter.SortString.Replace("FDateName ", "Datepart(DW, FShopDay) ");

            base.BuilderReportSqlAndTempTable(filter, tableName);
        }

        /// <summary>
        /// 列标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();

            var columnInfo = filter.FilterParameter.ColumnInfo;

            #region 保留列

            // Headers are shown in the order they are added. Each key must match a column name
            // selected in QryString, or that column will have no data.
            header.AddChild("FOrgName",
                            new LocaleValue(ResManager.LoadKDString("组织", "016032000000623", SubSystemType.K3),             // 组织
                                            Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);

            header.AddChild("FShopDay",
                new LocaleValue(ResManager.LoadKDString("营业日期", "016032000000624", SubSystemType.K3),             // 营业日期
                                Context.UserLocale.LCID), SqlStorageType.SqlSmalldatetime, true);

            header.AddChild("FTimePeriodName",
                new LocaleValue(ResManager.LoadKDString("市段", "016032000000626", SubSystemType.K3),                 //市段
                                Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);

            header.AddChild("FBillNO",
                new LocaleValue(ResManager.LoadKDString("账单编号", "016032000000627", SubSystemType.K3),               // 账单编号
                                Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);

            header.AddChild("FFloorNo",
                new LocaleValue(ResManager.LoadKDString("楼层编码", "016032000000628", SubSystemType.K3),             // 楼层编码
                                Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);

            header.AddChild("FFloorName",
                new LocaleValue(ResManager.LoadKDString("楼层名称", "016032000000629", SubSystemType.K3),             // 楼层名称
                                Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);

            header.AddChild("FRoomNo",
                new LocaleValue(ResManager.LoadKDString("房台编码", "016032000000630", SubSystemType.K3),             // 房台编码
                                Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);

            header.AddChild("FRoomName",
                new LocaleValue(ResManager.LoadKDString("房台名称", "016032000000631", SubSystemType.K3),                 // 房台名称
                                Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);

            header.AddChild("FActionTimeTime",
                new LocaleValue(ResManager.LoadKDString("开台时间", "016032000000635", SubSystemType.K3),                // 开台时间
                                Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);

            header.AddChild("FDoneTimeTime",
                new LocaleValue(ResManager.LoadKDString("结帐时间", "016032000000636", SubSystemType.K3),                // 结帐时间
                                Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            #endregion

            #region 需要跨的食品类别

            // Category header texts append "sales amount" and "net sales amount" to the tuple
            // label, so a label of "Drinks" yields two headers that begin with "Drinks".
            foreach (var kindTuple in CrossKindInfo.Item1)
            {
                header.AddChild(kindTuple.Item2,
                                new LocaleValue(kindTuple.Item1 + "销售金额",
                                                Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

                header.AddChild(kindTuple.Item3,
                                new LocaleValue(kindTuple.Item1 + "净售金额",
                                                Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            }

            #endregion

            // The two total columns come after all category columns.
            header.AddChild("FTotal",
                            new LocaleValue(ResManager.LoadKDString("食品类别合计", "016032000000656", SubSystemType.K3),            // 食品类别合计
                                            Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            header.AddChild("FFoodDiscAmt",
                            new LocaleValue(ResManager.LoadKDString("销售收入合计", "016032000000700", SubSystemType.K3),            // 销售收入合计
                                            Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return header;
        }

        /// <summary>
        /// 合计行字段信息
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> list = new List<SummaryField>();
            // These two totals plus every category column are summed in the footer row. Fixed text
            // columns get no summary.
            string[] footCols = new string[]
            {
                    "FTotal",
                    "FFoodDiscAmt",
            };
            SummaryField field = null;
            foreach (var fCol in footCols)
            {
                field = new SummaryField(fCol, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                list.Add(field);
            }

            // Category summaries follow the same tuple order as the headers, so each category
            // contributes exactly two SUM fields.
            foreach (var kindTuple in CrossKindInfo.Item1)
            {
                field = new SummaryField(kindTuple.Item2, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                list.Add(field);

                field = new SummaryField(kindTuple.Item3, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                list.Add(field);
            }

            return list;
        }

    }
}
