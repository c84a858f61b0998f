/*
 * Builds a stock receipt-and-return report for a stock organization by filling database temporary
 * tables with SQL and then reshaping their rows in place. The Create methods make the tables and
 * store their generated names in fields. The Get...Sql methods run nothing; they append statements
 * to a caller's list, so the caller sets their order. Rows flow from the registered bill fetchers
 * into the full table, then per stock org and owner into the report table, where opening rows are
 * added and quantities, amounts and prices are recomputed before filtered rows are deleted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.App;
using Kingdee.BOS.Core.Metadata;
using System.Text;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.SCM.Contracts;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.SqlBuilder;
using IxbeNo.DE.App.BusiAnalysis.Report.RptDetail;


namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// Shared base for the receipt/return report services. Its fields are the state every helper
    /// reads: the table names set by the Create methods, the filter values set by SetFilter, and
    /// the caches filled by GetOrgDate, GetUpdateAuxProp and GetStkOrgAcctPeriod. Any builder that
    /// names a table must run after the Create method for that table, because the name field is
    /// assigned only when the table is created.
    /// </summary>
    public class SendReceiveRptCommon : SysReportBaseService
    {
        /// <summary>
        /// 取数方法
        /// </summary>
        protected List<AbstractBADetailGetData> lstRptBill = new List<AbstractBADetailGetData>();
        /// <summary>
        /// 报表物理表名
        /// </summary>
        protected string tmpRptTbl = string.Empty;
        /// <summary>
        /// Name of the summary table made by CreateDataTableGb. DropTmpTbl releases it together
        /// with the other four table names.
        /// </summary>
        protected string tmpRptGbTbl = string.Empty;
        /// <summary>
        /// 列表物理表名
        /// </summary>
        protected string tmpListTbl = string.Empty;
        /// <summary>
        /// 期初价格物理表名
        /// </summary>
        protected string tmpQcpTbl = string.Empty;
        /// <summary>
        /// 主表物理表名
        /// </summary>
        protected string tmpFullTbl = string.Empty;
        /// <summary>
        /// 列表区取明细数据 
        /// </summary>
        protected DataTable pageDt;

        /// <summary>
        /// 业务条件
        /// </summary>
        protected string moreFilter = string.Empty;
        /// <summary>
        /// The StockOrgId filter text stored by SetFilter. Wherever it is spliced into SQL it goes
        /// through Convert.ToInt64, so at those points it must hold one numeric id.
        /// </summary>
        protected string stockOrgId = string.Empty;
        /// <summary>
        /// Filled from the same StockOrgId filter text as stockOrgId. GetOrgDate splits it on
        /// commas and converts each part to a long, and GetPageDt passes it to every bill fetcher's
        /// Initial.
        /// </summary>
        protected string stkOrgIdCollect = string.Empty;
        /// <summary>
        /// Start of the report range, set by SetFilter. GetOrgDate keeps only close dates strictly
        /// before it, and GetStkOrgAcctPeriod looks up the accounting period whose start and end
        /// dates enclose it.
        /// </summary>
        protected DateTime beginDate;

        protected bool canViewAmount = true;

        /// <summary>
        /// 其它业务界面带查询的参数过滤串
        /// </summary>
        protected string parentFilter = string.Empty;

        /// <summary>
        ///  无发生不显示
        /// </summary>
        protected bool isNoHappenNoShow = false;
        /// <summary>
        /// 无数量不显示
        /// </summary>
        protected bool isNoQtyNoShow = false;
        /// <summary>
        /// 无余额不显示
        /// </summary>
        protected bool isNoBalanceNoShow = false;

        /// <summary>
        /// 用于取物料+辅助属性的值用于显示
        /// </summary>
        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();

        /// <summary>
        /// 组织结账日期
        /// </summary>
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();

        /// <summary>
        /// 价格来源
        /// </summary>
        protected SendReceiveRptEnums.Enu_ShSrcPrice ShSrcPrice = SendReceiveRptEnums.Enu_ShSrcPrice.KdAvgPrice;
        /// <summary>
        /// Price source for return rows. It defaults to the average price, and SetFilter overwrites
        /// it from ThPriceSource. Together with ShSrcPrice it selects the branch
        /// GetUpdateIoPriceSql builds.
        /// </summary>
        protected SendReceiveRptEnums.Enu_ThSrcPrice ThSrcPrice = SendReceiveRptEnums.Enu_ThSrcPrice.KdAvgPrice;
        /// <summary>
        /// Cached accounting-period row from GetStkOrgAcctPeriod. It also carries the stock org id
        /// and begin date it was looked up for, so a repeat lookup with the same values can reuse
        /// it. It stays null before the first lookup and whenever no period matched.
        /// </summary>
        protected DynamicObject StkOrgAcctPeriod;

        /// <summary>
        /// 分页参数
        /// </summary>
        protected SendReceiveRptPager pagerParm;

        /// <summary>
        /// 设置控制精度控制字段
        /// </summary>
        protected void SetDecimalControl()
        {
            // Each entry ties a report value column to the column holding its decimal places.
            // Quantities are rounded by FQtyDecimal; prices and amounts by FAmountDecimal. Only
            // the six base in/out columns are listed here.
            List<DecimalControlField> lstControl = new List<DecimalControlField>();
            lstControl.Add(new DecimalControlField()
            {
                DecimalControlFieldName = "FQtyDecimal",
                ByDecimalControlFieldName = "FBASEINQTY"
            });

            lstControl.Add(new DecimalControlField()
            {
                DecimalControlFieldName = "FAmountDecimal",
                ByDecimalControlFieldName = "FBASEINPRICE"
            });

            lstControl.Add(new DecimalControlField()
            {
                DecimalControlFieldName = "FAmountDecimal",
                ByDecimalControlFieldName = "FINAMOUNT"
            });

            lstControl.Add(new DecimalControlField()
            {
                DecimalControlFieldName = "FQtyDecimal",
                ByDecimalControlFieldName = "FBASEOUTQTY"
            });

            lstControl.Add(new DecimalControlField()
            {
                DecimalControlFieldName = "FAmountDecimal",
                ByDecimalControlFieldName = "FBASEOUTPRICE"
            });

            lstControl.Add(new DecimalControlField()
            {
                DecimalControlFieldName = "FAmountDecimal",
                ByDecimalControlFieldName = "FOUTAMOUNT"
            });
            // The assignment replaces any list already set on ReportProperty; it does not add to
            // it.
            this.ReportProperty.DecimalControlFieldList = lstControl;
        }
        #region 建表
        /// <summary>
        /// 创建报表物理表
        /// </summary>
        protected void CreateDataTable()
        {
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            // The generated name is stored in tmpRptTbl before the CREATE runs, so later builders
            // and DropTmpTbl refer to this same table.
            tmpRptTbl = dbService.CreateTemporaryTableName(this.Context);

            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpRptTbl));
            // FGUID gets NEWID() by default, so an insert may leave it out. The insert builders in
            // this class still supply NEWID() themselves.
            sbSql.AppendLine("     FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()), ");
            // The queries in this class use FORDERBY as the row role: -200 marks opening detail
            // rows, -100 the per material/aux/lot opening summary, and 0 the bill rows. The delete
            // filters also name 100 and 200.
            sbSql.AppendLine("     FORDERBY  INT NOT NULL DEFAULT(0), ");

            sbSql.AppendLine("     FBASEUNITPRE INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSTOCKUNITPRE INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSECUNITPRE INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FPRICEPRE INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FAMOUNTPRE INT NOT NULL DEFAULT(0), ");

            sbSql.AppendLine("     FSTOCKIO CHAR(1) NULL, ");
            sbSql.AppendLine("     FIOPRICE DECIMAL(23,10)  NOT NULL DEFAULT(2), ");
            sbSql.AppendLine("     FIOAMOUNT DECIMAL(23,10)  NOT NULL DEFAULT(2), ");

            sbSql.AppendLine("     FSTOCKORGID  INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSTOCKORGNUMBER  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FSTOCKORGNAME  NVARCHAR(100)  NULL, ");

            sbSql.AppendLine("     FOWNERTYPEID  VARCHAR(36) NOT NULL DEFAULT('Undefine'), ");
            sbSql.AppendLine("     FOWNERTYPENAME  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FOWNERID  INT NOT  NULL DEFAULT(0), ");
            sbSql.AppendLine("     FOWNERNUMBER  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FOWNERNAME  NVARCHAR(100)  NULL, ");

            sbSql.AppendLine("     FMATERIALTYPEID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FMATERIALTYPENAME  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FMATERIALID  INT NOT  NULL DEFAULT(0), ");
            sbSql.AppendLine("     FMATERIALNO  NVARCHAR(100)  NULL,  ");
            sbSql.AppendLine("     FMATERIALNUMBER  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FMATERIALNAME  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FMATERIALMODEL  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FAUXPROPID  INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FAUXPROP  NVARCHAR(1000)  NULL,  ");

            sbSql.AppendLine("     FDATE  DATETIME  NULL, ");
            sbSql.AppendLine("     FCREATEDATE  DATETIME  NULL, ");
            // Missing lots default to a single space. The lot lookups use ISNULL(..., ' ') too, so
            // rows without a lot still match one another when FLOTNO is compared in the update and
            // delete joins.
            sbSql.AppendLine("     FLOTNO  NVARCHAR(100) NOT NULL DEFAULT(' '), ");

            sbSql.AppendLine("     FSTOCKID  INT NOT  NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSTOCKNUMBER NVARCHAR(100) NULL, ");
            sbSql.AppendLine("     FSTOCKNAME  NVARCHAR(100)  NULL, ");

            sbSql.AppendLine("     FSTOCKSTATUSID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSTOCKSTATUSNUMBER NVARCHAR(100) NULL, ");
            sbSql.AppendLine("     FSTOCKSTATUSNAME NVARCHAR(100) NULL, ");

            sbSql.AppendLine("     FSTOCKLOCID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSTOCKLOC NVARCHAR(100) NULL, ");

            // Numerator and denominator of the base-to-stock-unit conversion. They default to 0
            // and 1, and GetUpdateStkQtySql falls back to the base quantity when either one is 0.
            sbSql.AppendLine("     FSTOREURNUM DECIMAL(23,10) NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSTOREURNOM DECIMAL(23,10) NULL DEFAULT(1), ");

            sbSql.AppendLine("     FDEPTID  INT NOT  NULL DEFAULT(0), ");
            sbSql.AppendLine("     FDEPTNUMBER NVARCHAR(100) NULL, ");
            sbSql.AppendLine("     FDEPTNAME  NVARCHAR(100)  NULL, ");

            sbSql.AppendLine("     FDEPTSTATUSID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FDEPTSTATUSNUMBER NVARCHAR(100) NULL, ");
            sbSql.AppendLine("     FDEPTSTATUSNAME NVARCHAR(100) NULL, ");

            sbSql.AppendLine("     FFORMID  VARCHAR(36)  NULL, ");
            sbSql.AppendLine("     FBILLNAME  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FBILLID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FBILLNO  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FBILLTYPE  VARCHAR(36)  NULL, ");
            sbSql.AppendLine("     FBILLTYPENAME  NVARCHAR(100)  NULL, ");

            sbSql.AppendLine("     FBASEUNITID  INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSTOCKUNITID  INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSECUNITID  INT NOT NULL DEFAULT(0),  ");
            sbSql.AppendLine("     FBASEUNITNAME  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FSTOCKUNITNAME  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FSECUNITNAME  NVARCHAR(100)  NULL, ");

            sbSql.AppendLine("     FBASEQCQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FBASEQCPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSTOCKQCQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSTOCKQCPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSECQCQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSECQCPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FQCAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0),  ");

            sbSql.AppendLine("     FBASEINQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FBASEINPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSTOCKINQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSTOCKINPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSECINQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSECINPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FINAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            sbSql.AppendLine("     FBASEOUTQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FBASEOUTPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSTOCKOUTQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSTOCKOUTPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSECOUTQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSECOUTPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FOUTAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            // Default precisions are 3 for price and 2 for amount and quantity. These are the
            // columns SetDecimalControl points the value columns at.
            sbSql.AppendLine("     FPriceDecimal int  null default (3),--单价精度控制字段 ");
            sbSql.AppendLine("     FAmountDecimal int  null default (2),--金额精度控制字段 ");
            sbSql.AppendLine("     FQtyDecimal int  null default (2), --数量精度控制字段");

            // Closing columns. Among the statements built here, only the -100 summary rows receive
            // nonzero closing quantities, copied from their opening sums in GetQcInsertSql. The
            // closing prices and amount are set in GetUpdteQcAmount.
            sbSql.AppendLine("     FBASEJCQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FBASEJCPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSTOCKJCQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSTOCKJCPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSECJCQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSECJCPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FJCAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0) ");

            sbSql.AppendLine(" ) ");
            // The CREATE runs in a RequiresNew scope, so it commits on its own, apart from any
            // surrounding transaction, before the key is added in the next batch.
            using (KDTransactionScope transactionScope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, sbSql.ToString());
                transactionScope.Complete();
            }

            List<SqlObject> ExecSql = new List<SqlObject>();
            // The clustered primary key is named from the first ten characters of the generated
            // table name, which keeps constraint names distinct between tables with different name
            // prefixes.
            string IndexSql = string.Format("ALTER TABLE {0} ADD CONSTRAINT PK_{1}_FGUID PRIMARY KEY CLUSTERED (FGUID)", tmpRptTbl, tmpRptTbl.Substring(0, 10));
            ExecSql.Add(new SqlObject(IndexSql, new List<SqlParam>()));

            DBUtils.ExecuteBatch(this.Context, ExecSql);
        }
        /// <summary>
        /// 创建合计用的报表物理表
        /// </summary>
        protected void CreateDataTableGb()
        {
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            tmpRptGbTbl = dbService.CreateTemporaryTableName(this.Context);

            StringBuilder sbSql = new StringBuilder();
            // Summary-table layout: display text columns plus single in/out quantity, price and
            // amount columns, without the base, stock and second-unit split that the report table
            // has.
            sbSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpRptGbTbl));
            sbSql.AppendLine("FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()), ");
            sbSql.AppendLine("FORDERBY  INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("FMATERIALNUMBER VARCHAR(100)  NULL,");
            sbSql.AppendLine("FMATERIALNUMBER_H VARCHAR(100)  NULL,");
            sbSql.AppendLine("FMATERIALNAME VARCHAR(100)  NULL,");
            sbSql.AppendLine("FMATERIALMODEL VARCHAR(100)  NULL,");
            sbSql.AppendLine("FMATERIALTYPENAME VARCHAR(100)  NULL,");

            sbSql.AppendLine("FSTOCKNUMBER VARCHAR(100)  NULL,");
            sbSql.AppendLine("FSTOCKNAME VARCHAR(100)  NULL,");

            sbSql.AppendLine("FDEPTNUMBER VARCHAR(100)  NULL,");
            sbSql.AppendLine("FDEPTNAME VARCHAR(100)  NULL,");

            sbSql.AppendLine("FBASEUNITNAME VARCHAR(100)  NULL,");
            sbSql.AppendLine("FSTOCKUNITNAME VARCHAR(100)  NULL,");

            sbSql.AppendLine("FINQTY DECIMAL(23,10) NOT NULL DEFAULT(0),");
            sbSql.AppendLine("FINPRICE DECIMAL(23,10) NOT NULL DEFAULT(0),");
            sbSql.AppendLine("FINAMOUNT DECIMAL(23,10) NOT NULL DEFAULT(0),");

            sbSql.AppendLine("FOUTQTY DECIMAL(23,10) NOT NULL DEFAULT(0),");
            sbSql.AppendLine("FOUTPRICE DECIMAL(23,10) NOT NULL DEFAULT(0),");
            sbSql.AppendLine("FOUTAMOUNT DECIMAL(23,10) NOT NULL DEFAULT(0),");

            // Unlike the report table, the precision columns here default to 0.
            sbSql.AppendLine("FPriceDecimal int  null default (0),--单价精度控制字段 ");
            sbSql.AppendLine("FAmountDecimal int  null default (0),--金额精度控制字段 ");
            sbSql.AppendLine("FQtyDecimal int  null default (0), --数量精度控制字段");
            sbSql.AppendLine("FORDER  VARCHAR(100) not null default(''), --排序");
            sbSql.AppendLine("FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
            sbSql.AppendLine(" ) ");
            using (KDTransactionScope transactionScope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, sbSql.ToString());
                transactionScope.Complete();
            }

            List<SqlObject> ExecSql = new List<SqlObject>();
            string IndexSql = string.Format("ALTER TABLE {0} ADD CONSTRAINT PK_{1}_FGUID PRIMARY KEY CLUSTERED (FGUID)", tmpRptGbTbl, tmpRptGbTbl.Substring(0, 10));
            ExecSql.Add(new SqlObject(IndexSql, new List<SqlParam>()));

            DBUtils.ExecuteBatch(this.Context, ExecSql);
        }
        #endregion

        #region 取数
        /// <summary>
        /// 获取明细数据的
        /// </summary>
        /// <param name="lstSql"></param>
        protected void GetDetailDataSql(List<SqlObject> lstSql)
        {
            // Copies one stock org and owner combination from the full table into the report
            // table, joining in material, stock, unit, currency and bill-type details. The
            // combination comes from pagerParm, so pagerParm must be set before this runs.
            StringBuilder sbSql = new StringBuilder();

            sbSql.AppendLine(string.Format(" INSERT INTO {0} ( ", tmpRptTbl));
            // The INSERT lists seven fixed columns and then GetRptFieldSql. The SELECT below must
            // give its values in exactly that order, so adding a column means changing both places
            // together.
            sbSql.AppendLine(" FGUID,FSTOREURNUM,FSTOREURNOM,FSTOCKORGID,FOWNERTYPEID,FOWNERID,FMATERIALNO, ");
            sbSql.AppendLine(GetRptFieldSql());
            sbSql.AppendLine(" ) ");

            sbSql.AppendLine(" SELECT ");
            sbSql.AppendLine(" NEWID() AS FGUID,TMS.FSTOREURNUM AS FSTOREURNUM,TMS.FSTOREURNOM AS FSTOREURNOM, ");
            sbSql.AppendLine(" T1.FSTOCKORGID,T1.FOWNERTYPEID,T1.FOWNERID,TM.FNUMBER AS FMATERIALNO,T1.FORDERBY, ");
            // Unit precisions fall back to 0 when a unit is not found, while the currency price
            // and amount digits on the next lines fall back to 2.
            sbSql.AppendLine(" ISNULL(TUB.FPRECISION,0) AS FBASEUNITPRE, ");
            sbSql.AppendLine(" ISNULL(TUS.FPRECISION,0) AS FSTOCKUNITPRE, ");
            sbSql.AppendLine(" ISNULL(TUA.FPRECISION,0) AS FSECUNITPRE, ");
            sbSql.AppendLine(" ISNULL(TCU.FPRICEDIGITS,2) AS FPRICEPRE,ISNULL(TCU.FAMOUNTDIGITS,2) FAMOUNTPRE,T1.FSTOCKIO,T1.FIOPRICE,T1.FIOAMOUNT, ");
            sbSql.AppendLine(" T1.FMATERIALID,TM.FNUMBER AS FMATERIALNUMBER,TML.FNAME AS FMATERIALNAME,TML.FSPECIFICATION AS FMATERIALMODEL, ");
            // FAUXPROP is filled with a single space here. The readable aux text is built
            // separately by GetUpdateAuxProp into dctMtrlAuxVal.
            sbSql.AppendLine(" T1.FAUXPROPID,' ' AS FAUXPROP,T1.FDATE,T1.FCREATEDATE,T1.FLOTNO, ");
            sbSql.AppendLine(" ISNULL(TMTL.FNAME,'') AS FMATERIALTYPENAME,ISNULL(TMT.FCATEGORYID,0) AS FMATERIALTYPEID, ");

            sbSql.AppendLine(" T1.FSTOCKID,TBS.FNUMBER AS FSTOCKNUMBER,TBSL.FNAME AS FSTOCKNAME,T1.FSTOCKLOCID, ");
            sbSql.AppendLine(" T1.FSTOCKSTATUSID,TBSS.FNUMBER AS FSTOCKSTATUSNUMBER,TBSSL.FNAME AS FSTOCKSTATUSNAME, ");
            // The department id is copied, but its number, name and status are left empty.
            sbSql.AppendLine(" T1.FDEPTID,NULL AS FDEPTNUMBER,NULL AS FDEPTNAME,0 AS FDEPTSTATUSID,NULL AS FDEPTSTATUSNUMBER,NULL AS FDEPTSTATUSNAME, ");

            sbSql.AppendLine(" T1.FFORMID,T1.FBILLNAME,T1.FBILLID,T1.FBILLNO,T1.FBILLTYPE,TBTL.FNAME AS FBILLTYPENAME, ");

            sbSql.AppendLine(" TMB.FBASEUNITID AS FBASEUNITID,TULB.FNAME AS FBASEUNITNAME, ");
            sbSql.AppendLine(" TMS.FSTOREUNITID AS FSTOCKUNITID,TULS.FNAME AS FSTOCKUNITNAME, ");
            sbSql.AppendLine(" TMS.FAUXUNITID AS FSECUNITID,TULA.FNAME AS FSECUNITNAME, ");

            // Only the base and second-unit quantities and the base prices come from the full
            // table. The stock-unit quantities, the per-unit prices and the amounts start at 0 and
            // are filled in by the later update statements.
            sbSql.AppendLine(" T1.FBASEQCQTY,T1.FBASEQCPRICE,0 AS FSTOCKQCQTY,0 AS FSTOCKQCPRICE,T1.FSECQCQTY,0 AS FSECQCPRICE,0 AS FQCAMOUNT, ");
            sbSql.AppendLine(" T1.FBASEINQTY,T1.FBASEINPRICE,0 AS FSTOCKINQTY,0 AS FSTOCKINPRICE,T1.FSECINQTY,0 AS FSECINPRICE,0 AS FINAMOUNT, ");
            sbSql.AppendLine(" T1.FBASEOUTQTY,T1.FBASEOUTPRICE,0 AS FSTOCKOUTQTY,0 AS FSTOCKOUTPRICE,T1.FSECOUTQTY,0 AS FSECOUTPRICE,0 AS FOUTAMOUNT, ");
            // All closing columns start at 0 on these rows.
            sbSql.AppendLine(" 0 AS FBASEJCQTY,0 AS FBASEJCPRICE,0 AS FSTOCKJCQTY,0 AS FSTOCKJCPRICE,0 AS FSECJCQTY,0 AS FSECJCPRICE,0 AS FJCAMOUNT ");
            sbSql.AppendLine(string.Format(" FROM {0} T1 ", tmpFullTbl));
            // These INNER JOINs drop any full-table row whose material, stock, material base,
            // material stock data or material name in the user's locale is missing.
            sbSql.AppendLine(" INNER JOIN T_BD_MATERIAL TM ON T1.FMATERIALID=TM.FMATERIALID ");
            sbSql.AppendLine(" INNER JOIN T_BD_STOCK TBS ON T1.FSTOCKID=TBS.FSTOCKID ");
            sbSql.AppendLine(" INNER JOIN T_BD_MATERIALBASE TMB ON T1.FMATERIALID=TMB.FMATERIALID ");
            sbSql.AppendLine(string.Format(" INNER JOIN T_BD_MATERIAL_L TML ON T1.FMATERIALID=TML.FMATERIALID AND TML.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" INNER JOIN T_BD_MATERIALSTOCK TMS ON T1.FMATERIALID=TMS.FMATERIALID ");

            sbSql.AppendLine(" LEFT JOIN T_BD_MATERIALCATEGORY TMT ON TMB.FCATEGORYID=TMT.FCATEGORYID ");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIALCATEGORY_L TMTL ON TMT.FCATEGORYID=TMTL.FCATEGORYID AND TMTL.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BAS_BILLTYPE_L TBTL ON T1.FBILLTYPE=TBTL.FBILLTYPEID AND TBTL.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(string.Format(" LEFT JOIN V_ITEMCLASS_OWNER_L TOWNERL ON T1.FOWNERID=TOWNERL.FITEMID AND TOWNERL.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BD_STOCK_L TBSL ON T1.FSTOCKID=TBSL.FSTOCKID AND TBSL.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" LEFT JOIN T_BD_STOCKSTATUS TBSS ON T1.FSTOCKSTATUSID=TBSS.FSTOCKSTATUSID ");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BD_STOCKSTATUS_L TBSSL ON TBSS.FSTOCKSTATUSID=TBSSL.FSTOCKSTATUSID AND TBSSL.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));

            sbSql.AppendLine(" LEFT JOIN T_BD_UNIT TUB ON TMB.FBASEUNITID=TUB.FUNITID ");
            sbSql.AppendLine(" LEFT JOIN T_BD_UNIT TUS ON TMS.FSTOREUNITID=TUS.FUNITID ");
            sbSql.AppendLine(" LEFT JOIN T_BD_UNIT TUA ON TMS.FAUXUNITID=TUA.FUNITID ");
            // The base and stock unit names are inner-joined in the user's locale, so a row is
            // dropped when either name is missing. The second-unit name is a LEFT JOIN and may
            // come through as NULL.
            sbSql.AppendLine(string.Format(" INNER JOIN T_BD_UNIT_L TULB ON TMB.FBASEUNITID=TULB.FUNITID AND TULB.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(string.Format(" INNER JOIN T_BD_UNIT_L TULS ON TMS.FSTOREUNITID=TULS.FUNITID AND TULS.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BD_UNIT_L TULA ON TMS.FAUXUNITID=TULA.FUNITID AND TULA.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));

            sbSql.AppendLine(" LEFT JOIN T_BD_CURRENCY TCU ON T1.FCURRID=TCU.FCURRENCYID ");

            // Only rows with FORDERBY -200 or 0 are copied. The org and owner ids are inlined as
            // longs, and the owner type is bound as a parameter.
            sbSql.AppendLine(string.Format(" WHERE T1.FORDERBY IN (-200,0) AND T1.FSTOCKORGID={0} AND T1.FOWNERTYPEID=@FOWNERTYPEID AND T1.FOWNERID={1} ", Convert.ToInt64(pagerParm.StockOrgId), Convert.ToInt64(pagerParm.OwnerId)));

            List<SqlParam> lstParam = new List<SqlParam>();
            lstParam.Add(new SqlParam("@FOWNERTYPEID", KDDbType.String, pagerParm.OwnerType));
            lstSql.Add(new SqlObject(sbSql.ToString(), lstParam));
        }
        /// <summary>
        /// 获取字段SQL
        /// </summary>
        /// <returns></returns>
        protected string GetRptFieldSql()
        {
            // Report-table columns that follow the seven fixed ones in GetDetailDataSql's INSERT,
            // listed in the same order as that statement's SELECT.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(" FORDERBY,FBASEUNITPRE,FSTOCKUNITPRE,FSECUNITPRE,FPRICEPRE,FAMOUNTPRE,FSTOCKIO,FIOPRICE,FIOAMOUNT, ");
            sbSql.AppendLine(" FMATERIALID,FMATERIALNUMBER,FMATERIALNAME,FMATERIALMODEL,FAUXPROPID,FAUXPROP,FDATE,FCREATEDATE,FLOTNO, ");
            sbSql.AppendLine(" FMATERIALTYPENAME,FMATERIALTYPEID, ");
            sbSql.AppendLine(" FSTOCKID,FSTOCKNUMBER,FSTOCKNAME,FSTOCKLOCID, ");
            sbSql.AppendLine(" FSTOCKSTATUSID,FSTOCKSTATUSNUMBER,FSTOCKSTATUSNAME, ");
            sbSql.AppendLine(" FDEPTID,FDEPTNUMBER,FDEPTNAME,FDEPTSTATUSID,FDEPTSTATUSNUMBER,FDEPTSTATUSNAME, ");
            sbSql.AppendLine(" FFORMID,FBILLNAME,FBILLID,FBILLNO,FBILLTYPE,FBILLTYPENAME, ");
            sbSql.AppendLine(" FBASEUNITID,FBASEUNITNAME,FSTOCKUNITID,FSTOCKUNITNAME,FSECUNITID,FSECUNITNAME, ");
            sbSql.AppendLine(" FBASEQCQTY,FBASEQCPRICE,FSTOCKQCQTY,FSTOCKQCPRICE,FSECQCQTY,FSECQCPRICE,FQCAMOUNT, ");
            sbSql.AppendLine(" FBASEINQTY,FBASEINPRICE,FSTOCKINQTY,FSTOCKINPRICE,FSECINQTY,FSECINPRICE,FINAMOUNT, ");
            sbSql.AppendLine(" FBASEOUTQTY,FBASEOUTPRICE,FSTOCKOUTQTY,FSTOCKOUTPRICE,FSECOUTQTY,FSECOUTPRICE,FOUTAMOUNT, ");
            sbSql.AppendLine(" FBASEJCQTY,FBASEJCPRICE,FSTOCKJCQTY,FSTOCKJCPRICE,FSECJCQTY,FSECJCPRICE,FJCAMOUNT ");
            return sbSql.ToString();

        }
        /// <summary>
        /// 获取指定字段SQL，用于分页查询
        /// </summary>
        /// <returns></returns>
        protected string GetListPageFieldSql()
        {
            // Stock org and owner columns. GetPageDt selects them DISTINCT with FORDERBY, so each
            // result row names one org/owner combination.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(" FSTOCKORGID, ");
            sbSql.AppendLine(" FSTOCKORGNUMBER, ");
            sbSql.AppendLine(" FSTOCKORGNAME, ");
            sbSql.AppendLine(" FOWNERTYPEID, ");
            sbSql.AppendLine(" FOWNERTYPENAME, ");
            sbSql.AppendLine(" FOWNERID, ");
            sbSql.AppendLine(" FOWNERNUMBER, ");
            sbSql.AppendLine(" FOWNERNAME ");
            return sbSql.ToString();
        }
        /// <summary>
        /// 获取日志列表字段取数SQL
        /// </summary>
        /// <returns></returns>
        protected string GetListFieldSql()
        {
            // Key columns of a bill line in the list table: org, owner, material, lot, stock,
            // stock status and the bill identifiers.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(" FSTOCKORGID, ");
            sbSql.AppendLine(" FOWNERTYPEID, ");
            sbSql.AppendLine(" FOWNERID, ");
            sbSql.AppendLine(" FMATERIALID, ");

            sbSql.AppendLine(" FLOTNO, ");

            sbSql.AppendLine(" FSTOCKID, ");
            sbSql.AppendLine(" FSTOCKSTATUSID, ");
            sbSql.AppendLine(" FFORMID, ");
            sbSql.AppendLine(" FBILLNAME, ");
            sbSql.AppendLine(" FBILLID, ");
            sbSql.AppendLine(" FBILLNO, ");
            sbSql.AppendLine(" FBILLTYPE ");
            return sbSql.ToString();
        }
        #endregion

        /// <summary>
        /// Column list shared by both INSERTs in GetQcInsertSql. It has no FBASEQCPRICE, so rows
        /// inserted through it take that column's default of 0.
        /// </summary>
        protected string GetQcFieldSql()
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(" FGUID,FORDERBY,FBASEUNITPRE,FSTOCKUNITPRE,FSECUNITPRE,FPRICEPRE,FAMOUNTPRE, ");
            sbSql.AppendLine(" FMATERIALNUMBER,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALID,FAUXPROPID,FLOTNO, ");
            sbSql.AppendLine(" FBASEUNITNAME,FSTOCKUNITNAME, ");
            sbSql.AppendLine(" FBASEQCQTY,FSTOCKQCQTY,FSECQCQTY, ");
            sbSql.AppendLine(" FBASEJCQTY,FSTOCKJCQTY,FSECJCQTY ");
            return sbSql.ToString();

        }

        /// <summary>
        /// Adds two statements that must run in this order. The first adds one zero-quantity -200
        /// row for every material/aux/lot/unit-name group in the report table. The second sums all
        /// -200 rows into one -100 row per group. Because of the first statement, every group gets
        /// a -100 row, even one with no opening stock.
        /// </summary>
        protected void GetQcInsertSql(List<SqlObject> lstSql)
        {
            StringBuilder sbSql = new StringBuilder();

            sbSql.AppendLine(string.Format(" INSERT INTO {0}( ", tmpRptTbl));
            sbSql.AppendLine(GetQcFieldSql());
            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" SELECT ");
            // The first statement groups over rows of every FORDERBY, so bill-only groups also get
            // an opening row. Its quantities are 0, so it adds nothing to the sums that follow.
            sbSql.AppendLine(" NEWID() AS FGUID, -200 AS FORDERBY, ");
            sbSql.AppendLine(" MAX(FBASEUNITPRE) AS FBASEUNITPRE, ");
            sbSql.AppendLine(" MAX(FSTOCKUNITPRE) AS FSTOCKUNITPRE, ");
            sbSql.AppendLine(" MAX(FSECUNITPRE) AS FSECUNITPRE, ");
            sbSql.AppendLine(" MAX(FPRICEPRE) AS FPRICEPRE, ");
            sbSql.AppendLine(" MAX(FAMOUNTPRE) AS FAMOUNTPRE, ");
            // FMATERIALNUMBER is selected twice: once for the number column and once for
            // FMATERIALNO, since the column list names both.
            sbSql.AppendLine(" FMATERIALNUMBER,FMATERIALNUMBER,FMATERIALNAME,FMATERIALMODEL,FMATERIALID,FAUXPROPID,FLOTNO, ");
            sbSql.AppendLine(" FBASEUNITNAME,FSTOCKUNITNAME, ");
            sbSql.AppendLine(" 0 AS FBASEQCQTY,0 AS FSTOCKQCQTY,0 AS FSECQCQTY, ");
            sbSql.AppendLine(" 0 AS FBASEJCQTY,0 AS FSTOCKJCQTY,0 AS FSECJCQTY ");
            sbSql.AppendLine(string.Format(" FROM {0} ", tmpRptTbl));
            sbSql.AppendLine(" GROUP BY FMATERIALNUMBER,FMATERIALNAME,FMATERIALMODEL,FMATERIALID,FAUXPROPID,FLOTNO ");
            sbSql.AppendLine(" ,FBASEUNITNAME,FSTOCKUNITNAME ");

            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            sbSql.Clear();

            sbSql.AppendLine(string.Format(" INSERT INTO {0}( ", tmpRptTbl));
            sbSql.AppendLine(GetQcFieldSql());
            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" SELECT ");
            sbSql.AppendLine(" NEWID() AS FGUID,-100 AS FORDERBY, ");
            sbSql.AppendLine(" MAX(FBASEUNITPRE) AS FBASEUNITPRE, ");
            sbSql.AppendLine(" MAX(FSTOCKUNITPRE) AS FSTOCKUNITPRE, ");
            sbSql.AppendLine(" MAX(FSECUNITPRE) AS FSECUNITPRE, ");
            sbSql.AppendLine(" MAX(FPRICEPRE) AS FPRICEPRE, ");
            sbSql.AppendLine(" MAX(FAMOUNTPRE) AS FAMOUNTPRE, ");
            // This grouping leaves out FMATERIALID, so rows with the same number, name, model,
            // aux, lot and unit names merge, and MIN picks one material id for the summary row.
            sbSql.AppendLine(" FMATERIALNUMBER,FMATERIALNUMBER,FMATERIALNAME,FMATERIALMODEL,MIN(FMATERIALID) as FMATERIALID,FAUXPROPID,FLOTNO, ");
            sbSql.AppendLine(" FBASEUNITNAME,FSTOCKUNITNAME, ");
            sbSql.AppendLine(" SUM(FBASEQCQTY) AS FBASEQCQTY,SUM(FSTOCKQCQTY) AS FSTOCKQCQTY,SUM(FSECQCQTY) AS FSECQCQTY, ");
            // Closing quantities start equal to the opening sums. Example: opening rows of 3 and 4
            // plus the zero row from the first statement give a -100 row with FBASEQCQTY 7 and
            // FBASEJCQTY 7.
            sbSql.AppendLine(" SUM(FBASEQCQTY) AS FBASEJCQTY,SUM(FSTOCKQCQTY) AS FSTOCKJCQTY,SUM(FSECQCQTY) AS FSECJCQTY  ");
            sbSql.AppendLine(string.Format(" FROM {0} ", tmpRptTbl));
            sbSql.AppendLine(" WHERE FORDERBY=-200 ");
            sbSql.AppendLine(" GROUP BY FMATERIALNUMBER,FMATERIALNAME,FMATERIALMODEL,FAUXPROPID,FLOTNO ");
            sbSql.AppendLine(" ,FBASEUNITNAME,FSTOCKUNITNAME ");

            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

        }
        private void GetQcAvgPriceSql(List<SqlObject> lstSql)
        {
            // Fills or reuses StkOrgAcctPeriod first, because the WHERE clause below reads its
            // system, org, year and period.
            GetStkOrgAcctPeriod();
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(string.Format(" INSERT INTO {0} (FGUID,FIOPRICE,FMATERIALID,FAUXPROPID,FLOTNO) ", tmpQcpTbl));
            // Average price is the total amount over the total quantity for each master material,
            // aux property and lot, and 0 when the quantity sum is 0. Example: amounts 100 and 50
            // over quantities 10 and 5 give 150/15 = 10.
            sbSql.AppendLine(" SELECT NEWID() AS FGUID,CASE WHEN SUM(ISNULL(THIB.FQTY,0))=0 THEN 0 ELSE SUM(THIB.FAMOUNT)/SUM(THIB.FQTY) END AS FIOPRICE, ");
            sbSql.AppendLine(" TM.FMASTERID AS FMATERIALID, ISNULL(THS.FAUXPROPID,0) AS FAUXPROPID, ISNULL(TBLM.FNUMBER,' ') AS FLOTNO ");
            sbSql.AppendLine(" FROM T_HS_STOCKDIMENSION THS ");
            sbSql.AppendLine(" INNER JOIN T_HS_INIVBALANCE THIB ON THS.FENTRYID=THIB.FDIMEENTRYID AND THIB.FISBEGIN='0' ");
            sbSql.AppendLine(" INNER JOIN T_HS_OUTACCTG THO ON THIB.FID=THO.FID ");
            // Master ids are mapped to the material and lot records used by this stock org. Lots
            // that are missing become a single space, matching the report's FLOTNO default.
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIAL TM ON THS.FMASTERID=TM.FMASTERID AND TM.FUSEORGID={0} ", Convert.ToInt64(stockOrgId)));
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BD_LOTMASTER TBLM ON ISNULL(THS.FLOT,0)=TBLM.FMASTERID AND TBLM.FUSEORGID={0} ", Convert.ToInt64(stockOrgId)));
            // With no period found, no WHERE is added, and balances from all accounting periods
            // are averaged together.
            if (StkOrgAcctPeriod != null)
            {
                sbSql.AppendLine(string.Format(" WHERE THO.FACCTGSYSID={0} AND THO.FACCTGORGID={1} AND THO.FYEAR={2} AND THO.FPERIOD={3} ",
                    StkOrgAcctPeriod["FACCTSYSTEMID"].ToString(), StkOrgAcctPeriod["FMAINORGID"].ToString(), StkOrgAcctPeriod["FYEAR"].ToString(), StkOrgAcctPeriod["FPERIOD"].ToString()
                    ));
            }
            sbSql.AppendLine(" GROUP BY TM.FMASTERID,ISNULL(THS.FAUXPROPID,0),ISNULL(TBLM.FNUMBER,' ') ");

            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

        }
        private void GetStkOrgAcctPeriod()
        {
            // The cached row is reused only when its echoed stock org id and begin date, compared
            // as short date text, both equal the current values. Any other case queries again.
            if (StkOrgAcctPeriod != null)
            {
                if (StkOrgAcctPeriod["FSTOCKORGID"] != null && stockOrgId == StkOrgAcctPeriod["FSTOCKORGID"].ToString())
                {
                    if (StkOrgAcctPeriod["FBEGINDATE"] != null && beginDate.ToShortDateString() == StkOrgAcctPeriod["FBEGINDATE"].ToString())
                    {
                        return;
                    }
                }
            }
            StringBuilder sbSql = new StringBuilder();
            // The current org id and begin date are selected as constant columns so the returned
            // row carries the values it was found for. The cache check above compares against
            // them.
            sbSql.AppendLine(string.Format(" SELECT TBK.FACCTSYSTEMID,TBK.FMAINORGID,AP.FYEAR,AP.FPERIOD,{0} AS FSTOCKORGID,'{1}' AS FBEGINDATE ", Convert.ToInt64(this.stockOrgId), this.beginDate.ToShortDateString()));
            sbSql.AppendLine(" FROM T_BD_ACCOUNTCALENDAR AC ");
            sbSql.AppendLine(" INNER JOIN T_BD_ACCOUNTPERIOD AP ON AC.FID=AP.FID ");
            sbSql.AppendLine(" INNER JOIN ");
            sbSql.AppendLine(" ( ");
            sbSql.AppendLine("     SELECT BOOK.FBOOKID,BOOK.FPERIODID,TAS.FACCTSYSTEMID,TAS.FMAINORGID ");
            sbSql.AppendLine("     FROM T_BD_ACCOUNTBOOK BOOK ");
            sbSql.AppendLine("     INNER JOIN ");
            sbSql.AppendLine("     ( ");
            sbSql.AppendLine("         SELECT TOAE.FACCTSYSTEMID,TOAE.FMAINORGID,TOAE.FFORBIDORID ");
            sbSql.AppendLine("         FROM T_ORG_ACCTSYSENTRY TOAE ");
            sbSql.AppendLine("         INNER JOIN T_ORG_ACCOUNTSYSTEM TOA ON TOAE.FACCTSYSTEMID=TOA.FACCTSYSTEMID ");
            sbSql.AppendLine("         LEFT JOIN T_ORG_ACCTSYSDETAIL TOAD ON TOAE.FENTRYID=TOAD.FENTRYID ");
            // Picks the default accounting system in which this stock org is a sub-organization.
            // The outer join then keeps its unforbidden book of type 1 for the main org.
            sbSql.AppendLine(string.Format("         WHERE TOA.FISDEFAULT=1 AND TOAD.FSUBORGID={0} ", Convert.ToInt64(stockOrgId)));
            sbSql.AppendLine("     ) ");
            sbSql.AppendLine("     TAS ON BOOK.FACCTSYSTEMID=TAS.FACCTSYSTEMID AND BOOK.FACCOUNTORGID=TAS.FMAINORGID ");
            sbSql.AppendLine("     AND TAS.FFORBIDORID=0 AND BOOK.FFORBIDDERID=0 AND BOOK.FBOOKTYPE=1 ");
            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" TBK ON AC.FID=TBK.FPERIODID ");
            // Keeps the period whose start and end dates enclose beginDate.
            sbSql.AppendLine(string.Format(" AND AP.FPERIODSTARTDATE<={0} AND AP.FPERIODENDDATE>={0} ", GetKsqlDatetime(beginDate)));

            // FirstOrDefault leaves the field null when nothing matches, so the next call queries
            // again.
            StkOrgAcctPeriod = DBUtils.ExecuteDynamicObject(Context, sbSql.ToString()).FirstOrDefault();
        }
        /// <summary>
        /// 获取单据新收货价
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetNewInPriceSql(List<SqlObject> lstSql)
        {
            // Adds one price row per receipt entry with a nonzero price: the entry price times the
            // bill's exchange rate. Each row keeps its creation time as text in the VARCHAR FDATE
            // column along with material, aux and lot. FGUID is not set.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(string.Format(" INSERT INTO {0} (FIOPRICE,FDATE,FMATERIALID,FAUXPROPID,FLOTNO) ", tmpQcpTbl));
            sbSql.AppendLine(" SELECT ISNULL(TSEF.FPRICE,0)*ISNULL(TSF.FEXCHANGERATE,0) AS FIOPRICE,TO_CHAR(TS.FCREATEDATE,'YYYY-MM-DD HH24:MI:SS') AS FDATE, ");
            sbSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID,ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID,ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO ");
            sbSql.AppendLine(" FROM T_SCMS_ALLOTRECEIPTENTRY TSE ");
            sbSql.AppendLine(" INNER JOIN T_SCMS_ALLOTRECEIPTENTRY_F TSEF ON TSE.FID=TSEF.FID AND TSE.FENTRYID=TSEF.FENTRYID ");
            // Bills with document status Z are skipped, and only cancel status A is kept.
            sbSql.AppendLine(" INNER JOIN T_SCMS_ALLOTRECEIPT TS ON TSE.FID=TS.FID AND TS.FDOCUMENTSTATUS<>'Z' AND TS.FCANCELSTATUS='A' ");
            sbSql.AppendLine(" INNER JOIN T_SCMSALLOTRECEIPTFIN TSF ON TSE.FID=TSF.FID ");
            // This AND belongs to the ON clause of the join above, so zero-price entries are
            // dropped there.
            sbSql.AppendLine(" AND ISNULL(TSEF.FPRICE,0)<>0 ");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
        }
        /// <summary>
        /// 获取单据新退货价
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetNewOutPriceSql(List<SqlObject> lstSql)
        {
            // Same shape as GetNewInPriceSql, but reads the return bill tables and their FUPRICE
            // column.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(string.Format(" INSERT INTO {0} (FIOPRICE,FDATE,FMATERIALID,FAUXPROPID,FLOTNO) ", tmpQcpTbl));
            sbSql.AppendLine(" SELECT ISNULL(TSEF.FUPRICE,0)*ISNULL(TSF.FEXCHANGERATE,0) AS FIOPRICE,TO_CHAR(TS.FCREATEDATE,'YYYY-MM-DD HH24:MI:SS') AS FDATE, ");
            sbSql.AppendLine(" TSE.FMATERIALID AS FMATERIALID,ISNULL(TSE.FAUXPROPID,0) AS FAUXPROPID,ISNULL(TSE.FLOT_TEXT,' ') AS FLOTNO ");
            sbSql.AppendLine(" FROM T_SCMS_DRBETY TSE ");
            sbSql.AppendLine(" INNER JOIN T_SCMS_DRBETY_F TSEF ON TSE.FID=TSEF.FID AND TSE.FENTRYID=TSEF.FENTRYID ");
            sbSql.AppendLine(" INNER JOIN T_SCMS_DRB TS ON TSE.FID=TS.FID AND TS.FDOCUMENTSTATUS<>'Z' AND TS.FCANCELSTATUS='A' ");
            sbSql.AppendLine(" INNER JOIN T_SCMS_DRBFIN TSF ON TSE.FID=TSF.FID ");
            sbSql.AppendLine(" AND ISNULL(TSEF.FUPRICE,0)<>0 ");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
        }

        protected void GetUpdteQcAmount(List<SqlObject> lstSql)
        {
            // Only -100 rows get values here. Opening and closing amount are opening price times
            // opening quantity, and the stock and second-unit closing prices are that amount over
            // the matching closing quantity. Example: price 5 and quantity 10 give 50, and a stock
            // closing quantity of 2 gives 25. Rows with FORDERBY 0 are reset to 0.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(string.Format(" UPDATE {0} AS T0 SET( ", tmpRptTbl));
            sbSql.AppendLine(" FQCAMOUNT, ");
            sbSql.AppendLine(" FSTOCKJCPRICE, ");
            sbSql.AppendLine(" FSECJCPRICE, ");
            sbSql.AppendLine(" FJCAMOUNT ");
            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" = ");
            sbSql.AppendLine(" ( ");
            sbSql.AppendLine(" SELECT ");
            sbSql.AppendLine(" CASE WHEN T0.FORDERBY=-100 THEN T0.FBASEQCPRICE*T0.FBASEQCQTY ELSE 0 END, ");
            // The division is guarded by the nonzero check on the closing quantity, so a zero
            // quantity yields 0 and no division error.
            sbSql.AppendLine(" CASE WHEN T0.FORDERBY=-100 AND ISNULL(T0.FSTOCKJCQTY,0)<>0 THEN T0.FBASEQCPRICE*T0.FBASEQCQTY/T0.FSTOCKJCQTY ELSE 0 END, ");
            sbSql.AppendLine(" CASE WHEN T0.FORDERBY=-100 AND ISNULL(T0.FSECJCQTY,0)<>0 THEN T0.FBASEQCPRICE*T0.FBASEQCQTY/T0.FSECJCQTY ELSE 0 END, ");
            sbSql.AppendLine(" CASE WHEN T0.FORDERBY=-100 THEN T0.FBASEQCPRICE*T0.FBASEQCQTY ELSE 0 END ");
            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" WHERE T0.FORDERBY IN(-100,0) ");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

        }
        protected void GetUpdateIoPriceSql(List<SqlObject> lstSql)
        {
            StringBuilder sbSql = new StringBuilder();

            //出入库均价=期初金额/期初数量
            if (ThSrcPrice == SendReceiveRptEnums.Enu_ThSrcPrice.KdAvgPrice || ShSrcPrice == SendReceiveRptEnums.Enu_ShSrcPrice.KdAvgPrice)
            {
                // This branch is taken when either price source is the average price. Each source
                // is still applied to its own side, so one side can use the average while the
                // other uses bill amounts.
                sbSql.AppendLine(string.Format(" UPDATE {0} AS T0 SET( ", tmpRptTbl));
                sbSql.AppendLine(" FINAMOUNT, ");
                sbSql.AppendLine(" FBASEINPRICE, ");
                sbSql.AppendLine(" FOUTAMOUNT, ");
                sbSql.AppendLine(" FBASEOUTPRICE ");
                sbSql.AppendLine(" ) ");
                sbSql.AppendLine(" = ");
                sbSql.AppendLine(" ( ");
                // Average-price mode: receipt and return amounts each use qty times the opening
                // price of the matching -100 row when their own price source is the average, and
                // the bill's FIOAMOUNT otherwise; rows match by material, aux property and lot. This
                // needs the -100 rows to exist and carry FBASEQCPRICE before it runs. If no -100
                // row matches, the subquery returns no row and the four columns become NULL. If
                // more than one matches, the statement fails.
                sbSql.AppendLine(ShSrcPrice == SendReceiveRptEnums.Enu_ShSrcPrice.KdAvgPrice
                    ? " SELECT CASE WHEN T0.FBASEINQTY<>0 THEN T0.FBASEINQTY*T1.FBASEQCPRICE ELSE 0 END AS FINAMOUNT, "
                    : " SELECT CASE WHEN T0.FBASEINQTY<>0 THEN T0.FIOAMOUNT ELSE 0 END AS FINAMOUNT, ");
                sbSql.AppendLine(ShSrcPrice == SendReceiveRptEnums.Enu_ShSrcPrice.KdAvgPrice
                    ? " T1.FBASEQCPRICE AS FBASEINPRICE, "
                    : " CASE WHEN T0.FBASEINQTY=0 THEN 0 ELSE T0.FIOAMOUNT/T0.FBASEINQTY END AS FBASEINPRICE, ");
                // With the average source, the return amount is quantity times opening price.
                // Example: 4 returned at opening price 2.5 give FOUTAMOUNT 10 and FBASEOUTPRICE
                // 2.5.
                sbSql.AppendLine(ThSrcPrice == SendReceiveRptEnums.Enu_ThSrcPrice.KdAvgPrice
                    ? " CASE WHEN T0.FBASEOUTQTY<>0 THEN T0.FBASEOUTQTY*T1.FBASEQCPRICE ELSE 0 END AS FOUTAMOUNT, "
                    : " CASE WHEN T0.FBASEOUTQTY<>0 THEN T0.FIOAMOUNT ELSE 0 END AS FOUTAMOUNT, ");
                sbSql.AppendLine(ThSrcPrice == SendReceiveRptEnums.Enu_ThSrcPrice.KdAvgPrice
                    ? " T1.FBASEQCPRICE AS FBASEOUTPRICE "
                    : " CASE WHEN T0.FBASEOUTQTY=0 THEN 0 ELSE T0.FIOAMOUNT/T0.FBASEOUTQTY END AS FBASEOUTPRICE ");
                sbSql.AppendLine(" FROM ");
                sbSql.AppendLine(" ( ");
                sbSql.AppendLine(" SELECT FBASEQCPRICE,FMATERIALID,FAUXPROPID,FLOTNO ");
                sbSql.AppendLine(string.Format(" FROM {0} ", tmpRptTbl));
                sbSql.AppendLine(" WHERE FORDERBY=-100 ");
                sbSql.AppendLine(" ) T1 ");
                sbSql.AppendLine(" WHERE T0.FMATERIALID=T1.FMATERIALID AND T0.FAUXPROPID=T1.FAUXPROPID AND T0.FLOTNO=T1.FLOTNO ");
                sbSql.AppendLine(" ) ");
                sbSql.AppendLine(" WHERE T0.FORDERBY=0 ");
            }
            else if (ThSrcPrice == SendReceiveRptEnums.Enu_ThSrcPrice.KdNewOutPrice)
            {
                // No opening price is used here: amounts come from the row's FIOAMOUNT, and base
                // prices are that amount over the base quantity. Example: FIOAMOUNT 120 and
                // in-quantity 10 give FINAMOUNT 120 and FBASEINPRICE 12. A zero quantity gives 0
                // on that side.
                sbSql.AppendLine(string.Format(" UPDATE {0} AS T0 SET( ", tmpRptTbl));
                sbSql.AppendLine(" FINAMOUNT, ");
                sbSql.AppendLine(" FBASEINPRICE, ");
                sbSql.AppendLine(" FOUTAMOUNT, ");
                sbSql.AppendLine(" FBASEOUTPRICE ");
                sbSql.AppendLine(" ) ");
                sbSql.AppendLine(" = ");
                sbSql.AppendLine(" ( ");
                sbSql.AppendLine(" SELECT CASE WHEN T0.FBASEINQTY<>0 THEN T0.FIOAMOUNT ELSE 0 END AS FINAMOUNT, ");
                sbSql.AppendLine(" CASE WHEN T0.FBASEINQTY=0 THEN 0 ELSE T0.FIOAMOUNT/T0.FBASEINQTY END AS FBASEINPRICE, ");
                sbSql.AppendLine(" CASE WHEN T0.FBASEOUTQTY<>0 THEN T0.FIOAMOUNT ELSE 0 END AS FOUTAMOUNT, ");
                sbSql.AppendLine(" CASE WHEN T0.FBASEOUTQTY=0 THEN 0 ELSE T0.FIOAMOUNT/T0.FBASEOUTQTY END AS FBASEOUTPRICE ");
                sbSql.AppendLine(" ) ");
                sbSql.AppendLine(" WHERE T0.FORDERBY=0 ");
            }
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
        }
        protected void GetUpdateSql(List<SqlObject> lstSql)
        {
            // Derives stock-unit and second-unit prices as amount over quantity, using 0 when the
            // quantity is 0. It reads FQCAMOUNT, FINAMOUNT, FOUTAMOUNT and the stock quantities,
            // so it must run after GetUpdateStkQtySql, GetUpdteQcAmount and GetUpdateIoPriceSql.
            // Example: FQCAMOUNT 50 with FSTOCKQCQTY 2 gives FSTOCKQCPRICE 25.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(string.Format(" UPDATE {0} AS T0 SET( ", tmpRptTbl));
            sbSql.AppendLine(" FSTOCKQCPRICE, ");
            sbSql.AppendLine(" FSECQCPRICE, ");

            sbSql.AppendLine(" FSTOCKINPRICE, ");
            sbSql.AppendLine(" FSECINPRICE, ");
            sbSql.AppendLine(" FSTOCKOUTPRICE, ");
            sbSql.AppendLine(" FSECOUTPRICE ");

            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" = ");
            sbSql.AppendLine(" ( ");
            sbSql.AppendLine(" SELECT ");
            sbSql.AppendLine(" CASE WHEN ISNULL(T0.FSTOCKQCQTY,0)=0 THEN 0 ELSE T0.FQCAMOUNT/T0.FSTOCKQCQTY END, ");
            sbSql.AppendLine(" CASE WHEN ISNULL(T0.FSECQCQTY,0)=0 THEN 0 ELSE T0.FQCAMOUNT/T0.FSECQCQTY END, ");

            sbSql.AppendLine(" CASE WHEN ISNULL(T0.FSTOCKINQTY,0)=0 THEN 0 ELSE T0.FINAMOUNT/T0.FSTOCKINQTY END, ");
            sbSql.AppendLine(" CASE WHEN ISNULL(T0.FSECINQTY,0)=0 THEN 0 ELSE T0.FINAMOUNT/T0.FSECINQTY END, ");
            sbSql.AppendLine(" CASE WHEN ISNULL(T0.FSTOCKOUTQTY,0)=0 THEN 0 ELSE T0.FOUTAMOUNT/T0.FSTOCKOUTQTY END, ");
            sbSql.AppendLine(" CASE WHEN ISNULL(T0.FSECOUTQTY,0)=0 THEN 0 ELSE T0.FOUTAMOUNT/T0.FSECOUTQTY END ");
            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" WHERE T0.FORDERBY IN(-100,0) ");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

        }
        /// <summary>
        /// 获取计算合分组用字段
        /// </summary>
        /// <returns></returns>
        protected string GetComGroupbySql()
        {
            // Aggregate expressions for a GROUP BY over report-table rows: precisions take MAX so
            // the widest precision in a group wins, and every quantity, price and amount column is
            // summed, FIOPRICE included.
            StringBuilder sbSql = new StringBuilder();

            sbSql.AppendLine(" MAX(FBASEUNITPRE) AS FBASEUNITPRE, ");
            sbSql.AppendLine(" MAX(FSTOCKUNITPRE) AS FSTOCKUNITPRE, ");
            sbSql.AppendLine(" MAX(FSECUNITPRE) AS FSECUNITPRE, ");
            sbSql.AppendLine(" MAX(FPRICEPRE) AS FPRICEPRE, ");
            sbSql.AppendLine(" MAX(FAMOUNTPRE) AS FAMOUNTPRE, ");
            sbSql.AppendLine(" SUM(FIOPRICE) AS FIOPRICE, ");
            sbSql.AppendLine(" SUM(FIOAMOUNT) AS FIOAMOUNT, ");

            sbSql.AppendLine(" SUM(FBASEQCQTY) AS FBASEQCQTY, ");
            sbSql.AppendLine(" SUM(FSTOCKQCQTY) AS FSTOCKQCQTY, ");
            sbSql.AppendLine(" SUM(FSECQCQTY) AS FSECQCQTY, ");
            sbSql.AppendLine(" SUM(FQCAMOUNT) AS FQCAMOUNT, ");
            sbSql.AppendLine(" SUM(FBASEINQTY) AS FBASEINQTY, ");
            sbSql.AppendLine(" SUM(FSTOCKINQTY) AS FSTOCKINQTY, ");
            sbSql.AppendLine(" SUM(FSECINQTY) AS FSECINQTY, ");
            sbSql.AppendLine(" SUM(FINAMOUNT) AS FINAMOUNT, ");
            sbSql.AppendLine(" SUM(FBASEOUTQTY) AS FBASEOUTQTY, ");
            sbSql.AppendLine(" SUM(FSTOCKOUTQTY) AS FSTOCKOUTQTY, ");
            sbSql.AppendLine(" SUM(FSECOUTQTY) AS FSECOUTQTY, ");
            sbSql.AppendLine(" SUM(FOUTAMOUNT) AS FOUTAMOUNT ");
            return sbSql.ToString();
        }

        /// <summary>
        /// 删除不要的行
        /// </summary>
        /// <param name="lstSql"></param>
        protected void GetDeleteSql(List<SqlObject> lstSql)
        {
            // Adds up to three deletes, one per display option. Each is added only when its flag
            // is set, and the two balance deletes are built only for SQL Server and Oracle. For
            // any other database type they add nothing.
            StringBuilder sbSql = new StringBuilder();
            if (isNoHappenNoShow)
            {
                // With the no-activity option, opening detail and bill rows with zero in and zero
                // out quantity are removed.
                sbSql.AppendLine(string.Format(" DELETE FROM {0} WHERE FBASEINQTY=0 AND FBASEOUTQTY=0 AND FORDERBY IN (-200,0) ", tmpRptTbl));
                lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            }
            if (isNoBalanceNoShow)
            {
                // These statements start with the dialect marker and use each database's own
                // DELETE syntax, so the text is built per database type. Clear keeps any earlier
                // statement out of the new one.
                if (Context.DatabaseType == Kingdee.BOS.DatabaseType.MS_SQL_Server)
                {
                    sbSql.Clear();
                    sbSql.AppendLine("/*dialect*/");
                    // Removes the -100, 0, 100 and 200 rows of every material/lot/aux group whose
                    // FORDERBY 100 row has a zero closing amount.
                    sbSql.AppendLine(string.Format(" DELETE T0 FROM {0} T0 WHERE T0.FORDERBY IN (-100,0,100,200) ", tmpRptTbl));
                    sbSql.AppendLine(string.Format(" AND EXISTS(SELECT 1 FROM {0} T1 WHERE FJCAMOUNT=0 AND T1.FORDERBY=100 ", tmpRptTbl));
                    sbSql.AppendLine(" AND T0.FMATERIALID=T1.FMATERIALID AND T0.FLOTNO=T1.FLOTNO AND T0.FAUXPROPID=T1.FAUXPROPID) ");
                    lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
                }
                else if (Context.DatabaseType == Kingdee.BOS.DatabaseType.Oracle)
                {
                    sbSql.Clear();
                    sbSql.AppendLine("/*dialect*/");
                    sbSql.AppendLine(string.Format(" DELETE FROM {0} T0 WHERE T0.FORDERBY IN (-100,0,100,200) ", tmpRptTbl));
                    sbSql.AppendLine(string.Format(" AND EXISTS(SELECT 1 FROM {0} T1 WHERE FJCAMOUNT=0 AND T1.FORDERBY=100 ", tmpRptTbl));
                    sbSql.AppendLine(" AND T0.FMATERIALID=T1.FMATERIALID AND T0.FLOTNO=T1.FLOTNO AND T0.FAUXPROPID=T1.FAUXPROPID) ");
                    lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
                }
            }
            // Same pattern as the balance option, but the test is a zero base closing quantity on
            // the group's FORDERBY 100 row.
            if (isNoQtyNoShow)
            {
                if (Context.DatabaseType == Kingdee.BOS.DatabaseType.MS_SQL_Server)
                {
                    sbSql.Clear();
                    sbSql.AppendLine("/*dialect*/");
                    sbSql.AppendLine(string.Format(" DELETE T0 FROM {0} T0 WHERE T0.FORDERBY IN (-100,0,100,200) ", tmpRptTbl));
                    sbSql.AppendLine(string.Format(" AND EXISTS(SELECT 1 FROM {0} T1 WHERE FBASEJCQTY=0 AND T1.FORDERBY=100 ", tmpRptTbl));
                    sbSql.AppendLine(" AND T0.FMATERIALID=T1.FMATERIALID AND T0.FLOTNO=T1.FLOTNO AND T0.FAUXPROPID=T1.FAUXPROPID) ");
                    lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

                }
                else if (Context.DatabaseType == Kingdee.BOS.DatabaseType.Oracle)
                {
                    sbSql.Clear();
                    sbSql.AppendLine("/*dialect*/");
                    sbSql.AppendLine(string.Format(" DELETE FROM {0} T0 WHERE T0.FORDERBY IN (-100,0,100,200) ", tmpRptTbl));
                    sbSql.AppendLine(string.Format("AND EXISTS(SELECT 1 FROM {0} T1 WHERE FBASEJCQTY=0 AND T1.FORDERBY=100 ", tmpRptTbl));
                    sbSql.AppendLine(" AND T0.FMATERIALID=T1.FMATERIALID AND T0.FLOTNO=T1.FLOTNO AND T0.FAUXPROPID=T1.FAUXPROPID) ");
                    lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
                }
            }
        }
        /// <summary>
        /// 清空主表的数据
        /// </summary>
        protected void TrunCateFullData()
        {
            // Empties the full table but keeps it, so the fetchers can fill it again without
            // creating a new table.
            List<SqlObject> lstSql = new List<SqlObject>();
            string sSql = string.Format(" TRUNCATE TABLE {0} ", tmpFullTbl);
            lstSql.Add(new SqlObject(sSql.ToString(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(Context, lstSql);
        }
        /// <summary>
        /// 删除物理临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            // Hands all five temporary table names back to the platform service in one call.
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            dbService.DeleteTemporaryTableName(this.Context, new string[] { tmpListTbl, tmpQcpTbl, tmpRptTbl, tmpFullTbl, tmpRptGbTbl });
        }

        protected void RegisterRptBill()
        {
            // Clear comes first so repeated calls keep exactly the two fetchers instead of adding
            // duplicates. GetPageDt runs them in this order.
            lstRptBill.Clear();
            //调拨单、直接调拨单
            lstRptBill.Add(new DE_AllotReceiptGetData());
            lstRptBill.Add(new DE_DRBGetData());
        }
        /// <summary>
        /// 创建主表
        /// </summary>
        protected void CreateFullTbl()
        {
            StringBuilder sbSql = new StringBuilder();

            IDBService dbService = ServiceHelper.GetService<IDBService>();
            // The generated name is stored before the CREATE runs, so fetchers receive it through
            // Initial and the truncate and drop helpers use it.
            tmpFullTbl = dbService.CreateTemporaryTableName(this.Context);

            sbSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpFullTbl));
            sbSql.AppendLine("     FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()), ");
            sbSql.AppendLine("     FORDERBY  INT NOT NULL DEFAULT(0), ");

            sbSql.AppendLine("     FSTOCKORGID  INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FOWNERTYPEID  VARCHAR(36) NOT NULL DEFAULT('Undefine'), ");
            sbSql.AppendLine("     FOWNERID  INT NOT  NULL DEFAULT(0), ");

            sbSql.AppendLine("     FSTOCKIO CHAR(1) NULL, ");
            sbSql.AppendLine("     FIOPRICE DECIMAL(23,10)  NOT NULL DEFAULT(2), ");
            sbSql.AppendLine("     FIOAMOUNT DECIMAL(23,10)  NOT NULL DEFAULT(2), ");

            sbSql.AppendLine("     FMATERIALID  INT NOT  NULL DEFAULT(0), ");

            // FCURRID is kept here so GetDetailDataSql can join the currency table for price and
            // amount digits.
            sbSql.AppendLine("     FCURRID  INT NOT  NULL DEFAULT(0), ");
            sbSql.AppendLine("     FAUXPROPID  INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FDATE  DATETIME  NULL, ");
            sbSql.AppendLine("     FCREATEDATE  DATETIME  NULL, ");
            sbSql.AppendLine("     FLOTNO  NVARCHAR(100) NOT NULL DEFAULT(' '), ");

            sbSql.AppendLine("     FSTOCKID  INT NOT  NULL DEFAULT(0), ");
            sbSql.AppendLine("     FDEPTID  INT NOT  NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSTOCKSTATUSID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSTOCKLOCID INT NOT NULL DEFAULT(0), ");

            sbSql.AppendLine("     FFORMID  VARCHAR(36)  NULL, ");
            sbSql.AppendLine("     FBILLNAME  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FBILLID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FBILLNO  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FBILLTYPE  VARCHAR(36)  NULL, ");

            sbSql.AppendLine("     FBASEQCQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FBASEQCPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSECQCQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");

            sbSql.AppendLine("     FBASEINQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FBASEINPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSECINQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FINAMOUNT DECIMAL(23,10)  NOT NULL DEFAULT(2), ");

            sbSql.AppendLine("     FPriceDecimal int  null default (3),--单价精度控制字段 ");
            sbSql.AppendLine("     FAmountDecimal int  null default (2),--金额精度控制字段 ");
            sbSql.AppendLine("     FQtyDecimal int  null default (2), --数量精度控制字段");

            sbSql.AppendLine("     FBASEOUTQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FBASEOUTPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSECOUTQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FOUTAMOUNT DECIMAL(23,10)  NOT NULL DEFAULT(2) ");

            sbSql.AppendLine(" ) ");
            using (KDTransactionScope transactionScope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, sbSql.ToString());
                transactionScope.Complete();
            }
            string indexSurfix = tmpFullTbl.Substring(0, 10);
            List<SqlObject> lstExecSQL = new List<SqlObject>();

            string IndexSql = string.Format("ALTER TABLE {0} ADD CONSTRAINT PK_{1}_FGUID PRIMARY KEY CLUSTERED (FGUID)", tmpFullTbl, indexSurfix);
            lstExecSQL.Add(new SqlObject(IndexSql, new List<SqlParam>()));

            // The stock org, owner type and owner indexes match the three columns GetDetailDataSql
            // filters on.
            IndexSql = string.Format("CREATE INDEX IDX_{0}_FSTOCKORGID ON {1}(FSTOCKORGID)", indexSurfix, tmpFullTbl);
            lstExecSQL.Add(new SqlObject(IndexSql, new List<SqlParam>()));

            IndexSql = string.Format("CREATE INDEX IDX_{0}_FOWNERTYPEID ON {1}(FOWNERTYPEID)", indexSurfix, tmpFullTbl);
            lstExecSQL.Add(new SqlObject(IndexSql, new List<SqlParam>()));

            IndexSql = string.Format("CREATE INDEX IDX_{0}_FOWNERID ON {1}(FOWNERID)", indexSurfix, tmpFullTbl);
            lstExecSQL.Add(new SqlObject(IndexSql, new List<SqlParam>()));

            DBUtils.ExecuteBatch(this.Context, lstExecSQL);
        }

        #region 建表
        /// <summary>
        /// 收发存日报列表区取数据临时表
        /// </summary>
        protected void CreateListTbl()
        {
            StringBuilder sbSql = new StringBuilder();

            IDBService dbService = ServiceHelper.GetService<IDBService>();
            tmpListTbl = dbService.CreateTemporaryTableName(this.Context);

            // Unlike the other tables, this one gets no primary key and its columns are mostly
            // nullable. GetPageDt reads DISTINCT org/owner rows from it and then truncates it.
            sbSql.AppendLine(string.Format("CREATE TABLE {0} ( ", tmpListTbl));
            sbSql.AppendLine("     FGUID VARCHAR(36) NULL, ");
            sbSql.AppendLine("     FSTOCKORGID  INT  NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSTOCKORGNUMBER  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FSTOCKORGNAME  NVARCHAR(100)  NULL, ");

            sbSql.AppendLine("     FOWNERTYPEID  VARCHAR(36)  NULL, ");
            sbSql.AppendLine("     FOWNERTYPENAME  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FOWNERID  INT  NULL DEFAULT(0), ");
            sbSql.AppendLine("     FOWNERNUMBER  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FOWNERNAME  NVARCHAR(100)  NULL, ");

            sbSql.AppendLine("     FMATERIALTYPEID INT  NULL DEFAULT(0), ");
            sbSql.AppendLine("     FMATERIALTYPENAME  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FMATERIALID  INT  NULL DEFAULT(0), ");
            sbSql.AppendLine("     FMATERIALNUMBER  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FMATERIALNAME  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FMATERIALMODEL  NVARCHAR(100)  NULL, ");

            sbSql.AppendLine("     FLOTNO  NVARCHAR(100) NOT NULL DEFAULT(' '), ");

            sbSql.AppendLine("     FSTOCKID  INT  NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSTOCKNUMBER NVARCHAR(100) NULL, ");
            sbSql.AppendLine("     FSTOCKNAME  NVARCHAR(100)  NULL, ");

            sbSql.AppendLine("     FSTOCKSTATUSID INT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSTOCKSTATUSNUMBER NVARCHAR(100) NULL, ");
            sbSql.AppendLine("     FSTOCKSTATUSNAME NVARCHAR(100) NULL, ");

            sbSql.AppendLine("     FFORMID  VARCHAR(36)  NULL, ");
            sbSql.AppendLine("     FBILLNAME  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FBILLID INT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FBILLNO  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FBILLTYPE  VARCHAR(36)  NULL, ");
            sbSql.AppendLine("     FBILLTYPENAME  NVARCHAR(100)  NULL, ");

            sbSql.AppendLine("     FORDERBY  INT  NULL DEFAULT(0) ");
            sbSql.AppendLine(" ) ");
            using (KDTransactionScope transactionScope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, sbSql.ToString());
                transactionScope.Complete();
            }

        }

        /// <summary>
        /// 创建期初价格物理表
        /// </summary>
        protected void CreateQcpTbl()
        {
            StringBuilder sbSql = new StringBuilder();

            IDBService dbService = ServiceHelper.GetService<IDBService>();
            tmpQcpTbl = dbService.CreateTemporaryTableName(this.Context);

            sbSql.AppendLine(string.Format("CREATE TABLE {0} ( ", tmpQcpTbl));
            sbSql.AppendLine("     FGUID VARCHAR(36) NULL, ");
            sbSql.AppendLine("     FIOPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            // FDATE is text here because the price statements insert creation times already
            // converted to strings.
            sbSql.AppendLine("     FDATE VARCHAR(36) NULL, ");
            sbSql.AppendLine("     FMATERIALID INT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FAUXPROPID INT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FLOTNO NVARCHAR(255) NULL DEFAULT(' ') ");
            sbSql.AppendLine(" ) ");
            using (KDTransactionScope transactionScope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, sbSql.ToString());
                transactionScope.Complete();
            }
        }


        #endregion

        #region 报表头
        protected ReportTitles BuildRptTitle(IRptParams filter)
        {
            // Titles are filled only when the custom filter has a stock org. Otherwise an empty
            // title set is returned.
            ReportTitles reportTitle = new ReportTitles();

            DynamicObject customFilter = filter.FilterParameter.CustomFilter;

            if (GetDataByKey(customFilter, "StockOrgId").Length > 0)
            {
                reportTitle.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customFilter, "BeginDate")).ToShortDateString());
                reportTitle.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customFilter, "EndDate")).ToShortDateString());
                reportTitle.AddTitle("FMaterialScope", GetTitleScrope((DynamicObject)customFilter["BeginMaterialId"], (DynamicObject)customFilter["EndMaterialId"]));
                reportTitle.AddTitle("FStockScope", GetTitleScrope((DynamicObject)customFilter["BeginStockId"], (DynamicObject)customFilter["EndStockId"]));
                // The stored enum integers are turned into localized price-source labels. An
                // unknown value gives an empty label.
                reportTitle.AddTitle("FShPriceSource", GetShPriceSource(Convert.ToInt32(customFilter["ShPriceSource"])));
                reportTitle.AddTitle("FThPriceSource", GetThPriceSource(Convert.ToInt32(customFilter["ThPriceSource"])));
            }

            return reportTitle;
        }

        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns the value's text, or string.Empty when the object, the value or its text is
            // null, empty or whitespace. Callers then only need a length check.
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取库存范围，物料范围
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string sRe = string.Empty;

            // Formats "number(name)" and joins the two ends with "--". Example: only a start of
            // A01 named Pen gives "A01(Pen)--", only an end gives "--A01(Pen)", and neither gives
            // the localized word for all.
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                sRe = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                sRe += "--";
                sRe += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                sRe = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                sRe += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                sRe = "--";
                sRe += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                sRe = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.ST);
            }

            return sRe;
        }
        /// <summary>
        /// 获取收到货调拨入库单-价格来源
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected string GetShPriceSource(int value)
        {
            string sRe = string.Empty;

            // Values outside the two cases leave the result as string.Empty.
            switch ((SendReceiveRptEnums.Enu_ShSrcPrice)value)
            {
                case SendReceiveRptEnums.Enu_ShSrcPrice.KdNewInPrice:
                    sRe = ResManager.LoadKDString("最新收货价", "016003000000332", SubSystemType.ST);
                    break;
                case SendReceiveRptEnums.Enu_ShSrcPrice.KdAvgPrice:
                    sRe = ResManager.LoadKDString("平均收货价", "016003000000333", SubSystemType.ST);
                    break;
            }

            return sRe;
        }

        /// <summary>
        /// 获取调拨退货单-价格来源
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected string GetThPriceSource(int value)
        {
            // Same mapping as GetShPriceSource, for the return price source.
            string sRe = string.Empty;
            switch ((SendReceiveRptEnums.Enu_ThSrcPrice)value)
            {
                case SendReceiveRptEnums.Enu_ThSrcPrice.KdNewOutPrice:
                    sRe = ResManager.LoadKDString("最新退货价", "016003000000334", SubSystemType.ST);
                    break;
                case SendReceiveRptEnums.Enu_ThSrcPrice.KdAvgPrice:
                    sRe = ResManager.LoadKDString("平均退货价", "016003000000335", SubSystemType.ST);
                    break;
            }
            return sRe;
        }

        /// <summary>
        /// 拼接筛选字符串
        /// </summary>
        /// <param name="filter1"></param>
        /// <param name="filter2"></param>
        /// <returns></returns>
        protected String JoinFilterString(String filter1, String filter2)
        {
            // An empty side returns the other unchanged. Otherwise the second is wrapped in
            // parentheses, so its own OR terms stay grouped. Example: "A" and "B OR C" give "A \n
            // AND (B OR C)".
            if (StringUtils.IsEmpty(filter1))
            {
                return filter2;
            }
            if (StringUtils.IsEmpty(filter2))
            {
                return filter1;
            }
            return String.Format("{0} \n AND ({1})", filter1, filter2);
        }
        #endregion
        #region 公式
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            // Writes a timestamp escape literal in the form {ts 'yyyy-MM-dd HH:mm:ss'}, ready to
            // splice into SQL text. Fractions of a second are dropped.
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }
        /// <summary>
        /// 取财务结账到那天
        /// </summary>
        protected void GetOrgDate()
        {
            // Fills dctOrgDate with one date per stock org: the latest stock close date before
            // beginDate, or the stock start date if the org has none. Entries already in the
            // dictionary are kept, because it is never cleared here. Example: for "1,2", if only
            // org 1 closed earlier, org 1 gets its close date and org 2 its start date.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(" SELECT FORGID,MAX(FCLOSEDATE) AS FCLOSEDATE ");
            sbSql.AppendLine(" FROM T_STK_CLOSEPROFILE ");
            // Each id is converted to a long and back to text, so only integers reach the IN list,
            // and a non-numeric entry throws before any query runs.
            sbSql.AppendLine(string.Format(" WHERE FORGID IN ({0}) AND FCLOSEDATE<{1} ", string.Join(",", stkOrgIdCollect.Split(',').Select(p => Convert.ToInt64(p))), GetKsqlDatetime(beginDate)));
            sbSql.AppendLine(" GROUP BY FORGID ");
            DynamicObjectCollection padoc = DBUtils.ExecuteDynamicObject(Context, sbSql.ToString());
            if (padoc != null && padoc.Count() > 0)
            {
                foreach (DynamicObject p in padoc)
                {
                    //加取业务初始化日期
                    if (p["FCLOSEDATE"] == null || string.IsNullOrWhiteSpace(p["FCLOSEDATE"].ToString()))
                    {
                        // A null close date is replaced by the stock start date before
                        // Convert.ToDateTime runs, so the conversion always gets a value.
                        p["FCLOSEDATE"] = GetStkBeginDate(Convert.ToInt64(p["FORGID"]));
                    }
                    if (!dctOrgDate.ContainsKey(Convert.ToInt64(p["FORGID"])))
                    {
                        dctOrgDate.Add(Convert.ToInt64(p["FORGID"]), Convert.ToDateTime(p["FCLOSEDATE"]));
                    }
                }
            }

            // Second pass: orgs that had no close row at all get their stock start date.
            List<string> lstOrgIds = stkOrgIdCollect.Split(',').ToList();
            foreach (string orgId in lstOrgIds)
            {
                if (!dctOrgDate.ContainsKey(Convert.ToInt64(orgId)))
                {
                    dctOrgDate.Add(Convert.ToInt64(orgId), GetStkBeginDate(Convert.ToInt64(orgId)));
                }
            }
        }
        /// <summary>
        /// 获取库存启用日期
        /// </summary>
        /// <param name="stockOrgId"></param>
        /// <returns></returns>
        protected DateTime GetStkBeginDate(long stockOrgId)
        {
            // Reads the StockStartDate stock parameter for the org through the common service.
            // When no value is set, it returns KDTimeZone.MinSystemDateTime.
            DateTime retDate = KDTimeZone.MinSystemDateTime;
            ICommonService commonServ = IxbeNo.SCM.Contracts.ServiceFactory.GetCommonService(this.Context);
            var value = commonServ.GetSystemProfile(this.Context, stockOrgId, "STK_StockParameter", "StockStartDate", null);
            if (value != null)
            {
                retDate = Convert.ToDateTime(value);
            }
            return retDate;
        }
        #endregion
        protected virtual void SetFilter(IRptParams filter)
        {
            // When the report is opened from another report and this is not a refresh, the
            // parent's custom filter is used instead of this one, so both reports read the same
            // org, date and price sources.
            DynamicObject filter_sf = filter.FilterParameter.CustomFilter;
            if (!filter.IsRefresh && filter.CustomParams.Count() > 1 && filter.CustomParams.ContainsKey("ParentReportFilter"))
            {
                filter_sf = ((FilterParameter)filter.CustomParams["ParentReportFilter"]).CustomFilter;
            }
            // The same StockOrgId text feeds both fields: one used as a single id, the other split
            // on commas.
            stkOrgIdCollect = filter_sf["StockOrgId"].ToString();
            stockOrgId = filter_sf["StockOrgId"].ToString();
            beginDate = Convert.ToDateTime(filter_sf["BeginDate"]);

            // Integers from the filter are cast straight to the enums. Values outside them are not
            // rejected here.
            ShSrcPrice = (SendReceiveRptEnums.Enu_ShSrcPrice)System.Convert.ToInt32(filter_sf["ShPriceSource"]);
            ThSrcPrice = (SendReceiveRptEnums.Enu_ThSrcPrice)System.Convert.ToInt32(filter_sf["ThPriceSource"]);
        }

        /// <summary>
        /// 获取组合属性
        /// </summary>
        protected void GetUpdateAuxProp()
        {
            //找到明细的物料，辅助属性ID
            //根据辅助属性ID找到动态属性FF01-FFXX字段值
            //根据动态属性值找到字段的显示值，自动属性的名字，
            //根据物料ID+辅助属性ID存到字典型对象
            StringBuilder sbSql = new StringBuilder();

            //1.取有辅助属性的物料，并记录辅助属性ID
            sbSql.AppendLine(string.Format(" SELECT DISTINCT FMATERIALID,FAUXPROPID FROM {0} WHERE FORDERBY=0 AND FAUXPROPID>0 ", tmpRptTbl));
            // Only bill rows with an aux property id above 0 are looked up. With none, the method
            // returns and leaves dctMtrlAuxVal unchanged.
            DynamicObjectCollection doc = DBUtils.ExecuteDynamicObject(Context, sbSql.ToString());
            if (doc == null || doc.Count() == 0)
            {
                return;
            }
            //2.取辅助属性对象
            List<long> lstAuxPropId = new List<long>();
            // The aux ids are inlined as longs into the flex-table IN list. An id shared by
            // several materials appears more than once, which IN tolerates.
            lstAuxPropId = doc.Select(p => Convert.ToInt64(p["FAUXPROPID"])).ToList();

            sbSql.Clear();
            sbSql.AppendLine(string.Format(" SELECT * FROM T_BD_FLEXSITEMDETAILV WHERE FID IN({0}) ", string.Join(",", lstAuxPropId)));
            DynamicObjectCollection docFlex = DBUtils.ExecuteDynamicObject(Context, sbSql.ToString());
            if (docFlex == null || docFlex.Count() == 0)
            {
                return;
            }
            //3.辅助属性的动态属性字段，去它的值
            List<string> lstFlexValueId = new List<string>();
            // Gathers the distinct non-blank values of every flex property whose upper-cased name
            // contains FF. These values are the ids the next query resolves to display names.
            foreach (DynamicObject dy in docFlex)
            {
                foreach (DynamicProperty dp in dy.DynamicObjectType.Properties)
                {
                    if (dp.Name.ToUpperInvariant().IndexOf("FF") >= 0 && dy[dp.Name] != null && !string.IsNullOrWhiteSpace(dy[dp.Name].ToString()))
                    {
                        if (!lstFlexValueId.Contains(dy[dp.Name].ToString()))
                        {
                            lstFlexValueId.Add(dy[dp.Name].ToString());
                        }
                    }
                }
            }

            //4.根据动态属性值，取值，以及它的名称
            sbSql.Clear();
            sbSql.AppendLine(" SELECT DISTINCT MAV.FMATERIALID,MAVL.FNAME,MAV.FID ");
            sbSql.AppendLine(" FROM V_BD_MATERIALAUXPTYVALUE MAV ");
            sbSql.AppendLine(" INNER JOIN V_BD_MATERIALAUXPTYVALUE_L MAVL ON MAV.FENTRYID=MAVL.FENTRYID ");
            // The value ids are quoted as strings in the IN list because they are compared with
            // the FID column as text.
            sbSql.AppendLine(string.Format(" AND MAV.FID IN('{0}') ", string.Join("','", lstFlexValueId)));
            sbSql.AppendLine(string.Format(" AND MAVL.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            DynamicObjectCollection docAux = DBUtils.ExecuteDynamicObject(Context, sbSql.ToString());

            if (docAux == null || docAux.Count() == 0)
            {
                return;
            }

            long lMaterialId = 0;
            long lAuxPropId = 0;

            foreach (DynamicObject dy in doc)
            {
                lMaterialId = Convert.ToInt64(dy["FMATERIALID"]);
                //根据物料ID，辅助属性ID查找
                lAuxPropId = Convert.ToInt64(dy["FAUXPROPID"]);
                // Every aux property id taken from the report is assumed to have a row in the flex
                // table. If one is missing, flexRow is null and the loop below throws.
                var flexRow = docFlex.Where(p => Convert.ToInt64(p["FID"]) == lAuxPropId).FirstOrDefault();

                // The same FF-property scan is repeated for this one flex row, so only this aux
                // property's own values are matched below.
                List<string> lstTmpFlex = new List<string>();
                foreach (DynamicProperty dp in flexRow.DynamicObjectType.Properties)
                {
                    if (dp.Name.ToUpperInvariant().IndexOf("FF") >= 0 && flexRow[dp.Name] != null && !string.IsNullOrWhiteSpace(flexRow[dp.Name].ToString()))
                    {
                        if (!lstTmpFlex.Contains(flexRow[dp.Name].ToString()))
                        {
                            lstTmpFlex.Add(flexRow[dp.Name].ToString());
                        }
                    }
                }

                // Keeps the names whose material matches and whose value id belongs to this aux
                // property, and joins them with semicolons.
                var doCheck = docAux.Where(p => Convert.ToInt64(p["FMATERIALID"]) == lMaterialId && lstTmpFlex.Contains(p["FID"].ToString())).Select(p => p["FNAME"].ToString());
                // The key is the material id text followed directly by the aux id text; for
                // example, material 12 with aux 3 gives "123". The first value stored for a key is
                // kept.
                if (!dctMtrlAuxVal.ContainsKey(lMaterialId.ToString() + lAuxPropId.ToString()))
                {
                    dctMtrlAuxVal.Add(lMaterialId.ToString() + lAuxPropId.ToString(), string.Join(";", doCheck.ToList()));
                }
            }
        }
        /// <summary>
        /// 删除多条件过滤。
        /// </summary>
        /// <returns></returns>
        protected void GetMoreDeleteSql(List<SqlObject> lstSql)
        {
            StringBuilder sbSql = new StringBuilder();

            // With no extra condition, nothing is added to the list.
            if (moreFilter.Length > 0)
            {
                // moreFilter is spliced in as a raw SQL condition on report-table columns. Opening
                // detail and bill rows that fail it are deleted.
                sbSql.AppendLine(string.Format(" DELETE FROM {0} WHERE (FORDERBY IN(-200,0)) AND NOT({1}) ", tmpRptTbl, moreFilter));
            }
            if (sbSql.Length > 0)
            {
                lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            }
        }

        /// <summary>
        /// 用换算 率重新计算数量
        /// </summary>
        /// <param name="lstSql"></param>
        protected void GetUpdateStkQtySql(List<SqlObject> lstSql)
        {
            // Converts base quantities to stock-unit quantities with the row's conversion ratio.
            // Example: numerator 1 and denominator 12 turn 24 into 2. If either part is 0, the
            // base quantity is copied. Only -200 and 0 rows are updated, so this must run before
            // GetQcInsertSql's -100 sums to carry stock quantities.
            StringBuilder sbSql = new StringBuilder();

            sbSql.AppendLine(string.Format(" UPDATE {0} AS T0 SET( ", tmpRptTbl));

            sbSql.AppendLine(" FSTOCKQCQTY, ");
            sbSql.AppendLine(" FSTOCKINQTY, ");
            sbSql.AppendLine(" FSTOCKOUTQTY ");

            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" = ");
            sbSql.AppendLine(" ( ");
            sbSql.AppendLine(" SELECT ");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEQCQTY ELSE T0.FBASEQCQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END, ");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEINQTY ELSE T0.FBASEINQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END, ");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEOUTQTY ELSE T0.FBASEOUTQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END ");

            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" WHERE T0.FORDERBY IN(-200,0) ");

            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
        }
        /// <summary>
        /// 取明细数据
        /// </summary>
        /// <param name="filter"></param>
        protected void GetPageDt(IRptParams filter)
        {
            // Runs the registered fetchers into the full table and records the page rows in
            // pageDt. The fetchers read dctOrgDate, so GetOrgDate must run first, and
            // CreateFullTbl and RegisterRptBill must have run before that.
            List<SqlObject> lstSql = new List<SqlObject>();

            // On a non-refresh call that carries the current list row, pageDt becomes a one-row
            // table built from that row's keys and values. Columns added by name alone are string
            // columns.
            if (!filter.IsRefresh && filter.CustomParams.Count() > 1 && filter.CustomParams.ContainsKey("CurrentListConditionData"))
            {
                //如果是界面的刷新，就直接取界面上选择的记录，不用作SQL
                Dictionary<string, object> dctCondition = (Dictionary<string, object>)filter.CustomParams["CurrentListConditionData"];

                DataTable dt = new DataTable();
                DataRow dr = dt.NewRow();
                foreach (string sKey in dctCondition.Keys)
                {
                    dt.Columns.Add(sKey);
                    dr[sKey] = dctCondition[sKey];
                }
                dt.Rows.Add(dr);

                pageDt = dt;

                //取数必须要做，因为正负收发存不允许行级下推
                foreach (var rptBill in lstRptBill)
                {
                    // Each fetcher needs this exact call order: table and orgs, fields, report
                    // parameters, close dates, filter, then its SQL appended to the shared list.
                    rptBill.Initial(tmpFullTbl, stkOrgIdCollect);
                    rptBill.InitialFullField();
                    rptBill.SetRptParms(filter);
                    rptBill.InitialOrgDate(dctOrgDate);
                    rptBill.BuildFullFilter();
                    rptBill.GetFullSql(lstSql);
                }
                DBUtils.ExecuteBatch(Context, lstSql);
                return;
            }

            //收发存日报走单据取出
            foreach (var rptBill in lstRptBill)
            {
                rptBill.Initial(tmpFullTbl, stkOrgIdCollect);
                rptBill.InitialFullField();
                rptBill.SetRptParms(filter);
                rptBill.InitialOrgDate(dctOrgDate);
                rptBill.BuildFullFilter();
                rptBill.GetFullSql(lstSql);
            }
            DBUtils.ExecuteBatch(Context, lstSql);
            lstSql.Clear();

            DBUtils.ExecuteBatch(Context, lstSql);

            // Base condition keeps only rows that have a stock org number. The report filter
            // string and any parent filter are then ANDed on.
            string sFilter = " WHERE ISNULL(FSTOCKORGNUMBER,' ')<>' ' ";
            //过滤串只有FILTERSTRING,没有 滚动查询条件
            if (filter.FilterParameter.FilterString.Trim().Length > 0)
            {
                sFilter = JoinFilterString(sFilter, filter.FilterParameter.FilterString.Trim());
            }
            if (parentFilter.Length > 0)
            {
                sFilter = JoinFilterString(sFilter, parentFilter);
            }
            // Each distinct org/owner combination with its FORDERBY becomes one page row, sorted
            // by org number, FORDERBY and owner number.
            string sListSql = string.Format(" SELECT DISTINCT {0},FORDERBY FROM {1} {2} ORDER BY FSTOCKORGNUMBER,FORDERBY,FOWNERNUMBER ", GetListPageFieldSql(), tmpListTbl, sFilter);

            DataTable dtPage = DBUtils.ExecuteDataSet(Context, sListSql).Tables[0];
            //清理分页数据
            sListSql = string.Format(" TRUNCATE TABLE {0} ", tmpListTbl);
            // lstSql was cleared after the fetch batch, so this batch runs only the truncate,
            // which empties the list table once its page rows are read.
            lstSql.Add(new SqlObject(sListSql, new List<SqlParam>()));
            DBUtils.ExecuteBatch(Context, lstSql);

            pageDt = new DataTable();
            pageDt = dtPage;
        }
    }
}
