/*
 * Builds a report that pairs each purchase in-stock entry with the payable entries linked to it.
 * It shows received and payable quantity, unit price and amount side by side, with their
 * differences. Initialize creates one private staging table per report instance. On each query,
 * BuilderReportSqlAndTempTable merges the custom filter and the advanced filter into one SQL
 * condition and stores it in QuickFilterString, and SetRptData then runs the batch built by
 * GetRptDataSql. That batch fills the staging table, copies it with a row number into the
 * framework's result table, and empties the staging table again. BuildRptHeader and
 * GetSummaryColumnInfo describe the visible columns and which of them are totalled.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata;
using System;
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.SqlBuilder;
using System.ComponentModel;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Resource;
using Kingdee.BOS.App;
using IxbeNo.FIN.HS.App.Report;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    [Description("外购（直拨）入库单与应付价格差异表服务端插件")]
    public class DE_SCMH_InStockPayableDifRpt : DE_SCMH_InStockPayableDifRptCommon
    {
        /// <summary>
        /// Sort expression for the ROW_NUMBER that numbers result rows. Every GetRptDataSql call
        /// sets it from the user's sort string, falling back to FSTOCKORGID when that string is
        /// empty.
        /// </summary>
        private string sumOrderby = string.Empty;
        bool onlyShowSummary;
        protected RptEnums.Enu_SummaryBasis_GrossProfit summaryBasis;
        List<SqlObject> lstSql2 = new List<SqlObject>();
        List<SqlObject> lstSql = new List<SqlObject>();
        StringBuilder tempSql = new StringBuilder();
     

        DynamicObject custFilter;
        /// <summary>
        /// Appended verbatim after the SELECT … INTO in GetRptDataSql. string.Format writes a null
        /// value as nothing, so when this is unset no clause is added there.
        /// </summary>
        string orderBy;

        StringBuilder sbSql = new StringBuilder();
        IDBService service = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();

        public override void Initialize()
        {
            this.ReportProperty.ReportType = Kingdee.BOS.Core.Report.ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.DetailReportType = Kingdee.BOS.Core.Report.ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("外购（直拨）入库单与应付价格差异表", "016003000000113", SubSystemType.SCM), base.Context.UserLocale.LCID);

            // Each pair maps an ID column of the result table to the name column displayed in its
            // place. Every name column listed here is filled by the INSERT in GetRptDataSql, so
            // the result table has both columns of each pair.
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns = new Dictionary<string, string>();
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FSTOCKORGID", "FSTOCKORGNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FSTOCKDEPTID", "FSTOCKDEPTNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FPURCHASEORGID", "FPURCHASEORGNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FSUPPLIERID", "FSUPPLIERNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FPURCHASERID", "FPURCHASERNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FMATERIALID", "FMATERIALNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FUNITID", "FUNITNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FSETTLEORGID", "FSETTLEORGNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FMODIFIERID", "FMODIFIERNAME");



            this.ReportProperty.SimpleAllCols = false;
            // Group summary is switched on; the columns to total are declared in
            // GetSummaryColumnInfo.
            this.ReportProperty.IsGroupSummary = true;
            SetDecimalControl();
            //生成表
            CreateDataTable();

     

            base.Initialize();
        }

        public override Kingdee.BOS.Core.Report.ReportTitles GetReportTitles(IRptParams filter)
        {
            return BuildRptTitle(filter);
        }

        public override Kingdee.BOS.Core.Report.ReportHeader GetReportHeaders(IRptParams filter)
        {
            return BuildRptHeader(filter);
        }

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
           
            //处理过滤条件
            filter.FilterParameter.QuickFilterString = ContactString(GetWhere(filter), this.getAdvancedWhere(filter));
            SetRptData(tableName, filter);//处理数据
        }

        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        ///  重写关闭报表方法，清空临时表
        /// </summary>
        public override void CloseReportInstance()
        {
            DropTmpTbl();
            base.CloseReportInstance();
        }
        /// <summary>
        /// 报表表头
        /// </summary>
        /// <returns></returns>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            // Column keys must equal column names of the table created in CreateDataTable. Keys
            // such as FSTOCKORGID that have a display mapping in Initialize show the mapped name
            // column instead of the ID.
            ReportHeader header = new ReportHeader();
            ListHeader lh;
            header.AddChild("FSTOCKORGID", new LocaleValue(ResManager.LoadKDString("收料组织", "016003000000114", SubSystemType.SCM)));
            header.AddChild("FSTOCKDEPTID", new LocaleValue(ResManager.LoadKDString("收料部门", "016003000000115", SubSystemType.SCM)));
            header.AddChild("FPURCHASEORGID", new LocaleValue(ResManager.LoadKDString("采购组织", "016003000000116", SubSystemType.SCM)));
            header.AddChild("FSUPPLIERNO", new LocaleValue(ResManager.LoadKDString("供应商编码", "016003000000117", SubSystemType.SCM)));
            header.AddChild("FSUPPLIERNAME", new LocaleValue(ResManager.LoadKDString("供应商名称", "016003000000118", SubSystemType.SCM)));
            header.AddChild("FPURCHASERNO", new LocaleValue(ResManager.LoadKDString("采购员编码", "016003000000117", SubSystemType.SCM)));
            // The ID column carries the purchaser-name caption because Initialize maps
            // FPURCHASERID to FPURCHASERNAME for display.
            header.AddChild("FPURCHASERID", new LocaleValue(ResManager.LoadKDString("采购员名称", "016003000000118", SubSystemType.SCM)));
            header.AddChild("FMATERIALNO", new LocaleValue(ResManager.LoadKDString("物料编码", "016053000000034", SubSystemType.SCM)));
            header.AddChild("FMATERIALNAME", new LocaleValue(ResManager.LoadKDString("物料名称", "016053000000035", SubSystemType.SCM)));
            header.AddChild("FMATERIALMODEL", new LocaleValue(ResManager.LoadKDString("规格型号", "016003000000046", SubSystemType.SCM)));
            header.AddChild("FUNITID", new LocaleValue(ResManager.LoadKDString("单位", "016003000000119", SubSystemType.SCM)));
            header.AddChild("FSETTLEORGID", new LocaleValue(ResManager.LoadKDString("结算组织", "016003000000120", SubSystemType.SCM)));

            // Three parent headers group the in-stock, payable and difference columns under one
            // caption each; the numeric children also pass a SQL storage type.
            lh = header.AddChild();
            lh.Caption = new LocaleValue(ResManager.LoadKDString("入库", "016003000000121", SubSystemType.SCM));
            lh.AddChild("FRECBILLNO", new LocaleValue(ResManager.LoadKDString("入库单号", "016003000000122", SubSystemType.SCM)));
            lh.AddChild("FRECDATE", new LocaleValue(ResManager.LoadKDString("入库日期", "016003000000123", SubSystemType.SCM)));
            lh.AddChild("FRECQTY", new LocaleValue(ResManager.LoadKDString("入库数量", "016003000000124", SubSystemType.SCM)), SqlStorageType.SqlDecimal, true);
            lh.AddChild("FRECPRICE", new LocaleValue(ResManager.LoadKDString("入库单价", "016003000000125", SubSystemType.SCM)), SqlStorageType.SqlDecimal, true);
            lh.AddChild("FRECAMOUNT", new LocaleValue(ResManager.LoadKDString("入库金额", "016003000000126", SubSystemType.SCM)), SqlStorageType.SqlMoney, true);

            lh = header.AddChild();
            lh.Caption = new LocaleValue(ResManager.LoadKDString("应付", "016003000000127", SubSystemType.SCM));
            lh.AddChild("FPAYBILLNO", new LocaleValue(ResManager.LoadKDString("应付单号", "016003000000128", SubSystemType.SCM)));
            lh.AddChild("FPAYDATE", new LocaleValue(ResManager.LoadKDString("业务日期", "016003000000129", SubSystemType.SCM)));
            lh.AddChild("FPAYQTY", new LocaleValue(ResManager.LoadKDString("应付数量", "016003000000130", SubSystemType.SCM)), SqlStorageType.SqlDecimal, true);
            lh.AddChild("FPAYPRICE", new LocaleValue(ResManager.LoadKDString("应付单价", "016003000000131", SubSystemType.SCM)), SqlStorageType.SqlDecimal, true);
            lh.AddChild("FPAYAMOUNT", new LocaleValue(ResManager.LoadKDString("应付金额", "016003000000132", SubSystemType.SCM)), SqlStorageType.SqlMoney, true);


            lh = header.AddChild();
            lh.Caption = new LocaleValue(ResManager.LoadKDString("差异", "016003000000133", SubSystemType.SCM));
            lh.AddChild("FDIFQTY", new LocaleValue(ResManager.LoadKDString("差异数量", "016003000000134", SubSystemType.SCM)), SqlStorageType.SqlDecimal, true);
            lh.AddChild("FDIFPRICE", new LocaleValue(ResManager.LoadKDString("差异单价", "016003000000135", SubSystemType.SCM)), SqlStorageType.SqlMoney, true);
            lh.AddChild("FDIFAMOUNT", new LocaleValue(ResManager.LoadKDString("差异金额", "016003000000136", SubSystemType.SCM)), SqlStorageType.SqlMoney, true);
            header.AddChild("FMODIFYDATE", new LocaleValue(ResManager.LoadKDString("调整时间", "016003000000137", SubSystemType.SCM)));
            header.AddChild("FMODIFIERID", new LocaleValue(ResManager.LoadKDString("调整人", "016003000000138", SubSystemType.SCM)));


            return header;
        }
        void SetRptData(string tableName, IRptParams filter)
		{
		    // The whole text from GetRptDataSql (insert into staging, copy into tableName,
		    // truncate staging) goes into one parameterless SqlObject. All three statements
		    // therefore run in that order in a single ExecuteBatch call.
		    List<SqlObject> list = new List<SqlObject>();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(GetRptDataSql(tableName, filter));
            list.Add(new SqlObject(sql.ToString(), new List<SqlParam>()));

            DBUtils.ExecuteBatch(base.Context, list);
        }


        protected void CreateDataTable()
        {
            IDBService idb = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            // A fresh temporary table name from the platform is kept in tmpRptTbl, which
            // GetRptDataSql uses as the staging table for the INSERT, the copy and the TRUNCATE.
            tmpRptTbl = idb.CreateTemporaryTableName(this.Context);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("CREATE TABLE {0} ( ", this.tmpRptTbl));
            // These columns and names are the contract for the INSERT column list and the final
            // SELECT in GetRptDataSql, and for the header keys in BuildRptHeader. Adding or
            // renaming a column means changing every one of those places together.
            sb.AppendLine("     FGUID VARCHAR(36) NULL, ");
            sb.AppendLine("     FSTOCKORGID INT NULL DEFAULT(0),					        --收料组织ID");
            sb.AppendLine("     FSTOCKORGNAME NVARCHAR(100) NULL DEFAULT(''),			--收料组织名称");
            sb.AppendLine("     FSTOCKDEPTID INT NULL DEFAULT(0),						--收料部门ID");
            sb.AppendLine("     FSTOCKDEPTNAME NVARCHAR(100) NULL DEFAULT(''),			--收料部门名称");
            sb.AppendLine("     FPURCHASEORGID INT NULL DEFAULT(0),						--采购组织ID");
            sb.AppendLine("     FPURCHASEORGNAME NVARCHAR(100) NOT NULL DEFAULT(''),			--采购组织名称");
            sb.AppendLine("     FSUPPLIERID INT NULL DEFAULT(0),					    	--供应商ID");
            sb.AppendLine("     FSUPPLIERNO NVARCHAR(100) NULL DEFAULT(''),		    		--供应商编码");
            sb.AppendLine("     FSUPPLIERNAME NVARCHAR(100)  NOT NULL DEFAULT(''),				--供应商名称");
            // A DEFAULT applies only when an INSERT leaves the column out, not when it explicitly
            // inserts NULL. The NOT NULL text columns therefore need non-null values from the
            // SELECT in GetRptDataSql.
            sb.AppendLine(" 	FPURCHASERID INT NOT NULL DEFAULT(0),                        --采购员ID");
            sb.AppendLine(" 	FPURCHASERNO NVARCHAR(100) NOT NULL DEFAULT(''),            --采购员编码");
            sb.AppendLine(" 	FPURCHASERNAME NVARCHAR(100) NOT NULL DEFAULT(''),          --采购员名称");
            sb.AppendLine("     FMATERIALID INT NOT NULL DEFAULT(0),						    	--物料ID");
            sb.AppendLine("     FMATERIALNO NVARCHAR(100) NOT NULL DEFAULT(''),	         	--物料编码");
            sb.AppendLine("     FMATERIALNAME NVARCHAR(100)  NOT NULL DEFAULT(''),				--物料名称");
            sb.AppendLine("     FMATERIALMODEL NVARCHAR(100)  NOT NULL DEFAULT(''),			    --规格型号");
            sb.AppendLine("     FUNITID INT NOT NULL DEFAULT(0),						    	--单位ID");
            sb.AppendLine("     FUNITNAME NVARCHAR(100)  NOT NULL DEFAULT(''),					--单位名称");
            sb.AppendLine("     FSETTLEORGID INT NOT NULL DEFAULT(0),						    --结算组织ID");
            sb.AppendLine("     FSETTLEORGNAME NVARCHAR(100)  NOT NULL DEFAULT(''),				--结算组织名称");
            sb.AppendLine("     FRECBILLNO NVARCHAR(100)  NOT NULL DEFAULT(''),					--入库单号");
            sb.AppendLine("     FRECDATE DATETIME NULL,						    --入库日期"); 
            sb.AppendLine("     FRECQTY DECIMAL(23,10) NOT NULL DEFAULT(0),			    	--入库数量");
            sb.AppendLine("     FRECPRICE DECIMAL(23,10) NOT NULL DEFAULT(0),					--入库单价");
            sb.AppendLine("     FRECAMOUNT DECIMAL(23,10) NOT NULL DEFAULT(0),			    	--入库金额");
            sb.AppendLine("     FPAYBILLNO NVARCHAR(100)  NOT NULL DEFAULT(''),					--应付单号");
            sb.AppendLine("     FPAYDATE DATETIME NULL,						    --业务日期");
            sb.AppendLine("     FPAYQTY DECIMAL(23,10) NOT NULL DEFAULT(0),				        --应付数量");
            sb.AppendLine("     FPAYPRICE DECIMAL(23,10) NOT NULL DEFAULT(0),					--应付单价");
            sb.AppendLine("     FPAYAMOUNT DECIMAL(23,10) NOT NULL DEFAULT(0),			        --应付金额");
            sb.AppendLine("     FDIFQTY DECIMAL(23,10) NOT NULL DEFAULT(0),				        --差异数量");
            sb.AppendLine("     FDIFPRICE DECIMAL(23,10) NOT NULL DEFAULT(0),					--差异单价");
            sb.AppendLine("     FDIFAMOUNT DECIMAL(23,10) NOT NULL DEFAULT(0),			        --差异金额");
            sb.AppendLine("     FMODIFIERID INT NOT NULL DEFAULT(0),						    --调整人ID");
            sb.AppendLine("     FMODIFIERNAME NVARCHAR(100)  NULL,								--调整人姓名");
            sb.AppendLine("     FMODIFYDATE DATETIME NULL,						                --调整日期");
            // The three precision columns hold a per-row decimal count for price, amount and
            // quantity. GetRptDataSql fills price and amount with 2 and quantity with the
            // precision of the material's purchase unit.
            sb.AppendLine("     FPriceDecimal int  null default (0),--单价精度控制字段 ");
            sb.AppendLine("     FAmountDecimal int  null default (0),--金额精度控制字段 ");
            sb.AppendLine("     FQtyDecimal int  null default (0), --数量精度控制字段");
            sb.AppendLine("     FORDER  VARCHAR(10) not null default(''), --排序");
            sb.AppendLine("     FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
            sb.AppendLine(" ) ");


            // RequiresNew runs the CREATE TABLE in its own transaction and commits it there,
            // independent of any surrounding transaction.
            using (var ts = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, sb.ToString());
                ts.Complete();
            }
        }

        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            /************************************临时表数据*************************/
            StringBuilder sb = new StringBuilder();

            // The column list names every staging column except FGUID and FORDER, which keep their
            // defaults. Its order must match the SELECT list below position by position.
            sb.AppendLine(string.Format(" INSERT INTO {0}", this.tmpRptTbl));
            sb.AppendLine(" (");
            //临时表字段
            sb.AppendLine("     FSTOCKORGID,					        --收料组织ID");
            sb.AppendLine("     FSTOCKORGNAME,			                --收料组织名称");
            sb.AppendLine("     FSTOCKDEPTID,						    --收料部门ID");
            sb.AppendLine("     FSTOCKDEPTNAME,			                --收料部门名称");
            sb.AppendLine("     FPURCHASEORGID,						    --采购组织ID");
            sb.AppendLine("     FPURCHASEORGNAME,			            --采购组织名称");
            sb.AppendLine("     FSUPPLIERID,					    	--供应商ID");
            sb.AppendLine("     FSUPPLIERNO,		    		        --供应商编码");
            sb.AppendLine("     FSUPPLIERNAME,				            --供应商名称");
            sb.AppendLine(" 	FPURCHASERID,                        --采购员ID");
            sb.AppendLine(" 	FPURCHASERNO,                        --采购员编码");
            sb.AppendLine(" 	FPURCHASERNAME,                      --采购员名称");
            sb.AppendLine("     FMATERIALID,						    --物料ID");
            sb.AppendLine("     FMATERIALNO,	         	        --物料编码");
            sb.AppendLine("     FMATERIALNAME,				            --物料名称");
            sb.AppendLine("     FMATERIALMODEL,				            --规格型号");
            sb.AppendLine("     FUNITID,						    	--单位ID");
            sb.AppendLine("     FUNITNAME,					            --单位名称");
            sb.AppendLine("     FSETTLEORGID,						    --结算组织ID");
            sb.AppendLine("     FSETTLEORGNAME,				            --结算组织名称");
            sb.AppendLine("     FRECBILLNO,					            --入库单号");
            sb.AppendLine("     FRECDATE,					            --入库日期"); 
            sb.AppendLine("     FRECQTY,			    	            --入库数量");
            sb.AppendLine("     FRECPRICE,					            --入库单价");
            sb.AppendLine("     FRECAMOUNT,			    	        --入库金额");
            sb.AppendLine("     FPAYBILLNO,					            --应付单号");
            sb.AppendLine("     FPAYDATE,					            --业务日期");
            sb.AppendLine("     FPAYQTY,				                --应付数量");
            sb.AppendLine("     FPAYPRICE,					            --应付单价");
            sb.AppendLine("     FPAYAMOUNT,			                --应付金额");
            sb.AppendLine("     FDIFQTY,				                --差异数量");
            sb.AppendLine("     FDIFPRICE,					            --差异单价");
            sb.AppendLine("     FDIFAMOUNT,			                --差异金额");
            sb.AppendLine("     FMODIFIERID,						    --调整人ID");
            sb.AppendLine("     FMODIFIERNAME,							--调整人姓名");
            sb.AppendLine("     FMODIFYDATE,						    --调整日期");
            sb.AppendLine("     FPriceDecimal,--单价精度控制字段 ");
            sb.AppendLine("     FAmountDecimal ,--金额精度控制字段 ");
            sb.AppendLine("     FQtyDecimal, --数量精度控制字段");
            sb.AppendLine("     FSUMSORT   --0：明细行，100:小计 101：合计，");
            sb.AppendLine(" )");

            sb.AppendLine(" SELECT TIS.FSTOCKORGID,					                --收料组织ID");
            sb.AppendLine(" Org_L.FNAME AS FSTOCKORGNAME,						    --收料组织名称");
            sb.AppendLine(" TIS.FSTOCKDEPTID,						                --收料部门ID");
            sb.AppendLine(" TDEPTL.FNAME AS FSTOCKDEPTNAME,						    --收料部门名称");
            sb.AppendLine(" TIS.FPURCHASEORGID,						                --采购组织ID");
            sb.AppendLine(" Org_l2.FNAME AS FPURCHASEORGNAME,					    --采购组织名称");
            sb.AppendLine(" TIS.FSUPPLIERID,					    	            --供应商ID");
            sb.AppendLine(" TSUP.FNUMBER AS FSUPPLIERNO,		    		        --供应商编码");
            sb.AppendLine(" TSUPL.FNAME AS FSUPPLIERNAME,				            --供应商名称");
            sb.AppendLine(" TIS.FPURCHASERID,                                       --采购员ID");
            // ISNULL is needed here because the purchaser columns are NOT NULL and the left join
            // to the buyer view yields NULL when no buyer row matches.
            sb.AppendLine(" ISNULL(TBU.FNUMBER,\'\') AS FPURCHASERNO,	                        --采购员编码");
            sb.AppendLine(" ISNULL(TBUL.FNAME,\'\') AS FPURCHASERNAME,	                        --采购员名称");
            sb.AppendLine(" TISE.FMATERIALID,						                --物料ID");
            sb.AppendLine(" TMAT.FNUMBER AS FMATERIALNO,	         	            --物料编码");
            sb.AppendLine(" TMATL.FNAME AS FMATERIALNAME,				            --物料名称");
            sb.AppendLine(" TMATL.FSPECIFICATION AS FMATERIALMODEL,				    --规格型号");
            sb.AppendLine(" TISE.FUNITID,						    	            --单位ID");
            sb.AppendLine(" TUNITL2.FNAME AS FUNITNAME,					            --单位名称");
            sb.AppendLine(" TAP.FSETTLEORGID,						                --结算组织ID");
            sb.AppendLine(" Org_l3.FNAME AS FSETTLEORGNAME,				            --结算组织名称");
            sb.AppendLine(" TIS.FBILLNO AS FRECBILLNO,					            --入库单号");
            sb.AppendLine(" TIS.FDATE AS FRECDATE,					                --入库日期"); 
            sb.AppendLine(" TISE.FREALQTY AS FRECQTY,			    	            --入库数量");
            sb.AppendLine(" TISEF.FPRICE AS FRECPRICE,					            --入库单价");
            sb.AppendLine(" TISEF.FAMOUNT AS FRECAMOUNT,			    	        --入库金额");
            sb.AppendLine(" TAP.FBILLNO AS FPAYBILLNO,					            --应付单号");
            sb.AppendLine(" TAP.FDATE AS FPAYDATE,					                --业务日期");
            sb.AppendLine(" TPE.FPRICEQTY AS FPAYQTY,				                --应付数量");
            sb.AppendLine(" TPE.FPRICE AS FPAYPRICE,					            --应付单价");
            sb.AppendLine(" TPE.FNOTAXAMOUNTFOR AS FPAYAMOUNT,			            --应付金额");
            // Differences are payable minus in-stock. For example, received 10 at 5.00 for 50.00
            // against payable 10 at 5.20 for 52.00 gives FDIFQTY 0, FDIFPRICE 0.20 and FDIFAMOUNT
            // 2.00. The payable amount used is the entry's FNOTAXAMOUNTFOR column.
            sb.AppendLine(" TPE.FPRICEQTY - TISE.FREALQTY,				            --差异数量");
            sb.AppendLine(" TPE.FPRICE - TISEF.FPRICE,					            --差异单价");
            sb.AppendLine(" TPE.FNOTAXAMOUNTFOR - TISEF.FAMOUNT,			        --差异金额");
            sb.AppendLine(" TAP.FMODIFIERID,						                --调整人ID");
            sb.AppendLine(" TUSER.FNAME AS FMODIFIERNAME,							--调整人姓名");
            sb.AppendLine(" TAP.FMODIFYDATE,						                --调整日期");
            // Price and amount precision is fixed at two decimals for every row, while quantity
            // precision is looked up per row.
            sb.AppendLine(" 2 AS FPriceDecimal,");//单价精度控制字段
            sb.AppendLine(" 2 AS FAmountDecimal,");//金额精度控制字段 
            sb.AppendLine(" TU.FPRECISION AS FQtyDecimal,"); //数量精度控制字段  
            // Every row this query writes is a detail row (FSUMSORT 0); it writes no subtotal or
            // total rows itself.
            sb.AppendLine(" 0 AS FSUMSORT  ");  

            sb.AppendLine(" ");
            // The report starts from the in-stock header and expands to one row per in-stock
            // entry. For each payable entry linked to that entry, a further row is produced, and
            // each such row compares the entry's full received quantity and amount with that one
            // payable entry.
            sb.AppendLine(" FROM t_STK_InStock TIS");
            sb.AppendLine(" --LEFT JOIN T_STK_INSTOCKFIN TISF ON TISF.FID = TIS.FID");
            sb.AppendLine(" LEFT JOIN T_STK_INSTOCKENTRY TISE ON TISE.FID = TIS.FID ");
            sb.AppendLine(" LEFT JOIN T_STK_INSTOCKENTRY_F TISEF ON TISE.FENTRYID = TISEF.FENTRYID");
            // Only link rows whose source table is the in-stock entry table are followed, so the
            // payable links tie back to in-stock entries and not to some other source document.
            sb.AppendLine(" LEFT JOIN T_AP_PAYABLE_LK TAPLK ON TISE.FENTRYID = TAPLK.FSID AND TAPLK.FSTABLENAME = 'T_STK_INSTOCKENTRY' ");
            sb.AppendLine(" LEFT JOIN T_AP_PAYABLEENTRY TPE ON TAPLK.FENTRYID = TPE.FENTRYID");
            sb.AppendLine(" LEFT JOIN T_AP_PAYABLE TAP ON TPE.FID = TAP.FID");
            sb.AppendLine(" ");
            sb.AppendLine(" LEFT JOIN T_BD_MATERIAL TMAT ON TISE.FMATERIALID = TMAT.FMATERIALID");
            // Each _L name table is restricted to the user's locale ID, so there is at most the
            // one localized name per entity the locale selects, and the names appear in the user's
            // language.
            sb.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIAL_L TMATL ON TMAT.FMATERIALID = TMATL.FMATERIALID AND TMATL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sb.AppendLine(" LEFT JOIN t_BD_MaterialBase TMATB ON TMAT.FMATERIALID=TMATB.FMATERIALID");
            sb.AppendLine(" LEFT JOIN t_bd_MaterialPurchase TMS ON TMAT.FMATERIALID = TMS.FMATERIALID								--物料采购子表");
            sb.AppendLine(" LEFT JOIN T_BD_MATERIALCATEGORY TMC ON TMATB.FCATEGORYID = TMC.FCATEGORYID								--物料类别");
            sb.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIALCATEGORY_L TMCL ON TMATB.FCATEGORYID = TMCL.FCATEGORYID AND TMCL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sb.AppendLine(" LEFT JOIN T_ORG_Organizations ORG ON TIS.FSTOCKORGID = ORG.FORGID");
            sb.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations_L Org_L ON TIS.FSTOCKORGID=Org_L.FORGID AND Org_L.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sb.AppendLine(" LEFT JOIN T_ORG_Organizations ORG2 ON TIS.FPURCHASEORGID = ORG2.FORGID");
            sb.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations_L Org_L2 ON TIS.FPURCHASEORGID=Org_L2.FORGID AND Org_L2.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sb.AppendLine(" LEFT JOIN T_ORG_Organizations ORG3 ON TAP.FSETTLEORGID = ORG3.FORGID");
            sb.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations_L Org_L3 ON TAP.FSETTLEORGID=Org_L3.FORGID AND Org_L3.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            // Quantity precision comes from the material's purchase unit (TMS.FPURCHASEUNITID),
            // not from the entry's own unit TISE.FUNITID, which is used only for FUNITNAME.
            sb.AppendLine(" LEFT JOIN t_BD_Unit TU ON TU.FUNITID=TMS.FPURCHASEUNITID								--单位表 获取精度 --关联采购单位");
            sb.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L TUNITL1 ON TMATB.FBASEUNITID=TUNITL1.FUNITID AND TUNITL1.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sb.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L TUNITL2 ON TISE.FUNITID=TUNITL2.FUNITID AND TUNITL2.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sb.AppendLine(" LEFT JOIN T_BD_UNITCONVERTRATE TBUC ON TBUC.FUNITID = TU.FUNITID									--基本计量单位换算成库存计量单位");
            sb.AppendLine(" --LEFT JOIN T_BD_CURRENCY CU ON CU.FCURRENCYID=INS.FCurrencyId										--获取单价,金额的精度");
            sb.AppendLine(" LEFT JOIN T_BD_DEPARTMENT TDEPT ON TIS.FSTOCKDEPTID = TDEPT.FDEPTID");
            sb.AppendLine(string.Format(" LEFT JOIN T_BD_DEPARTMENT_L TDEPTL ON TIS.FSTOCKDEPTID = TDEPTL.FDEPTID AND TDEPTL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sb.AppendLine(" LEFT JOIN T_BD_SUPPLIER TSUP ON TIS.FSUPPLIERID = TSUP.FSUPPLIERID ");
            sb.AppendLine(string.Format(" LEFT JOIN T_BD_SUPPLIER_L TSUPL ON TIS.FSUPPLIERID = TSUPL.FSUPPLIERID AND TSUPL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sb.AppendLine(" --采购员");
            sb.AppendLine(" LEFT JOIN V_BD_BUYER TBU ON TIS.FPURCHASERID = TBU.FID ");
            sb.AppendLine(string.Format(" LEFT JOIN V_BD_BUYER_L TBUL ON TIS.FPURCHASERID = TBUL.FID AND TBUL.FLOCALEID = {0} ", this.Context.UserLocale.LCID.ToString()));
            sb.AppendLine(" LEFT JOIN T_SEC_USER TUSER ON TAP.FMODIFIERID = TUSER.FUSERID");
            // WHERE 1=1 lets every fragment from GetWhere and getAdvancedWhere be appended
            // uniformly as an AND clause.
            sb.AppendLine(string.Format("WHERE 1=1 {0} ",filter.FilterParameter.QuickFilterString));

            // A user sort string takes priority. Otherwise rows are numbered by receiving
            // organization ID, so FIDENTITYID follows FSTOCKORGID order.
            if (filter.FilterParameter.SortString.Length > 0)
            {
                sumOrderby = filter.FilterParameter.SortString;
            }
            else
            {
                sumOrderby = "FSTOCKORGID";
            }
            // KSQL_SEQ holds the row-number expression; the SELECT below adds it to the copy as
            // the FIDENTITYID column.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", this.sumOrderby);
            sb.AppendLine(@" SELECT FSTOCKORGID,FSTOCKORGNAME,FSTOCKDEPTID,FSTOCKDEPTNAME,FPURCHASEORGID,FPURCHASEORGNAME,FSUPPLIERID,FSUPPLIERNO,FSUPPLIERNAME,");
            sb.AppendLine(@" FPURCHASERID, FPURCHASERNO, FPURCHASERNAME,");
            sb.AppendLine(@" FMATERIALID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FUNITID,FUNITNAME,FSETTLEORGID,FSETTLEORGNAME,FRECBILLNO,");
            sb.AppendLine(@" FRECDATE,FRECQTY,FRECPRICE,FRECAMOUNT,FPAYBILLNO,FPAYDATE,FPAYQTY,FPAYPRICE,FPAYAMOUNT,FDIFQTY,");
            sb.AppendLine(@" FDIFPRICE,FDIFAMOUNT,FMODIFIERID,FMODIFIERNAME,FMODIFYDATE,");
            sb.AppendLine(@" FPriceDecimal, FAmountDecimal ,FQtyDecimal,FSUMSORT");
            // SELECT … INTO creates tableName from the staging rows, so the name handed in by the
            // framework must not already exist as a table.
            sb.AppendLine(string.Format(@" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, tmpRptTbl));
            sb.AppendLine(string.Format(@" {0}", orderBy));
            // Truncating at the end of the same batch leaves the staging table empty for the next
            // refresh; the data lives on only in tableName.
            sb.AppendLine(string.Format(@" TRUNCATE TABLE {0} ", this.tmpRptTbl));
            return sb.ToString();

        }



        /// <summary>
        /// Receiving and settlement organizations are mandatory. When either of them yields no
        /// usable ID, the fragment gets AND 1&lt;&gt;1 and the report returns no rows at all.
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder sql = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;

            //收料组织
            string recOrgIds = GetDataByKey(customFilter, "RecOrgId").Length > 0 ? ToIdList(customFilter["RecOrgId"]) : string.Empty;
            if (recOrgIds.Length > 0)
            {
                sql.AppendLine(string.Format(" AND TIS.FSTOCKORGID IN ({0})", recOrgIds));
            }
            else
            {
                sql.AppendLine(" AND 1<>1");
            }
            //结算组织
            string settleOrgIds = GetDataByKey(customFilter, "SettleOrgId").Length > 0 ? ToIdList(customFilter["SettleOrgId"]) : string.Empty;
            if (settleOrgIds.Length > 0)
            {
                sql.AppendLine(string.Format(" AND TAP.FSETTLEORGID IN ({0})", settleOrgIds));
            }
            else
            {
                sql.AppendLine(" AND 1<>1");
            }
            //时间项单据日期
            if (customFilter["BeginDate"] != null)
            {
                sql.AppendLine(string.Format(" AND TIS.FDATE >= \'{0}\'", Convert.ToDateTime(GetDataByKey(customFilter, "BeginDate"))));
            }
            if (customFilter["EndDate"] != null)
            {
                sql.AppendLine(string.Format(" AND TIS.FDATE <= \'{0}\'", Convert.ToDateTime(GetDataByKey(customFilter, "EndDate"))));
            }

            //物料
            if (customFilter["BeginMaterialId_id"].ToString() != "0")
            {
                sql.AppendLine(string.Format(" AND TMAT.FNUMBER >= '{0}'", ((DynamicObject)customFilter["BeginMaterialId"])["Number"].ToString().Replace("'", "''")));
            }
            if (customFilter["EndMaterialId_id"].ToString() != "0")
            {
                sql.AppendLine(string.Format(" AND TMAT.FNUMBER <= '{0}'", ((DynamicObject)customFilter["EndMaterialId"])["Number"].ToString().Replace("'", "''")));
            }

            //只显示差异
            if (GetDataByKey(customFilter, "ChkDif") == "True")
            {
                sql.AppendLine(string.Format(" AND TISEF.FAMOUNT <> TPE.FNOTAXAMOUNTFOR "));
            }

            return sql.ToString();
        }

        /// <summary>
        /// Splits on commas, trims each part and keeps only parts that parse as a long, then
        /// rejoins them; for example, "1, 2,x,3" becomes "1,2,3". A null or empty value yields an
        /// empty string, which makes GetWhere add AND 1&lt;&gt;1.
        /// </summary>
        private static string ToIdList(object value)
        {
            List<string> ids = new List<string>();
            foreach (string part in Convert.ToString(value).Split(','))
            {
                long id;
                if (long.TryParse(part.Trim(), out id))
                {
                    ids.Add(id.ToString());
                }
            }
            return string.Join(",", ids.ToArray());
        }

        /// <summary>
        /// Rewrites the advanced filter, written against report column names, into the table
        /// aliases used in GetRptDataSql's FROM clause. Only the names listed are rewritten; any
        /// other column name passes through unchanged.
        /// </summary>
        private string getAdvancedWhere(IRptParams filter)
        {
            string sql = "";
            sql = filter.FilterParameter.FilterString.Trim();

            // Replace matches substrings with case-sensitive comparison, in the order written; no
            // name in this list contains another listed name, so no replacement rewrites part of a
            // later one.
            sql = sql.Replace("FSTOCKORGNO", "org.FNUMBER");
            sql = sql.Replace("FSTOCKORGNAME", "org_l.FNAME");

            sql = sql.Replace("FSTOCKDEPTNO", "TDEPT.FNUMBER");
            sql = sql.Replace("FSTOCKDEPTNAME", "TDEPTL.FNAME");
            sql = sql.Replace("FPURCHASEORGNO", "ORG2.FNUMBER");
            sql = sql.Replace("FPURCHASEORGNAME", "Org_L2.FNAME");
            sql = sql.Replace("FSUPPLIERNO", "TSUP.FNUMBER");
            sql = sql.Replace("FSUPPLIERNAME", "TSUPL.FNAME");
            sql = sql.Replace("FPURCHASERNO", "TBU.FNUMBER");
            sql = sql.Replace("FPURCHASERNAME", "TBUL.FNAME");
            sql = sql.Replace("FMATERIALNO", "TMAT.FNUMBER");
            sql = sql.Replace("FMATERIALNAME", "TMATL.FNAME");
            sql = sql.Replace("FMATERIALMODEL", "TMATL.FSPECIFICATION");
            sql = sql.Replace("FSETTLEORGNO", "ORG3.FNUMBER");
            sql = sql.Replace("FSETTLEORGNAME", "Org_L3.FNAME");

            // An empty filter stays empty, so nothing but the GetWhere conditions is added after
            // WHERE 1=1.
            if (sql != "")
            {
                sql = " AND " + sql;
            }
            return sql;
        }



        /// <summary>
        /// 获取合计行字段信息
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Only quantities and amounts are summed. Unit prices, including FDIFPRICE, are left
            // out because adding prices across rows does not give a price.
            List<SummaryField> columns = new List<SummaryField>();
            SummaryField column = new SummaryField("FRECQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(column);
            column = new SummaryField("FRECAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(column);
            column = new SummaryField("FPAYQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(column);
            column = new SummaryField("FPAYAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(column);
            column = new SummaryField("FDIFQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(column);
            column = new SummaryField("FDIFAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(column);
            return columns;
        }


    }

}
