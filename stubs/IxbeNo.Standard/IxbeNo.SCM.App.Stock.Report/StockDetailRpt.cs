// Stand-in for the platform maker's standard modules: the stock detail report. Its rows come from
// the bill types' data sources (AbstractStockDetailGetData) the installation adds: the host settings
// name them (appSettings "StockDetailGetData": "Namespace.Class, Assembly" entries separated by ';').
// The filter gives the stock organisations (FStockOrgId: ids separated by ','), FBeginDate and FEndDate.
// The report makes its work table, has each source add its statements and runs them with the filter's
// values as parameters; the rows are read in their order of insertion (FIDENTITYID).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using IxbeNo.SCM.App.Stock.Report.StockDetail;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.SCM.App.Stock.Report
{
    public class StockDetailRpt : SysReportBaseService
    {
        private const string Dec = "DECIMAL(23,10) NOT NULL DEFAULT 0";

        /// <summary>The columns a source's movement rows fill, in the order of its select list.</summary>
        public static readonly KeyValuePair<string, string>[] Columns = Define(
            "FORDERBY INT", "FSTOCKIO VARCHAR(1)", "FIOPRICE " + Dec, "FIOAMOUNT " + Dec, "FMATERIALID BIGINT", "FCURRID BIGINT",
            "FAUXPROPID BIGINT", "FDATE DATETIME", "FCREATEDATE DATETIME", "FLOTNO VARCHAR(255)", "FSTOCKID BIGINT", "FDEPARTMENTID BIGINT",
            "FSTOCKLOCID BIGINT", "FSTOCKSTATUSID BIGINT", "FKEEPERTYPEID VARCHAR(36)", "FKEEPERID BIGINT", "FPRODUCEDATE DATETIME",
            "FEXPIRYDATE DATETIME", "FBOMID BIGINT", "FFORMID VARCHAR(36)", "FBILLNAME VARCHAR(255)", "FBILLID BIGINT", "FBILLSEQID INT",
            "FBILLNO VARCHAR(80)", "FBILLTYPE VARCHAR(36)", "FDOCUMENTSTATUS VARCHAR(1)", "FMTONO VARCHAR(255)", "FBASEQCQTY " + Dec,
            "FBASEQCPRICE " + Dec, "FSECQCQTY " + Dec, "FBASEINQTY " + Dec, "FBASEINPRICE " + Dec, "FSECINQTY " + Dec, "FBASEOUTQTY " + Dec,
            "FBASEOUTPRICE " + Dec, "FSECOUTQTY " + Dec, "FNOTE VARCHAR(255)", "FAPPROVEDATE DATETIME", "FSRCBILLTYPE VARCHAR(36)",
            "FSRCBILLNO VARCHAR(80)", "FCUSTID BIGINT", "FSUPPLIERID BIGINT", "FCREATORID BIGINT", "FMODIFIERID BIGINT", "FAPPROVERID BIGINT",
            "FSTOCKFLAG VARCHAR(1)");

        /// <summary>The bill unit columns, after Columns when the report reads bill units.</summary>
        public static readonly KeyValuePair<string, string>[] UnitColumns = Define(
            "FUNITID BIGINT", "FAUXUNITID BIGINT", "FINQTY " + Dec, "FAUXINQTY " + Dec, "FOUTQTY " + Dec, "FAUXOUTQTY " + Dec);

        public override void Initialize()
        {
            ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            base.Initialize();
        }

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            DynamicObject custom = filter.FilterParameter.CustomFilter;
            long[] orgs = Convert.ToString(custom["FStockOrgId"]).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToArray();
            var values = new List<SqlParam>
            {
                new SqlParam("@BeginDate", KDDbType.DateTime, Convert.ToDateTime(custom["FBeginDate"]).Date),
                new SqlParam("@EndDate", KDDbType.DateTime, Convert.ToDateTime(custom["FEndDate"]).Date.AddDays(1)),
            };
            values.AddRange(orgs.Select((id, i) => new SqlParam("@StockOrgId" + i, KDDbType.Int64, id)));

            string cols = string.Join(",", new[] { "FSTOCKORGID BIGINT" }.Concat(Columns.Concat(UnitColumns).Select(c => c.Key + " " + c.Value)));
            DBUtils.Execute(Context, string.Format("CREATE TABLE {0} (FIDENTITYID INT AUTO_INCREMENT PRIMARY KEY,{1})", tableName, cols));
            string sources = ConfigurationManager.AppSettings["StockDetailGetData"] ?? string.Empty;
            foreach (string name in sources.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Type type = ServicesContainer.ResolveType(name.Trim());
                if (type == null) throw new KDException("StockDetailRpt", "stock detail data source not found: " + name);
                var source = (AbstractStockDetailGetData)Activator.CreateInstance(type);
                source.Context = Context;
                source.TempTable = tableName;
                source.StockOrgCount = orgs.Length;
                source.IncludeQcData = true;
                source.InitialFullField();
                var statements = new List<SqlObject>();
                source.GetFullSql(statements);
                foreach (SqlObject o in statements) o.Param.AddRange(values);
                DBUtils.ExecuteBatch(Context, statements);
            }
        }

        private static KeyValuePair<string, string>[] Define(params string[] columns)
        {
            return columns.Select(c => new KeyValuePair<string, string>(c.Substring(0, c.IndexOf(' ')), c.Substring(c.IndexOf(' ') + 1))).ToArray();
        }
    }
}
