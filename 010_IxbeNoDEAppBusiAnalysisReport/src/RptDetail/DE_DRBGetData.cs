/*
 * Produces one INSERT ... SELECT that copies store return entries within the report period into
 * the temporary table as outbound rows. Its joins and filters mirror the store receipt query.
 * Quantities and amount go to the outbound columns, and the header's purchase department fills the
 * department. No opening-balance rows are produced.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.BusinessFlow;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.List;

namespace IxbeNo.DE.App.BusiAnalysis.Report.RptDetail
{
    /// <summary>
    /// 门店退货单
    /// </summary>
    [Description("门店退货单")]
    public class DE_DRBGetData : AbstractBADetailGetData
    {
        /// <summary>
        /// 门店退货单
        /// </summary>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(this.GetInsertSql());
            sb.AppendLine(" SELECT ");
            sb.AppendLine(this.SelListFieldSql());
            sb.AppendLine(" ,0 AS FORDERBY, ");
            // 'O' marks the row as outbound; all inbound and opening columns are 0.
            sb.AppendLine(" 'O' AS FSTOCKIO, ");
            // The price is converted with the bill's exchange rate, and a missing rate yields 0.
            // For example, a price of 10 at rate 7 gives 70, while the amount column takes
            // FRTAMOUNT unchanged.
            sb.AppendLine(" ISNULL(TSEF.FPRICE,0)*ISNULL(TSF.FEXCHANGERATE,0) AS FIOPRICE, ");
            sb.AppendLine(" ISNULL(TSE.FRTAMOUNT,0) AS FIOAMOUNT, ");
            sb.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            sb.AppendLine(" TSF.FLOCALCURRID AS FCURRID, ");
            sb.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            sb.AppendLine(string.Format(" {0} AS FDATE, ", this.FFullDate));
            sb.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            sb.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            sb.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            sb.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sb.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            // The department is taken from the header's purchase department.
            sb.AppendLine(" TS.FPURCHASEDEPTID AS FDEPTID,");

            sb.AppendLine(string.Format(" '{0}' AS FFORMID, ", "DE_SCMS_DRB"));
            sb.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("门店退货单", "016003000000331", (SubSystemType)13, new object[0])));
            sb.AppendLine(" TS.FID AS FBILLID, ");
            sb.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            sb.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");
            sb.AppendLine(" 0 AS FBASEQCQTY, ");
            sb.AppendLine(" 0 AS FBASEQCPRICE, ");
            sb.AppendLine(" 0 AS FSECQCQTY, ");
            sb.AppendLine(" 0 AS FBASEINQTY, ");
            sb.AppendLine(" 0 AS FBASEINPRICE, ");
            sb.AppendLine(" 0 AS FSECINQTY, ");
            sb.AppendLine(" 0 AS FINAMOUNT, ");
            // Base and auxiliary unit quantities and the return amount fill the outbound columns.
            sb.AppendLine(" TSE.FBASEUNITQTY AS FBASEOUTQTY, ");
            sb.AppendLine(" 0 AS FBASEOUTPRICE, ");
            sb.AppendLine(" TSE.FAUXUNITQTY AS FSECOUTQTY, ");
            sb.AppendLine(" TSE.FRTAMOUNT AS FOUTAMOUNT, ");
            sb.AppendLine(" TU.FPRECISION FQtyDecimal,CU.FPRICEDIGITS FPriceDecimal,CU.FAMOUNTDIGITS FAmountDecimal");
            sb.AppendLine(" FROM T_SCMS_DRBETY TSE ");
            // Entry-finance rows match on bill id and entry id. The bill finance table, which
            // supplies currency and exchange rate, matches on bill id only.
            sb.AppendLine(" INNER JOIN T_SCMS_DRBETY_F TSEF ON TSE.FID=TSEF.FID AND TSE.FENTRYID=TSEF.FENTRYID ");
            sb.AppendLine(" INNER JOIN T_SCMS_DRB TS ON TSE.FID=TS.FID ");
            sb.AppendLine(" INNER JOIN T_SCMS_DRBFIN TSF ON TSE.FID=TSF.FID ");
            
            // The LEFT JOINs keep entries that have no unit or settlement currency. The -- text
            // ends at the line break added by AppendLine.
            sb.AppendLine(" LEFT JOIN t_BD_Unit TU ON TU.FUNITID=TSE.FUNITID --单位表 获取精度 ");
            sb.AppendLine(" LEFT JOIN T_BD_CURRENCY CU ON CU.FCURRENCYID=TSF.FSettleCurrId   --获取单价,金额的精度");
            // The material and stock joins depend on comFilter's contents and must precede it.
            this.LinkMaterialTable(sb);
            this.LinkStockTable(sb);
            sb.AppendLine(this.comFilter);
            //使用日期过滤
            sb.AppendLine(string.Format(" AND ({0}) ", this.qzDateFilter));
            // The statement is only queued here; nothing is executed.
            lstSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
            
        }
    }
}
