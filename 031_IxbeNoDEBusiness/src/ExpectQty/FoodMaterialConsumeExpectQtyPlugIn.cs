/*
 * Supplies the base expected-quantity plugin with a fixed SQL query that reports food material
 * consumption bills as outgoing quantity rows, one row for each matching detail line. The
 * constructor passes the 'OUT' type and form identifier to the base class, and
 * PrepareExpectQtyQuerySql returns the query text. Unlike the damage-out query, there is no
 * close-status filter and no _R join.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using IxbeNo.Core.ExpectQty;
using System.ComponentModel;

namespace IxbeNo.DE.Business.ExpectQty
{
    /// <summary>
    /// 食品材料耗用单 统计插件
    /// </summary>
    [Description("食品材料耗用单-预计量统计插件")]
    public class FoodMaterialConsumeExpectQtyPlugIn : AbstractExpectQtyPlugIn
    {
        /// <summary>
        /// These two arguments match the FTYPE and FBILLNAME literals in the query and should be
        /// kept in step with them.
        /// </summary>
        public FoodMaterialConsumeExpectQtyPlugIn() : base("OUT", "DE_SP_MATCUST") { }

        /// <summary>
        /// 预计量统计sql
        /// </summary>
        /// <returns></returns>
        protected override string PrepareExpectQtyQuerySql()
        {
            // The header column FBILLTYPE is aliased to FBILLTYPEID, and the detail table
            // T_SP_MATCUSTDATA supplies FSRCBILLNO directly. This keeps the same 32-column layout
            // as the other plugins. Bills with status 'Z' or 'C' are skipped, as are bills whose
            // FCANCELSTATUS is not 'A'. Example: a bill with four detail lines, one pointing to a
            // material absent from T_BD_MATERIAL, yields three rows. If one of those materials
            // also has a sales row flagged '1', it yields two.
            string commonSQL = @"SELECT 'OUT' FTYPE, --统计类型【OUT\IN】
                          'DE_SP_MATCUST' FBILLNAME, --单据标识（大小写敏感，必须与单据上定义的标识一致）
                          'T_SP_MatCust' FTABLENAME, --所在表名（大小写敏感，必须与单据上定义的标识一致）
                          TSMC.FBILLNO, --单据编号
                          TSMC.FBILLTYPE AS FBILLTYPEID, --单据类型
                          TSMCD.FSRCBILLNO, --源单编号
                          0 AS FSOENTRYID, --原始订单分录
                          TSMC.FDOCUMENTSTATUS AS FDOCUMENTSTATUS, --单据状态
                          TSMC.FID, --单据内码
                          TSMCD.FENTRYID AS FENTRYID, --分录内码
                          TSMCD.FSEQ AS FBILLSEQ, --分录行号
                          TBM.FMASTERID AS FMASTERID, --物料编码
                          TSMCD.FBASEUNITID AS FBASEUNITID, --基本计量单位
                          TSMCD.FBASEQTY AS FSTOCKBASEQTY, --基本单位数量
                          TSMC.FStockOrgId AS FSTOCKORGID, --收货组织（库存组织）
                          TSMCD.FSTOCKID AS FSTOCKID, --仓库
                          TSMCD.FSTOCKLOCID AS FSTOCKLOCID, --仓位
                          TSMCD.FAUXPROPID AS FAUXPROPID, --辅助属性
                          TSMCD.FMTONO AS FMTONO, --计划跟踪号
                          TSMCD.FBOMID AS FBOMID, --BOM编码
                          TSMCD.FLOT AS FLOT, --批号
                          TSMCD.FLOT_TEXT AS FLOT_TEXT, --批号文本
                          TSMCD.FPRODUCEDATE AS FPRODUCEDATE, --生产日期
                          TSMCD.FEXPIRYDATE AS FEXPIRYDATE, --到期日期
                          TSMCD.FSTOCKSTATUSID AS FSTOCKSTATUSID, --库存状态
                          TSMCD.FOWNERTYPEID AS FOWNERTYPEID, --货主类型
                          TSMCD.FOWNERID AS FOWNERID, --货主
                          TSMCD.FKEEPERTYPEID AS FKEEPERTYPEID, --保管者类型
                          TSMCD.FKEEPERID AS FKEEPERID, --保管者
                          ' ' AS FSUPPLYSOURCETYPE,
                          0 AS FSUPPLYSOURCEID,
                          TSMC.FDATE AS FDATE
                          FROM T_SP_MatCust TSMC
                          INNER JOIN T_SP_MATCUSTDATA TSMCD ON TSMCD.FID = TSMC.FID
                          INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TSMCD.FMATERIALID
                          WHERE TSMC.FDOCUMENTSTATUS <> 'Z' AND TSMC.FDOCUMENTSTATUS <> 'C' --统计单据状态为暂存状态和非审核状态 
                          AND TSMC.FCANCELSTATUS = 'A' --单据未作废 
                          AND NOT EXISTS (SELECT 1 FROM T_BD_MATERIALSALE MATS WHERE TBM.FMATERIALID=MATS.FMATERIALID AND MATS.FUNVALIDATEEXPQTY='1')";

            // Returned unchanged on every call, with no parameters or substitution.
            return commonSQL;
        }
    }
}
