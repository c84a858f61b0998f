/*
 * Supplies the base expected-quantity plugin with a fixed SQL query that reports store
 * goods-request bills as outgoing demand, one row for each matching entry. The constructor passes
 * the 'OUT' type and form identifier to the base class. PrepareExpectQtyQuerySql returns the
 * query. Several stock dimensions are constants because they are not read from this bill, and the
 * entry rows carry their own close and terminate filters.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using IxbeNo.Core.ExpectQty;
using System.ComponentModel;

namespace IxbeNo.DE.Business.ExpectQty
{
    /// <summary>
    /// 门店要货申请单 统计插件
    /// </summary>
    [Description("门店要货申请单-预计量统计插件")]
    public class StoreApplyGoodsExpectQtyPlugIn : AbstractExpectQtyPlugIn
    {
        /// <summary>
        /// These arguments must match the FTYPE and FBILLNAME literals written by the query below.
        /// </summary>
        public StoreApplyGoodsExpectQtyPlugIn() : base("OUT", "DE_SCMS_ApplyGools") { }

        /// <summary>
        /// 预计量统计sql
        /// </summary>
        /// <returns></returns>
        protected override string PrepareExpectQtyQuerySql()
        {
            // The stock organization comes from the entry column FDispatchOrgIdDetail rather than
            // the header, and FDATE comes from FAPPLICATIONDATE. Stock, location, BOM and stock
            // status are 0. MTO number and lot are a space, and both dates are a fixed string.
            // Only status 'Z' is excluded, so 'C' bills are counted here. Rows also need FPAYSTATE
            // other than '2', and both entry MRP flags equal to 'A'. Example: a bill with two
            // entries, one whose FMRPTerminateStatus is not 'A', yields one row.
            string commonSQL = @"SELECT 'OUT' FTYPE, --统计类型【OUT\IN】
                          'DE_SCMS_ApplyGools' FBILLNAME, --单据标识（大小写敏感，必须与单据上定义的标识一致）
                          'T_SCMS_ApplyGools' FTABLENAME, --所在表名（大小写敏感，必须与单据上定义的标识一致）
                          TSAG.FBILLNO, --单据编号
                          TSAG.FBILLTYPEID, --单据类型
                          TSAGER.FSRCBILLNO, --源单编号
                          0 AS FSOENTRYID, --原始订单分录
                          TSAG.FDOCUMENTSTATUS AS FDOCUMENTSTATUS, --单据状态
                          TSAG.FID, --单据内码
                          TSAGE.FENTRYID AS FENTRYID, --分录内码
                          TSAGE.FSEQ AS FBILLSEQ, --分录行号
                          TBM.FMASTERID AS FMASTERID, --物料编码
                          TSAGE.FBASEUNITID AS FBASEUNITID, --基本计量单位
                          TSAGE.FBaseUnitQty AS FSTOCKBASEQTY, --基本单位数量
                          TSAGE.FDispatchOrgIdDetail AS FSTOCKORGID, --配送组织（库存组织）
                          0 AS FSTOCKID, --仓库
                          0 AS FSTOCKLOCID, --仓位
                          TSAGE.FAUXPROPID AS FAUXPROPID, --辅助属性
                          ' ' AS FMTONO, --计划跟踪号
                          0 AS FBOMID, --BOM编码
                          ' ' AS FLOT, --批号
                          ' ' AS FLOT_TEXT, --批号文本
                          '19910101' AS FPRODUCEDATE, --生产日期
                          '19910101' AS FEXPIRYDATE, --到期日期
                          0 AS FSTOCKSTATUSID, --库存状态
                          TSAGE.FOWNERTYPEID AS FOWNERTYPEID, --货主类型
                          TSAGE.FOWNERID AS FOWNERID, --货主
                          TSAGE.FKEEPERTYPEID AS FKEEPERTYPEID, --保管者类型
                          TSAGE.FKEEPERID AS FKEEPERID, --保管者
                          ' ' AS FSUPPLYSOURCETYPE,
                          0 AS FSUPPLYSOURCEID,
                          TSAG.FAPPLICATIONDATE AS FDATE
                          FROM T_SCMS_ApplyGools TSAG
                          INNER JOIN T_SCMS_ApplyGoolsEntry TSAGE ON TSAGE.FID = TSAG.FID
                          INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TSAGE.FMATERIALID
                          LEFT JOIN T_SCMS_APPLYGOOLSENTRY_R TSAGER ON TSAGE.FENTRYID = TSAGER.FENTRYID
                          WHERE TSAG.FDOCUMENTSTATUS <> 'Z' --统计单据状态为非暂存状态
                          AND TSAG.FCloseStatus = 'A' --未关闭 
                          AND TSAG.FCANCELSTATUS = 'A' --单据未作废  
                          AND TSAG.FPAYSTATE <> '2' --未取消订单（取消订单状态为退款）
                          AND TSAGE.FMRPCloseStatus = 'A' --明细业务未关闭
                          AND TSAGE.FMRPTerminateStatus = 'A'--明细业务未终止
                          AND NOT EXISTS (SELECT 1 FROM T_BD_MATERIALSALE MATS WHERE TBM.FMATERIALID=MATS.FMATERIALID AND MATS.FUNVALIDATEEXPQTY='1')";

            // The text is returned as-is, so any change to the filters or constant columns has to
            // be made in the literal above.
            return commonSQL;
        }
    }
}
