// Stand-in for the platform maker's standard modules: the base of a bill type's data source for the
// stock detail report (IxbeNo.SCM.App.Stock.Report.StockDetailRpt). The report sets the work table and
// the chosen stock organisations and dates, calls InitialFullField, then GetFullSql, and runs the
// statements the source adds, with the report's filter values as parameters (@BeginDate, @EndDate,
// @StockOrgId0...). A source's statements insert its bills' rows into the work table: movements
// (GetInsertSql: the common field, then the columns of StockDetailRpt.Columns in their order, the bill
// unit columns when ReadBillUnitAndQty) and opening balances before the period (GetInsertQcSql). The
// bill's header is aliased TS, its entry TSE; the material TM, the stock TSK.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;

namespace IxbeNo.SCM.App.Stock.Report.StockDetail
{
    public abstract class AbstractStockDetailGetData
    {
        public Context Context { get; set; }
        /// <summary>The report's work table the rows go into.</summary>
        public string TempTable { get; set; }
        /// <summary>How many stock organisations were chosen (parameters @StockOrgId0...).</summary>
        public int StockOrgCount { get; set; }
        public bool IncludeQcData { get; set; }
        public bool ReadBillUnitAndQty { get; set; }
        /// <summary>The bill's entry table.</summary>
        public string FEntryTable { get; set; }

        /// <summary>The expression of a row's date.</summary>
        protected string FFullDate;
        protected int FLocaleId;
        /// <summary>Rows of the period, rows before it (opening balances), and the rows of audited
        /// bills of the chosen stock organisations.</summary>
        protected string qzDateFilter;
        protected string qcDateFilter;
        protected string comFilter;

        public virtual void InitialFullField()
        {
            FEntryTable = string.Empty;
            FFullDate = "TS.FDATE";
            FLocaleId = Context.UserLocale.LCID;
            qzDateFilter = string.Format(" {0} >= @BeginDate AND {0} < @EndDate ", FFullDate);
            qcDateFilter = string.Format(" {0} < @BeginDate ", FFullDate);
            string orgs = string.Join(",", Enumerable.Range(0, StockOrgCount).Select(i => "@StockOrgId" + i));
            comFilter = " TS.FDOCUMENTSTATUS = 'C'" + (StockOrgCount == 0 ? string.Empty : " AND TS.FSTOCKORGID IN (" + orgs + ")");
        }

        public abstract void GetFullSql(List<SqlObject> lstSql);

        protected string GetInsertSql()
        {
            var cols = new[] { "FSTOCKORGID" }.Concat(StockDetailRpt.Columns.Select(c => c.Key));
            if (ReadBillUnitAndQty) cols = cols.Concat(StockDetailRpt.UnitColumns.Select(c => c.Key));
            return string.Format("INSERT INTO {0} ({1})", TempTable, string.Join(",", cols));
        }

        protected string SelListFieldSql()
        {
            return " TS.FSTOCKORGID AS FSTOCKORGID";
        }

        protected string GetInsertQcSql()
        {
            return string.Format("INSERT INTO {0} (FSTOCKORGID,{1})", TempTable, string.Join(",", QcColumns));
        }

        protected string QCSelListFieldSql()
        {
            return SelListFieldSql();
        }

        /// <summary>Opening balances are summed per stock organisation, date and stock dimension.</summary>
        protected string GetGroupbyQcSql()
        {
            return string.Format(" GROUP BY TS.FSTOCKORGID,{0},TSE.FMATERIALID,TSE.FAUXPROPID,TSE.FLOT_TEXT,TSE.FMTONO,TSE.FSTOCKID,TSE.FSTOCKLOCID,"
                + "TSE.FSTOCKSTATUSID,TSE.FKEEPERTYPEID,TSE.FKEEPERID,TSE.FPRODUCEDATE,TSE.FEXPIRYDATE,TSE.FBOMID ", FFullDate);
        }

        protected void LinkMaterialTable(StringBuilder sb)
        {
            sb.AppendLine(" INNER JOIN T_BD_MATERIAL TM ON TM.FMATERIALID = TSE.FMATERIALID ");
        }

        protected void LinkStockTable(StringBuilder sb)
        {
            sb.AppendLine(" LEFT JOIN T_BD_STOCK TSK ON TSK.FSTOCKID = TSE.FSTOCKID ");
        }

        private static readonly string[] QcColumns =
        {
            "FDATE", "FORDERBY", "FSTOCKIO", "FMATERIALID", "FAUXPROPID", "FLOTNO", "FMTONO", "FSTOCKID", "FSTOCKLOCID", "FSTOCKSTATUSID",
            "FKEEPERTYPEID", "FKEEPERID", "FPRODUCEDATE", "FEXPIRYDATE", "FBOMID", "FBASEQCQTY", "FSECQCQTY"
        };
    }
}
