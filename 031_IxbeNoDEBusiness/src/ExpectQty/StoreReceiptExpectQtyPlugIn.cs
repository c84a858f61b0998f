/*
 * Supplies the base expected-quantity plugin with a fixed SQL query that reports store receipt
 * bills as incoming quantity rows, one row for each matching entry. The constructor passes the
 * 'IN' type and form identifier to the base class. PrepareExpectQtyQuerySql returns the query
 * text. It is the only plugin among these that uses 'IN'.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using IxbeNo.Core.ExpectQty;
using System.ComponentModel;

namespace IxbeNo.DE.Business.ExpectQty
{
    /// <summary>
    /// 门店收货单统计插件
    /// </summary>
    [Description("门店收货单-预计量统计插件")]
    public class StoreReceiptExpectQtyPlugIn : AbstractExpectQtyPlugIn
    {
        /// <summary>
        /// The 'IN' type here matches the FTYPE literal in the query. Both values, and the form
        /// identifier, must agree with the query's FTYPE and FBILLNAME.
        /// </summary>
        public StoreReceiptExpectQtyPlugIn() : base("IN", "DE_SCMS_ALLOTRECEIPT") { }

        /// <summary>
        /// 预计量统计sql
        /// </summary>
        /// <returns></returns>
        protected override string PrepareExpectQtyQuerySql()
        {
            // Quantity comes from FBaseUnitQty, and every stock dimension is read from the entry
            // table. FSRCBILLNO comes straight from the entry, since there is no _R join. Bills
            // with status 'Z' or 'C', or with FCANCELSTATUS other than 'A', are skipped. There is
            // no close-status check. Example: a five-entry bill whose materials all lack a sales
            // row flagged '1' yields five rows with FTYPE 'IN'.
            string commonSQL = @"SELECT 'IN' FTYPE, --统计类型【OUT\IN】
                          'DE_SCMS_ALLOTRECEIPT' FBILLNAME, --单据标识（大小写敏感，必须与单据上定义的标识一致）
                          'T_SCMS_ALLOTRECEIPT' FTABLENAME, --所在表名（大小写敏感，必须与单据上定义的标识一致）
                          TSAR.FBILLNO, --单据编号
                          TSAR.FBILLTYPEID, --单据类型
                          TSARE.FSRCBILLNO, --源单编号
                          0 AS FSOENTRYID, --原始订单分录
                          TSAR.FDOCUMENTSTATUS AS FDOCUMENTSTATUS, --单据状态
                          TSAR.FID, --单据内码
                          TSARE.FENTRYID AS FENTRYID, --分录内码
                          TSARE.FSEQ AS FBILLSEQ, --分录行号
                          TBM.FMASTERID AS FMASTERID, --物料编码
                          TSARE.FBASEUNITID AS FBASEUNITID, --基本计量单位
                          TSARE.FBaseUnitQty AS FSTOCKBASEQTY, --基本单位数量
                          TSAR.FStockOrgId AS FSTOCKORGID, --收货组织（库存组织）
                          TSARE.FSTOCKID AS FSTOCKID, --仓库
                          TSARE.FSTOCKLOCID AS FSTOCKLOCID, --仓位
                          TSARE.FAUXPROPID AS FAUXPROPID, --辅助属性
                          TSARE.FMTONO AS FMTONO, --计划跟踪号
                          TSARE.FBOMID AS FBOMID, --BOM编码
                          TSARE.FLOT AS FLOT, --批号
                          TSARE.FLOT_TEXT AS FLOT_TEXT, --批号文本
                          TSARE.FPRODUCEDATE AS FPRODUCEDATE, --生产日期
                          TSARE.FEXPIRYDATE AS FEXPIRYDATE, --到期日期
                          TSARE.FSTOCKSTATUSID AS FSTOCKSTATUSID, --库存状态
                          TSARE.FOWNERTYPEID AS FOWNERTYPEID, --货主类型
                          TSARE.FOWNERID AS FOWNERID, --货主
                          TSARE.FKEEPERTYPEID AS FKEEPERTYPEID, --保管者类型
                          TSARE.FKEEPERID AS FKEEPERID, --保管者
                          ' ' AS FSUPPLYSOURCETYPE,
                          0 AS FSUPPLYSOURCEID,
                          TSAR.FDATE AS FDATE
                          FROM T_SCMS_ALLOTRECEIPT TSAR
                          INNER JOIN T_SCMS_ALLOTRECEIPTENTRY TSARE ON TSARE.FID = TSAR.FID
                          INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TSARE.FMATERIALID
                          WHERE TSAR.FDOCUMENTSTATUS <> 'Z' AND TSAR.FDOCUMENTSTATUS <> 'C' --统计单据状态为非暂存状态和非审核状态 
                          AND TSAR.FCANCELSTATUS = 'A' --单据未作废 
                          AND NOT EXISTS (SELECT 1 FROM T_BD_MATERIALSALE MATS WHERE TBM.FMATERIALID=MATS.FMATERIALID AND MATS.FUNVALIDATEEXPQTY='1')";

            // Returned unchanged on each call, with no parameters.
            return commonSQL;
        }
    }
}
