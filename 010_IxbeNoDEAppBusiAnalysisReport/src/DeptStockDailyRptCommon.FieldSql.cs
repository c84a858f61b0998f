/*
 * Builds three fixed SQL column-list fragments for a department stock daily report service, one
 * method per list, with no parameters and no shared state. Each method appends column names to a
 * StringBuilder and returns the text, so the output is identical on every call. The fragments
 * begin and end without a comma, so a caller can place each one directly between other SQL.
 * GetRptFieldSql covers the report's full result columns. The two list methods cover organization
 * and owner columns, and one of them also adds material, stock and bill keys.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System.Data.SqlClient;
using System.Text;
namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    public partial class DeptStockDailyRptCommon : SysReportBaseService
    {

        /// <summary>
        /// Builds the report column list from fixed groups in a set order: sort and precision
        /// columns, helper columns, descriptive columns, then quantity and amount columns per bill
        /// type, and finally the totals.
        /// </summary>
        protected string GetRptFieldSql()
        {
            StringBuilder strSql = new StringBuilder();
            ///系统字段
            strSql.AppendLine(" FORDERBY,");

            ///精度字段
            strSql.AppendLine(" FBASEUNITPRE,FSTOCKUNITPRE,FSECUNITPRE,FPRICEPRE,FAMOUNTPRE, --精度控制字段");
            /// 辅助字段
            strSql.AppendLine(" FSTOCKIO, FIOPRICE, FIOAMOUNT, ");

            ///左连字段
            strSql.AppendLine(" FMATERIALID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FAUXPROPID,FAUXPROP,FDATE,FCREATEDATE,FLOTNO, ");
            strSql.AppendLine(" FMATERIALTYPEID, FMATERIALTYPENAME, ");
            strSql.AppendLine(" FMATERIALGROUPID, FMATERIALGROUPNAME, ");
            strSql.AppendLine(" FSTOCKID,FSTOCKNO,FSTOCKNAME, FDEPTID, FDEPTNO, FDEPTNAME, --仓库ID, 仓库编码， 仓库名称，部门ID， 部门编码，部门名称 ");
            strSql.AppendLine(" FFORMID,FBILLNAME,FBILLID,FBILLNO,FBILLTYPE,FBILLTYPENAME,  ");
            strSql.AppendLine(" FBASEUNITID,FBASEUNITNAME,FSTOCKUNITID,FSTOCKUNITNAME,FSECUNITID,FSECUNITNAME, --基本单位，库存单位，辅助单位 ");

            ///单据类型
            strSql.AppendLine(" FBASEZBRKQTY, FSTOCKZBRKQTY, FSECZBRKQTY, FZBRKAMOUNT, --直拨入库单");
            strSql.AppendLine(" FBASEMDSHQTY, FSTOCKMDSHQTY, FSECMDSHQTY, FMDSHAMOUNT, --门店收货 ");
            strSql.AppendLine(" FBASEQTRKQTY, FSTOCKQTRKQTY, FSECQTRKQTY, FQTRKAMOUNT, --其他入库 ");
            strSql.AppendLine(" FBASEPYRKQTY, FSTOCKPYRKQTY, FSECPYRKQTY, FPYRKAMOUNT, --盘盈入库 ");
            // The assembly and disassembly code appears twice, as ZZCXIN here and ZZCXOUT among
            // the outgoing lines, so the two directions stay in separate columns.
            strSql.AppendLine(" FBASEZZCXINQTY, FSTOCKZZCXINQTY, FSECZZCXINQTY, FZZCXINAMOUNT, --组装拆卸 ");
            strSql.AppendLine(" FBASEDBRKQTY, FSTOCKDBRKQTY, FSECDBRKQTY, FDBRKAMOUNT, --调拨入库 ");

            strSql.AppendLine(" FBASEZBTHQTY, FSTOCKZBTHQTY, FSECZBTHQTY, FZBTHAMOUNT, --直拨退货单 ");
            strSql.AppendLine(" FBASEMDTHQTY, FSTOCKMDTHQTY, FSECMDTHQTY, FMDTHAMOUNT, --门店退货 ");
            strSql.AppendLine(" FBASEQTCKQTY, FSTOCKQTCKQTY, FSECQTCKQTY, FQTCKAMOUNT, --其他出库 ");
            strSql.AppendLine(" FBASEPKSHQTY, FSTOCKPKSHQTY, FSECPKSHQTY, FPKSHAMOUNT, --盘亏损毁 ");
            strSql.AppendLine(" FBASEZZCXOUTQTY, FSTOCKZZCXOUTQTY, FSECZZCXOUTQTY, FZZCXOUTAMOUNT, --组装拆卸 ");
            strSql.AppendLine(" FBASEDBCKQTY, FSTOCKDBCKQTY, FSECDBCKQTY, FDBCKAMOUNT, --调拨出库 ");
            strSql.AppendLine(" FBASEBSCKQTY, FSTOCKBSCKQTY, FSECBSCKQTY, FBSCKAMOUNT, --报损出库 ");
            strSql.AppendLine(" FBASECLHYQTY, FSTOCKCLHYQTY, FSECCLHYQTY, FCLHYAMOUNT, --前台销售耗用 ");

            strSql.AppendLine(" FBASEJDSCRKQTY, FSTOCKJDSCRKQTY, FSECJDSCRKQTY, FJDSCRKAMOUNT, --简单生产入库单");
            strSql.AppendLine(" FBASEJDSCTLQTY, FSTOCKJDSCTLQTY, FSECJDSCTLQTY, FJDSCTLAMOUNT, --简单生产退料单");
            strSql.AppendLine(" FBASEZJDBQTY, FSTOCKZJDBQTY, FSECZJDBQTY, FZJDBAMOUNT, --直接调拔单");
            strSql.AppendLine(" FBASESCBLQTY, FSTOCKSCBLQTY, FSECSCBLQTY, FSCBLAMOUNT, --生产补料单");
            strSql.AppendLine(" FBASESCRKQTY, FSTOCKSCRKQTY, FSECSCRKQTY, FSCRKAMOUNT, --生产入库单  ");

            strSql.AppendLine(" FBASESCLLQTY, FSTOCKSCLLQTY, FSECSCLLQTY, FSCLLAMOUNT, --生产领料单");
            strSql.AppendLine(" FBASESCTLQTY, FSTOCKSCTLQTY, FSECSCTLQTY, FSCTLAMOUNT, --生产退料单");
            strSql.AppendLine(" FBASESLDQTY, FSTOCKSLDQTY, FSECSLDQTY, FSLDAMOUNT, --收料单");
            strSql.AppendLine(" FBASEXSCKQTY, FSTOCKXSCKQTY, FSECXSCKQTY, FXSCKAMOUNT, --销售出库单");
            strSql.AppendLine(" FBASEXSTKQTY, FSTOCKXSTKQTY, FSECXSTKQTY, FXSTKAMOUNT, --销售退库单");
            strSql.AppendLine(" FBASEPHTZQTY, FSTOCKPHTZQTY, FSECPHTZQTY, FPHTZAMOUNT, --批号调整单");
            strSql.AppendLine(" FBASESTJGQTY, FSTOCKSTJGQTY, FSECSTJGQTY, FSTJGAMOUNT, --受托加工材料入库单");
            strSql.AppendLine(" FBASEWWBLQTY, FSTOCKWWBLQTY, FSECWWBLQTY, FWWBLAMOUNT, --委外补料单");
            strSql.AppendLine(" FBASEWWLLQTY, FSTOCKWWLLQTY, FSECWWLLQTY, FWWLLAMOUNT, --委外领料单");
            strSql.AppendLine(" FBASEWWTLQTY, FSTOCKWWTLQTY, FSECWWTLQTY, FWWTLAMOUNT, --委外退料单");
            // The totals line is the only group without a trailing comma, so it must stay last; a
            // group added after it needs a comma added here.
            strSql.AppendLine(" FBASEHJQTY, FSTOCKHJQTY, FSECHJQTY, FHJAMOUNT --合计");

            return strSql.ToString();
        }


        /// <summary>
        /// Returns eight columns: the stock organization and owner as ID, number and name, plus the
        /// owner type as ID and name. The last column has no trailing comma.
        /// </summary>
        protected string GetListPageFieldSql()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" FSTOCKORGID, ");
            strSql.AppendLine(" FSTOCKORGNUMBER, ");
            strSql.AppendLine(" FSTOCKORGNAME, ");
            strSql.AppendLine(" FOWNERTYPEID, ");
            strSql.AppendLine(" FOWNERTYPENAME, ");
            strSql.AppendLine(" FOWNERID, ");
            strSql.AppendLine(" FOWNERNUMBER, ");
            strSql.AppendLine(" FOWNERNAME ");
            return strSql.ToString();
        }

        /// <summary>
        /// Returns twelve key columns with IDs only and no names. It adds FSTOCKSTATUSID, which the
        /// report column list does not contain, and it ends at FBILLTYPE with no trailing comma.
        /// </summary>
        protected string GetListFieldSql()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" FSTOCKORGID, ");
            strSql.AppendLine(" FOWNERTYPEID, ");
            strSql.AppendLine(" FOWNERID, ");
            strSql.AppendLine(" FMATERIALID, ");
            strSql.AppendLine(" FLOTNO, ");
            strSql.AppendLine(" FSTOCKID, ");
            strSql.AppendLine(" FSTOCKSTATUSID, ");
            strSql.AppendLine(" FFORMID, ");
            strSql.AppendLine(" FBILLNAME, ");
            strSql.AppendLine(" FBILLID, ");
            strSql.AppendLine(" FBILLNO, ");
            strSql.AppendLine(" FBILLTYPE ");
            return strSql.ToString();
        }
    }
}
