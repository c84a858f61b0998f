/*
 * Builds a purchase price analysis report from purchase inbound stock entries: for each material
 * and supplier it shows total received quantity plus highest, average, lowest and latest unit
 * price. Initialize creates two temporary tables once per report instance: a detail table
 * (tmpFullRptTbl) and an aggregate table (tmpRptTbl). Each query then runs
 * BuilderReportSqlAndTempTable, which sends one batch of SQL from GetRptDataSql. That batch fills
 * the detail table from the inbound stock tables using the filter clauses from GetWhere, groups it
 * into the aggregate table and sets unit and latest-price columns. It then copies the result into
 * the platform's table and empties both temporary tables for the next query. GetWhere also records
 * the display-unit choice, which the same batch reads afterwards.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.FIN.App.Core;
using IxbeNo.DE.App.BusiAnalysis.Report;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// Server-side plugin for the purchase price analysis report. It derives from
    /// PUR_SupplyPriceAnalysisRptCommon, which supplies the temporary table name fields, KSQL_SEQ,
    /// canViewAmount and the title builder used here.
    /// </summary>
    [System.ComponentModel.Description("采购价格分析报表服务端插件"), System.ComponentModel.DisplayName("采购价格分析报表")]
    public class PUR_SupplyPriceAnalysisRpt : PUR_SupplyPriceAnalysisRptCommon
    {
        /// <summary>
        /// Sort expression for the row numbering in the final SELECT. GetRptDataSql sets it on
        /// every query.
        /// </summary>
        private string sumOrderby = string.Empty;
        private string tempStatusTable = string.Empty;
        /// <summary>
        /// None of these table-name fields is read or assigned in the visible methods except
        /// tFilterOrderTable, which CreateAdvanceTable assigns and BuilderReportSqlAndTempTable
        /// releases.
        /// </summary>
        private string tOrderTable = string.Empty;
        private string tReciveTable = string.Empty;
        private string tInStockTable = string.Empty;
        private string tReturnTable = string.Empty;
        /// <summary>
        /// Holds the temporary table name that CreateAdvanceTable reserves on each query;
        /// BuilderReportSqlAndTempTable deletes that name once the data has been produced.
        /// </summary>
        private string tFilterOrderTable = string.Empty;
        private string tSummaryTable = string.Empty;
        /// <summary>
        /// CreateAdvanceTable adds statements to lstSql2; no method shown here executes them.
        /// </summary>
        List<SqlObject> lstSql2 = new List<SqlObject>();
        List<SqlObject> lstSql = new List<SqlObject>();
        /// <summary>
        /// Instance-level builders shared across calls: CreateAdvanceTable writes into both and
        /// clears only tempSql. The local sbSql variables inside the Create*Table methods hide the
        /// sbSql field.
        /// </summary>
        StringBuilder tempSql = new StringBuilder();
        StringBuilder sbSql = new StringBuilder();
        // 只显示小计
        private bool onlyShowSummary = false;
        //汇总依据
        protected RptEnums.Enu_SummaryBasis_SupplyPriceAnalysis summaryBasis = RptEnums.Enu_SummaryBasis_SupplyPriceAnalysis.Enu_SummaryBasis_SupplyPriceAnalysis_0;
        private DynamicObject custFilter = null;
        private String orderBy;

        /// <summary>
        /// Display-unit choice ("1", "2" or "3") copied from the FDispUnit filter field by GetWhere
        /// and read by the switch in GetRptDataSql. Any other value leaves the unit and precision
        /// columns of the aggregate table at their defaults of 0 and an empty string.
        /// </summary>
        private string sDispUnit;

        /// <summary>
        /// Database service instance used by CreateAdvanceTable to reserve a temporary table name.
        /// </summary>
        IDBService service = ServiceHelper.GetService<IDBService>();

        public override void Initialize()
        {
            // Decimal precision is set up before the temporary tables are created. Both tables are
            // created before base.Initialize, so their names exist for every later query of this
            // instance.
            base.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("采购价格分析报表", "016003000000317", SubSystemType.BD),
                this.Context.UserLocale.LCID);
            //给单据显示数量等字段精度赋值
            SetDecimalControl();

            // The tables are created once here and reused by every refresh. GetRptDataSql
            // truncates them at the end of each batch, so they do not accumulate rows across
            // queries.
            this.CreateDataTable();
            this.CreateFullDataTable();
            base.Initialize();


        }
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // The title comes entirely from BuildRptTitle in the base class.
            return BuildRptTitle(filter);
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // Reads the summary basis from the filter before the columns are built, so
            // summaryBasis reflects the current query.
            this.SetSumFilter(filter);
            return BuildRptHeader(filter);
        }

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // CreateAdvanceTable reserves a new temporary name on every query. The matching
            // DeleteTemporaryTableName call below releases it after the data step.
            this.CreateAdvanceTable();
            // 数据层
            this.SetRptData(tableName, filter);
            IDBService iService = ServiceHelper.GetService<IDBService>();
            // Runs only after SetRptData returns. If the batch throws, this release is skipped.
            iService.DeleteTemporaryTableName(this.Context, tFilterOrderTable);
        }
        public override void CloseReport()
        {
            base.CloseReport();
        }

        public override void CloseReportInstance()
        {
            // DropTmpTbl is called before the base class closes the instance.
            DropTmpTbl();
            base.CloseReportInstance();
        }

        #region 获取取数数据
        /// <summary>
        /// Creates the detail temporary table that holds one row per inbound stock entry. It has
        /// three unit ids and names (base, stock, purchase) so that the display-unit switch can
        /// choose among them later.
        /// </summary>
        protected void CreateFullDataTable()
        {
            IDBService iService = ServiceHelper.GetService<IDBService>();
            // The name comes from the platform's temporary table service and is stored in
            // tmpFullRptTbl, which GetRptDataSql and its truncate step refer to.
            tmpFullRptTbl = iService.CreateTemporaryTableName(base.Context);

            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", this.tmpFullRptTbl));
            sbSql.AppendLine("     FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()), ");
            sbSql.AppendLine("     FID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FENTRYID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FPURORGID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FPURORGNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FMATERIALID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FMATERIALNO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FMATERIALNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FMATERIALMODEL NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FMATERIALTYPEID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FMATERIALTYPENAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FBASEUNITID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FBASEUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FSTOREUNITID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSTOREUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FPURCHASEUNITID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FPURCHASEUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FSETTLEID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSETTLENO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FSETTLENAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FREALQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FMAXPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FAVPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FLOWESTPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FNEWESTPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FDATATYPE  DECIMAL(23,2) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FPriceDecimal int  null default (0),--单价精度控制字段 ");
            sbSql.AppendLine("     FAmountDecimal int  null default (0),--金额精度控制字段 ");
            sbSql.AppendLine("     FQtyDecimal int  null default (0), --数量精度控制字段");
            sbSql.AppendLine("     FORDER  VARCHAR(10) not null default(''), --排序");
            sbSql.AppendLine("     FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
            sbSql.AppendLine(" ) ");
            // RequiresNew runs the CREATE TABLE in its own transaction. The table therefore exists
            // and is committed regardless of any surrounding transaction.
            using (KDTransactionScope scope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, sbSql.ToString());
                scope.Complete();
            }

            List<SqlObject> parameterTmp = new List<SqlObject>();
            // The index name reuses the table name. The columns match the material and supplier
            // grouping and the per-material lookups done in GetRptDataSql.
            string strSqlTmp = string.Format("CREATE INDEX IX_{0} ON {1} (FMATERIALID,FSETTLEID);"
                , tmpFullRptTbl, tmpFullRptTbl);//给临时表建物料和供应商索引
            parameterTmp.Add(new SqlObject(strSqlTmp, new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, parameterTmp);
            parameterTmp.Clear();

        }
        /// <summary>
        /// Creates the aggregate temporary table: one row per material and supplier, with a single
        /// unit id and name, the price statistics and the precision columns that are copied into
        /// the report output.
        /// </summary>
        protected void CreateDataTable()
        {
            IDBService iService = ServiceHelper.GetService<IDBService>();
            // The name is kept in tmpRptTbl. GetRptDataSql inserts into it, updates it, selects
            // from it and finally truncates it.
            tmpRptTbl = iService.CreateTemporaryTableName(base.Context);

            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", this.tmpRptTbl));
            sbSql.AppendLine("     FPURORGID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FPURORGNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FMATERIALID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FMATERIALNO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FMATERIALNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FMATERIALMODEL NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FMATERIALTYPEID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FMATERIALTYPENAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FUNITID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FSETTLEID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSETTLENO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FSETTLENAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FREALQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FMAXPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FAVPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FLOWESTPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FNEWESTPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FPRICE  DECIMAL(23,2) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FDATATYPE  DECIMAL(23,2) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FPriceDecimal int  null default (0),--单价精度控制字段 ");
            sbSql.AppendLine("     FAmountDecimal int  null default (0),--金额精度控制字段 ");
            sbSql.AppendLine("     FQtyDecimal int  null default (0), --数量精度控制字段");
            sbSql.AppendLine("     FORDER  VARCHAR(10) not null default(''), --排序");
            sbSql.AppendLine("     FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");

            sbSql.AppendLine(" ) ");
            using (KDTransactionScope scope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, sbSql.ToString());
                scope.Complete();
            }

            // The index matches the material and supplier columns used by the grouping and by the
            // correlated updates on FMATERIALID.
            List<SqlObject> parameterTmp = new List<SqlObject>();
            string strSqlTmp = string.Format("CREATE INDEX IX_{0} ON {1} (FMATERIALID,FSETTLEID);"
                , tmpRptTbl, tmpRptTbl);//给临时表建物料和供应商索引
            parameterTmp.Add(new SqlObject(strSqlTmp, new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, parameterTmp);
            parameterTmp.Clear();

        }
        /// <summary>
        /// Returns a single SQL script, executed as one batch, with these steps in order: insert
        /// detail rows, aggregate them, set the unit and precision, set the latest price, SELECT
        /// INTO tableName, and truncate both temporary tables. Each step reads what the previous
        /// one wrote, so the order must not change. All filter values are inlined rather than
        /// passed as parameters.
        /// </summary>
        protected String GetRptDataSql(String tableName, IRptParams filter)
        {
            /*
             取数
             */
            StringBuilder strSql = new StringBuilder();
            // Step 1 loads one row per inbound stock entry that passes GetWhere into the detail
            // table. FGUID receives a fresh NEWID for each row.
            strSql.AppendLine(string.Format(" INSERT INTO {0}", this.tmpFullRptTbl));
            strSql.AppendLine(" (");
            strSql.AppendLine("  FGUID,");
            strSql.AppendLine("  FID, ");
            strSql.AppendLine("  FENTRYID, ");
            strSql.AppendLine("  FPURORGID, ");
            strSql.AppendLine("  FPURORGNAME, ");
            strSql.AppendLine("  FMATERIALID, ");
            strSql.AppendLine("  FMATERIALNO, ");
            strSql.AppendLine("  FMATERIALNAME, ");
            strSql.AppendLine("  FMATERIALMODEL, ");
            strSql.AppendLine("  FMATERIALTYPEID, ");
            strSql.AppendLine("  FMATERIALTYPENAME, ");
            strSql.AppendLine("  FBASEUNITID, ");
            strSql.AppendLine("  FBASEUNITNAME, ");
            strSql.AppendLine("  FSTOREUNITID, ");
            strSql.AppendLine("  FSTOREUNITNAME, ");
            strSql.AppendLine("  FPURCHASEUNITID, ");
            strSql.AppendLine("  FPURCHASEUNITNAME, ");
            strSql.AppendLine("  FSETTLEID, ");
            strSql.AppendLine("  FSETTLENO, ");
            strSql.AppendLine("  FSETTLENAME, ");
            strSql.AppendLine("  FREALQTY, ");
            strSql.AppendLine("  FPRICE, ");
            strSql.AppendLine("  FQtyDecimal,");
            strSql.AppendLine("  FPriceDecimal,");
            strSql.AppendLine("  FAmountDecimal,");
            strSql.AppendLine("  FDATATYPE ");
            strSql.AppendLine(" )");
            // The purchase organisation name and material type columns are filled with empty
            // strings rather than looked up.
            strSql.AppendLine(" SELECT NEWID(),INS.FID,INSE.FENTRYID,INS.FPURCHASEORGID FPURORGID,'' FPURORGNAME,");
            strSql.AppendLine("  INSE.FMATERIALID,T20.FNUMBER FMATERIALNO,T21.FNAME FMATERIALNAME,T21.FSPECIFICATION FMATERIALMODEL,");
            strSql.AppendLine("  '' FMATERIALTYPEID,'' FMATERIALTYPENAME,");
            strSql.AppendLine("  T22.FBASEUNITID,T26.FNAME FBASEUNITNAME,");
            strSql.AppendLine("  T23.FSTOREUNITID,T27.FNAME FSTOREUNITNAME,");
            strSql.AppendLine("  T24.FPURCHASEUNITID,T28.FNAME FPURCHASEUNITNAME,");
            strSql.AppendLine("  INS.FSUPPLIERID FSETTLEID,T30.FNUMBER FSETTLENO,T31.FNAME FSETTLENAME,");
            strSql.AppendLine("  INSE.FRealQty,INSEF.FPrice,");
            // Quantity precision comes from the entry's unit, and price and amount precision from
            // the settlement currency. These travel with each row so the report can format numbers
            // per material.
            strSql.AppendLine("  TU.FPRECISION FQtyDecimal,CU.FPRICEDIGITS FPriceDecimal,CU.FAMOUNTDIGITS FAmountDecimal,");//加上精度字段给千分位数据提供价格、金额、数量精度位数
            // Every detail row gets the constant 400 in FDATATYPE.
            strSql.AppendLine("  400 FDATATYPE");
            strSql.AppendLine("  FROM t_STK_InStock INS");
            strSql.AppendLine("  INNER JOIN T_STK_INSTOCKENTRY INSE ON INS.FID=INSE.FID");
            strSql.AppendLine("  INNER JOIN T_STK_INSTOCKENTRY_F INSEF ON INSE.FID=INSEF.FID AND INSE.FENTRYID=INSEF.FENTRYID");
            // Left join on the inbound financial header, used only to reach the settlement
            // currency for precision.
            strSql.AppendLine("  LEFT JOIN t_STK_InStockFin INSF ON INS.FID=INSF.FID");//取用供应商结算币别精度，取计价单位精度，获取价格.金额.数量精度
            strSql.AppendLine("  LEFT JOIN T_BD_MATERIAL T20 ON INSE.FMATERIALID = T20.FMATERIALID");
            // Localized names are joined for the current user's locale id, which is concatenated
            // straight into the SQL.
            strSql.AppendLine("  LEFT JOIN T_BD_MATERIAL_L T21 ON T20.FMATERIALID = T21.FMATERIALID AND T21.FLOCALEID = " + this.Context.UserLocale.LCID);
            strSql.AppendLine("  LEFT JOIN t_BD_MaterialBase T22 ON T20.FMATERIALID=T22.FMATERIALID");
            strSql.AppendLine("  LEFT JOIN t_BD_MaterialStock T23 ON T20.FMATERIALID=T23.FMATERIALID");
            strSql.AppendLine("  LEFT JOIN t_bd_MaterialPurchase T24 ON T20.FMATERIALID=T24.FMATERIALID");
            // Joins on the entry's own unit, not on the material's default units, so FQtyDecimal
            // follows the unit actually used on the entry.
            strSql.AppendLine("  LEFT JOIN t_BD_Unit TU ON TU.FUNITID=INSE.FUNITID --单位表 获取精度 ");
            strSql.AppendLine("  LEFT JOIN T_BD_CURRENCY CU ON CU.FCURRENCYID=INSF.FSETTLECURRID   --获取单价,金额的精度");
            strSql.AppendLine("  LEFT JOIN t_BD_Unit_L T26 ON T22.FBASEUNITID=T26.FUNITID AND T26.FLOCALEID = " + this.Context.UserLocale.LCID);
            strSql.AppendLine("  LEFT JOIN t_BD_Unit_L T27 ON T23.FSTOREUNITID=T27.FUNITID AND T27.FLOCALEID = " + this.Context.UserLocale.LCID);
            strSql.AppendLine("  LEFT JOIN t_BD_Unit_L T28 ON T24.FPURCHASEUNITID=T28.FUNITID AND T28.FLOCALEID = " + this.Context.UserLocale.LCID);
            strSql.AppendLine("  LEFT JOIN t_BD_Supplier T30 ON INS.FSUPPLIERID=T30.FSUPPLIERID");
            strSql.AppendLine("  LEFT JOIN t_BD_Supplier_L T31 ON T30.FSUPPLIERID=T31.FSUPPLIERID AND T31.FLOCALEID = " + this.Context.UserLocale.LCID);
            // The condition starts with 1=1 so that every clause from GetWhere can begin with AND.
            // Calling GetWhere here also sets sDispUnit before the switch below reads it.
            strSql.AppendLine(string.Format(" WHERE 1=1 {0}", this.GetWhere(filter)));

            // Step 2 groups detail rows by material and supplier. Quantity is summed, and price is
            // taken as max, plain average and min per row. Example: entries priced 10, 12 and 20
            // give max 20, avg 14 and min 10. The average is not weighted by quantity, so
            // quantities 1 and 99 at prices 10 and 20 still average 15. The latest price starts at
            // 0 and is set below.
            strSql.AppendLine(string.Format("INSERT INTO {0} ( ", this.tmpRptTbl));
            strSql.AppendLine("  FMATERIALID, ");
            strSql.AppendLine("  FMATERIALNO, ");
            strSql.AppendLine("  FMATERIALNAME, ");
            strSql.AppendLine("  FMATERIALMODEL, ");
            strSql.AppendLine("  FSETTLEID, ");
            strSql.AppendLine("  FSETTLENO, ");
            strSql.AppendLine("  FSETTLENAME, ");
            strSql.AppendLine("  FREALQTY, ");
            strSql.AppendLine("  FMAXPRICE, ");
            strSql.AppendLine("  FAVPRICE, ");
            strSql.AppendLine("  FLOWESTPRICE, ");
            strSql.AppendLine("  FNEWESTPRICE ");
            strSql.AppendLine("  ) ");
            strSql.AppendLine("  SELECT FMATERIALID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,");
            strSql.AppendLine("  FSETTLEID,FSETTLENO,FSETTLENAME,");
            strSql.AppendLine("  sum(FREALQTY) FREALQTY,max(FPRICE) FMAXPRICE,");
            strSql.AppendLine("  avg(FPRICE) FAVPRICE,min(FPRICE) FLOWESTPRICE,");
            strSql.AppendLine("  0 FNEWESTPRICE");
            strSql.AppendLine(string.Format("  FROM {0}", this.tmpFullRptTbl));
            strSql.AppendLine("  GROUP BY FMATERIALID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FSETTLEID,FSETTLENO,FSETTLENAME");


            // Step 3 fills the unit name and precision of each aggregate row from a detail row of
            // the same material. The condition chooses which detail rows qualify: "1" requires a
            // base unit, "2" a stock unit, and "3" a purchase unit.
            switch (sDispUnit)
            {
                case "1":
                    strSql.AppendLine(string.Format("UPDATE {0} as a set (FUNITID,FUNITNAME,FQtyDecimal,FPriceDecimal,FAmountDecimal)=",
                                                    this.tmpRptTbl));
                    strSql.AppendLine(string.Format(
                            "(SELECT b.FBASEUNITID,b.FBASEUNITNAME,b.FQtyDecimal,b.FPriceDecimal,b.FAmountDecimal FROM {0} b WHERE a.FMATERIALID=b.FMATERIALID AND b.FBASEUNITID>0)",
                            this.tmpFullRptTbl));
                    break;
                case "2":
                    strSql.AppendLine(string.Format("UPDATE {0} as a set (FUNITID,FUNITNAME,FQtyDecimal,FPriceDecimal,FAmountDecimal)=",
                                                    this.tmpRptTbl));
                    strSql.AppendLine(string.Format(
                            "(SELECT b.FBASEUNITID,b.FBASEUNITNAME,b.FQtyDecimal,b.FPriceDecimal,b.FAmountDecimal FROM {0} b WHERE a.FMATERIALID=b.FMATERIALID AND b.FSTOREUNITID>0)",
                            this.tmpFullRptTbl));
                    break;
                case "3":
                    strSql.AppendLine(string.Format("UPDATE {0} as a set (FUNITID,FUNITNAME,FQtyDecimal,FPriceDecimal,FAmountDecimal)=",
                                                    this.tmpRptTbl));
                    strSql.AppendLine(string.Format(
                            "(SELECT b.FBASEUNITID,b.FBASEUNITNAME,b.FQtyDecimal,b.FPriceDecimal,b.FAmountDecimal FROM {0} b WHERE a.FMATERIALID=b.FMATERIALID AND b.FPURCHASEUNITID>0)",
                            this.tmpFullRptTbl));
                    break;


            }
            // Step 4 sets the latest price per material. It takes the price of the inbound entry
            // with the most recent FDate among entries with business type CG and a positive price.
            // This lookup ignores the supplier and the report filters, so every supplier row of
            // one material gets the same value.
            strSql.AppendLine(string.Format("UPDATE {0} as a set (FNEWESTPRICE)=", this.tmpRptTbl));
            strSql.AppendLine("(SELECT top 1 f.FPrice FROM T_STK_INSTOCKENTRY b INNER JOIN t_STK_InStock c ON b.FID=c.FID");
            strSql.AppendLine("INNER JOIN T_STK_INSTOCKENTRY_F f ON b.FID=f.FID AND b.FENTRYID=f.FENTRYID");
            strSql.AppendLine("WHERE c.FBUSINESSTYPE='CG' AND a.FMATERIALID=b.FMATERIALID AND f.FPrice>0 ORDER BY FDate desc)");

            // The final rows are numbered by material name and then supplier name. For example,
            // material A with suppliers X and Y gives FIDENTITYID 1 and 2.
            sumOrderby = " FMATERIALNAME ASC, FSETTLENAME ASC";

            // KSQL_SEQ is a base-class field. The ROW_NUMBER expression built here is embedded in
            // the final SELECT INTO.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);

            // Step 5 creates the platform's result table with SELECT INTO. The aliases here
            // (FMATERIALNUMBER, FSUPPLIERNUMBER, FSUPPLIERNAME and so on) must match the keys
            // added in BuildRptHeader, or the columns will not show.
            strSql.AppendLine(" SELECT FMATERIALNO FMATERIALNUMBER,FMATERIALNAME FMATERIALNAME,");
            strSql.AppendLine(" FMATERIALMODEL,FUNITNAME,FSETTLENO FSUPPLIERNUMBER,FSETTLENAME FSUPPLIERNAME,");
            strSql.AppendLine(" FREALQTY, FMAXPRICE, FAVPRICE, FLOWESTPRICE, FNEWESTPRICE,FQtyDecimal,FPriceDecimal,FAmountDecimal");
            strSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, this.tmpRptTbl));
            strSql.AppendLine(string.Format(" {0}", orderBy));


            // Step 6 empties both temporary tables at the end of the same batch, so the next query
            // on this instance starts from empty tables without recreating them.
            strSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpFullRptTbl));
            strSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));

            return strSql.ToString();
        }
        /// <summary>
        /// Turns the custom filter object into AND clauses for the inbound stock query. As a side
        /// effect it stores the display-unit choice in sDispUnit. Each range bound is applied only
        /// when its id is not "0", and each bound is inclusive.
        /// </summary>
        private String GetWhere(IRptParams filter)
        {
            StringBuilder strSql = new StringBuilder();
            DynamicObject queryParams = filter.FilterParameter.CustomFilter;
            //采购组织

            if (GetDataByKey(queryParams, "PurchaseOrgId").Length > 0)
            {
                // The date range is applied only together with the purchase organisation. Both
                // ends are inclusive, and the dates are cut to short date strings.
                strSql.AppendLine(string.Format(" AND INS.FPURCHASEORGID = {0}", Convert.ToInt64(queryParams["PurchaseOrgId"])));
                strSql.AppendLine(string.Format(" AND INS.FDATE BETWEEN '{0}' AND '{1}' ",
                                                Convert.ToDateTime(GetDataByKey(queryParams,"BeginDate")).ToShortDateString(),
                                                Convert.ToDateTime(GetDataByKey(queryParams,"EndDate")).ToShortDateString()));
            }
            else
            {
                // With no purchase organisation chosen, this always-false condition makes the
                // report return no rows.
                strSql.AppendLine(" AND 1<>1");
            }
            //物料
            if (queryParams["BeginMaterialId_id"].ToString() != "0")
            {
                // The material bounds compare internal material ids, not material codes. For
                // example, begin id 100 and end id 200 keep entries whose FMATERIALID is between
                // 100 and 200.
                strSql.AppendLine(string.Format(" AND INSE.FMATERIALID >= {0}", Convert.ToInt64(queryParams["BeginMaterialId_id"])));
            }
            if (queryParams["EndMaterialId_id"].ToString() != "0")
            {
                strSql.AppendLine(string.Format(" AND INSE.FMATERIALID <= {0}", Convert.ToInt64(queryParams["EndMaterialId_id"])));
            }
            //供应商
            if (queryParams["BeginSupplierId_id"].ToString() != "0")
            {
                // The supplier range works like the material range: it is id-based, inclusive, and
                // each end is optional.
                strSql.AppendLine(string.Format(" AND INS.FSUPPLIERID >= {0}", Convert.ToInt64(queryParams["BeginSupplierId_id"])));
            }
            if (queryParams["EndSupplierId_id"].ToString() != "0")
            {
                strSql.AppendLine(string.Format(" AND INS.FSUPPLIERID <= {0}", Convert.ToInt64(queryParams["EndSupplierId_id"])));
            }
            //采购员
            if (queryParams["BeginPurchaser_id"].ToString() != "0")
            {
                // The purchaser range is checked against INS.FPURCHASERID in the same id-based,
                // inclusive way.
                strSql.AppendLine(string.Format(" AND INS.FPURCHASERID >= {0}", Convert.ToInt64(queryParams["BeginPurchaser_id"])));
            }
            if (queryParams["EndPurchaser_id"].ToString() != "0")
            {
                strSql.AppendLine(string.Format(" AND INS.FPURCHASERID <= {0}", Convert.ToInt64(queryParams["EndPurchaser_id"])));
            }

            if (queryParams["BusinessType"].ToString() != "0")
            {
                // Any BusinessType value other than "0" limits the report to business type CG. "0"
                // applies no limit.
                strSql.AppendLine(string.Format(" AND INS.FBUSINESSTYPE ='CG'"));
            }
            // "ALL" is matched case-insensitively and skips the status filter. Any other value is
            // used as the status, with single quotes doubled before it is put into the SQL.
            if (queryParams["DocumentStatus"].ToString().ToUpper() != "ALL")
            {
                strSql.AppendLine(string.Format(" AND INS.FDOCUMENTSTATUS = '{0}'",
                                                queryParams["DocumentStatus"].ToString().Replace("'", "''")));
            }

            // This is read after the clauses are built but still before GetRptDataSql reaches its
            // display-unit switch, because GetWhere runs while the detail insert is being
            // assembled.
            sDispUnit = queryParams["FDispUnit"].ToString();

            return strSql.ToString();
        }
        #endregion

        /// <summary>
        /// 设置查询时的分组条件
        /// </summary>
        /// <param name="filter"></param>
        private void SetSumFilter(IRptParams filter)
        {
            // 查询条件，汇总依据 
            if (filter.FilterParameter.CustomFilter["SummaryBasis"] != null
                && filter.FilterParameter.CustomFilter["SummaryBasis"].ToString().Trim().Length > 0)
            {
                // 先取出选择项
                summaryBasis = (RptEnums.Enu_SummaryBasis_SupplyPriceAnalysis)Convert.ToInt32(filter.FilterParameter.CustomFilter["SummaryBasis"]);
            }
            else
            {
                // A missing or blank SummaryBasis falls back to the first enum value. A
                // non-numeric value makes Convert.ToInt32 throw.
                summaryBasis = RptEnums.Enu_SummaryBasis_SupplyPriceAnalysis.Enu_SummaryBasis_SupplyPriceAnalysis_0;
            }
        }

        /// <summary>
        /// Builds the column headers. Each key must equal a column alias from the final SELECT in
        /// GetRptDataSql.
        /// </summary>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            // Amount visibility is checked against the purchase order detail report's permission.
            // The result controls whether the four price columns are shown.
            this.canViewAmount = base.IsCanViewAmount("PUR_PurchaseOrderDetailRpt");
            //添加普通项
            header.AddChild("FMATERIALNUMBER", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("物料编码", "016053000000034", SubSystemType.BD),
                this.Context.UserLocale.LCID));
            header.AddChild("FMATERIALNAME", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("物料名称", "016053000000035", SubSystemType.BD),
              this.Context.UserLocale.LCID));
            header.AddChild("FMATERIALMODEL", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("规格型号", "016003000000046", SubSystemType.BD),
                  this.Context.UserLocale.LCID));
            header.AddChild("FSUPPLIERNUMBER", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("供应编码", "016003000000318", SubSystemType.BD),
                  this.Context.UserLocale.LCID));
            header.AddChild("FSUPPLIERNAME", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("供应商名称", "016003000000118", SubSystemType.BD),
                  this.Context.UserLocale.LCID));
            header.AddChild("FUNITNAME", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("计价单位", "016003000000319", SubSystemType.BD),
                  this.Context.UserLocale.LCID));
            // Quantity is always visible and is typed as decimal. The price columns below use
            // canViewAmount instead of a fixed true.
            header.AddChild("FREALQTY", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("数量", "016053000000038", SubSystemType.BD),
                  this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FMAXPRICE", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("最高价格", "016003000000232", SubSystemType.BD),
                  this.Context.UserLocale.LCID),SqlStorageType.SqlDecimal,this.canViewAmount);
            header.AddChild("FAVPRICE", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("平均价格", "016003000000144", SubSystemType.BD),
                  this.Context.UserLocale.LCID),SqlStorageType.SqlDecimal,this.canViewAmount);
            header.AddChild("FLOWESTPRICE", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("最低价格", "016003000000233", SubSystemType.BD),
                  this.Context.UserLocale.LCID),SqlStorageType.SqlDecimal,this.canViewAmount);
            header.AddChild("FNEWESTPRICE", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("最新价格", "016003000000231", SubSystemType.BD),
                  this.Context.UserLocale.LCID),SqlStorageType.SqlDecimal,this.canViewAmount);

            return header;
        }

        /// <summary>
        /// Reserves a fresh temporary table name in tFilterOrderTable on every query. It queues the
        /// text held in tempSql into lstSql2, then clears tempSql so the next call starts from
        /// empty.
        /// </summary>
        private void CreateAdvanceTable()
        {

            // The name is reserved through the service field and released again by
            // BuilderReportSqlAndTempTable after SetRptData.
            tFilterOrderTable = service.CreateTemporaryTableName(this.Context);
            tempSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tFilterOrderTable));
            sbSql.AppendLine("     FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()), ");
            sbSql.AppendLine("     FID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FENTRYID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FPURORGID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FPURORGNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FMATERIALID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FMATERIALNO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FMATERIALNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FMATERIALMODEL NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FMATERIALTYPEID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FMATERIALTYPENAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FSETTLEID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FSETTLENO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FSETTLENAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine("     FREALQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FMAXPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FAVPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FLOWESTPRICE  DECIMAL(23,2) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FNEWESTPRICE  DECIMAL(23,2) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FPRICE  DECIMAL(23,2) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FDATATYPE  DECIMAL(23,2) NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("     FPriceDecimal int  null default (0),--单价精度控制字段 ");
            sbSql.AppendLine("     FAmountDecimal int  null default (0),--金额精度控制字段 ");
            sbSql.AppendLine("     FQtyDecimal int  null default (0), --数量精度控制字段");
            sbSql.AppendLine("     FORDER  VARCHAR(10) not null default(''), --排序");
            sbSql.AppendLine("     FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");

            tempSql.AppendLine(" ) ");
            lstSql2.Add(new SqlObject(tempSql.ToString(), new List<SqlParam>()));

            // Only tempSql is cleared here. The sbSql field keeps whatever was appended to it.
            tempSql.Clear();
        }

        /// <summary>
        /// 设置报表数据
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        private void SetRptData(string tableName, IRptParams filter)
        {


            // Wraps the whole script from GetRptDataSql in one parameterless SqlObject, so all
            // steps reach the database together in the order they were written.
            List<SqlObject> parameter = new List<SqlObject>();

            //生成数据
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetRptDataSql(tableName, filter));
            parameter.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));

            // Any failing statement in the batch, such as a filter value that cannot be converted,
            // surfaces here as an exception to BuilderReportSqlAndTempTable.
            DBUtils.ExecuteBatch(this.Context, parameter);
        }
    }
}
