/*
 * Builds a cash-register reconciliation report straight from POS_BILL_IncomeChk rows whose
 * business date lies within the filter range. The amount not yet taken in is computed as income
 * minus the amount taken in. The build passes the dates as SQL parameters, numbers rows in a
 * validated sort order, and writes them into the framework's table with SELECT INTO. Headers,
 * totals and titles are supplied by the other overrides.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.Dining.Report
{
    [Description("门店收银对账单列表服务器插件")]
    /// <summary>
    /// 门店收银对账单列表服务器插件
    /// </summary>
    public class ShopIncomeCheckBillRpt : SysReportBaseService
    {
        /// <summary>
        /// Marks this as a normal report before the base class initialises it.
        /// </summary>
        public override void Initialize()
        {
            this.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            base.Initialize();
        }

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            string sort = "";
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            //获取查询日期
            DateTime beginTime = Convert.ToDateTime(customFilter["FBeginDate"]).Date;
            DateTime endTime = Convert.ToDateTime(customFilter["FEndDate"]).Date;
            // The user's sort text is used only if every term names one of these five columns,
            // optionally followed by ASC or DESC; otherwise the default newest-first order
            // applies.
            if (filter.FilterParameter.SortString.Length > 0
                && IsValidSortString(filter.FilterParameter.SortString,
                    "FBillCode", "FBusDate", "FBusIncome", "FBusTakedIn", "FBusNotTakedIn"))
            {
                sort = filter.FilterParameter.SortString;
            }
            else
            {
                sort = "FBusDate Desc";
            }
            // The ROW_NUMBER expression numbers rows as FIDENTITYID in the sort order and is
            // placed at the front of the SELECT.
            base.KSQL_SEQ = string.Format(@"ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sort);

            StringBuilder sb = new StringBuilder();
            // FBusNotTakedIn is derived per row: income 1000 with 800 taken in gives 200. The date
            // range includes both bounds.
            sb.AppendFormat(@"/*dialect*/SELECT {0},FBillCode,FBusDate, FBusIncome,FBusTakedIn,FBusNotTakedIn
                                into {1}  from 
                                (select a.FBillCode,a.FBusDate,a.FBusIncome,a.FBusTakedIn,(a.FBusIncome-a.FBusTakedIn) as FBusNotTakedIn
                                from POS_BILL_IncomeChk a
                                where a.FBusDate >= @FBeginDate and a.FBusDate<= @FEndDate
                                ) b", base.KSQL_SEQ, tableName);
            // The dates go in as typed parameters rather than being formatted into the SQL text.
            List<SqlParam> para = new List<SqlParam>();
            para.Add(new SqlParam("@FBeginDate", KDDbType.Date, beginTime));
            para.Add(new SqlParam("@FEndDate", KDDbType.Date, endTime));
            DBUtils.Execute(base.Context, sb.ToString(), para);
            // The base call comes after the result table has been filled.
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }



        /// <summary>
        /// Defines four columns with captions in the user's locale. FBillCode is selected and
        /// sortable but is given no header here.
        /// </summary>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {

            ReportHeader header = new ReportHeader();
            header.AddChild("FBusDate", new LocaleValue("营业日期", base.Context.UserLocale.LCID), SqlStorageType.SqlDatetime, true);
            header.AddChild("FBusIncome", new LocaleValue("营业收入", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FBusTakedIn", new LocaleValue("已入账款", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FBusNotTakedIn", new LocaleValue("未入账款", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            return header;
        }

        /// <summary>
        /// Grand totals are produced for all three amount columns.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            return new List<SummaryField>()
            {
                new SummaryField("FBusIncome",Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM),
                 new SummaryField("FBusTakedIn",Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM),
                 new SummaryField("FBusNotTakedIn",Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM)
            };
        }

        /// <summary>
        /// Titles echo the truncated filter dates, formatted by the current culture.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            ReportTitles reportTitles = new ReportTitles();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            //获取查询日期
            DateTime beginTime = Convert.ToDateTime(customFilter["FBeginDate"]).Date;
            DateTime endTime = Convert.ToDateTime(customFilter["FEndDate"]).Date;
            reportTitles.AddTitle("FBeginDate", beginTime.ToString());
            reportTitles.AddTitle("FEndDate", endTime.ToString());
            return reportTitles;
        }

        /// <summary>
        /// 校验排序字符串只包含报表列名及排序方向
        /// </summary>
        private static bool IsValidSortString(string sort, params string[] columns)
        {
            // Applies the same rules as the identical check in ShopCashPayOrderRpt: one column
            // name per term and an optional ASC or DESC, with any failing term rejecting the whole
            // string.
            foreach (string term in sort.Split(','))
            {
                string[] parts = term.Trim().Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0 || parts.Length > 2) return false;
                if (!columns.Contains(parts[0], StringComparer.OrdinalIgnoreCase)) return false;
                if (parts.Length == 2
                    && !parts[1].Equals("ASC", StringComparison.OrdinalIgnoreCase)
                    && !parts[1].Equals("DESC", StringComparison.OrdinalIgnoreCase)) return false;
            }
            return true;
        }




    }



}
