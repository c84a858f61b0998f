// Stand-in for the platform maker's standard modules: the inventory accounting stock detail ledger
// (存货明细账), paged by material: GetList gives one page per material of the filter's book and
// periods; each page lists the material's accounting rows in order with what came in, went out and
// the running balance (quantity, price, amount).
using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.FIN.HS.App.Report
{
    public class InOutStockDetailService : SysReportBaseService
    {
        public override void Initialize()
        {
            ReportProperty.ReportType = ReportType.REPORTTYPE_MOVE;
            ReportProperty.ReportName = new LocaleValue("存货明细账");
            base.Initialize();
        }

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            var titles = new ReportTitles();
            titles.AddTitle("FPERIOD", new HSAcctgRows(Context, filter.FilterParameter.CustomFilter).PeriodText);
            return titles;
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            var header = new ReportHeader();
            header.AddChild("FYEAR", new LocaleValue("年度"), SqlStorageType.SqlInt);
            header.AddChild("FPERIOD", new LocaleValue("期间"), SqlStorageType.SqlInt);
            header.AddChild("FBILLNO", new LocaleValue("单据编号"));
            HSAcctgRows.AddQtyPriceAmount(header, "收入", "FRECEIVE");
            HSAcctgRows.AddQtyPriceAmount(header, "发出", "FSEND");
            HSAcctgRows.AddQtyPriceAmount(header, "结存", "FEND");
            return header;
        }

        /// <summary>The pages: the materials of the filter's accounting rows.</summary>
        public override DataTable GetList(IRptParams filter)
        {
            var rows = new HSAcctgRows(Context, filter.FilterParameter.CustomFilter);
            return DBUtils.ExecuteDataSet(Context, CommandType.Text, "SELECT DISTINCT T1.FMATERIALID " + rows.From + " ORDER BY T1.FMATERIALID", rows.Params).Tables[0];
        }

        /// <summary>The rows of the current page's material (the page list row at CurrentPosition);
        /// none when there are no pages.</summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            DataTable pages = CacheDataList == null ? GetList(filter) : null;
            DataRow page = pages == null ? CacheDataList[filter.CurrentPosition]
                : filter.CurrentPosition < pages.Rows.Count ? pages.Rows[filter.CurrentPosition] : null;
            var rows = new HSAcctgRows(Context, filter.FilterParameter.CustomFilter);
            var ps = new List<SqlParam>(rows.Params) { new SqlParam("@material", KDDbType.Int64, page == null ? null : page["FMATERIALID"]) };
            string order = "T0.FYEAR, T0.FPERIOD, T1.FENTRYID";
            string balance = "SUM(CASE T1.FINOUTINDEX WHEN '1' THEN T1.{0} WHEN '0' THEN -T1.{0} ELSE 0 END) OVER (ORDER BY " + order + ")";
            string sql = string.Format(@"CREATE TABLE {0} AS SELECT ROW_NUMBER() OVER (ORDER BY {2}) AS FIDENTITYID, 2 AS FRowType,
                T0.FYEAR, T0.FPERIOD, T1.FBILLNO, T1.FMATERIALID,
                CASE WHEN T1.FINOUTINDEX = '1' THEN T1.FQTY ELSE 0 END AS FRECEIVEQTY,
                CASE WHEN T1.FINOUTINDEX = '1' THEN T1.FACCTGAMOUNT ELSE 0 END AS FRECEIVEAMOUNT,
                CASE WHEN T1.FINOUTINDEX = '0' THEN T1.FQTY ELSE 0 END AS FSENDQTY,
                CASE WHEN T1.FINOUTINDEX = '0' THEN T1.FACCTGAMOUNT ELSE 0 END AS FSENDAMOUNT,
                {3} AS FENDQTY, {4} AS FENDAMOUNT {1} AND T1.FMATERIALID = @material",
                tableName, rows.From, order, string.Format(balance, "FQTY"), string.Format(balance, "FACCTGAMOUNT"));
            DBUtils.Execute(Context, sql, ps);
            foreach (string prefix in new[] { "FRECEIVE", "FSEND", "FEND" })
            {
                DBUtils.Execute(Context, string.Format("ALTER TABLE {0} ADD {1}PRICE DECIMAL(23,10)", tableName, prefix));
                DBUtils.Execute(Context, string.Format("UPDATE {0} SET {1}PRICE = CASE WHEN {1}QTY = 0 THEN 0 ELSE {1}AMOUNT / {1}QTY END", tableName, prefix));
            }
        }
    }
}
