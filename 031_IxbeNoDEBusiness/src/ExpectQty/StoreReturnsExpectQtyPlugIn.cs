/*
 * Supplies the base expected-quantity plugin with a fixed SQL query that reports store return
 * bills as outgoing quantity rows, one row for each matching entry. The constructor passes the
 * 'OUT' type and form identifier to the base class. PrepareExpectQtyQuerySql returns the query
 * text. Its filters match the store receipt query.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using IxbeNo.Core.ExpectQty;
using System.ComponentModel;

namespace IxbeNo.DE.Business.ExpectQty
{
    /// <summary>
    /// 门店退货单 统计插件
    /// </summary>
    [Description("门店退货单-预计量统计插件")]
    public class StoreReturnsExpectQtyPlugIn : AbstractExpectQtyPlugIn
    {
        /// <summary>
        /// The type and form identifier passed here must match the FTYPE and FBILLNAME literals in
        /// the query.
        /// </summary>
        public StoreReturnsExpectQtyPlugIn() : base("OUT", "DE_SCMS_DRB") { }

        /// <summary>
        /// 预计量统计sql
        /// </summary>
        /// <returns></returns>
        protected override string PrepareExpectQtyQuerySql()
        {
            // Entries come from T_SCMS_DRBETY joined on FID. Quantity is FBaseUnitQty, and
            // FSRCBILLNO is taken from the entry. Bills with status 'Z' or 'C', or with
            // FCANCELSTATUS other than 'A', are excluded. There is no close-status filter.
            // Example: a two-entry bill whose second material has a sales row flagged '1' yields
            // one row.
            string commonSQL = @"SELECT 'OUT' FTYPE, --统计类型【OUT\IN】
                          'DE_SCMS_DRB' FBILLNAME, --单据标识（大小写敏感，必须与单据上定义的标识一致）
                          'T_SCMS_DRB' FTABLENAME, --所在表名（大小写敏感，必须与单据上定义的标识一致）
                          DRB.FBILLNO, --单据编号
                          DRB.FBILLTYPEID, --单据类型
                          DRBE.FSRCBILLNO, --源单编号
                          0 AS FSOENTRYID, --原始订单分录
                          DRB.FDOCUMENTSTATUS AS FDOCUMENTSTATUS, --单据状态
                          DRB.FID, --单据内码
                          DRBE.FENTRYID AS FENTRYID, --分录内码
                          DRBE.FSEQ AS FBILLSEQ, --分录行号
                          TBM.FMASTERID AS FMASTERID, --物料编码
                          DRBE.FBASEUNITID AS FBASEUNITID, --基本计量单位
                          DRBE.FBaseUnitQty AS FSTOCKBASEQTY, --基本单位数量
                          DRB.FStockOrgId AS FSTOCKORGID, --收货组织（库存组织）
                          DRBE.FSTOCKID AS FSTOCKID, --仓库
                          DRBE.FSTOCKLOCID AS FSTOCKLOCID, --仓位
                          DRBE.FAUXPROPID AS FAUXPROPID, --辅助属性
                          DRBE.FMTONO AS FMTONO, --计划跟踪号
                          DRBE.FBOMID AS FBOMID, --BOM编码
                          DRBE.FLOT AS FLOT, --批号
                          DRBE.FLOT_TEXT AS FLOT_TEXT, --批号文本
                          DRBE.FPRODUCEDATE AS FPRODUCEDATE, --生产日期
                          DRBE.FEXPIRYDATE AS FEXPIRYDATE, --到期日期
                          DRBE.FSTOCKSTATUSID AS FSTOCKSTATUSID, --库存状态
                          DRBE.FOWNERTYPEID AS FOWNERTYPEID, --货主类型
                          DRBE.FOWNERID AS FOWNERID, --货主
                          DRBE.FKEEPERTYPEID AS FKEEPERTYPEID, --保管者类型
                          DRBE.FKEEPERID AS FKEEPERID, --保管者
                          ' ' AS FSUPPLYSOURCETYPE,
                          0 AS FSUPPLYSOURCEID,
                          DRB.FDATE AS FDATE
                          FROM T_SCMS_DRB DRB
                          INNER JOIN T_SCMS_DRBETY DRBE ON DRBE.FID = DRB.FID
                          INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = DRBE.FMATERIALID
                          WHERE DRB.FDOCUMENTSTATUS <> 'Z' AND DRB.FDOCUMENTSTATUS <> 'C' --统计单据状态为非暂存状态和非审核状态 
                          AND DRB.FCANCELSTATUS = 'A' --单据未作废 
                          AND NOT EXISTS (SELECT 1 FROM T_BD_MATERIALSALE MATS WHERE TBM.FMATERIALID=MATS.FMATERIALID AND MATS.FUNVALIDATEEXPQTY='1')";

            // The query is returned as fixed text, so filters can only be changed in the literal
            // above.
            return commonSQL;
        }
    }
}
