/*
 * Reads the report's filter settings into instance fields and creates two temporary SQL tables for
 * the report. SetFilter takes the custom filter from the current request, or from a parent
 * report's filter when one is passed in. It merges the request's filter string with parentFilter,
 * and takes the stock organization from the cached row at the current position. CreateListTbl and
 * CreateDataTbl each get a fresh temporary table name, keep it in tmpListTbl or tmpRptTbl, and run
 * their CREATE TABLE in a separate, immediately committed transaction.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Report;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    public partial class DeptStockDailyRptCommon : SysReportBaseService
    {
        #region 公用方法

        /// <summary>
        /// 解析查询条件
        /// </summary>
        /// <param name="filter"></param>
        protected virtual void SetFilter(IRptParams filter)
        {
            // Starts from this request's custom filter, which stays in use unless the
            // parent-report check below replaces it.
            var customFilter = filter.FilterParameter.CustomFilter;
            // The parent filter wins only when all three conditions hold. A refresh always keeps
            // the current filter, and a CustomParams collection whose only entry is
            // ParentReportFilter is ignored because Count() must exceed 1.
            if (!filter.IsRefresh && filter.CustomParams.Count() > 1 && filter.CustomParams.ContainsKey("ParentReportFilter"))
            {
                // The stored value is cast directly, so anything other than a FilterParameter
                // under this key throws InvalidCastException instead of falling back to the
                // request's filter.
                customFilter = ((FilterParameter)filter.CustomParams["ParentReportFilter"]).CustomFilter;
            }
            // ToString is called directly on the StockOrgId entry, so a null value there throws
            // NullReferenceException. This field comes from the filter, whereas stockOrgId below
            // comes from the cached data row.
            this.stkOrgIdCollect = customFilter["StockOrgId"].ToString();

            // Indexes CacheDataList by the request's CurrentPosition, so the position must address
            // an existing row or the indexer throws. The row supplies FSTOCKORGID below.
            DataRow datarow = this.CacheDataList[filter.CurrentPosition];
            // Trimming makes a filter string of only spaces count as empty in the length checks
            // that follow.
            this.moreFilter = filter.FilterParameter.FilterString.Trim();//过滤条件
            // Four cases: both strings present gives JoinFilterString(moreFilter, parentFilter);
            // only parentFilter gives parentFilter; only moreFilter stays as is; both empty leaves
            // an empty string. parentFilter must be non-null here, or reading Length throws.
            if (this.moreFilter.Length > 0 && this.parentFilter.Length > 0) this.moreFilter = this.JoinFilterString(this.moreFilter, this.parentFilter);
            else if (this.parentFilter.Length > 0) this.moreFilter = this.parentFilter;
            // The organization of the current cached row, which can differ from the StockOrgId
            // value read from the filter above.
            this.stockOrgId = datarow["FSTOCKORGID"].ToString();//库存组织

            // Convert.ToDateTime maps a null setting to DateTime.MinValue and parses strings with
            // the current culture, so a badly formatted string throws FormatException.
            this.beginDate = Convert.ToDateTime(customFilter["BeginDate"]);//期初日期
            // Convert.ToInt32 turns a null setting into 0. The enum cast does not check that the
            // number is a defined member, so any integer passes through unchanged.
            this.qcSrcPrice = (DeptStockRptEnums.Enu_QcSrcPrice)Convert.ToInt32(customFilter["QCPriceSource"]);//期初成本价格来源
            // Same conversion as the previous line, so a missing IOPriceSource also becomes the
            // enum value 0.
            this.ioSrcPrice = (DeptStockRptEnums.Enu_IoSrcPrice)Convert.ToInt32(customFilter["IOPriceSource"]);//期间出入库成本价格来源

        }
        #endregion
        #region 临时表方法

        /// <summary>
        /// 创建数据表
        /// </summary>
        protected void CreateListTbl()
        {
            // Resolves the database service only to generate a temporary table name. The DDL
            // itself runs through DBUtils below.
            IDBService service = ServiceHelper.GetService<IDBService>();
            // Each call returns a new name that overwrites tmpListTbl, so calling this method
            // twice leaves the first table unreferenced by this field.
            this.tmpListTbl = service.CreateTemporaryTableName(this.Context);
            StringBuilder strSql = new StringBuilder();
            // The table name is inserted with String.Format because SQL identifiers cannot be
            // passed as parameters.
            strSql.AppendLine(String.Format(@"CREATE TABLE {0} ( ", this.tmpListTbl));
            // FGUID is nullable with no default here, unlike the data table, so rows inserted
            // without it hold NULL. Most id columns default to 0 but still accept an explicit
            // NULL.
            strSql.AppendLine(@"     FGUID VARCHAR(36) NULL, ");//列名 数据类型
            strSql.AppendLine(@"     FSTOCKORGID  INT  NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKORGNUMBER  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FSTOCKORGNAME  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FOWNERTYPEID  VARCHAR(36)  NULL, ");
            strSql.AppendLine(@"     FOWNERTYPENAME  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FOWNERID  INT  NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FOWNERNUMBER  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FOWNERNAME  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FMATERIALTYPEID INT  NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FMATERIALTYPENAME  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FMATERIALGROUPID INT  NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FMATERIALGROUPNAME  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FMATERIALID  INT  NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FMATERIALNUMBER  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FMATERIALNAME  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FMATERIALMODEL  NVARCHAR(100)  NULL, ");
            // FLOTNO is NOT NULL with a single-space default, so a row inserted without a lot
            // number gets a space instead of NULL and still matches in equality comparisons on
            // lot.
            strSql.AppendLine(@"     FLOTNO  NVARCHAR(100) NOT NULL DEFAULT(' '), ");
            strSql.AppendLine(@"     FSTOCKID  INT  NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKNUMBER NVARCHAR(100) NULL, ");
            strSql.AppendLine(@"     FSTOCKNAME  NVARCHAR(100)  NULL, ");
            // Stock status columns exist only in this table. The data table has no FSTOCKSTATUS
            // columns, but it has department columns that this table lacks.
            strSql.AppendLine(@"     FSTOCKSTATUSID INT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKSTATUSNUMBER NVARCHAR(100) NULL, ");
            strSql.AppendLine(@"     FSTOCKSTATUSNAME NVARCHAR(100) NULL, ");
            strSql.AppendLine(@"     FFORMID  VARCHAR(36)  NULL, ");
            strSql.AppendLine(@"     FBILLNAME  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FBILLID INT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FBILLNO  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FBILLTYPE  VARCHAR(36)  NULL, ");
            strSql.AppendLine(@"     FBILLTYPENAME  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FORDERBY  INT  NULL DEFAULT(0), ");
            // The last column has no trailing comma. Any column appended after it needs a comma
            // added here, or the CREATE TABLE fails to parse.
            strSql.AppendLine(@"     FDATE  DATETIME NULL ");
            strSql.AppendLine(@" ) ");
            // RequiresNew runs the DDL in its own transaction, outside any ambient one, so the
            // table remains even if a surrounding transaction later rolls back.
            using (KDTransactionScope transactionScope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, strSql.ToString());
                // Complete must be called before the scope is disposed. Without it, disposal rolls
                // the CREATE TABLE back.
                transactionScope.Complete();
            }
        }
        /// <summary> 
        /// 创建数据表
        /// </summary>
        protected void CreateDataTbl()
        {
            IDBService service = ServiceHelper.GetService<IDBService>();
            // As with the list table, each call replaces tmpRptTbl with a newly generated name.
            this.tmpRptTbl = service.CreateTemporaryTableName(this.Context);
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(String.Format(@" CREATE TABLE {0} ( ", this.tmpRptTbl));//列名 数据类型
            // Unlike the list table, FGUID is NOT NULL and defaults to NEWID(), so each row
            // inserted without an id still gets a unique one.
            strSql.AppendLine(@"     FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()), ");
            strSql.AppendLine(@"     FORDERBY  INT NOT NULL DEFAULT(0), ");   //表单排序字段
            // The precision columns default to 0, so a row that does not set them holds 0 decimal
            // places, not NULL.
            strSql.AppendLine(@"     FBASEUNITPRE INT NOT NULL DEFAULT(0), ");   //基本单位保留小数位数
            strSql.AppendLine(@"     FSTOCKUNITPRE INT NOT NULL DEFAULT(0), ");   //库存单位保留小数位数
            strSql.AppendLine(@"     FSECUNITPRE INT NOT NULL DEFAULT(0), ");    //辅助单位保留小数位数
            strSql.AppendLine(@"     FPRICEPRE INT NOT NULL DEFAULT(0), ");    //单价保留小数位数
            strSql.AppendLine(@"     FAMOUNTPRE INT NOT NULL DEFAULT(0), ");    //金额保留小数位数
            // The only flag column, and it is nullable with no default, so rows inserted without
            // it hold NULL.
            strSql.AppendLine(@"     FSTOCKIO CHAR(1) NULL, ");//出入库标识
            // DECIMAL(23,10) leaves 13 digits before the point and 10 after, so the largest value
            // is 9999999999999.9999999999. Larger prices or amounts overflow on insert.
            strSql.AppendLine(@"     FIOPRICE DECIMAL(23,10)  NOT NULL DEFAULT(0), ");//出入库单价
            strSql.AppendLine(@"     FIOAMOUNT DECIMAL(23,10)  NOT NULL DEFAULT(0), ");//出入库金额
            strSql.AppendLine(@"     FSTOCKORGID  INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKORGNUMBER  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FSTOCKORGNAME  NVARCHAR(100)  NULL, ");
            // Defaults to a single space and is NOT NULL, mirroring FLOTNO, so grouping or
            // comparing on owner type never meets NULL for rows that omit it.
            strSql.AppendLine(@"     FOWNERTYPEID  VARCHAR(36) NOT NULL DEFAULT(' '), ");
            strSql.AppendLine(@"     FOWNERTYPENAME  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FOWNERID  INT NOT  NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FOWNERNUMBER  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FOWNERNAME  NVARCHAR(100)  NULL, ");
            // Department id follows the same rule as the other ids: NOT NULL with default 0, so 0
            // stands for "no department" in rows that omit it.
            strSql.AppendLine(@"     FDEPTID  INT NOT  NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FDEPTNO  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FDEPTNAME  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FMATERIALTYPEID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FMATERIALTYPENAME  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FMATERIALGROUPID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FMATERIALGROUPNAME  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FMATERIALID  INT NOT  NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FMATERIALNO  NVARCHAR(100)  NULL,  "); //物流追溯/物料编码
            strSql.AppendLine(@"     FMATERIALNUMBER  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FMATERIALNAME  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FMATERIALMODEL  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FAUXPROPID  INT NOT NULL DEFAULT(0), ");
            // Holds up to 1000 characters, ten times the 100 used by the other text columns, so
            // longer auxiliary property text is not truncated.
            strSql.AppendLine(@"     FAUXPROP  NVARCHAR(1000)  NULL,  ");
            strSql.AppendLine(@"     FDATE  DATETIME  NULL, ");  //过账日期
            strSql.AppendLine(@"     FCREATEDATE  DATETIME  NULL, ");  //创建日期
            strSql.AppendLine(@"     FLOTNO  NVARCHAR(100) NOT NULL DEFAULT(' '), ");
            strSql.AppendLine(@"     FSTOCKID  INT NOT  NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKNO NVARCHAR(100) NULL, ");
            strSql.AppendLine(@"     FSTOCKNAME  NVARCHAR(100)  NULL, ");
            // Numerators default to 0 and denominators to 1. A row that omits both gets 0/1 = 0
            // instead of 0/0, but the columns stay nullable, so an explicit NULL is still
            // accepted.
            strSql.AppendLine(@"     FSTOREURNUM DECIMAL(23,10) NULL DEFAULT(0), ");//库存单位分子
            strSql.AppendLine(@"     FSTOREURNOM DECIMAL(23,10) NULL DEFAULT(1), ");//库存单位分母
            strSql.AppendLine(@"     FAUXURNUM DECIMAL(23,10) NULL DEFAULT(0), ");//辅助单位分子
            strSql.AppendLine(@"     FAUXURNOM DECIMAL(23,10) NULL DEFAULT(1), ");//辅助单位分母
            strSql.AppendLine(@"     FFORMID  VARCHAR(36)  NULL, ");
            strSql.AppendLine(@"     FBILLNAME  NVARCHAR(100)  NULL, ");
            // Unlike the list table, bill id is NOT NULL with default 0 here.
            strSql.AppendLine(@"     FBILLID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FBILLNO  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FBILLTYPE  VARCHAR(36)  NULL, ");
            strSql.AppendLine(@"     FBILLTYPENAME  NVARCHAR(100)  NULL, ");
            // The three unit ids (base, stock, secondary) line up with the three quantity columns
            // in each movement group below.
            strSql.AppendLine(@"     FBASEUNITID  INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKUNITID  INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECUNITID  INT NOT NULL DEFAULT(0),  ");
            strSql.AppendLine(@"     FBASEUNITNAME  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FSTOCKUNITNAME  NVARCHAR(100)  NULL, ");
            strSql.AppendLine(@"     FSECUNITNAME  NVARCHAR(100)  NULL, ");

            // From here on come 31 groups of four columns: FBASE<code>QTY, FSTOCK<code>QTY,
            // FSEC<code>QTY and F<code>AMOUNT, one quantity per unit plus an amount. All are NOT
            // NULL with default 0, so a row sets only its own group and the others read as 0, not
            // NULL.
            strSql.AppendLine(@"     FBASEZBRKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKZBRKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECZBRKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FZBRKAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASEMDSHQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKMDSHQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECMDSHQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FMDSHAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
   
            strSql.AppendLine(@"     FBASEQTRKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKQTRKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECQTRKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FQTRKAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASEPYRKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKPYRKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECPYRKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FPYRKAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            // This IN group has a matching OUT group further down with the same code. The two are
            // separate columns rather than one signed value.
            strSql.AppendLine(@"     FBASEZZCXINQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKZZCXINQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECZZCXINQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FZZCXINAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASEDBRKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKDBRKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECDBRKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FDBRKAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASEZBTHQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKZBTHQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECZBTHQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FZBTHAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASEMDTHQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKMDTHQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECMDTHQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FMDTHAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASEQTCKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKQTCKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECQTCKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FQTCKAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASEPKSHQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKPKSHQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECPKSHQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FPKSHAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            // The OUT counterpart of the IN group above, built with the same four-column pattern.
            strSql.AppendLine(@"     FBASEZZCXOUTQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKZZCXOUTQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECZZCXOUTQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FZZCXOUTAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASEDBCKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKDBCKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECDBCKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FDBCKAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASEBSCKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKBSCKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECBSCKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FBSCKAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASECLHYQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKCLHYQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECCLHYQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FCLHYAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASEJDSCLDQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKJDSCLDQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECJDSCLDQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FJDSCLDAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASEJDSCRKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKJDSCRKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECJDSCRKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FJDSCRKAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASEJDSCTLQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKJDSCTLQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECJDSCTLQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FJDSCTLAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASEZJDBQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKZJDBQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECZJDBQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FZJDBAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASESCBLQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKSCBLQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECSCBLQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSCBLAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            // Same four-column pattern. A new category added anywhere in this list needs all four
            // columns to keep the pattern intact.
            strSql.AppendLine(@"     FBASESCRKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKSCRKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECSCRKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSCRKAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASESCLLQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKSCLLQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECSCLLQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSCLLAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASESCTLQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKSCTLQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECSCTLQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSCTLAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASESLDQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKSLDQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECSLDQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSLDAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASEXSCKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKXSCKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECXSCKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FXSCKAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASEXSTKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKXSTKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECXSTKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FXSTKAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");


            // Same four-column pattern; the extra blank line before it has no effect on the
            // generated SQL.
            strSql.AppendLine(@"     FBASEPHTZQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKPHTZQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECPHTZQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FPHTZAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASESTJGQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKSTJGQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECSTJGQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTJGAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASEWWBLQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKWWBLQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECWWBLQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FWWBLAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASEWWLLQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKWWLLQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECWWLLQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FWWLLAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            strSql.AppendLine(@"     FBASEWWTLQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKWWTLQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECWWTLQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FWWTLAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            // Last of the 31 groups, with the same four columns and defaults as the others.
            strSql.AppendLine(@"     FBASEHJQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSTOCKHJQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(@"     FSECHJQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            // FHJAMOUNT is the final column, so it has no trailing comma. A column added after it
            // must add one here.
            strSql.AppendLine(@"     FHJAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0) ");
            strSql.AppendLine(@" ) ");
            // Same isolated, immediately committed transaction as the list table, so this table
            // also survives a rollback of any surrounding transaction.
            using (KDTransactionScope transactionScope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, strSql.ToString());
                transactionScope.Complete();
            }
        }
        #endregion
    }
}
