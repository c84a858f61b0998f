// Stand-in for the platform maker's standard modules: the inventory accounting bill list (核算单据
// 查询): the accounting rows of the filter's book and periods with their bill, material, direction
// (FINOUTINDEXFLAG 1 in, 0 out), base quantity and amount, and the numbers of their accounting
// range, stock organisation, stock and owner (the stock dimension T_HS_StockDimension row of the
// sequence row, through T_HS_ACCTGRANGE, T_ORG_ORGANIZATIONS and T_BD_STOCK).
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Report;

namespace IxbeNo.FIN.HS.App.Report
{
    public class HS_HSBillReport : SysReportBaseService
    {
        public override void Initialize()
        {
            ReportProperty.ReportName = new LocaleValue("核算单据查询");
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
            header.AddChild("FBILLNO", new LocaleValue("单据编号"));
            header.AddChild("FACCTGRANGENO", new LocaleValue("核算范围"));
            header.AddChild("FSTOCKORGNO", new LocaleValue("库存组织"));
            header.AddChild("FSTOCKNO", new LocaleValue("仓库"));
            header.AddChild("FOWNERNO", new LocaleValue("货主"));
            header.AddChild("FMATERIALID", new LocaleValue("物料"));
            header.AddChild("FBASEQTY", new LocaleValue("基本数量"), SqlStorageType.SqlDecimal);
            header.AddChild("FAMOUNT", new LocaleValue("金额"), SqlStorageType.SqlDecimal);
            return header;
        }

        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            return new List<SummaryField> { new SummaryField("FBASEQTY", BOSEnums.Enu_SummaryType.SUM), new SummaryField("FAMOUNT", BOSEnums.Enu_SummaryType.SUM) };
        }

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            var rows = new HSAcctgRows(Context, filter.FilterParameter.CustomFilter);
            string from = rows.From.Replace(" WHERE ", @" LEFT JOIN T_HS_StockDimension DIM ON T1.FACCTGDIMEENTRYID = DIM.FENTRYID
                LEFT JOIN T_HS_ACCTGRANGE RNG ON DIM.FACCTGRANGEID = RNG.FACCTGRANGEID
                LEFT JOIN T_ORG_ORGANIZATIONS SORG ON DIM.FSTOCKORGID = SORG.FORGID
                LEFT JOIN T_BD_STOCK STK ON DIM.FSTOCKID = STK.FSTOCKID
                LEFT JOIN T_ORG_ORGANIZATIONS OWN ON DIM.FOWNERID = OWN.FORGID WHERE ");
            string sql = string.Format(@"CREATE TABLE {0} AS SELECT ROW_NUMBER() OVER (ORDER BY T0.FYEAR, T0.FPERIOD, T1.FENTRYID) AS FIDENTITYID,
                T1.FBILLNO, T1.FMATERIALID, T1.FINOUTINDEX AS FINOUTINDEXFLAG, T1.FQTY AS FBASEQTY, T1.FACCTGAMOUNT AS FAMOUNT,
                RNG.FNUMBER AS FACCTGRANGENO, SORG.FNUMBER AS FSTOCKORGNO, STK.FNUMBER AS FSTOCKNO, OWN.FNUMBER AS FOWNERNO {1}", tableName, from);
            DBUtils.Execute(Context, sql, rows.Params);
        }
    }
}
