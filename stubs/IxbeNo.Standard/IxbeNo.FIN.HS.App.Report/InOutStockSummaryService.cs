// Stand-in for the platform maker's standard modules: the inventory accounting in/out/stock summary
// (收发存汇总表): a row per material and dimension (the stock dimension, or with filter FDimType 1 the
// inventory one) of the filter's book: its balance before the start period, what came in and went
// out in the periods, and its balance at the end (quantity, price, amount). The rows are summed into
// a table of their own, then QueryTempTableData numbers them into the report's work table.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.FIN.HS.App.Report
{
    public class InOutStockSummaryService : SysReportBaseService
    {
        private static readonly string[] Groups = { "FINIT", "FRECEIVE", "FSEND", "FEND" };

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            var titles = new ReportTitles();
            titles.AddTitle("FPERIOD", new HSAcctgRows(Context, filter.FilterParameter.CustomFilter).PeriodText);
            return titles;
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            var header = new ReportHeader();
            header.AddChild("FMATERIALID", new LocaleValue("物料"));
            string[] captions = { "期初结存", "本期收入", "本期发出", "期末结存" };
            for (int i = 0; i < Groups.Length; i++) HSAcctgRows.AddQtyPriceAmount(header, captions[i], Groups[i]);
            return header;
        }

        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            return Groups.SelectMany(g => new[] { g + "QTY", g + "AMOUNT" }).Select(k => new SummaryField(k, BOSEnums.Enu_SummaryType.SUM)).ToList();
        }

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            DynamicObject custom = filter.FilterParameter.CustomFilter;
            var rows = new HSAcctgRows(Context, custom);
            string signed = "CASE T1.FINOUTINDEX WHEN '1' THEN T1.{0} WHEN '0' THEN -T1.{0} ELSE 0 END", inPeriods = "T0.FYEAR * 100 + T0.FPERIOD >= @from";
            string[][] sums = { new[] { "NOT " + inPeriods, signed }, new[] { inPeriods + " AND T1.FINOUTINDEX = '1'", "T1.{0}" },
                new[] { inPeriods + " AND T1.FINOUTINDEX = '0'", "T1.{0}" }, new[] { "1 = 1", signed } };
            var cols = new List<string>();
            for (int i = 0; i < Groups.Length; i++)
            {
                string qty = string.Format("SUM(CASE WHEN {0} THEN {1} ELSE 0 END)", sums[i][0], string.Format(sums[i][1], "FQTY"));
                string amount = string.Format("SUM(CASE WHEN {0} THEN {1} ELSE 0 END)", sums[i][0], string.Format(sums[i][1], "FACCTGAMOUNT"));
                cols.Add(string.Format("{1} AS {0}QTY, CASE WHEN {1} = 0 THEN 0 ELSE {2} / {1} END AS {0}PRICE, {2} AS {0}AMOUNT", Groups[i], qty, amount));
            }
            string retTable = tableName + "_S";
            string sql = string.Format(@"CREATE TABLE {0} AS SELECT T1.{1} AS FDIMID, T1.FACCTGDIMEENTRYID AS FACCTGDIMID, 0 AS FISTOTAL, T1.FMATERIALID,
                MAX(DIM.FACCTGRANGEID) AS FACCTGRANGEID, MAX(DIM.FSTOCKORGID) AS FSTOCKORGID, MAX(DIM.FSTOCKID) AS FSTOCKID, MAX(DIM.FOWNERID) AS FOWNERID,
                'HS_INOUTSTOCKDETAILRPT' AS FDetailReportFormID, {2} {3} GROUP BY T1.{1}, T1.FACCTGDIMEENTRYID, T1.FMATERIALID",
                retTable, custom.GetValue<int>("FDimType") == 1 ? "FDIMEENTRYID" : "FACCTGDIMEENTRYID", string.Join(", ", cols),
                rows.From.Replace("BETWEEN @from AND @to", "<= @to").Replace(" WHERE ", " LEFT JOIN T_HS_StockDimension DIM ON T1.FACCTGDIMEENTRYID = DIM.FENTRYID WHERE "));
            DBUtils.Execute(Context, sql, rows.Params);
            try
            {
                QueryTempTableData(tableName, retTable, custom);
            }
            finally
            {
                DBUtils.DropSessionTemplateTable(Context, retTable);
            }
        }

        /// <summary>The summed rows of retTableName, their summary columns only, numbered into the
        /// report's work table (by material, dimension, FISTOTAL descending).</summary>
        protected virtual void QueryTempTableData(string tableName, string retTableName, DynamicObject filterDyo)
        {
            string cols = "FDIMID, FACCTGDIMID, FISTOTAL, FMATERIALID, FACCTGRANGEID, FSTOCKORGID, FSTOCKID, FOWNERID, FDetailReportFormID, "
                + string.Join(", ", Groups.SelectMany(g => new[] { g + "QTY", g + "PRICE", g + "AMOUNT" }));
            DBUtils.Execute(Context, string.Format("CREATE TABLE {0} AS SELECT {1}, {2} FROM {3}",
                tableName, string.Format(KSQL_SEQ, "FMATERIALID, FDIMID, FISTOTAL DESC"), cols, retTableName));
        }
    }
}
