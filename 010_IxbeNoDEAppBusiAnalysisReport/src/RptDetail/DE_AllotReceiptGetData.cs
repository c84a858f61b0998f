/*
 * Produces one INSERT ... SELECT that copies store receipt entries within the report period into
 * the temporary table as inbound rows. It joins the entry, its finance extension, the header and
 * the bill finance table. Quantity, price and amount precision come from the unit and the
 * settlement currency. Rows are filtered with the comFilter and qzDateFilter built by the base
 * class, and no opening-balance rows are produced for this bill type.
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
    /// 获取门店收货单明细数据
    /// </summary>
    [Description("获取门店收货单明细数据")]
    public class DE_AllotReceiptGetData : AbstractBADetailGetData
    {
        /// <summary>
        /// 门店收货
        /// </summary>
        public override void GetFullSql(List<SqlObject> lstSql)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(this.GetInsertSql());
            sb.AppendLine(" SELECT ");
            sb.AppendLine(this.SelListFieldSql());
            sb.AppendLine(" ,0 AS FORDERBY, ");
            sb.AppendLine(" 'I' AS FSTOCKIO, ");
            // The unit price is taken from the entry finance table as stored, and the amount is
            // the entry's real amount. FINAMOUNT repeats that amount and FOUTAMOUNT is 0.
            sb.AppendLine(" ISNULL(TSEF.FPRICE,0) AS FIOPRICE, ");
            sb.AppendLine(" ISNULL(TSE.FRealAmount,0) AS FIOAMOUNT, ");
            sb.AppendLine(" TSE.FMATERIALID AS FMATERIALID, ");
            // The currency is the bill's local currency from the finance table.
            sb.AppendLine(" TSF.FLOCALCURRID AS FCURRID, ");
            sb.AppendLine(" ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID, ");
            sb.AppendLine(string.Format(" {0} AS FDATE, ", this.FFullDate));
            sb.AppendLine(" TS.FCREATEDATE AS FCREATEDATE, ");
            sb.AppendLine(" ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO, ");
            sb.AppendLine(" TSE.FSTOCKID AS FSTOCKID, ");
            sb.AppendLine(" ISNULL(TSE.FSTOCKLOCID,0) AS FSTOCKLOCID, ");
            sb.AppendLine(" TSE.FSTOCKSTATUSID AS FSTOCKSTATUSID, ");
            sb.AppendLine(" TS.FDELIVERYEDEPTID AS FDEPTID,");

            // The form id and the bill name from the resource manager are written as literals on
            // every row.
            sb.AppendLine(string.Format(" '{0}' AS FFORMID, ", "DE_SCMS_ALLOTRECEIPT"));
            sb.AppendLine(string.Format(" '{0}' AS FBILLNAME, ", ResManager.LoadKDString("门店收货单", "016003000000330", (SubSystemType)13, new object[0])));
            sb.AppendLine(" TS.FID AS FBILLID, ");
            sb.AppendLine(" TS.FBILLNO AS FBILLNO, ");
            sb.AppendLine(" TS.FBILLTYPEID AS FBILLTYPE, ");
            sb.AppendLine(" 0 AS FBASEQCQTY, ");
            sb.AppendLine(" 0 AS FBASEQCPRICE, ");
            sb.AppendLine(" 0 AS FSECQCQTY, ");
            sb.AppendLine(" TSE.FBASEUNITQTY AS FBASEINQTY, ");
            sb.AppendLine(" 0 AS FBASEINPRICE, ");
            sb.AppendLine(" TSE.FAUXUNITQTY AS FSECINQTY, ");
            sb.AppendLine(" TSE.FRealAmount AS FINAMOUNT, ");
            sb.AppendLine(" 0 AS FBASEOUTQTY, ");
            sb.AppendLine(" 0 AS FBASEOUTPRICE, ");
            sb.AppendLine(" 0 AS FSECOUTQTY,");
            sb.AppendLine(" 0 AS FOUTAMOUNT,");
            sb.AppendLine(" TU.FPRECISION FQtyDecimal,CU.FPRICEDIGITS FPriceDecimal,CU.FAMOUNTDIGITS FAmountDecimal");
            sb.AppendLine(" FROM T_SCMS_ALLOTRECEIPTENTRY TSE ");
            // Entry and entry-finance rows are matched on both bill id and entry id, giving one
            // pair per entry. The bill finance table is matched on bill id only.
            sb.AppendLine(" INNER JOIN T_SCMS_ALLOTRECEIPTENTRY_F TSEF ON TSE.FID=TSEF.FID AND TSE.FENTRYID=TSEF.FENTRYID ");
            sb.AppendLine(" INNER JOIN T_SCMS_ALLOTRECEIPT TS ON TSE.FID=TS.FID ");
            sb.AppendLine(" INNER JOIN T_SCMS_ALLOTRECEIPTFIN TSF ON TSE.FID=TSF.FID ");
            
            // Unit and currency are LEFT JOINed, so an entry without them is kept with null
            // precision. The trailing -- SQL comment ends at the line break AppendLine adds, so it
            // does not absorb the joins that follow.
            sb.AppendLine(" LEFT JOIN t_BD_Unit TU ON TU.FUNITID=TSE.FUNITID --单位表 获取精度 ");
            sb.AppendLine(" LEFT JOIN T_BD_CURRENCY CU ON CU.FCURRENCYID=TSF.FSettleCurrId   --获取单价,金额的精度");
            // The optional material and stock joins go after the fixed joins and before
            // comFilter's WHERE.
            this.LinkMaterialTable(sb);
            this.LinkStockTable(sb);
            sb.AppendLine(this.comFilter);
            //使用日期过滤
            sb.AppendLine(string.Format(" AND ({0}) ", this.qzDateFilter));
            // Only this one statement is added; the caller runs it.
            lstSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
           
        }

    }
}
