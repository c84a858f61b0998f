/*
 * Builds a purchase price monitoring report that gives, for each purchase organization and
 * material, the latest, weighted-average, highest and lowest price per purchase unit, taken from
 * source documents in status 'C' with business type 'CG'. Initialize creates three working
 * temporary tables and stores their names in fields. BuilderReportSqlAndTempTable then reads the
 * chosen source type and runs one SQL batch from GetRptDataSql. That batch fills a detail table, a
 * price-history table and a per-group summary table, then copies the summary into the platform's
 * result table. GetWhere and getAdvancedWhere supply the filter conditions. The working tables are
 * emptied at the end of each run but kept until CloseReportInstance.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    [Description("采购价格监控表服务器端插件"), DisplayName("采购价格监控表")]
    public class TALNOVEL_PurPriceMonitorRpt : TALNOVEL_PurPriceMonitorRptCommon
    {
        /// <summary>
        /// The three temporary tables must exist before any query runs, because GetRptDataSql only
        /// inserts into them and truncates them and never creates them. SetDecimalControl runs
        /// first, and base.Initialize runs last.
        /// </summary>
        public override void Initialize()
        {
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            string strLoad = "016003000000229";
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("采购价格监控表", strLoad, SubSystemType.SCM, new object[0]), this.Context.UserLocale.LCID);
            SetDecimalControl();
            this.CreateDataTable();
            CreateFullDataTable();
            CreatePriceTable();
            base.Initialize();
        }

        /// <summary>
        /// The titles come entirely from BuildRptTitle; nothing from the filter is handled here.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return this.BuildRptTitle(filter);
        }
        /// <summary>
        /// Header keys must match the column aliases of the final SELECT in GetRptDataSql, such as
        /// FMATCATEGORYNAME and FMATERIALNUMBER, or the columns will not bind.
        /// </summary>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            return this.BuildRptHeader(filter);
        }
        /// <summary>
        /// The custom filter's SrcType value goes through Int16 and is cast to the SrcType enum.
        /// That value picks the SrcInfo entry, which decides the source tables and the quantity
        /// column that GetRptDataSql uses, so it must be set before SetRptData runs.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            this.SrcType = (SrcType)System.Convert.ToInt16(filter.FilterParameter.CustomFilter["SrcType"]);
            this.SetRptData(tableName, filter);
        }
        public override void CloseReport()
        {

            base.CloseReport();

        }
        /// <summary>
        /// DropTmpTbl runs before the base cleanup. The working table names from Initialize stay
        /// valid for the whole report instance, since each query run only truncates those tables.
        /// </summary>
        public override void CloseReportInstance()
        {
            DropTmpTbl();
            base.CloseReportInstance();
        }


        /// <summary>
        /// Only the columns added here are shown. Columns such as FLOTNO that the final SELECT also
        /// returns are hidden unless a header exists for them. The price columns are declared as
        /// SQL decimals; FNEWPRICE2 holds the maximum and FNEWPRICE3 the minimum, as filled by the
        /// updates in GetRptDataSql.
        /// </summary>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            ReportHeader reportHeader = new ReportHeader();

            reportHeader.AddChild("FPURORGNAME", new LocaleValue(ResManager.LoadKDString("采购组织", "016003000000116", SubSystemType.SCM, new object[0]),
                this.Context.UserLocale.LCID));
            reportHeader.AddChild("FSUPPLIERNUMBER", new LocaleValue(ResManager.LoadKDString("供应商编码", "016003000000117", SubSystemType.SCM, new object[0]),
                this.Context.UserLocale.LCID));
            reportHeader.AddChild("FSUPPLIERNAME", new LocaleValue(ResManager.LoadKDString("供应商名称", "016003000000118", SubSystemType.SCM, new object[0]),
                this.Context.UserLocale.LCID));
            reportHeader.AddChild("FMATCATEGORYNAME", new LocaleValue(ResManager.LoadKDString("物料类别", "016003000000141", SubSystemType.SCM, new object[0]),
                this.Context.UserLocale.LCID));
            reportHeader.AddChild("FMATERIALNUMBER", new LocaleValue(ResManager.LoadKDString("物料编码", "016053000000034", SubSystemType.SCM, new object[0]),
                this.Context.UserLocale.LCID));
            reportHeader.AddChild("FMATERIALNAME", new LocaleValue(ResManager.LoadKDString("物料名称", "016053000000035", SubSystemType.SCM, new object[0]),
                this.Context.UserLocale.LCID));
            reportHeader.AddChild("FMATERIALMODEL", new LocaleValue(ResManager.LoadKDString("规格型号", "016003000000046", SubSystemType.SCM, new object[0]),
                this.Context.UserLocale.LCID));
            reportHeader.AddChild("FLOTNO", new LocaleValue(ResManager.LoadKDString("批号", "016003000000230", SubSystemType.SCM, new object[0]),
                this.Context.UserLocale.LCID));
            reportHeader.AddChild("FUNITNAME", new LocaleValue(ResManager.LoadKDString("单位", "016003000000119", SubSystemType.SCM, new object[0]),
                this.Context.UserLocale.LCID));
            reportHeader.AddChild("FNEWPRICE1", new LocaleValue(ResManager.LoadKDString("最新价格", "016003000000231", SubSystemType.SCM, new object[0]),
                this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FAVEPRICE", new LocaleValue(ResManager.LoadKDString("平均价格", "016003000000144", SubSystemType.SCM, new object[0]),
                this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FNEWPRICE2", new LocaleValue(ResManager.LoadKDString("最高价格", "016003000000232", SubSystemType.SCM, new object[0]),
                this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FNEWPRICE3", new LocaleValue(ResManager.LoadKDString("最低价格", "016003000000233", SubSystemType.SCM, new object[0]),
                this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return reportHeader;
        }

        /// <summary>
        /// Holds one row per source entry line, with unit conversions and the local-currency
        /// amount. It is the input for both the price-history table and the summary table.
        /// </summary>
        protected void CreateFullDataTable()
        {
            // The table name comes from IDBService, so it differs for each report instance and is
            // stored in tmpFullRptTbl for later statements.
            var dbsrv = ServiceHelper.GetService<IDBService>();
            this.tmpFullRptTbl = dbsrv.CreateTemporaryTableName(this.Context);
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpFullRptTbl));
            strSql.AppendLine(" FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()), ");
            strSql.AppendLine(" FID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FENTRYID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FPURORGID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FPURORGNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            // FDATE has no default, so every insert must supply it; the insert in GetRptDataSql
            // does.
            strSql.AppendLine(" FDATE datetime NOT NULL,");
            strSql.AppendLine(" FSUPPLIERNUMBER NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FSUPPLIERNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FMATERIALID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FMATERIALNO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FMATERIALNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FMATERIALMODEL NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FMATERIALTYPEID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FMATERIALTYPENAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FLOTNO NVARCHAR(255) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FBASEUNITID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FBASEUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FSTOREUNITID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FSTOREUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FPURCHASEUNITID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FPURCHASEUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FBASEUNITQTY DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FBASEUNITPRICE DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FPURUNITQTY DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FPURUNITPRICE DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FAMOUNT_LC DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FDATATYPE DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FPriceDecimal int  null default (0),--单价精度控制字段 ");
            strSql.AppendLine(" FAmountDecimal int  null default (0),--金额精度控制字段 ");
            strSql.AppendLine(" FQtyDecimal int  null default (0), --数量精度控制字段");
            strSql.AppendLine(" FORDER  VARCHAR(10) not null default(''), --排序");
            strSql.AppendLine(" FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
            strSql.AppendLine(" ) ");

            // The DDL runs in its own RequiresNew transaction, so the table is committed whether
            // or not an ambient transaction exists.
            using (KDTransactionScope tran = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, strSql.ToString());
                tran.Complete();
            }
            List<SqlObject> listSql = new List<SqlObject>();
            // The index name is built from the table name, which keeps it unique for each
            // instance. Material is the lookup key for the precision update in GetRptDataSql.
            string str = string.Format("CREATE INDEX IX_{0} ON {1} (FMATERIALID);", this.tmpFullRptTbl, tmpFullRptTbl );
            listSql.Add(new SqlObject(str, new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, listSql);
            listSql.Clear();
        }

        /// <summary>
        /// Holds one summary row per organization, material, purchase unit, lot, supplier and
        /// category. It receives the average price first, then the latest, highest and lowest
        /// prices through later updates.
        /// </summary>
        protected  void CreateDataTable()
        {
            var dbsrv = ServiceHelper.GetService<IDBService>();
            this.tmpRptTbl = dbsrv.CreateTemporaryTableName(this.Context);
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpRptTbl));
            strSql.AppendLine(" FPURORGID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FPURORGNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FSUPPLIERNUMBER NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FSUPPLIERNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FMATERIALID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FMATERIALNO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FMATERIALNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FMATERIALMODEL NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FMATERIALTYPEID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FMATERIALTYPENAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FUNITID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FLOTNO NVARCHAR(255) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FAVEPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FNEWPRICE1  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FDATE1  DATETIME, ");
            strSql.AppendLine(" FNEWPRICE2  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FDATE2  DATETIME, ");
            strSql.AppendLine(" FNEWPRICE3  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FDATE3  DATETIME, ");
            // FPRICEORDERID stores the FIDENTITYID of the price-history row chosen as the latest
            // price.
            strSql.AppendLine(" FPRICEORDERID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FDATATYPE  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FPriceDecimal int  null default (0),--单价精度控制字段 ");
            strSql.AppendLine(" FAmountDecimal int  null default (0),--金额精度控制字段 ");
            strSql.AppendLine(" FQtyDecimal int  null default (0), --数量精度控制字段");
            strSql.AppendLine(" FORDER  VARCHAR(10) not null default(''), --排序");
            strSql.AppendLine(" FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
            strSql.AppendLine(" ) ");
    
            using (KDTransactionScope tran = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, strSql.ToString());
                tran.Complete();
            }
            List<SqlObject> listSql = new List<SqlObject>();
            // Indexed on material and the two date columns. The updates in GetRptDataSql match
            // rows by organization and material.
            string str = string.Format("CREATE INDEX IX_{0} ON {1} (FMATERIALID,FDATE1,FDATE2);", this.tmpRptTbl, tmpRptTbl );
            listSql.Add(new SqlObject(str, new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, listSql);
            listSql.Clear();
        }

        /// <summary>
        /// Holds distinct (organization, material, date, purchase-unit price) combinations.
        /// FIDENTITYID is a sequence in which the lowest number for a given material is its most
        /// recent date.
        /// </summary>
        protected void CreatePriceTable()
        {
            var dbsrv = ServiceHelper.GetService<IDBService>();
            this.tmpRptPriceTbl = dbsrv.CreateTemporaryTableName(this.Context);
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpRptPriceTbl));
            strSql.AppendLine(" FIDENTITYID INT NOT NULL DEFAULT(0),");
            strSql.AppendLine(" FPURCHASEORGID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FMATERIALID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FDATE DATETIME, ");
            strSql.AppendLine(" FPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0) ");
            strSql.AppendLine(" ) ");

            using (KDTransactionScope tran = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, strSql.ToString());
                tran.Complete();
            }
            List<SqlObject> listSql = new List<SqlObject>();
            string str = string.Format("CREATE INDEX IX_{0} ON {1} (FMATERIALID,FDATE,FPURCHASEORGID);", this.tmpRptPriceTbl, tmpRptPriceTbl);
            listSql.Add(new SqlObject(str, new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, listSql);
            listSql.Clear();
        }

        /// <summary>
        /// Returns a single script whose statements run in order, each reading what the earlier
        /// ones wrote. First a detail extract, then the price history, then the summary and its
        /// three updates, then the final SELECT INTO tableName, and last the truncation of all
        /// three working tables. Reordering any step breaks the ones after it.
        /// </summary>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            StringBuilder strSql = new StringBuilder();
            // The column order of this SELECT INTO #AAA must match, position for position, the
            // column list of the INSERT into tmpFullRptTbl below. That INSERT uses select *. This
            // way FMASTERID lands in FMATERIALID, FLOT_TEXT in FLOTNO, FBASEPRICE1 in
            // FBASEUNITPRICE and FBASEPRICE2 in FPURUNITPRICE.
            strSql.AppendLine(" SELECT NEWID() FGUID,INS.FID,INSE.FENTRYID,INS.FPURCHASEORGID FPURORGID,TORGL.FNAME FPURORGNAME,");
            strSql.AppendLine(" T20.FMASTERID,");
            strSql.AppendLine("  T20.FNUMBER FMATERIALNO,T21.FNAME FMATERIALNAME,T21.FSPECIFICATION FMATERIALMODEL,");
            strSql.AppendLine("  TMB.FCATEGORYID FMATERIALTYPEID,TMCL.FName FMATERIALTYPENAME,");
            strSql.AppendLine("  T22.FBASEUNITID,T26.FNAME FBASEUNITNAME,");
            strSql.AppendLine("  T23.FSTOREUNITID,T27.FNAME FSTOREUNITNAME,");
            strSql.AppendLine("  T24.FPURCHASEUNITID,T28.FNAME FPURCHASEUNITNAME,");
            strSql.AppendLine("  INSE.FLOT_TEXT,TSUP.FNUMBER FSUPPLIERNUMBER,TSUPL.FNAME FSUPPLIERNAME, ");
            strSql.AppendLine("  INSE.FBASEUNITQTY, ");
            // Turns the entry's price into a price per base unit. The price is multiplied by the
            // quantity column named by SrcInfo, then divided by the base quantity. Example: price
            // 10, quantity 5 and base quantity 50 give 10*5/50 = 1.
            strSql.AppendFormat("  (INSEF.FPrice * INSE.{0}) / INSE.FBASEUNITQTY AS FBASEPRICE1, ", SrcInfo[this.SrcType].Item2);
            // Converts the base quantity into purchase units using the material's purchase ratio.
            // The next line applies the inverse ratio to the price, so quantity times price stays
            // the same. Example: base quantity 50 at 1, with FPURURNOM 1 and FPURURNUM 10, gives 5
            // purchase units at 10, and the amount is 50 either way.
            strSql.AppendLine("  INSE.FBASEUNITQTY * T24.FPURURNOM / T24.FPURURNUM AS FPURUNITQTY, ");
            strSql.AppendFormat("  ((INSEF.FPrice * INSE.{0}) / INSE.FBASEUNITQTY) * T24.FPURURNUM / T24.FPURURNOM AS FBASEPRICE2, ", SrcInfo[this.SrcType].Item2);
            // The entry amount multiplied by the bill's exchange rate. The summary step divides
            // the sum of these values by the purchase quantity to get the average price.
            strSql.AppendFormat("  INSEF.FPrice * INSE.{0} * INSF.FEXCHANGERATE AS FAMOUNT_LC, ", SrcInfo[this.SrcType].Item2);
            strSql.AppendLine("  INS.FDATE,");
            strSql.AppendLine("  TU.FPRECISION FQtyDecimal,CU.FPRICEDIGITS FPriceDecimal,CU.FAMOUNTDIGITS FAmountDecimal,");
            // Every detail row gets the constant data type 400.
            strSql.AppendLine("  400 FDATATYPE");
            strSql.AppendLine("  into #AAA");
            // SrcInfo Item3 is a table name prefix. The header, entry, entry_F and Fin tables are
            // reached by adding the suffixes ENTRY, ENTRY_F and Fin to it.
            strSql.AppendFormat("  FROM {0} INS", SrcInfo[this.SrcType].Item3);
            strSql.AppendFormat("  INNER JOIN {0}ENTRY INSE ON INS.FID=INSE.FID", SrcInfo[this.SrcType].Item3);
            strSql.AppendFormat("  INNER JOIN {0}ENTRY_F INSEF ON INSE.FID=INSEF.FID AND INSE.FENTRYID=INSEF.FENTRYID", SrcInfo[this.SrcType].Item3);
            strSql.AppendFormat("  LEFT JOIN {0}Fin INSF ON INS.FID=INSF.FID", SrcInfo[this.SrcType].Item3);
            strSql.AppendLine("  LEFT JOIN T_BD_MATERIAL T20 ON INSE.FMATERIALID = T20.FMATERIALID");
            // Each _L table is joined on the user's LCID, so names follow the user's language.
            strSql.AppendFormat("  LEFT JOIN T_BD_MATERIAL_L T21 ON T20.FMATERIALID = T21.FMATERIALID AND T21.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString());
            strSql.AppendLine("  LEFT JOIN T_BD_MATERIALBASE TMB ON T21.FMATERIALID = TMB.FMATERIALID");
            strSql.AppendLine("  LEFT JOIN T_BD_MATERIALCATEGORY TMC ON TMB.FCATEGORYID = TMC.FCATEGORYID");
            strSql.AppendFormat(" LEFT JOIN T_BD_MATERIALCATEGORY_L TMCL ON TMB.FCATEGORYID = TMCL.FCATEGORYID AND TMCL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString());
            strSql.AppendLine("  LEFT JOIN T_BD_SUPPLIER TSUP ON INS.FSUPPLIERID = TSUP.FSUPPLIERID");
            strSql.AppendFormat(" LEFT JOIN T_BD_SUPPLIER_L TSUPL ON TSUP.FSUPPLIERID = TSUPL.FSUPPLIERID AND TSUPL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString());
            strSql.AppendLine("  LEFT JOIN T_ORG_Organizations TORG ON INS.FPURCHASEORGID = TORG.FORGID");
            strSql.AppendFormat(" LEFT JOIN T_ORG_Organizations_L TORGL ON TORG.FORGID = TORGL.FORGID AND TORGL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString());
            strSql.AppendLine("  LEFT JOIN t_BD_MaterialBase T22 ON T20.FMATERIALID=T22.FMATERIALID");
            strSql.AppendLine("  LEFT JOIN t_BD_MaterialStock T23 ON T20.FMATERIALID=T23.FMATERIALID");
            strSql.AppendLine("  LEFT JOIN t_bd_MaterialPurchase T24 ON T20.FMATERIALID=T24.FMATERIALID");
            strSql.AppendLine("  LEFT JOIN t_BD_Unit TU ON TU.FUNITID=INSE.FUNITID --单位表 获取精度 ");
            strSql.AppendLine("  LEFT JOIN T_BD_CURRENCY CU ON CU.FCURRENCYID=INSF.FSETTLECURRID   --获取单价,金额的精度");
            strSql.AppendFormat("  LEFT JOIN t_BD_Unit_L T26 ON T22.FBASEUNITID=T26.FUNITID AND T26.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString());
            strSql.AppendFormat("  LEFT JOIN t_BD_Unit_L T27 ON T23.FSTOREUNITID=T27.FUNITID AND T27.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString());
            strSql.AppendFormat("  LEFT JOIN t_BD_Unit_L T28 ON T24.FPURCHASEUNITID=T28.FUNITID AND T28.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString());
            strSql.AppendLine("  LEFT JOIN t_BD_Supplier T30 ON INS.FSUPPLIERID=T30.FSUPPLIERID");
            strSql.AppendFormat("  LEFT JOIN t_BD_Supplier_L T31 ON T30.FSUPPLIERID=T31.FSUPPLIERID AND T31.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString());
            // The filter pieces are plain SQL fragments starting with AND, appended after the
            // fixed business-type condition.
            strSql.AppendFormat(" WHERE 1=1 AND INS.FBUSINESSTYPE='CG' {0}{1};", this.GetWhere(filter), this.getAdvancedWhere(filter));

            strSql.AppendLine(string.Format(" INSERT INTO {0}", tmpFullRptTbl));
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
            strSql.AppendLine("  FLOTNO, ");
            strSql.AppendLine("  FSUPPLIERNUMBER,");
            strSql.AppendLine("  FSUPPLIERNAME,");
            strSql.AppendLine("  FBASEUNITQTY, ");
            strSql.AppendLine("  FBASEUNITPRICE, ");
            strSql.AppendLine("  FPURUNITQTY, ");
            strSql.AppendLine("  FPURUNITPRICE, ");
            strSql.AppendLine("  FAMOUNT_LC, ");
            strSql.AppendLine("  FDATE, ");
            strSql.AppendLine("  FQtyDecimal,");
            strSql.AppendLine("  FPriceDecimal,");
            strSql.AppendLine("  FAmountDecimal,");
            strSql.AppendLine("  FDATATYPE ");
            strSql.AppendLine(" )");
            // This relies on #AAA's column order; see the comment on the SELECT INTO #AAA above.
            strSql.AppendLine(" select * from #AAA;");
            // #AAA is dropped at once so the next run can create it again with SELECT INTO.
            strSql.AppendLine(" drop table #AAA;");
            #region 处理临时动态价格表
            // Grouping removes duplicate prices for the same organization, material and date.
            // ROW_NUMBER orders by material, then date descending, across all organizations. So
            // within any organization and material pair, the smallest FIDENTITYID belongs to the
            // latest date. Rows on the same date are not ordered any further.
            strSql.AppendLine(string.Format("INSERT INTO {0}", this.tmpRptPriceTbl));
            strSql.AppendLine("(FPURCHASEORGID,FMATERIALID,FDATE,FPRICE,FIDENTITYID)");
            strSql.AppendLine("SELECT FPURORGID,FMATERIALID,FDATE,FPURUNITPRICE,");
            strSql.AppendLine("ROW_NUMBER() OVER(ORDER BY FMATERIALID,FDATE desc) FIDENTITYID");
            strSql.AppendLine(string.Format("FROM {0}",  this.tmpFullRptTbl));
            strSql.AppendLine("GROUP BY FPURORGID,FDATE,FMATERIALID,FPURUNITPRICE");
            strSql.AppendLine("ORDER BY FDATE DESC");

            #endregion
            
            // The insert is positional. The select list's FPURCHASEUNITID and FPURCHASEUNITNAME
            // fill FUNITID and FUNITNAME, and the FMATCATEGORYNAME alias lands in
            // FMATERIALTYPENAME, so the report unit is the purchase unit.
            strSql.AppendLine(string.Format("INSERT INTO {0} ( ", this.tmpRptTbl));
            strSql.AppendLine("  FPURORGID,");
            strSql.AppendLine("  FPURORGNAME,");
            strSql.AppendLine("  FMATERIALTYPENAME,");
            strSql.AppendLine("  FLOTNO,");
            strSql.AppendLine("  FSUPPLIERNUMBER,");
            strSql.AppendLine("  FSUPPLIERNAME,");
            strSql.AppendLine("  FMATERIALID, ");
            strSql.AppendLine("  FMATERIALNO, ");
            strSql.AppendLine("  FMATERIALNAME, ");
            strSql.AppendLine("  FMATERIALMODEL, ");
            strSql.AppendLine("  FUNITID,");
            strSql.AppendLine("  FUNITNAME,");
            strSql.AppendLine("  FAVEPRICE, ");
            strSql.AppendLine("  FNEWPRICE1, ");
            strSql.AppendLine("  FNEWPRICE2, ");
            strSql.AppendLine("  FNEWPRICE3 ");
            strSql.AppendLine("  ) ");
            strSql.AppendLine("  SELECT FPURORGID,FPURORGNAME,FMATERIALTYPENAME FMATCATEGORYNAME,FLOTNO,FSUPPLIERNUMBER,FSUPPLIERNAME,FMATERIALID,");
            strSql.AppendLine("  FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FPURCHASEUNITID,FPURCHASEUNITNAME,");
            // The weighted average price is the total local amount divided by the total purchase
            // quantity. Example: 5 units for 50 and 15 units for 120 give 170/20 = 8.5. The three
            // other price columns start at 0 and are filled by the updates that follow.
            strSql.AppendLine("  SUM(ISNULL(FAMOUNT_LC,0))/SUM(ISNULL(FPURUNITQTY,0)) FAVEPRICE,0 FNEWPRICE1,0 FNEWPRICE2,0 FNEWPRICE3");
            strSql.AppendLine(string.Format("  FROM {0}", tmpFullRptTbl));
            strSql.AppendLine("  GROUP BY FPURORGID,FMATERIALID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FPURCHASEUNITID,FPURCHASEUNITNAME,");
            strSql.AppendLine("  FPURORGNAME,FMATERIALTYPENAME,FLOTNO,FSUPPLIERNUMBER,FSUPPLIERNAME");
            // The price updates match rows only on organization and material. Summary rows that
            // differ by supplier, lot or category therefore get the same latest, highest and
            // lowest price.
            strSql.AppendLine(" CREATE TABLE #TMP_TOPPRICE ( ");
            strSql.AppendLine(" FIDENTITYID INT NOT NULL DEFAULT(0),");
            strSql.AppendLine(" FPURCHASEORGID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FMATERIALID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FDATE DATETIME, ");
            strSql.AppendLine(" FPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0) ");
            strSql.AppendLine(" ) ");
            // Keeps one price-history row per organization and material: the one with the smallest
            // FIDENTITYID, which is the most recent date.
            strSql.AppendLine(" INSERT INTO #TMP_TOPPRICE(FIDENTITYID, FPURCHASEORGID, FMATERIALID, FDATE, FPRICE)");
            strSql.AppendLine(" SELECT A.FIDENTITYID, A.FPURCHASEORGID, A.FMATERIALID, A.FDATE, A.FPRICE");
            strSql.AppendLine(string.Format(" FROM {0} A",tmpRptPriceTbl));
            strSql.AppendLine(" INNER JOIN");
            strSql.AppendLine(" (");
            strSql.AppendLine(" SELECT MIN(FIDENTITYID) AS FIDENTITYID ");
            strSql.AppendLine(string.Format(" FROM {0}", tmpRptPriceTbl));
            strSql.AppendLine(" GROUP BY FPURCHASEORGID, FMATERIALID");
            strSql.AppendLine(" ) B ON A.FIDENTITYID = B.FIDENTITYID");
            // Copies the latest price, its date and its history row number into the summary. The
            // subquery matches only positive prices.
            strSql.AppendFormat(" UPDATE {0} as a set (FNEWPRICE1,FDATE1,FPRICEORDERID)=", tmpRptTbl);
            strSql.AppendLine("(SELECT b.FPRICE,b.FDATE,b.FIDENTITYID FROM #TMP_TOPPRICE b ");
            strSql.AppendLine(" WHERE a.FPURORGID=b.FPURCHASEORGID and a.FMATERIALID=b.FMATERIALID AND b.FPrice>0 )");
            strSql.AppendLine(" TRUNCATE TABLE #TMP_TOPPRICE");
            // The highest and lowest prices are taken over every history price for the
            // organization and material. Zero prices are not excluded here, unlike in the
            // latest-price step.
            strSql.AppendFormat(" UPDATE {0} as a set (FNEWPRICE2,FNEWPRICE3)=", tmpRptTbl);
            strSql.AppendFormat("(SELECT b.FMaxPRICE,b.FMinPrice FROM (SELECT FPURCHASEORGID, FMATERIALID,Min(FPRICE) FMinPrice,Max(FPRICE) FMaxPrice FROM {0} group by FPURCHASEORGID, FMATERIALID) b", tmpRptPriceTbl);
            strSql.AppendLine(" WHERE a.FPURORGID=b.FPURCHASEORGID and a.FMATERIALID=b.FMATERIALID )");
            // The precisions come from any one detail row of the same material, taken with top 1
            // and no ordering and without regard to organization.
            strSql.AppendLine(string.Format(" UPDATE {0} as a set (FQtyDecimal,FPriceDecimal,FAmountDecimal)=", tmpRptTbl));
            strSql.AppendLine(string.Format("(SELECT top 1 b.FQtyDecimal,b.FPriceDecimal,b.FAmountDecimal FROM {0} b ", tmpFullRptTbl));
            strSql.AppendLine("WHERE a.FMATERIALID=b.FMATERIALID)");
            // With no user sort, rows are numbered by organization name, supplier number and
            // material number. These are column names of tmpRptTbl, because the ROW_NUMBER below
            // is evaluated over that table rather than over the output aliases.
            if (filter.FilterParameter.SortString == "") {
                sumOrderby = "FPURORGNAME, FSUPPLIERNUMBER, FMATERIALNO";
            }
            else
            {
                sumOrderby = filter.FilterParameter.SortString;
            }          
            // The final SELECT INTO gives tableName a FIDENTITYID column numbered in the chosen
            // sort order.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);
            strSql.AppendLine(" SELECT FPURORGNAME,FSUPPLIERNUMBER,FSUPPLIERNAME,FMATERIALNO FMATERIALNUMBER,FMATERIALNAME FMATERIALNAME,");
            strSql.AppendLine(" FMATERIALMODEL,FLOTNO,FUNITNAME,FAVEPRICE,FNEWPRICE1,FNEWPRICE2,FNEWPRICE3,");
            strSql.AppendLine(" FMATERIALTYPENAME FMATCATEGORYNAME,FQtyDecimal,FPriceDecimal,FAmountDecimal");
            // SELECT INTO creates tableName here, so that table must not exist before the batch
            // runs.
            strSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, this.tmpRptTbl));
            strSql.AppendLine(string.Format(" {0}", orderBy));
            // The working tables are emptied but kept, so a later run in the same instance starts
            // from empty tables.
            strSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", this.tmpFullRptTbl));
            strSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", this.tmpRptTbl));
            strSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", this.tmpRptPriceTbl));

            return strSql.ToString();
        }
        /// <summary>
        /// Every condition begins with AND, to follow the fixed WHERE 1=1 in GetRptDataSql.
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder whereSql = new StringBuilder();
            DynamicObject objCustomFilter = filter.FilterParameter.CustomFilter;
            // Without a purchase organization the query adds 1<>1 and returns no rows. The date
            // range is also read only in this branch.
            if (GetDataByKey(objCustomFilter, "PurchaseOrgId").Length > 0)
            {
                // Only digits and commas are kept, so a stored value like "1, 100" becomes "1,100"
                // inside the IN list.
                string orgIds = new string(objCustomFilter["PurchaseOrgId"].ToString().Where(c => char.IsDigit(c) || c == ',').ToArray());
                whereSql.AppendLine(string.Format(" AND INS.FPURCHASEORGID IN ({0})", orgIds));
                dtBeginDate = Convert.ToDateTime(GetDataByKey(objCustomFilter, "BeginDate"));
                dtEndDate = Convert.ToDateTime(GetDataByKey(objCustomFilter, "EndDate"));
                // BETWEEN includes both the begin date and the end date, which are also kept in
                // dtBeginDate and dtEndDate.
                whereSql.AppendLine(string.Format(" AND INS.FDATE BETWEEN '{0}' AND '{1}' ", dtBeginDate, dtEndDate));
            }
            else
            {
                whereSql.AppendLine(" AND 1<>1");
            }
            // An _id value of "0" means nothing was picked, so the condition is skipped. The
            // category must match exactly, while material and lot numbers below are inclusive
            // ranges compared as strings.
            if (objCustomFilter["BeginCategoryID_id"].ToString() != "0")
            {
                // Single quotes in the number are doubled before it is placed inside the quoted
                // literal.
                whereSql.AppendLine(string.Format(" AND TMC.FNumber = '{0}'", ((DynamicObject)objCustomFilter["BeginCategoryID"])["Number"].ToString().Replace("'", "''")));
            }
            if (objCustomFilter["BeginMaterialId_id"].ToString() != "0")
            {
                whereSql.AppendLine(string.Format(" AND T20.FNumber >= '{0}'", ((DynamicObject)objCustomFilter["BeginMaterialId"])["Number"].ToString().Replace("'", "''")));
            }
            if (objCustomFilter["EndMaterialId_id"].ToString() != "0")
            {
                whereSql.AppendLine(string.Format(" AND T20.FNumber <= '{0}'", ((DynamicObject)objCustomFilter["EndMaterialId"])["Number"].ToString().Replace("'", "''")));
            }
            if (objCustomFilter["BeginLotNo_id"].ToString() != "0")
            {
                whereSql.AppendLine(string.Format(" AND INSE.FLOT_TEXT >= '{0}'", ((DynamicObject)objCustomFilter["BeginLotNo"])["Number"].ToString().Replace("'", "''")));
            }
            if (objCustomFilter["EndLotNo_id"].ToString() != "0")
            {
                whereSql.AppendLine(string.Format(" AND INSE.FLOT_TEXT <= '{0}'", ((DynamicObject)objCustomFilter["EndLotNo"])["Number"].ToString().Replace("'", "''")));
            }
            // Only documents in status 'C' are always included, whatever other filters are set.
            whereSql.AppendLine(" AND INS.FDOCUMENTSTATUS IN ('C')");
            return whereSql.ToString();
        }

        /// <summary>
        /// The whole script goes out as a single SqlObject without parameters, so all statements
        /// run in one batch and keep their order.
        /// </summary>
        private void SetRptData(string tableName, IRptParams filter)
        {
            List<SqlObject> listSql = new List<SqlObject>();

            #region 插入数据
            StringBuilder rptDataSql = new StringBuilder();
            rptDataSql.AppendLine(GetRptDataSql(tableName, filter));
            listSql.Add(new SqlObject(rptDataSql.ToString(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, listSql);
            #endregion
        }
        
        /// <summary>
        /// Maps the advanced filter's field keys to the joined table aliases by text replacement.
        /// Replace is case-sensitive, so FMatName does not touch FMATERIALTYPENAME. FBeginDate and
        /// FEndDate both map to INS.FDATE.
        /// </summary>
        private string getAdvancedWhere(IRptParams filter)
        {
            string FilterString = "";
            FilterString = filter.FilterParameter.FilterString.Trim();
            FilterString = FilterString.Replace("FPurOrgNumber", "TORG.FNUMBER");
            FilterString = FilterString.Replace("FPurOrgName", "TORGL.FNAME");
            FilterString = FilterString.Replace("FMATERIALTYPENO", "TMC.FNUMBER");
            FilterString = FilterString.Replace("FMATERIALTYPENAME", "TMCL.FName");
            FilterString = FilterString.Replace("FMatNumber", "T20.FNUMBER");
            FilterString = FilterString.Replace("FMatName", "T21.FNAME");
            FilterString = FilterString.Replace("FMatModel", "T21.FSPECIFICATION");
            FilterString = FilterString.Replace("FBeginDate", "INS.FDATE");
            FilterString = FilterString.Replace("FEndDate", "INS.FDATE");
            FilterString = FilterString.Replace("FSupNumber", "TSUP.FNUMBER");
            FilterString = FilterString.Replace("FSupName", "TSUPL.FNAME");
            FilterString = FilterString.Replace("FLotNo", "INSE.FLOT_TEXT");
            // An empty filter adds nothing. Otherwise it is prefixed with AND; for example
            // "FMatNumber = 'A01'" becomes " AND T20.FNUMBER = 'A01'".
            if (FilterString != "")
            {
                FilterString = " AND " + FilterString;
            }
            return FilterString;
        }
        /// <summary>
        /// Holds the sort expression chosen in GetRptDataSql, either the default or the user's
        /// SortString.
        /// </summary>
        string sumOrderby = string.Empty;
        string orderBy = string.Empty;
    }
}
