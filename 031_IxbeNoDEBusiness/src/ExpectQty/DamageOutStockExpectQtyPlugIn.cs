/*
 * Supplies the base expected-quantity plugin with a fixed SQL query that turns damage-out bills
 * into outgoing quantity rows, one row for each matching bill entry. The constructor passes the
 * type code and form identifier to the base class. PrepareExpectQtyQuerySql returns the query
 * text. The query filters on bill status, the close and cancel flags, and a per-material sales
 * flag.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using IxbeNo.Core.ExpectQty;
using System.ComponentModel;

namespace IxbeNo.DE.Business.ExpectQty
{
    /// <summary>
    /// 报损出库单 统计插件
    /// </summary>
    [Description("报损出库单-预计量统计插件")]
    public class DamageOutStockExpectQtyPlugIn : AbstractExpectQtyPlugIn
    {
        /// <summary>
        /// The 'OUT' type and form identifier passed here are the same values the query writes as
        /// FTYPE and FBILLNAME, so changing one needs the same change in the other.
        /// </summary>
        public DamageOutStockExpectQtyPlugIn() : base("OUT", "DE_SCMH_DamageOutStock") { }

        /// <summary>
        /// 预计量统计sql
        /// </summary>
        /// <returns></returns>
        protected override string PrepareExpectQtyQuerySql()
        {
            // Produces 32 columns with the same names and order as the other expected-quantity
            // plugins, filling columns this bill lacks with constants (FSOENTRYID 0,
            // FSUPPLYSOURCETYPE a space, FSUPPLYSOURCEID 0). Unlike the others, FLOT reads
            // FLOT_TEXT and FLOT_TEXT reads FLOT_TEXT_TEXT. The LEFT JOIN keeps entries with no _R
            // row and leaves their FSRCBILLNO null. Example: a three-entry bill whose status is
            // neither 'Z' nor 'C', with one material flagged FUNVALIDATEEXPQTY '1', yields two
            // rows. If FCloseStatus or FCANCELSTATUS is not 'A', it yields none.
            string commonSQL = @"SELECT 'OUT' FTYPE, --统计类型【OUT\IN】
                          'DE_SCMH_DamageOutStock' FBILLNAME, --单据标识（大小写敏感，必须与单据上定义的标识一致）
                          't_SCMH_DamageOutStock' FTABLENAME, --所在表名（大小写敏感，必须与单据上定义的标识一致）
                          TSDO.FBILLNO, --单据编号
                          TSDO.FBILLTYPEID, --单据类型
                          TSDOER.FSRCBILLNO, --源单编号
                          0 AS FSOENTRYID, --原始订单分录
                          TSDO.FDOCUMENTSTATUS AS FDOCUMENTSTATUS, --单据状态
                          TSDO.FID, --单据内码
                          TSDOE.FENTRYID AS FENTRYID, --分录内码
                          TSDOE.FSEQ AS FBILLSEQ, --分录行号
                          TBM.FMASTERID AS FMASTERID, --物料编码
                          TSDOE.FBASEUNITID AS FBASEUNITID, --基本计量单位
                          TSDOE.FBASEQTY AS FSTOCKBASEQTY, --基本单位数量
                          TSDO.FStockOrgId AS FSTOCKORGID, --收货组织（库存组织）
                          TSDOE.FSTOCKID AS FSTOCKID, --仓库
                          TSDOE.FSTOCKLOCID AS FSTOCKLOCID, --仓位
                          TSDOE.FAUXPROPID AS FAUXPROPID, --辅助属性
                          TSDOE.FMTONO AS FMTONO, --计划跟踪号
                          TSDOE.FBOMID AS FBOMID, --BOM编码
                          TSDOE.FLOT_TEXT AS FLOT, --批号
                          TSDOE.FLOT_TEXT_TEXT AS FLOT_TEXT, --批号文本
                          TSDOE.FPRODUCEDATE AS FPRODUCEDATE, --生产日期
                          TSDOE.FEXPIRYDATE AS FEXPIRYDATE, --到期日期
                          TSDOE.FSTOCKSTATUSID AS FSTOCKSTATUSID, --库存状态
                          TSDOE.FOWNERTYPEID AS FOWNERTYPEID, --货主类型
                          TSDOE.FOWNERID AS FOWNERID, --货主
                          TSDOE.FKEEPERTYPEID AS FKEEPERTYPEID, --保管者类型
                          TSDOE.FKEEPERID AS FKEEPERID, --保管者
                          ' ' AS FSUPPLYSOURCETYPE,
                          0 AS FSUPPLYSOURCEID,
                          TSDO.FDATE AS FDATE
                          FROM T_SCMH_DamageOutStock TSDO
                          INNER JOIN T_SCMH_DamageOutStockEntry TSDOE ON TSDOE.FID = TSDO.FID
                          INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TSDOE.FMATERIALID
                          LEFT JOIN T_SCMH_DamageOutStockEntry_R TSDOER ON TSDOE.FENTRYID = TSDOER.FENTRYID
                          WHERE TSDO.FDOCUMENTSTATUS <> 'Z' AND TSDO.FDOCUMENTSTATUS <> 'C' --统计单据状态为非暂存状态和非审核状态 
                          AND TSDO.FCloseStatus = 'A' --未关闭 
                          AND TSDO.FCANCELSTATUS = 'A' --单据未作废 
                          AND NOT EXISTS (SELECT 1 FROM T_BD_MATERIALSALE MATS WHERE TBM.FMATERIALID=MATS.FMATERIALID AND MATS.FUNVALIDATEEXPQTY='1')";

            // The query is returned as fixed text with no parameters, so every filter must be
            // edited inside the literal above.
            return commonSQL;
        }
    }
}
