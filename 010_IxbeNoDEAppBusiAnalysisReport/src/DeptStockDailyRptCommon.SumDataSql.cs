/*
 * Builds one INSERT…SELECT that fills tmpRptTbl from the movement rows already staged in
 * tmpFullTbl, one row per key of a base subquery T0 (date, stock organisation, material,
 * warehouse, currency, auxiliary property). T0 nets every movement of the chosen organisation and
 * owner. A LEFT JOINed subquery per document form id, or set of ids, adds that form's quantity and
 * amount totals on the same key. Master-data joins then add names, units, precisions and currency
 * digits in the user's locale. GetSumDataSql only queues the text with its @OwnerType parameter,
 * so tmpFullTbl must be populated before the caller runs the list.
 */
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.DynamicForm;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 部门门店每日库存进销存
    /// </summary>
    public partial class DeptStockDailyRptCommon : SysReportBaseService
    {
        #region  取SQL——汇总的结果
        /// <summary>
        /// 业务汇总计算SQL
        /// </summary>
        /// <param name="lstSql"></param>
        protected void GetSumDataSql(List<SqlObject> lstSql)
        {
            // The whole statement is built here and handed over as one SqlObject at the end. Each
            // fragment must carry its own spacing: AppendFormat adds no line break, and the
            // leading blank of the following fragment is what keeps tokens apart.
            StringBuilder strSql = new StringBuilder();//需要返回的结果SQL
            // Rows go into tmpRptTbl by position. INSERT…SELECT ignores the SELECT aliases, so the
            // n-th expression below lands in the n-th column listed here. Adding, removing or
            // moving a column must be done in both lists at the same place.
            strSql.AppendLine(string.Format(" INSERT INTO {0} ( ", tmpRptTbl));
            // The -- remarks inside this verbatim literal are SQL comments that end at the
            // literal's own line breaks. Joining these lines into one would comment out every
            // column name after the first remark and break the INSERT.
            strSql.AppendLine(@" FGUID,FORDERBY,FSTOREURNUM,FSTOREURNOM,   --库存单位换算分子，分母
 FAUXURNUM,FAUXURNOM,   --辅助单位换算分子，分母
 FBASEUNITPRE, FSTOCKUNITPRE, FSECUNITPRE, FPRICEPRE, FAMOUNTPRE,  --精度控制
 FSTOCKORGID,FOWNERTYPEID, FOWNERID,  --库存组织
 FMATERIALID,FMATERIALNO,FMATERIALNUMBER,FMATERIALNAME,FMATERIALMODEL,FAUXPROPID,FAUXPROP,FIOAMOUNT,FLOTNO,
 FMATERIALTYPEID, FMATERIALTYPENAME, 
 FMATERIALGROUPID, FMATERIALGROUPNAME, 
 FDATE, 
 FSTOCKID,FSTOCKNO,FSTOCKNAME,
 FBASEUNITID,FBASEUNITNAME,FSTOCKUNITID,FSTOCKUNITNAME,FSECUNITID,FSECUNITNAME, --基本单位，库存单位，辅助单位
 FBASEZBRKQTY, FSTOCKZBRKQTY, FSECZBRKQTY, FZBRKAMOUNT, --直拨入库单
 FBASEMDSHQTY, FSTOCKMDSHQTY, FSECMDSHQTY, FMDSHAMOUNT, --门店收货 
 FBASEQTRKQTY, FSTOCKQTRKQTY, FSECQTRKQTY, FQTRKAMOUNT, --其他入库 
 FBASEPYRKQTY, FSTOCKPYRKQTY, FSECPYRKQTY, FPYRKAMOUNT, --盘盈入库 
 FBASEZZCXINQTY, FSTOCKZZCXINQTY, FSECZZCXINQTY, FZZCXINAMOUNT, --组装拆卸 
 FBASEDBRKQTY, FSTOCKDBRKQTY, FSECDBRKQTY, FDBRKAMOUNT, --调拨入库 
 FBASEZBTHQTY, FSTOCKZBTHQTY, FSECZBTHQTY, FZBTHAMOUNT, --直拨退货单 
 FBASEMDTHQTY, FSTOCKMDTHQTY, FSECMDTHQTY, FMDTHAMOUNT, --门店退货 
 FBASEQTCKQTY, FSTOCKQTCKQTY, FSECQTCKQTY, FQTCKAMOUNT, --其他出库 
 FBASEPKSHQTY, FSTOCKPKSHQTY, FSECPKSHQTY, FPKSHAMOUNT, --盘亏损毁 
 FBASEZZCXOUTQTY, FSTOCKZZCXOUTQTY, FSECZZCXOUTQTY, FZZCXOUTAMOUNT, --组装拆卸 
 FBASEDBCKQTY, FSTOCKDBCKQTY, FSECDBCKQTY, FDBCKAMOUNT, --调拨出库 
 FBASEBSCKQTY, FSTOCKBSCKQTY, FSECBSCKQTY, FBSCKAMOUNT, --报损出库 
 FBASECLHYQTY, FSTOCKCLHYQTY, FSECCLHYQTY, FCLHYAMOUNT, --前台销售耗用 
 FBASEJDSCRKQTY, FSTOCKJDSCRKQTY, FSECJDSCRKQTY, FJDSCRKAMOUNT, --简单生产入库单
 FBASEJDSCTLQTY, FSTOCKJDSCTLQTY, FSECJDSCTLQTY, FJDSCTLAMOUNT, --简单生产退料单
 FBASEZJDBQTY, FSTOCKZJDBQTY, FSECZJDBQTY, FZJDBAMOUNT, --直接调拔单
 FBASESCBLQTY, FSTOCKSCBLQTY, FSECSCBLQTY, FSCBLAMOUNT, --生产补料单
 FBASESCRKQTY, FSTOCKSCRKQTY, FSECSCRKQTY, FSCRKAMOUNT, --生产入库单  
 FBASESCLLQTY, FSTOCKSCLLQTY, FSECSCLLQTY, FSCLLAMOUNT, --生产领料单
 FBASESCTLQTY, FSTOCKSCTLQTY, FSECSCTLQTY, FSCTLAMOUNT, --生产退料单
 FBASESLDQTY, FSTOCKSLDQTY, FSECSLDQTY, FSLDAMOUNT, --收料单
 FBASEXSCKQTY, FSTOCKXSCKQTY, FSECXSCKQTY, FXSCKAMOUNT, --销售出库单
 FBASEXSTKQTY, FSTOCKXSTKQTY, FSECXSTKQTY, FXSTKAMOUNT, --销售退库单
 FBASEPHTZQTY, FSTOCKPHTZQTY, FSECPHTZQTY, FPHTZAMOUNT, --批号调整单
 FBASESTJGQTY, FSTOCKSTJGQTY, FSECSTJGQTY, FSTJGAMOUNT, --受托加工材料入库单
 FBASEWWBLQTY, FSTOCKWWBLQTY, FSECWWBLQTY, FWWBLAMOUNT, --委外补料单
 FBASEWWLLQTY, FSTOCKWWLLQTY, FSECWWLLQTY, FWWLLAMOUNT, --委外领料单
 FBASEWWTLQTY, FSTOCKWWTLQTY, FSECWWTLQTY, FWWTLAMOUNT, --委外退料单
 FBASEHJQTY, FSTOCKHJQTY, FSECHJQTY, FHJAMOUNT --合计
 ) ");
            // Several aliases do not match their target column, and that is harmless only because
            // position decides the column. For example, FSTOCKNUMBER fills FSTOCKNO, and the last
            // line's FSTOCKWWTLQTY and FSECWWTLQTY fill FSTOCKHJQTY and FSECHJQTY.
            strSql.AppendLine(" SELECT ");
            // NEWID() gives each inserted row its own FGUID. FORDERBY is set to 0 on every row
            // this statement writes.
            strSql.AppendLine(" NEWID() AS FGUID,0 AS FORDERBY,");
            // FSTOREURNUM takes the rate row's denominator and FSTOREURNOM its numerator, in that
            // crossed order. When the stock unit has no matching TUSC rate row, both fall back to
            // 1.
            strSql.AppendLine(" ISNULL(TUSC.FCONVERTDENOMINATOR,1) AS FSTOREURNUM, ISNULL(TUSC.FCONVERTNUMERATOR,1) AS FSTOREURNOM, ");
            // These constant 1s fill FAUXURNUM and FAUXURNOM by position. Their aliases name no
            // target column, so auxiliary-unit conversion is always written as 1/1.
            strSql.AppendLine(" 1 AS FCONVERTDENOMINATOR, 1 AS FCONVERTNUMERATOR, ");
            // Unit precisions fall back to 0 decimals when the base, stock or auxiliary unit row
            // is missing from T_BD_UNIT.
            strSql.AppendLine(" ISNULL(TUB.FPRECISION,0) AS FBASEUNITPRE, ");
            strSql.AppendLine(" ISNULL(TUS.FPRECISION,0) AS FSTOCKUNITPRE, ");
            strSql.AppendLine(" ISNULL(TUA.FPRECISION,0) AS FSECUNITPRE, ");
            // Price and amount digits come from the row's currency through TCU. They default to 2
            // when FCURRID finds no currency row, including when FCURRID is NULL.
            strSql.AppendLine(" ISNULL(TCU.FPRICEDIGITS,2) AS FPRICEPRE,");
            strSql.AppendLine(" ISNULL(TCU.FAMOUNTDIGITS,2) FAMOUNTPRE,");
            strSql.AppendLine(" T0.FSTOCKORGID, T0.FOWNERTYPEID, T0.FOWNERID, ");
            // Both FMATERIALNO and FMATERIALNUMBER receive the same material number. Name and
            // specification come from TML, the material's row for the user's locale.
            strSql.AppendLine(" T0.FMATERIALID,TM.FNUMBER AS FMATERIALNO,TM.FNUMBER AS FMATERIALNUMBER, TML.FNAME AS FMATERIALNAME,TML.FSPECIFICATION AS FMATERIALMODEL, ");
            // Only FAUXPROPID carries a real value here. The auxiliary property text and lot
            // number are a single blank, and FIOAMOUNT is 0, for every row.
            strSql.AppendLine(" T0.FAUXPROPID,' ' AS FAUXPROP, 0 AS FIOAMOUNT, ' ' AS FLOTNO, ");
            // Category and group fall back to 0 and an empty name when the material has none, or
            // when no name row exists in the user's locale.
            strSql.AppendLine(" ISNULL(TMT.FCATEGORYID, 0) AS FMATERIALTYPEID, ISNULL(TMTL.FNAME, '') AS FMATERIALTYPENAME, ");
            strSql.AppendLine(" ISNULL(TM.FMATERIALGROUP, 0) AS FMATERIALGROUPID, ISNULL(TMGL.FNAME, '') AS FMATERIALGROUPNAME, ");
            strSql.AppendLine(" T0.FDATE, ");
            // The warehouse number is aliased FSTOCKNUMBER but, by position, is stored in
            // FSTOCKNO.
            strSql.AppendLine(" T0.FSTOCKID,TBS.FNUMBER AS FSTOCKNUMBER,TBSL.FNAME AS FSTOCKNAME, ");
            // Base unit id and name come from the material base row. Stock and auxiliary unit ids
            // come from the material stock row (TMS) on the next two lines.
            strSql.AppendLine(" TMB.FBASEUNITID AS FBASEUNITID,TULB.FNAME AS FBASEUNITNAME, ");
            strSql.AppendLine(" TMS.FSTOREUNITID AS FSTOCKUNITID,TULS.FNAME AS FSTOCKUNITNAME, ");
            strSql.AppendLine(" TMS.FAUXUNITID AS FSECUNITID,TULA.FNAME AS FSECUNITNAME, ");
            // Each block line reads base quantity, secondary quantity and amount from its
            // subquery. ISNULL turns the NULLs of an unmatched LEFT JOIN into 0, and the
            // stock-unit quantity is always written as 0. Example: a T0 row with no STK_InStock
            // movement on its key gets 0, 0, 0, 0 here. Amount columns are unqualified; they
            // resolve only because each alias, such as FZBRKAMOUNT, exists in one subquery.
            strSql.AppendLine(" ISNULL(TZBRK.FBASEZBRKQTY,0) AS FBASEZBRKQTY, 0 AS FSTOCKZBRKQTY, ISNULL(TZBRK.FSECZBRKQTY,0) AS FSECZBRKQTY, ISNULL(FZBRKAMOUNT, 0) AS FZBRKAMOUNT, ");
            strSql.AppendLine(" ISNULL(TMDSH.FBASEMDSHQTY,0) AS FBASEMDSHQTY, 0 AS FSTOCKMDSHQTY, ISNULL(TMDSH.FSECMDSHQTY,0) AS FSECMDSHQTY, ISNULL(FMDSHAMOUNT, 0) AS FMDSHAMOUNT, ");
            strSql.AppendLine(" ISNULL(TQTRK.FBASEQTRKQTY,0) AS FBASEQTRKQTY, 0 AS FSTOCKQTRKQTY, ISNULL(TQTRK.FSECQTRKQTY,0) AS FSECQTRKQTY, ISNULL(FQTRKAMOUNT, 0) AS FQTRKAMOUNT, ");
            strSql.AppendLine(" ISNULL(TPYRK.FBASEPYRKQTY,0) AS FBASEPYRKQTY, 0 AS FSTOCKPYRKQTY, ISNULL(TPYRK.FSECPYRKQTY,0) AS FSECPYRKQTY, ISNULL(FPYRKAMOUNT, 0) AS FPYRKAMOUNT, ");
            // TZZCXIN supplies this line and TZZCXOUT a later one. Both subqueries read the same
            // form id, one keeping the inbound quantity columns and the other the outbound ones.
            strSql.AppendLine(" ISNULL(TZZCXIN.FBASEZZCXINQTY,0) AS FBASEZZCXINQTY, 0 AS FSTOCKZZCXINQTY,ISNULL(TZZCXIN.FSECZZCXINQTY,0) AS FSECZZCXINQTY, ISNULL(FZZCXINAMOUNT, 0) AS FZZCXINAMOUNT, ");
            strSql.AppendLine(" ISNULL(TDBRK.FBASEDBRKQTY,0) AS FBASEDBRKQTY, 0 AS FSTOCKDBRKQTY, ISNULL(TDBRK.FSECDBRKQTY,0) AS FSECDBRKQTY, ISNULL(FDBRKAMOUNT, 0) AS FDBRKAMOUNT, ");
            strSql.AppendLine(" ISNULL(TZBTH.FBASEZBTHQTY,0) AS FBASEZBTHQTY, 0 AS FSTOCKZBTHQTY, ISNULL(TZBTH.FSECZBTHQTY,0) AS FSECZBTHQTY, ISNULL(FZBTHAMOUNT, 0) AS FZBTHAMOUNT, ");
            strSql.AppendLine(" ISNULL(TMDTH.FBASEMDTHQTY,0) AS FBASEMDTHQTY, 0 AS FSTOCKMDTHQTY, ISNULL(TMDTH.FSECMDTHQTY,0) AS FSECMDTHQTY, ISNULL(FMDTHAMOUNT, 0) AS FMDTHAMOUNT, ");
            strSql.AppendLine(" ISNULL(TQTCK.FBASEQTCKQTY,0) AS FBASEQTCKQTY, 0 AS FSTOCKQTCKQTY, ISNULL(TQTCK.FSECQTCKQTY,0) AS FSECQTCKQTY, ISNULL(FQTCKAMOUNT, 0) AS FQTCKAMOUNT, ");
            strSql.AppendLine(" ISNULL(TPKSH.FBASEPKSHQTY,0) AS FBASEPKSHQTY, 0 AS FSTOCKPKSHQTY, ISNULL(TPKSH.FSECPKSHQTY,0) AS FSECPKSHQTY, ISNULL(FPKSHAMOUNT, 0) AS FPKSHAMOUNT, ");
            strSql.AppendLine(" ISNULL(TZZCXOUT.FBASEZZCXOUTQTY,0) AS FBASEZZCXOUTQTY, 0 AS FSTOCKZZCXOUTQTY, ISNULL(TZZCXOUT.FSECZZCXOUTQTY,0) AS FSECZZCXOUTQTY, ISNULL(FZZCXOUTAMOUNT, 0) AS FZZCXOUTAMOUNT, ");
            strSql.AppendLine(" ISNULL(TDBCK.FBASEDBCKQTY,0) AS FBASEDBCKQTY, 0 AS FSTOCKDBCKQTY, ISNULL(TDBCK.FSECDBCKQTY,0) AS FSECDBCKQTY, ISNULL(FDBCKAMOUNT, 0) AS FDBCKAMOUNT, ");
            strSql.AppendLine(" ISNULL(TBSCK.FBASEBSCKQTY,0) AS FBASEBSCKQTY, 0 AS FSTOCKBSCKQTY, ISNULL(TBSCK.FSECBSCKQTY,0) AS FSECBSCKQTY, ISNULL(FBSCKAMOUNT, 0) AS FBSCKAMOUNT, ");
            strSql.AppendLine(" ISNULL(TCLHY.FBASECLHYQTY,0) AS FBASECLHYQTY, 0 AS FSTOCKCLHYQTY, ISNULL(TCLHY.FSECCLHYQTY,0) AS FSECCLHYQTY, ISNULL(FCLHYAMOUNT, 0) AS FCLHYAMOUNT, ");
            // From here each line ends with a -- remark inside the string. AppendLine's line break
            // is what ends that SQL comment, so changing these calls to Append would comment out
            // everything after them, FROM included.
            strSql.AppendLine(" ISNULL(TJDSCRK.FBASEJDSCRKQTY, 0) AS FBASEJDSCRKQTY, 0 AS FSTOCKJDSCRKQTY, ISNULL(TJDSCRK.FSECJDSCRKQTY, 0) AS FSECJDSCRKQTY, ISNULL(FJDSCRKAMOUNT, 0) AS FJDSCRKAMOUNT, --简单生产入库单");
            strSql.AppendLine(" ISNULL(TJDSCTL.FBASEJDSCTLQTY, 0) AS FBASEJDSCTLQTY, 0 AS FSTOCKJDSCTLQTY, ISNULL(TJDSCTL.FSECJDSCTLQTY, 0) AS FSECJDSCTLQTY, ISNULL(FJDSCTLAMOUNT, 0) AS FJDSCTLAMOUNT, --简单生产退料单");
            // The TZJDB values are net figures (in minus out), not inbound-only like most
            // neighbouring blocks.
            strSql.AppendLine(" ISNULL(TZJDB.FBASEZJDBQTY, 0) AS FBASEZJDBQTY, 0 AS FSTOCKZJDBQTY, ISNULL(TZJDB.FSECZJDBQTY, 0) AS FSECZJDBQTY, ISNULL(FZJDBAMOUNT, 0) AS FZJDBAMOUNT, --直接调拔单");
            strSql.AppendLine(" ISNULL(TSCBL.FBASESCBLQTY, 0) AS FBASESCBLQTY, 0 AS FSTOCKSCBLQTY, ISNULL(TSCBL.FSECSCBLQTY, 0) AS FSECSCBLQTY, ISNULL(FSCBLAMOUNT, 0) AS FSCBLAMOUNT, --生产补料单");
            strSql.AppendLine(" ISNULL(TSCRK.FBASESCRKQTY, 0) AS FBASESCRKQTY, 0 AS FSTOCKSCRKQTY, ISNULL(TSCRK.FSECSCRKQTY, 0) AS FSECSCRKQTY, ISNULL(FSCRKAMOUNT, 0) AS FSCRKAMOUNT, --生产入库单  ");
            strSql.AppendLine(" ISNULL(TSCLL.FBASESCLLQTY, 0) AS FBASESCLLQTY, 0 AS FSTOCKSCLLQTY, ISNULL(TSCLL.FSECSCLLQTY, 0) AS FSECSCLLQTY, ISNULL(FSCLLAMOUNT, 0) AS FSCLLAMOUNT, --生产领料单");
            strSql.AppendLine(" ISNULL(TSCTL.FBASESCTLQTY, 0) AS FBASESCTLQTY, 0 AS FSTOCKSCTLQTY, ISNULL(TSCTL.FSECSCTLQTY, 0) AS FSECSCTLQTY, ISNULL(FSCTLAMOUNT, 0) AS FSCTLAMOUNT, --生产退料单");
            strSql.AppendLine(" ISNULL(TSLD.FBASESLDQTY, 0) AS FBASESLDQTY, 0 AS FSTOCKSLDQTY, ISNULL(TSLD.FSECSLDQTY, 0) AS FSECSLDQTY, ISNULL(FSLDAMOUNT, 0) AS FSLDAMOUNT, --收料单");
            strSql.AppendLine(" ISNULL(TXSCK.FBASEXSCKQTY, 0) AS FBASEXSCKQTY, 0 AS FSTOCKXSCKQTY, ISNULL(TXSCK.FSECXSCKQTY, 0) AS FSECXSCKQTY,ISNULL( FXSCKAMOUNT, 0) AS FXSCKAMOUNT, --销售出库单");
            strSql.AppendLine(" ISNULL(TXSTK.FBASEXSTKQTY, 0) AS FBASEXSTKQTY, 0 AS FSTOCKXSTKQTY, ISNULL(TXSTK.FSECXSTKQTY, 0) AS FSECXSTKQTY, ISNULL(FXSTKAMOUNT, 0) AS FXSTKAMOUNT, --销售退库单");
            // The TPHTZ values are also net figures, inbound minus outbound, summed per key.
            strSql.AppendLine(" ISNULL(TPHTZ.FBASEPHTZQTY, 0) AS FBASEPHTZQTY, 0 AS FSTOCKPHTZQTY, ISNULL(TPHTZ.FSECPHTZQTY, 0) AS FSECPHTZQTY, ISNULL(FPHTZAMOUNT, 0) AS FPHTZAMOUNT, --批号调整单");
            strSql.AppendLine(" ISNULL(TSTJG.FBASESTJGQTY, 0) AS FBASESTJGQTY, 0 AS FSTOCKSTJGQTY, ISNULL(TSTJG.FSECSTJGQTY, 0) AS FSECSTJGQTY, ISNULL(FSTJGAMOUNT, 0) AS FSTJGAMOUNT, --受托加工材料入库单");
            strSql.AppendLine(" ISNULL(TWWBL.FBASEWWBLQTY, 0) AS FBASEWWBLQTY, 0 AS FSTOCKWWBLQTY, ISNULL(TWWBL.FSECWWBLQTY, 0) AS FSECWWBLQTY, ISNULL(FWWBLAMOUNT, 0) AS FWWBLAMOUNT, --委外补料单");
            strSql.AppendLine(" ISNULL(TWWLL.FBASEWWLLQTY, 0) AS FBASEWWLLQTY, 0 AS FSTOCKWWLLQTY, ISNULL(TWWLL.FSECWWLLQTY, 0) AS FSECWWLLQTY, ISNULL(FWWLLAMOUNT, 0) AS FWWLLAMOUNT, --委外领料单");
            strSql.AppendLine(" ISNULL(TWWTL.FBASEWWTLQTY, 0) AS FBASEWWTLQTY, 0 AS FSTOCKWWTLQTY, ISNULL(TWWTL.FSECWWTLQTY, 0) AS FSECWWTLQTY, ISNULL(FWWTLAMOUNT, 0) AS FWWTLAMOUNT, --委外退料单");
            // The closing totals come from T0 itself, not from a document subquery. They therefore
            // include every form id present in tmpFullTbl, even forms that have no block of their
            // own. No comma follows because FROM comes next.
            strSql.AppendLine(" ISNULL(T0.FBASEHJQTY, 0) AS FBASEHJQTY, 0 AS FSTOCKWWTLQTY, ISNULL(T0.FSECHJQTY, 0) AS FSECWWTLQTY, ISNULL(FHJAMOUNT, 0) AS FHJAMOUNT --合计");

            // T0 is the driving set. Only keys with at least one filtered movement row produce a
            // report row. The document subqueries can add figures to a row but never create one.
            strSql.AppendLine(" FROM ");
            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID AS FCURRID, FAUXPROPID, FOWNERTYPEID, FOWNERID, ");
            // Quantities subtract outbound from inbound. The amount is added when FSTOCKIO is 'I'
            // and subtracted when it is 'O'. Any other FSTOCKIO gives NULL in the CASE, and SUM
            // skips it. Example: rows I 100.00 and O 30.00 give FHJAMOUNT 70.00; base in 10 and
            // out 4 give FBASEHJQTY 6.
            strSql.AppendLine(" SUM(FBASEINQTY - FBASEOUTQTY) AS FBASEHJQTY, SUM(FSECINQTY - FSECOUTQTY) AS FSECHJQTY, SUM(CASE FSTOCKIO WHEN 'I' THEN FIOAMOUNT WHEN 'O' THEN (0-FIOAMOUNT) END) AS FHJAMOUNT ");
            // Alias A is not referenced anywhere. Because AppendFormat adds no newline, the blank
            // at the start of the next fragment separates it from WHERE.
            strSql.AppendFormat(" FROM {0} A", tmpFullTbl);//库存组织下所有单据
            // Only rows with FORDERBY 0 and the literal owner type BD_OwnerOrg are read. The next
            // lines also require FOWNERTYPEID = @OwnerType, so rows match only when
            // pagerParm.OwnerType equals that same literal.
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg'");
            // The organisation and owner ids are formatted into the text as literals through
            // ToString(), while the owner type is bound as @OwnerType. The same pair of filters is
            // repeated in every subquery so that all of them read the same slice of tmpFullTbl.
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            // FOWNERTYPEID and FOWNERID are grouped so they can be selected. The WHERE already
            // pins each to one value, so they never split a group.
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, FOWNERTYPEID, FOWNERID,FDATE");
            strSql.AppendLine(" ) T0 ");

            // The LEFT JOIN keeps every T0 row whether or not this form has movements on its key.
            // Equality on FCURRID or FAUXPROPID is false when either side is NULL. A T0 row with a
            // NULL currency or property therefore matches no document subquery: it shows 0 in
            // every block while its totals still carry the amounts.
            strSql.AppendLine(" LEFT JOIN ");

            strSql.AppendLine(" ( ");
            // Every per-document subquery groups by date, organisation, material, warehouse,
            // currency and auxiliary property, as T0 does (the owner is fixed by the WHERE), so
            // each T0 row receives only the document totals of its own currency and property.
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEINQTY) AS FBASEZBRKQTY, SUM(FSECINQTY) AS FSECZBRKQTY, SUM(FIOAMOUNT) AS FZBRKAMOUNT ");
            // This block sums the inbound columns, FBASEINQTY and FSECINQTY. As in every block,
            // the amount is a plain SUM of FIOAMOUNT over the matching rows, without the I/O sign
            // that T0 applies.
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // ISNULL maps a NULL form id to an empty string, which equals no named form. Rows
            // without a form id are therefore counted only in T0's totals.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "STK_InStock");//直拨入库单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            // The six ON conditions cover every column of the subquery's GROUP BY. Each T0 row
            // therefore matches at most one row here, and this LEFT JOIN cannot duplicate report
            // rows. The same holds for each block below.
            strSql.AppendLine(" ) TZBRK ON TZBRK.FSTOCKORGID = T0.FSTOCKORGID AND TZBRK.FMATERIALID = T0.FMATERIALID AND TZBRK.FSTOCKID = T0.FSTOCKID AND TZBRK.FDATE = T0.FDATE AND TZBRK.FCURRID = T0.FCURRID AND TZBRK.FAUXPROPID = T0.FAUXPROPID");

            strSql.AppendLine(" LEFT JOIN ");

            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEINQTY) AS FBASEMDSHQTY, SUM(FSECINQTY) AS FSECMDSHQTY, SUM(FIOAMOUNT) AS FMDSHAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TMDSH takes the DE_SCMS_ALLOTRECEIPT rows and sums only their inbound quantity
            // columns. Outbound quantities on those rows are not read.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "DE_SCMS_ALLOTRECEIPT");//门店调拔收货单--调入
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TMDSH ON TMDSH.FSTOCKORGID = T0.FSTOCKORGID AND TMDSH.FMATERIALID = T0.FMATERIALID AND TMDSH.FSTOCKID = T0.FSTOCKID AND TMDSH.FDATE = T0.FDATE AND TMDSH.FCURRID = T0.FCURRID AND TMDSH.FAUXPROPID = T0.FAUXPROPID ");

            strSql.AppendLine(" LEFT JOIN ");

            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEINQTY) AS FBASEQTRKQTY, SUM(FSECINQTY) AS FSECQTRKQTY, SUM(FIOAMOUNT) AS FQTRKAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TQTRK takes STK_MISCELLANEOUS rows and sums their inbound quantities.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "STK_MISCELLANEOUS");//其他入库单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TQTRK ON TQTRK.FSTOCKORGID = T0.FSTOCKORGID AND TQTRK.FMATERIALID = T0.FMATERIALID AND TQTRK.FSTOCKID = T0.FSTOCKID AND TQTRK.FDATE = T0.FDATE AND TQTRK.FCURRID = T0.FCURRID AND TQTRK.FAUXPROPID = T0.FAUXPROPID");

            strSql.AppendLine(" LEFT JOIN ");

            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEINQTY) AS FBASEPYRKQTY, SUM(FSECINQTY) AS FSECPYRKQTY, SUM(FIOAMOUNT) AS FPYRKAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TPYRK takes STK_StockCountGain rows and sums their inbound quantities.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "STK_StockCountGain");//盘点盈余单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TPYRK ON TPYRK.FSTOCKORGID = T0.FSTOCKORGID AND TPYRK.FMATERIALID = T0.FMATERIALID AND TPYRK.FSTOCKID = T0.FSTOCKID AND TPYRK.FDATE = T0.FDATE AND TPYRK.FCURRID = T0.FCURRID AND TPYRK.FAUXPROPID = T0.FAUXPROPID ");

            strSql.AppendLine(" LEFT JOIN ");

            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEINQTY) AS FBASEZZCXINQTY, SUM(FSECINQTY) AS FSECZZCXINQTY, SUM(FIOAMOUNT) AS FZZCXINAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TZZCXIN keeps the inbound quantities of STK_AssembledApp rows. Its amount sums
            // FIOAMOUNT over all of that form's rows on the key, whatever their direction.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "STK_AssembledApp");//组装、拆卸申请单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TZZCXIN ON TZZCXIN.FSTOCKORGID = T0.FSTOCKORGID AND TZZCXIN.FMATERIALID = T0.FMATERIALID AND TZZCXIN.FSTOCKID = T0.FSTOCKID AND TZZCXIN.FDATE = T0.FDATE AND TZZCXIN.FCURRID = T0.FCURRID AND TZZCXIN.FAUXPROPID = T0.FAUXPROPID");

            strSql.AppendLine(" LEFT JOIN ");

            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEINQTY) AS FBASEDBRKQTY, SUM(FSECINQTY) AS FSECDBRKQTY, SUM(FIOAMOUNT) AS FDBRKAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TDBRK reads three transfer form ids together and keeps only their inbound quantity
            // columns. TDBCK reads the same three ids for the outbound columns. STK_TransferDirect
            // rows are also read on their own by TZJDB. Each amount here sums FIOAMOUNT over every
            // matching row, in both directions.
            strSql.AppendFormat(" AND (ISNULL(FFORMID,'') = '{0}' OR  ISNULL(FFORMID,'') = '{1}' OR ISNULL(FFORMID,'') = '{2}')", "STK_TRANSFERIN", "STK_TRANSFEROUT", "STK_TransferDirect");//调拔单、直接调拔单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TDBRK ON TDBRK.FSTOCKORGID = T0.FSTOCKORGID AND TDBRK.FMATERIALID = T0.FMATERIALID AND TDBRK.FSTOCKID = T0.FSTOCKID AND TDBRK.FDATE = T0.FDATE AND TDBRK.FCURRID = T0.FCURRID AND TDBRK.FAUXPROPID = T0.FAUXPROPID ");

            strSql.AppendLine(" LEFT JOIN ");

            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEOUTQTY) AS FBASEZBTHQTY, SUM(FSECOUTQTY) AS FSECZBTHQTY, SUM(FIOAMOUNT) AS FZBTHAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TZBTH is an outbound block. It sums FBASEOUTQTY and FSECOUTQTY of PUR_MRB rows, so
            // the values enter the report as positive quantities.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "PUR_MRB");//直接退料单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TZBTH ON TZBTH.FSTOCKORGID = T0.FSTOCKORGID AND TZBTH.FMATERIALID = T0.FMATERIALID AND TZBTH.FSTOCKID = T0.FSTOCKID AND TZBTH.FDATE = T0.FDATE AND TZBTH.FCURRID = T0.FCURRID AND TZBTH.FAUXPROPID = T0.FAUXPROPID");

            strSql.AppendLine(" LEFT JOIN ");

            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEOUTQTY) AS FBASEMDTHQTY, SUM(FSECOUTQTY) AS FSECMDTHQTY, SUM(FIOAMOUNT) AS FMDTHAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TMDTH sums the outbound quantities of DE_SCMS_DRB rows.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "DE_SCMS_DRB");//门店退仓
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TMDTH ON TMDTH.FSTOCKORGID = T0.FSTOCKORGID AND TMDTH.FMATERIALID = T0.FMATERIALID AND TMDTH.FSTOCKID = T0.FSTOCKID AND TMDTH.FDATE = T0.FDATE AND TMDTH.FCURRID = T0.FCURRID AND TMDTH.FAUXPROPID = T0.FAUXPROPID ");

            strSql.AppendLine(" LEFT JOIN ");

            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEOUTQTY) AS FBASEQTCKQTY, SUM(FSECOUTQTY) AS FSECQTCKQTY, SUM(FIOAMOUNT) AS FQTCKAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TQTCK sums the outbound quantities of STK_MisDelivery rows.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "STK_MisDelivery");//其他出库单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TQTCK ON TQTCK.FSTOCKORGID = T0.FSTOCKORGID AND TQTCK.FMATERIALID = T0.FMATERIALID AND TQTCK.FSTOCKID = T0.FSTOCKID AND TQTCK.FDATE = T0.FDATE AND TQTCK.FCURRID = T0.FCURRID AND TQTCK.FAUXPROPID = T0.FAUXPROPID ");

            strSql.AppendLine(" LEFT JOIN ");

            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEOUTQTY) AS FBASEPKSHQTY, SUM(FSECOUTQTY) AS FSECPKSHQTY, SUM(FIOAMOUNT) AS FPKSHAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TPKSH sums the outbound quantities of STK_StockCountLoss rows.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "STK_StockCountLoss");//盘点亏损单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TPKSH ON TPKSH.FSTOCKORGID = T0.FSTOCKORGID AND TPKSH.FMATERIALID = T0.FMATERIALID AND TPKSH.FSTOCKID = T0.FSTOCKID AND TPKSH.FDATE = T0.FDATE AND TPKSH.FCURRID = T0.FCURRID AND TPKSH.FAUXPROPID = T0.FAUXPROPID ");

            strSql.AppendLine(" LEFT JOIN ");

            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEOUTQTY) AS FBASEZZCXOUTQTY, SUM(FSECOUTQTY) AS FSECZZCXOUTQTY, SUM(FIOAMOUNT) AS FZZCXOUTAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TZZCXOUT reads the same form id as TZZCXIN but keeps the outbound quantity columns.
            // The two blocks split one set of rows by direction only in their quantities.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "STK_AssembledApp");//组装、拆卸申请单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TZZCXOUT ON TZZCXOUT.FSTOCKORGID = T0.FSTOCKORGID AND TZZCXOUT.FMATERIALID = T0.FMATERIALID AND TZZCXOUT.FSTOCKID = T0.FSTOCKID AND TZZCXOUT.FDATE = T0.FDATE AND TZZCXOUT.FCURRID = T0.FCURRID AND TZZCXOUT.FAUXPROPID = T0.FAUXPROPID ");

            strSql.AppendLine(" LEFT JOIN ");

            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEOUTQTY) AS FBASEDBCKQTY, SUM(FSECOUTQTY) AS FSECDBCKQTY, SUM(FIOAMOUNT) AS FDBCKAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TDBCK reads the same three transfer ids as TDBRK, keeping the outbound quantity
            // columns.
            strSql.AppendFormat(" AND (ISNULL(FFORMID,'') = '{0}' OR  ISNULL(FFORMID,'') = '{1}' OR ISNULL(FFORMID,'') = '{2}')", "STK_TRANSFERIN", "STK_TRANSFEROUT", "STK_TransferDirect");//调拔单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TDBCK ON TDBCK.FSTOCKORGID = T0.FSTOCKORGID AND TDBCK.FMATERIALID = T0.FMATERIALID AND TDBCK.FSTOCKID = T0.FSTOCKID AND TDBCK.FDATE = T0.FDATE AND TDBCK.FCURRID = T0.FCURRID AND TDBCK.FAUXPROPID = T0.FAUXPROPID ");

            strSql.AppendLine(" LEFT JOIN ");

            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEOUTQTY) AS FBASEBSCKQTY, SUM(FSECOUTQTY) AS FSECBSCKQTY, SUM(FIOAMOUNT) AS FBSCKAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TBSCK sums the outbound quantities of DE_SCMH_DamageOutStock rows.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "DE_SCMH_DamageOutStock");//门店报损出库单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TBSCK ON TBSCK.FSTOCKORGID = T0.FSTOCKORGID AND TBSCK.FMATERIALID = T0.FMATERIALID AND TBSCK.FSTOCKID = T0.FSTOCKID AND TBSCK.FDATE = T0.FDATE AND TBSCK.FCURRID = T0.FCURRID AND TBSCK.FAUXPROPID = T0.FAUXPROPID ");

            strSql.AppendLine(" LEFT JOIN ");

            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEOUTQTY) AS FBASECLHYQTY, SUM(FSECOUTQTY) AS FSECCLHYQTY, SUM(FIOAMOUNT) AS FCLHYAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TCLHY sums the outbound quantities of SP_PickMtrl rows.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "SP_PickMtrl");//前台领料确认单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TCLHY ON TCLHY.FSTOCKORGID = T0.FSTOCKORGID AND TCLHY.FMATERIALID = T0.FMATERIALID AND TCLHY.FSTOCKID = T0.FSTOCKID AND TCLHY.FDATE = T0.FDATE AND TCLHY.FCURRID = T0.FCURRID AND TCLHY.FAUXPROPID = T0.FAUXPROPID");
            // No blank line separates the blocks from here on, so the leading spaces in each
            // fragment are all that keep LEFT JOIN apart from the previous ON clause.
            strSql.AppendLine(" LEFT JOIN ");
            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEINQTY) AS FBASEJDSCRKQTY, SUM(FSECINQTY) AS FSECJDSCRKQTY, SUM(FIOAMOUNT) AS FJDSCRKAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TJDSCRK sums the inbound quantities of SP_InStock rows.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "SP_InStock");//简单生产入库单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
			strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TJDSCRK ON TJDSCRK.FSTOCKORGID = T0.FSTOCKORGID AND TJDSCRK.FMATERIALID = T0.FMATERIALID AND TJDSCRK.FSTOCKID = T0.FSTOCKID AND TJDSCRK.FDATE = T0.FDATE AND TJDSCRK.FCURRID = T0.FCURRID AND TJDSCRK.FAUXPROPID = T0.FAUXPROPID ");
            strSql.AppendLine(" LEFT JOIN ");
            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEINQTY) AS FBASEJDSCTLQTY, SUM(FSECOUTQTY) AS FSECJDSCTLQTY, SUM(FIOAMOUNT) AS FJDSCTLAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TJDSCTL reads SP_ReturnMtrl rows. Its three sums feed the JDSCTL base, secondary and
            // amount columns of the report.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "SP_ReturnMtrl");//简单生产退料单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TJDSCTL ON TJDSCTL.FSTOCKORGID = T0.FSTOCKORGID AND TJDSCTL.FMATERIALID = T0.FMATERIALID AND TJDSCTL.FSTOCKID = T0.FSTOCKID AND TJDSCTL.FDATE = T0.FDATE AND TJDSCTL.FCURRID = T0.FCURRID AND TJDSCTL.FAUXPROPID = T0.FAUXPROPID ");
            strSql.AppendLine(" LEFT JOIN ");
            strSql.AppendLine(" ( ");
            // TZJDB nets inbound minus outbound instead of taking one direction. Example: 8 in and
            // 3 out on one key give FBASEZJDBQTY 5, and equal in and out on the same key give 0.
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEINQTY - FBASEOUTQTY) AS FBASEZJDBQTY, SUM(FSECINQTY - FSECOUTQTY) AS FSECZJDBQTY, SUM(FIOAMOUNT) AS FZJDBAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "STK_TransferDirect");//直接调拔单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TZJDB ON TZJDB.FSTOCKORGID = T0.FSTOCKORGID AND TZJDB.FMATERIALID = T0.FMATERIALID AND TZJDB.FSTOCKID = T0.FSTOCKID AND TZJDB.FDATE = T0.FDATE AND TZJDB.FCURRID = T0.FCURRID AND TZJDB.FAUXPROPID = T0.FAUXPROPID ");
            strSql.AppendLine(" LEFT JOIN ");
            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEOUTQTY) AS FBASESCBLQTY, SUM(FSECOUTQTY) AS FSECSCBLQTY, SUM(FIOAMOUNT) AS FSCBLAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TSCBL sums the outbound quantities of PRD_FeedMtrl rows.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "PRD_FeedMtrl");//生产补料单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TSCBL ON TSCBL.FSTOCKORGID = T0.FSTOCKORGID AND TSCBL.FMATERIALID = T0.FMATERIALID AND TSCBL.FSTOCKID = T0.FSTOCKID AND TSCBL.FDATE = T0.FDATE AND TSCBL.FCURRID = T0.FCURRID AND TSCBL.FAUXPROPID = T0.FAUXPROPID ");
            strSql.AppendLine(" LEFT JOIN ");
            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEINQTY) AS FBASESCRKQTY, SUM(FSECINQTY) AS FSECSCRKQTY, SUM(FIOAMOUNT) AS FSCRKAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TSCRK sums the inbound quantities of PRD_INSTOCK rows.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "PRD_INSTOCK");//生产入库单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TSCRK ON TSCRK.FSTOCKORGID = T0.FSTOCKORGID AND TSCRK.FMATERIALID = T0.FMATERIALID AND TSCRK.FSTOCKID = T0.FSTOCKID AND TSCRK.FDATE = T0.FDATE AND TSCRK.FCURRID = T0.FCURRID AND TSCRK.FAUXPROPID = T0.FAUXPROPID ");
            strSql.AppendLine(" LEFT JOIN ");
            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEOUTQTY) AS FBASESCLLQTY, SUM(FSECOUTQTY) AS FSECSCLLQTY, SUM(FIOAMOUNT) AS FSCLLAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TSCLL sums the outbound quantities of PRD_PickMtrl rows.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "PRD_PickMtrl");//生产领料单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
             strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TSCLL ON TSCLL.FSTOCKORGID = T0.FSTOCKORGID AND TSCLL.FMATERIALID = T0.FMATERIALID AND TSCLL.FSTOCKID = T0.FSTOCKID AND TSCLL.FDATE = T0.FDATE AND TSCLL.FCURRID = T0.FCURRID AND TSCLL.FAUXPROPID = T0.FAUXPROPID ");
            strSql.AppendLine(" LEFT JOIN ");
            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEOUTQTY) AS FBASESCTLQTY, SUM(FSECOUTQTY) AS FSECSCTLQTY, SUM(FIOAMOUNT) AS FSCTLAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TSCTL reads PRD_ReturnMtrl rows and sums their outbound quantity columns.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "PRD_ReturnMtrl");//生产退料单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TSCTL ON TSCTL.FSTOCKORGID = T0.FSTOCKORGID AND TSCTL.FMATERIALID = T0.FMATERIALID AND TSCTL.FSTOCKID = T0.FSTOCKID AND TSCTL.FDATE = T0.FDATE AND TSCTL.FCURRID = T0.FCURRID AND TSCTL.FAUXPROPID = T0.FAUXPROPID ");
            strSql.AppendLine(" LEFT JOIN ");
            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEINQTY) AS FBASESLDQTY, SUM(FSECINQTY) AS FSECSLDQTY, SUM(FIOAMOUNT) AS FSLDAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TSLD sums the inbound quantities of PUR_ReceiveBill rows.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "PUR_ReceiveBill");//收料单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TSLD ON TSLD.FSTOCKORGID = T0.FSTOCKORGID AND TSLD.FMATERIALID = T0.FMATERIALID AND TSLD.FSTOCKID = T0.FSTOCKID AND TSLD.FDATE = T0.FDATE AND TSLD.FCURRID = T0.FCURRID AND TSLD.FAUXPROPID = T0.FAUXPROPID ");
            strSql.AppendLine(" LEFT JOIN ");
            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEOUTQTY) AS FBASEXSCKQTY, SUM(FSECOUTQTY) AS FSECXSCKQTY, SUM(FIOAMOUNT) AS FXSCKAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TXSCK sums the outbound quantities of SAL_OUTSTOCK rows.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "SAL_OUTSTOCK");//销售出库单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TXSCK ON TXSCK.FSTOCKORGID = T0.FSTOCKORGID AND TXSCK.FMATERIALID = T0.FMATERIALID AND TXSCK.FSTOCKID = T0.FSTOCKID AND TXSCK.FDATE = T0.FDATE AND TXSCK.FCURRID = T0.FCURRID AND TXSCK.FAUXPROPID = T0.FAUXPROPID ");
            strSql.AppendLine(" LEFT JOIN ");
            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEOUTQTY) AS FBASEXSTKQTY, SUM(FSECOUTQTY) AS FSECXSTKQTY, SUM(FIOAMOUNT) AS FXSTKAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TXSTK reads SAL_RETURNSTOCK rows and sums their outbound quantity columns.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "SAL_RETURNSTOCK");//销售退库单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TXSTK ON TXSTK.FSTOCKORGID = T0.FSTOCKORGID AND TXSTK.FMATERIALID = T0.FMATERIALID AND TXSTK.FSTOCKID = T0.FSTOCKID AND TXSTK.FDATE = T0.FDATE AND TXSTK.FCURRID = T0.FCURRID AND TXSTK.FAUXPROPID = T0.FAUXPROPID ");
            strSql.AppendLine(" LEFT JOIN ");
            strSql.AppendLine(" ( ");
            // Like TZJDB, TPHTZ nets inbound minus outbound per key for STK_LOTADJUST rows. A lot
            // adjustment that moves the same quantity out and in on one key therefore shows 0.
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEINQTY - FBASEOUTQTY) AS FBASEPHTZQTY, SUM(FSECINQTY - FSECOUTQTY) AS FSECPHTZQTY, SUM(FIOAMOUNT) AS FPHTZAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "STK_LOTADJUST");//批号调整单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TPHTZ ON TPHTZ.FSTOCKORGID = T0.FSTOCKORGID AND TPHTZ.FMATERIALID = T0.FMATERIALID AND TPHTZ.FSTOCKID = T0.FSTOCKID AND TPHTZ.FDATE = T0.FDATE AND TPHTZ.FCURRID = T0.FCURRID AND TPHTZ.FAUXPROPID = T0.FAUXPROPID ");
            strSql.AppendLine(" LEFT JOIN ");
            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEINQTY) AS FBASESTJGQTY, SUM(FSECINQTY) AS FSECSTJGQTY, SUM(FIOAMOUNT) AS FSTJGAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TSTJG sums the inbound quantities of STK_OEMInStock rows.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "STK_OEMInStock");//受托加工材料入库单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TSTJG ON TSTJG.FSTOCKORGID = T0.FSTOCKORGID AND TSTJG.FMATERIALID = T0.FMATERIALID AND TSTJG.FSTOCKID = T0.FSTOCKID AND TSTJG.FDATE = T0.FDATE AND TSTJG.FCURRID = T0.FCURRID AND TSTJG.FAUXPROPID = T0.FAUXPROPID ");
            strSql.AppendLine(" LEFT JOIN ");
            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEOUTQTY) AS FBASEWWBLQTY, SUM(FSECOUTQTY) AS FSECWWBLQTY, SUM(FIOAMOUNT) AS FWWBLAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TWWBL sums the outbound quantities of SUB_FEEDMTRL rows.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "SUB_FEEDMTRL");//委外补料单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TWWBL ON TWWBL.FSTOCKORGID = T0.FSTOCKORGID AND TWWBL.FMATERIALID = T0.FMATERIALID AND TWWBL.FSTOCKID = T0.FSTOCKID AND TWWBL.FDATE = T0.FDATE AND TWWBL.FCURRID = T0.FCURRID AND TWWBL.FAUXPROPID = T0.FAUXPROPID ");
            strSql.AppendLine(" LEFT JOIN ");
            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEOUTQTY) AS FBASEWWLLQTY, SUM(FSECOUTQTY) AS FSECWWLLQTY, SUM(FIOAMOUNT) AS FWWLLAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TWWLL sums the outbound quantities of SUB_PickMtrl rows.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "SUB_PickMtrl");//委外领料单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TWWLL ON TWWLL.FSTOCKORGID = T0.FSTOCKORGID AND TWWLL.FMATERIALID = T0.FMATERIALID AND TWWLL.FSTOCKID = T0.FSTOCKID AND TWWLL.FDATE = T0.FDATE AND TWWLL.FCURRID = T0.FCURRID AND TWWLL.FAUXPROPID = T0.FAUXPROPID ");
            strSql.AppendLine(" LEFT JOIN ");
            strSql.AppendLine(" ( ");
            strSql.AppendLine(" SELECT FDATE,FSTOCKORGID, FMATERIALID, FSTOCKID, FCURRID, FAUXPROPID, SUM(FBASEOUTQTY) AS FBASEWWTLQTY, SUM(FSECOUTQTY) AS FSECWWTLQTY, SUM(FIOAMOUNT) AS FWWTLAMOUNT  ");
            strSql.AppendFormat(" FROM {0} ", tmpFullTbl);//库存组织下所有单据
            strSql.AppendLine(" WHERE FORDERBY = 0 AND FOWNERTYPEID = 'BD_OwnerOrg' ");
            // TWWTL reads SUB_RETURNMTRL rows and sums their outbound quantity columns. It is the
            // last document block before the master-data joins.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ", "SUB_RETURNMTRL");//委外退料单
            strSql.AppendLine(string.Format("   AND FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString()));
            strSql.AppendLine(string.Format("   AND FOWNERTYPEID=@OwnerType AND FOWNERID={0} ", pagerParm.OwnerId.ToString()));
            strSql.AppendLine(" GROUP BY FSTOCKORGID, FMATERIALID, FSTOCKID,FDATE, FCURRID, FAUXPROPID ");
            strSql.AppendLine(" ) TWWTL ON TWWTL.FSTOCKORGID = T0.FSTOCKORGID AND TWWTL.FMATERIALID = T0.FMATERIALID AND TWWTL.FSTOCKID = T0.FSTOCKID AND TWWTL.FDATE = T0.FDATE AND TWWTL.FCURRID = T0.FCURRID AND TWWTL.FAUXPROPID = T0.FAUXPROPID ");

            // The INNER JOINs drop any T0 key whose material, warehouse, material base or material
            // stock row is missing. They also drop keys whose material has no name row in the
            // user's locale. Such movements then appear nowhere in tmpRptTbl.
            strSql.AppendLine(" INNER JOIN T_BD_MATERIAL TM ON T0.FMATERIALID=TM.FMATERIALID ");
            strSql.AppendLine(" INNER JOIN T_BD_STOCK TBS ON T0.FSTOCKID=TBS.FSTOCKID ");
            strSql.AppendLine(" INNER JOIN T_BD_MATERIALBASE TMB ON T0.FMATERIALID=TMB.FMATERIALID ");
            // Every *_L join uses Context.UserLocale.LCID, formatted into the text, so all names
            // come from one locale.
            strSql.AppendLine(string.Format(" INNER JOIN T_BD_MATERIAL_L TML ON T0.FMATERIALID=TML.FMATERIALID AND TML.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            strSql.AppendLine(" INNER JOIN T_BD_MATERIALSTOCK TMS ON T0.FMATERIALID=TMS.FMATERIALID ");
            // Category and group are optional: the LEFT JOINs keep the row, and the SELECT
            // replaces missing values with 0 or an empty name.
            strSql.AppendLine(" LEFT JOIN T_BD_MATERIALCATEGORY TMT ON TMB.FCATEGORYID=TMT.FCATEGORYID ");
            strSql.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIALCATEGORY_L TMTL ON TMT.FCATEGORYID=TMTL.FCATEGORYID AND TMTL.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            strSql.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIALGROUP_L TMGL ON TM.FMATERIALGROUP = TMGL.FID AND TMGL.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));

            // A warehouse without a name in the user's locale keeps its row, with FSTOCKNAME left
            // NULL.
            strSql.AppendLine(string.Format(" LEFT JOIN T_BD_STOCK_L TBSL ON T0.FSTOCKID=TBSL.FSTOCKID AND TBSL.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            // These unit rows are read only for their precision, and ISNULL in the SELECT covers a
            // missing unit.
            strSql.AppendLine(" LEFT JOIN T_BD_UNIT TUB ON TMB.FBASEUNITID=TUB.FUNITID ");
            strSql.AppendLine(" LEFT JOIN T_BD_UNIT TUS ON TMS.FSTOREUNITID=TUS.FUNITID ");
            strSql.AppendLine(" LEFT JOIN T_BD_UNIT TUA ON TMS.FAUXUNITID=TUA.FUNITID ");
            // Unlike the auxiliary unit name, the base and stock unit names are INNER joins. A key
            // whose base or stock unit has no name in the user's locale is dropped.
            strSql.AppendLine(string.Format(" INNER JOIN T_BD_UNIT_L TULB ON TMB.FBASEUNITID=TULB.FUNITID AND TULB.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            strSql.AppendLine(string.Format(" INNER JOIN T_BD_UNIT_L TULS ON TMS.FSTOREUNITID=TULS.FUNITID AND TULS.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            strSql.AppendLine(string.Format(" LEFT JOIN T_BD_UNIT_L TULA ON TMS.FAUXUNITID=TULA.FUNITID AND TULA.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            // Only rate rows with FMATERIALID 0 for the stock unit are considered. If several such
            // rows exist, each one yields its own copy of the report row.
            strSql.AppendLine(" LEFT JOIN T_BD_UNITCONVERTRATE TUSC ON TUS.FUNITID = TUSC.FCURRENTUNITID AND TUSC.FMATERIALID=0");
            // The currency row supplies only price and amount digits. A missing one leaves the
            // defaults of 2.
            strSql.AppendLine(" LEFT JOIN T_BD_CURRENCY TCU ON T0.FCURRID=TCU.FCURRENCYID ");

            // Repeats the organisation filter already applied inside T0, so it removes no further
            // rows.
            strSql.AppendFormat(" WHERE T0.FSTOCKORGID={0} ", pagerParm.StockOrgId.ToString());

            // @OwnerType is the only bound parameter. Every subquery and T0 refer to it, so this
            // one value serves all of them.
            List<SqlParam> sqlParams = new List<SqlParam>();
            sqlParams.Add(new SqlParam("@OwnerType", KDDbType.String, pagerParm.OwnerType));
            // The statement is only appended to lstSql. Executing it, after tmpFullTbl has been
            // filled, is left to whoever holds the list.
            lstSql.Add(new SqlObject(strSql.ToString(), sqlParams));
        }
        #endregion
    }
}
