/*
 * Builds a detail report of food cost accounting that lists, for each cost record, every material
 * line with its standard cost, actual cost and the difference between them. Initialize creates a
 * scratch table whose name is kept in tmpRptTbl and sets the display properties. When the platform
 * asks for data, BuilderReportSqlAndTempTable runs one batch from GetRptDataSql. That batch fills
 * the scratch table from four cost sources, copies the rows with a row number into the platform's
 * table, then empties the scratch table. GetWhere and getAdvancedWhere turn the filter screen, or
 * a parent report's selected row, into WHERE fragments. CloseReportInstance drops the scratch
 * table, so it lives as long as one report instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS.Contracts;
using System.ComponentModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using System.Transactions;
using Kingdee.BOS.Resource;
using Kingdee.BOS.App;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;

namespace IxbeNo.DE.FIN.HS.App.Report
{
    /// <summary>
    /// Description and DisplayName give the captions the platform shows for this server-side report
    /// plugin.
    /// </summary>
    [Description("食品成本核算明细报告服务端插件"), DisplayName("食品成本核算明细报告")]
    public class FoodCostDetailHSRpt : FoodCostDetailHSRptCommon
    {
        bool onlyShowSummary;
        DynamicObject custFilter;
        string orderBy;
        /// <summary>
        /// 分组汇总语句
        /// </summary>
        private string sumOrderby = string.Empty;
        private string tempStatusTable = string.Empty;//临时表名

        private string tOrderTable = string.Empty;
        private string tReciveTable = string.Empty;
        private string tInStockTable = string.Empty;
        private string tReturnTable = string.Empty;
        private string tFilterOrderTable = string.Empty;
        private string tSummaryTable = string.Empty;
        List<SqlObject> lstSql2 = new List<SqlObject>();    
        List<SqlObject> lstSql = new List<SqlObject>();
        StringBuilder tempSql = new StringBuilder();
        StringBuilder sbSql = new StringBuilder();
        IDBService service = ServiceHelper.GetService<IDBService>();

        public override void Initialize()
        {
            #region 报表属性/界面显示属性
            // A normal (non-tree) report; FID, the cost record ID, is named as the key field of
            // each row.
            this.ReportProperty.ReportType = Kingdee.BOS.Core.Report.ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.BillKeyFieldName = "FID"; //唯一性标识段
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("食品成本核算明细报告", "016003000000277", SubSystemType.HS), base.Context.UserLocale.LCID);
            // Each entry maps an ID column to the name column whose text the grid shows in its
            // place, so the ID columns stay usable for grouping and filtering. Both columns must
            // exist in the temporary table built by CreateDataTable.
            DspInsteadColumnsInfo dspInsteadColumnsInfo = this.ReportProperty.DspInsteadColumnsInfo;
            dspInsteadColumnsInfo.DefaultDspInsteadColumns = new Dictionary<string, string>();
            dspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FORGID", "FORGNAME");
            dspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FDEPTID", "FDEPTNAME");
            dspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FFOODKINDID", "FFOODKINDNAME");
            dspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FFOODID", "FFOODNAME");
            dspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FMATERIALID", "FMATERIALNAME");
            dspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FBASEUNITID", "FBASEUNITNAME");
            dspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FCOSTTYPE", "FCOSTTYPENAME");
            // SimpleAllCols is set on the report property here, and IsGroupSummary just below
            // turns on subtotals for grouped views. The columns that get subtotals come from
            // GetSummaryColumnInfo.
            this.ReportProperty.SimpleAllCols = true;

            //设置允许对报表进行分组查询的时候显示每组的小计
            this.ReportProperty.IsGroupSummary = true;

            // Runs before CreateDataTable, so it cannot depend on the scratch table existing yet.
            SetDecimalControl();

            //创建临时表
            CreateDataTable();

            #endregion

            // The base call comes last, after tmpRptTbl has been set and the table created.
            base.Initialize();
        }

        /// <summary>
        /// 系统预置报表以插件方式实现报表表头
        /// </summary>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Title building is left entirely to BuildRptTitle from the base class.
            return BuildRptTitle(filter);
        }
        /// <summary>
        /// 报表列表表头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // The column layout lives in BuildRptHeader so that it can be reused apart from this
            // override.
            return BuildRptHeader(filter);
        }

        /// <summary>
        /// 构建报表列表表头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            #region 报表表头
            // Every key passed to AddChild must match a column that GetRptDataSql writes to the
            // result table; otherwise the column shows no data.
            ReportHeader header = new ReportHeader();

            header.AddChild("FORGID", new LocaleValue(ResManager.LoadKDString("组织机构", "016003000000278", SubSystemType.HS), base.Context.UserLocale.LCID));

            header.AddChild("FACCOUNTYEAR", new LocaleValue(ResManager.LoadKDString("会计年度", "016003000000279", SubSystemType.HS), base.Context.UserLocale.LCID));
            header.AddChild("FACCOUNTPERIOD", new LocaleValue(ResManager.LoadKDString("会计期间", "016003000000280", SubSystemType.HS), base.Context.UserLocale.LCID));
            header.AddChild("FSHOPDAY", new LocaleValue(ResManager.LoadKDString("营业日期", "016003000000231", SubSystemType.HS), base.Context.UserLocale.LCID));

            header.AddChild("FDEPTID", new LocaleValue(ResManager.LoadKDString("部门名称", "016003000000282", SubSystemType.HS), base.Context.UserLocale.LCID));

            header.AddChild("FFOODKINDID", new LocaleValue(ResManager.LoadKDString("食品大类", "016003000000283", SubSystemType.HS), base.Context.UserLocale.LCID));

            header.AddChild("FFOODNUMBER", new LocaleValue(ResManager.LoadKDString("食品编码", "016003000000066", SubSystemType.HS), base.Context.UserLocale.LCID));
            header.AddChild("FFOODID", new LocaleValue(ResManager.LoadKDString("食品名称", "016003000000067", SubSystemType.HS), base.Context.UserLocale.LCID));

            header.AddChild("FCOSTTYPE", new LocaleValue(ResManager.LoadKDString("成本类型名称", "016003000000067", SubSystemType.HS), base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALNUMBER", new LocaleValue(ResManager.LoadKDString("物料编码", "016003000000298", SubSystemType.HS), base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALID", new LocaleValue(ResManager.LoadKDString("物料名称", "016003000000299", SubSystemType.HS), base.Context.UserLocale.LCID));
            header.AddChild("FBASEUNITID", new LocaleValue(ResManager.LoadKDString("物料基本单位", "016003000000300", SubSystemType.HS), base.Context.UserLocale.LCID));

            // A header with no key of its own serves as a parent caption, and the three
            // standard-cost columns are nested under it.
            ListHeader kildServiceCharge = header.AddChild();
            kildServiceCharge.Caption = new LocaleValue(ResManager.LoadKDString("标准成本", "016003000000292", SubSystemType.HS), base.Context.UserLocale.LCID);
            kildServiceCharge.AddChild("FSTANDARDCOSTPRICE", new LocaleValue(ResManager.LoadKDString("成本价", "016003000000293", SubSystemType.HS), base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            kildServiceCharge.AddChild("FSTANDARDQTY", new LocaleValue(ResManager.LoadKDString("数量", "016003000000294", SubSystemType.HS), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            kildServiceCharge.AddChild("FSTANDARDCOSTAMOUNT", new LocaleValue(ResManager.LoadKDString("成本金额", "016003000000295", SubSystemType.HS), base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);


            // The actual-cost columns are grouped the same way under a second parent caption.
            ListHeader kildServiceChargeA = header.AddChild();
            kildServiceChargeA.Caption = new LocaleValue(ResManager.LoadKDString("实际成本", "016003000000243", SubSystemType.HS), base.Context.UserLocale.LCID);
            kildServiceChargeA.AddChild("FACTUALCOSTPRICE", new LocaleValue(ResManager.LoadKDString("成本价", "016003000000296", SubSystemType.HS), base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            kildServiceChargeA.AddChild("FACTUALQTY", new LocaleValue(ResManager.LoadKDString("数量", "016003000000297", SubSystemType.HS), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            kildServiceChargeA.AddChild("FACTUALCOSTAMOUNT", new LocaleValue(ResManager.LoadKDString("成本金额", "016003000000298", SubSystemType.HS), base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);


            // Difference column, computed in GetRptDataSql as actual cost amount minus standard
            // cost amount.
            header.AddChild("FCOSTBALANCE", new LocaleValue(ResManager.LoadKDString("成本金额差异", "016003000000300", SubSystemType.HS), base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);
            #endregion
            return header;
        }
        /// <summary>
        /// The platform passes the name of the table it will read rows from. GetRptDataSql creates
        /// that table with SELECT INTO, so it must not exist before this call.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            this.SetRptDate(tableName, filter);
        }

        /// <summary>
        /// Wraps the whole generated script in a single SqlObject with no parameters, so the
        /// insert, the copy and the truncate all run in one batch, in order.
        /// </summary>
        void SetRptDate(string tableName, IRptParams filter)
        {
            List<SqlObject> lstSql = new List<SqlObject>();
            StringBuilder tempSql = new StringBuilder();
            tempSql.AppendLine(this.GetRptDataSql(tableName, filter));
            lstSql.Add(new SqlObject(tempSql.ToString(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, lstSql);
        }

        /// <summary>
        /// Adds nothing to the base behaviour.
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// 关闭报表
        /// </summary>
        public override void CloseReportInstance()
        {
            // The scratch table from CreateDataTable is dropped here, before the base class tears
            // the instance down.
            DropTmpTbl();
            base.CloseReportInstance();
        }
        #region 临时表操作相关
        /// <summary>
        /// 菜单创建临时表用于展示
        /// </summary>
        protected void CreateDataTable()
        {
            IDBService service = ServiceHelper.GetService<IDBService>();
            // Asks the platform's database service for a unique temporary table name. The name is
            // kept in tmpRptTbl and used later by GetRptDataSql and DropTmpTbl.
            tmpRptTbl = service.CreateTemporaryTableName(Context);
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpRptTbl));
            // FID holds the cost record ID and is the report key. Several cost rows share one FID,
            // because one cost record has many material lines.
            strSql.AppendLine("     FID BIGINT NOT NULL ,						     ");//--成本核算ID
            strSql.AppendLine("     FORGID INT NOT NULL DEFAULT(0),						    --组织机构 ");
            strSql.AppendLine("     FORGNAME NVARCHAR(100) NOT NULL DEFAULT(''),				--组织机构NAME ");
            strSql.AppendLine("     FACCOUNTYEAR INT NOT NULL ,				                --会计年度 ");
            strSql.AppendLine("     FACCOUNTPERIOD INT NOT NULL,				                --会计期间 ");
            // FSHOPDAY is the only date column and it accepts NULL.
            strSql.AppendLine("     FSHOPDAY datetime  NULL ,				                --营业日期 ");
            strSql.AppendLine("     FDEPTID INT NOT NULL DEFAULT(0),					        --部门ID ");
            strSql.AppendLine("     FDEPTNAME NVARCHAR(100) NOT NULL DEFAULT(''),		    --部门名称 ");
            strSql.AppendLine("     FFOODKINDID	INT NOT NULL DEFAULT(0),				    --食品大类ID ");
            strSql.AppendLine("     FFOODKINDNAME NVARCHAR(100) NOT NULL DEFAULT(''),	    --食品大类名称 ");
            strSql.AppendLine("     FFOODID INT NOT NULL DEFAULT(0),					        --食品ID ");
            strSql.AppendLine("     FFOODNUMBER VARCHAR(20) DEFAULT(''),					    --食品编码 ");
            strSql.AppendLine("     FFOODNAME NVARCHAR(100) NOT NULL DEFAULT(''),		    --食品名称 ");
            // FISUSERDEFINE is left out of the INSERT column list in GetRptDataSql, so it takes
            // its default of 0 in every row.
            strSql.AppendLine("     FISUSERDEFINE INT NOT NULL DEFAULT(0),		            --是否自定义食品 ");
            strSql.AppendLine("     FMATERIALID INT NOT NULL ,		                        --物料ID ");
            strSql.AppendLine("     FMATERIALNUMBER nvarchar(160) DEFAULT(''),		        --物料编码 ");
            strSql.AppendLine("     FMATERIALNAME NVARCHAR(100)  ,		                    --物料名称 ");
            strSql.AppendLine("     FBASEUNITID INT NOT NULL ,                               --物料基本单位ID ");
            strSql.AppendLine("     FBASEUNITNAME NVARCHAR(100)  ,	                        --物料基本单位名称 ");
            // Prices, quantities and amounts are stored as DECIMAL(23,10). Rounding for display
            // comes from the three precision columns at the end.
            strSql.AppendLine("     FSTANDARDCOSTPRICE DECIMAL(23,10) NOT NULL DEFAULT(0),	--标准成本单价 ");
            strSql.AppendLine("     FSTANDARDQTY DECIMAL(23,10) NOT NULL DEFAULT(0),			--标准成本数量 ");
            strSql.AppendLine("     FSTANDARDCOSTAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), --标准成本金额 ");
            strSql.AppendLine("     FACTUALCOSTPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0),	--实际成本单价 ");
            strSql.AppendLine("     FACTUALQTY  DECIMAL(23,10) NOT NULL DEFAULT(0),	        --实际成本数量 ");
            strSql.AppendLine("     FACTUALCOSTAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0),	--实际成本金额 ");
            strSql.AppendLine("     FCOSTTYPE INT ,	                                        --成本类型ID ");
            strSql.AppendLine("     FCOSTTYPENAME  NVARCHAR(20) NOT NULL DEFAULT(''),	    --成本类型名称 ");
            strSql.AppendLine("     FCOSTBALANCE  DECIMAL(23,10) NOT NULL DEFAULT(0),	    --成本金额差异 ");
            // Per-row precision columns, filled with fixed values by GetRptDataSql: 6 places for
            // price, 2 for amount and 6 for quantity.
            strSql.AppendLine("     FPriceDecimal int  null default (0),                     --单价精度控制字段  ");
            strSql.AppendLine("     FAmountDecimal int  null default (0),                    --金额精度控制字段  ");
            strSql.AppendLine("     FQtyDecimal int  null default (0)                        --数量精度控制字段 ");
            strSql.AppendLine(" ) ");

            // A RequiresNew scope runs the CREATE TABLE in a transaction of its own and completes
            // it at once, so the table does not depend on any outer transaction.
            using (KDTransactionScope tx = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(Context, strSql.ToString());
                tx.Complete();
            }
        }
        #endregion
        /// <summary>
        /// Returns one script with three statements. An INSERT fills tmpRptTbl from the joined cost
        /// data. A SELECT INTO then copies those rows with a row number into tableName. Finally a
        /// TRUNCATE empties tmpRptTbl so the next query of this instance starts clean.
        /// </summary>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(" INSERT INTO {0}", tmpRptTbl));
            sb.AppendLine(" (");
            // The INSERT column list and the SELECT list below are matched by position, so both
            // must change together.
            sb.AppendLine("     FID ,			        --组织机构 ");
            sb.AppendLine("     FORGID ,			        --组织机构 ");
            sb.AppendLine("     FORGNAME,				--组织机构NAME ");
            sb.AppendLine("     FACCOUNTYEAR ,			--会计年度 ");
            sb.AppendLine("     FACCOUNTPERIOD ,			--会计期间 ");
            sb.AppendLine("     FSHOPDAY  ,				--营业日期 ");
            sb.AppendLine("     FDEPTID,					--部门ID ");
            sb.AppendLine("     FDEPTNAME,		        --部门名称 ");
            sb.AppendLine("     FFOODKINDID,				--食品大类ID ");
            sb.AppendLine("     FFOODKINDNAME,	        --食品大类名称 ");
            sb.AppendLine("     FFOODID,					--食品ID ");
            sb.AppendLine("     FFOODNUMBER,			    --食品编码 ");
            sb.AppendLine("     FFOODNAME,		        --食品名称 ");
            sb.AppendLine("     FMATERIALID,		        --物料ID ");
            sb.AppendLine("     FMATERIALNUMBER,         --物料编码 ");
            sb.AppendLine("     FMATERIALNAME,           --物料名称 ");
            sb.AppendLine("     FBASEUNITID,	            --物料基本单位ID ");
            sb.AppendLine("     FBASEUNITNAME,		    --物料基本单位名称 ");
            sb.AppendLine("     FSTANDARDCOSTPRICE,      --标准成本单价 ");
            sb.AppendLine("     FSTANDARDQTY,            --标准成本数量 ");
            sb.AppendLine("     FSTANDARDCOSTAMOUNT ,    --标准成本金额 ");
            sb.AppendLine("     FACTUALCOSTPRICE,	    --实际成本单价 ");
            sb.AppendLine("     FACTUALQTY,	            --实际成本数量 ");
            sb.AppendLine("     FACTUALCOSTAMOUNT ,	    --实际成本金额 ");
            sb.AppendLine("     FCOSTTYPE ,	            --成本类型 ");
            sb.AppendLine("     FCOSTTYPENAME ,	        --成本类型名称 ");
            sb.AppendLine("     FCOSTBALANCE ,	        --成本金额差异 ");
            sb.AppendLine(" FPriceDecimal,	        --单价精度控制字段 ");
            sb.AppendLine(" FAmountDecimal,		    --金额精度控制字段 ");
            sb.AppendLine(" FQtyDecimal			    --数量精度控制字段");
            sb.AppendLine(" )");
            // TBF is the union of the four cost sources. The joins below add the accounting
            // period, the dimension used by the filters, and localized names.
            sb.AppendLine(" SELECT TBF.FID ,");
            sb.AppendLine("        TBF.FORGID ,");
            sb.AppendLine("        TORGL.FNAME AS FORGNAME ,");
            sb.AppendLine("        ACG.FYEAR AS FACCOUNTYEAR ,");
            sb.AppendLine("        ACG.FPERIOD AS FACCOUNTPERIOD ,");
            sb.AppendLine("        TBF.FSHOPDAY ,");
            sb.AppendLine("        TBF.FDEPTID ,");
            sb.AppendLine("        TDPTL.FNAME AS FDEPTNAME ,");
            sb.AppendLine("        PFK.FID AS FFOODKINDID ,");
            sb.AppendLine("        PFKL.FNAME AS FFOODKINDNAME ,");
            sb.AppendLine("        TBF.FFOODID ,");
            sb.AppendLine("        PFD.FNUMBER as FFOODNUMBER,");
            // Rows for user-defined foods get a fixed prefix in front of the food name, so they
            // can be told apart in the grid.
            sb.AppendLine("  CASE WHEN TBF.FISUSERDEFINE = 1 THEN '自定义食品--' || pfdl.FNAME ELSE pfdl.FNAME END AS FFOODNAME,");
            sb.AppendLine("        TBF.FMATERIALID ,");
            sb.AppendLine("        ML.FNUMBER AS FMATERIALNUMBER ,");
            sb.AppendLine("        MLL.FNAME AS FMATERIALNAME ,");
            sb.AppendLine("        TBF.FBASEUNITID ,");
            sb.AppendLine("        UNL.FNAME AS FBASEUNITNAME,");
            sb.AppendLine("        TBF.FSTANDARDCOSTPRICE ,");
            sb.AppendLine("        TBF.FSTANDARDQTY ,");
            sb.AppendLine("        TBF.FSTANDARDCOSTAMOUNT ,");
            sb.AppendLine("        TBF.FACTUALCOSTPRICE ,");
            sb.AppendLine("        TBF.FACTUALQTY ,");
            sb.AppendLine("        TBF.FACTUALCOSTAMOUNT ,");
            sb.AppendLine("        TBF.FCOSTTYPE ,");
            // Turns the source tag set inside TBF into a display name. Any value other than 1 to 4
            // gets an empty name.
            sb.AppendLine("        CASE TBF.FCOSTTYPE WHEN 1 THEN '食品物料' WHEN 2 then '替代物料' when 3 then '口味物料' when 4 then '辅料分摊' else '' end as FCOSTTYPENAME,");
            // Worked example: an actual amount of 12.50 against a standard amount of 10.00 gives
            // 2.50. For cost types 2 and 4 the standard amount is 0, so the difference equals the
            // actual amount.
            sb.AppendLine("        TBF.FACTUALCOSTAMOUNT-TBF.FSTANDARDCOSTAMOUNT as  FCOSTBALANCE ,");
            // The fixed precision values are written into every row.
            sb.AppendLine("        6 AS FPriceDecimal ,");
            sb.AppendLine("        2 AS FAmountDecimal ,");
            sb.AppendLine("        6 AS FQtyDecimal ");
            // Each branch of the union must produce the same columns in the same order. FCOSTTYPE
            // tags which branch a row came from.
            sb.AppendLine(" FROM    ( SELECT    FC.FID ,");
            sb.AppendLine("                    FC.FACCTGID ,");
            sb.AppendLine("                    FC.FORGID ,");
            sb.AppendLine("                    FC.FSHOPDAY ,");
            sb.AppendLine("                    FC.FDEPTID ,");
            sb.AppendLine("                    FC.FFOODID ,");
            sb.AppendLine("                    FC.FISUSERDEFINE ,");
            sb.AppendLine("                    FCM.FMATERIALID ,");
            sb.AppendLine("                    fcm.FBASEUNITID ,");
            sb.AppendLine("                    fcm.FSTANDARDQTY ,");
            sb.AppendLine("                    FCM.FSTANDARDCOSTPRICE ,");
            sb.AppendLine("                    FCM.FSTANDARDCOSTAMOUNT ,");
            sb.AppendLine("                    fcm.FACTUALQTY ,");
            sb.AppendLine("                    FCM.FACTUALCOSTPRICE ,");
            sb.AppendLine("                    FCM.FACTUALCOSTAMOUNT ,");
            // Type 1: one row for each food material line of a cost record, with both standard and
            // actual figures.
            sb.AppendLine("                    1 AS FCOSTTYPE --食品物料成本");
            sb.AppendLine("          FROM      T_DEHS_FOODCOST FC");
            sb.AppendLine("                    INNER JOIN T_DEHS_FOODCOSTMATERIAL FCM ON FCM.FCOSTID = FC.FID");
            sb.AppendLine("          UNION ALL");
            sb.AppendLine("          SELECT    FC.FID ,");
            sb.AppendLine("                    FC.FACCTGID ,");
            sb.AppendLine("                    FC.FORGID ,");
            sb.AppendLine("                    FC.FSHOPDAY ,");
            sb.AppendLine("                    FC.FDEPTID ,");
            sb.AppendLine("                    FC.FFOODID ,");
            sb.AppendLine("                    FC.FISUSERDEFINE ,");
            sb.AppendLine("                    SS.FMATERIALID ,");
            sb.AppendLine("                    SS.FBASEUNITID ,");
            // Type 2: substitute materials carry only actual figures, so the standard columns are
            // filled with 0.
            sb.AppendLine("                    0 AS FSTANDARDQTY ,");
            sb.AppendLine("                    0 AS FSTANDARDCOSTPRICE ,");
            sb.AppendLine("                    0 AS FSTANDARDCOSTAMOUNT ,");
            sb.AppendLine("                    ss.FACTUALQTY ,");
            sb.AppendLine("                    ss.FACTUALCOSTPRICE ,");
            sb.AppendLine("                    ss.FACTUALCOSTAMOUNT ,");
            sb.AppendLine("                    2 AS FCOSTTYPE --替代物料成本");
            sb.AppendLine("          FROM      T_DEHS_FOODCOST FC");
            sb.AppendLine("                    INNER JOIN T_DEHS_SUBSTITUTE SS ON SS.FCOSTID = FC.FID");
            sb.AppendLine("          UNION ALL");
            sb.AppendLine("          SELECT    FC.FID ,");
            sb.AppendLine("                    FC.FACCTGID ,");
            sb.AppendLine("                    FC.FORGID ,");
            sb.AppendLine("                    FC.FSHOPDAY ,");
            sb.AppendLine("                    FC.FDEPTID ,");
            sb.AppendLine("                    FC.FFOODID ,");
            sb.AppendLine("                    FC.FISUSERDEFINE ,");
            sb.AppendLine("                    FL.FMATERIALID ,");
            sb.AppendLine("                    FL.FBASEUNITID ,");
            // Type 3: flavour material lines are grouped by cost record, material and unit.
            // Quantities and amounts are summed, and each price takes the highest value. Example:
            // two lines of one material with quantities 1 and 2 at price 3 become one row with
            // quantity 3 and price 3.
            sb.AppendLine("                    SUM(FL.FSTANDARDQTY) FSTANDARDQTY ,");
            sb.AppendLine("                    MAX(FL.FSTANDARDCOSTPRICE) FSTANDARDCOSTPRICE ,");
            sb.AppendLine("                    SUM(FL.FSTANDARDCOSTAMOUNT) FSTANDARDCOSTAMOUNT ,");
            sb.AppendLine("                    SUM(FL.FACTUALQTY) FACTUALQTY ,");
            sb.AppendLine("                    MAX(FL.FACTUALCOSTPRICE) FACTUALCOSTPRICE ,");
            sb.AppendLine("                    SUM(FL.FACTUALCOSTAMOUNT) FACTUALCOSTAMOUNT ,");
            sb.AppendLine("                    3 AS FCOSTTYPE --口味物料成本");
            sb.AppendLine("          FROM      T_DEHS_FOODCOST FC");
            sb.AppendLine("                    INNER JOIN T_DEHS_FEELCOSTMATERIAL FL ON FL.FCOSTID = FC.FID");
            sb.AppendLine("          GROUP BY  FC.FID ,");
            sb.AppendLine("                    FC.FACCTGID ,");
            sb.AppendLine("                    FC.FORGID ,");
            sb.AppendLine("                    FC.FSHOPDAY ,");
            sb.AppendLine("                    FC.FDEPTID ,");
            sb.AppendLine("                    FC.FFOODID ,");
            sb.AppendLine("                    FC.FISUSERDEFINE ,");
            sb.AppendLine("                    FL.FMATERIALID ,");
            sb.AppendLine("                    FL.FBASEUNITID");
            sb.AppendLine("          UNION ALL");
            sb.AppendLine("          SELECT    FC.FID ,");
            sb.AppendLine("                    FC.FACCTGID ,");
            sb.AppendLine("                    FC.FORGID ,");
            sb.AppendLine("                    FC.FSHOPDAY ,");
            sb.AppendLine("                    FC.FDEPTID ,");
            sb.AppendLine("                    FC.FFOODID ,");
            sb.AppendLine("                    FC.FISUSERDEFINE ,");
            // Type 4: auxiliary cost has no material or unit, so those IDs are 0. Only the actual
            // amount is set, taken from FAUXAMOUNT.
            sb.AppendLine("                    0 AS FMATERIALID ,");
            sb.AppendLine("                    0 AS FBASEUNITID ,");
            sb.AppendLine("                    0 AS FSTANDARDQTY ,");
            sb.AppendLine("                    0 AS FSTANDARDCOSTPRICE ,");
            sb.AppendLine("                    0 AS FSTANDARDCOSTAMOUNT ,");
            sb.AppendLine("                    0 AS FACTUALQTY ,");
            sb.AppendLine("                    0 AS FACTUALCOSTPRICE ,");
            sb.AppendLine("                    AC.FAUXAMOUNT AS FACTUALCOSTAMOUNT ,");
            sb.AppendLine("                    4 AS FCOSTTYPE --辅料分摊成本");
            sb.AppendLine("          FROM      T_DEHS_FOODCOST FC");
            sb.AppendLine("                    INNER JOIN T_DEHS_AUXCOST AC ON AC.FCOSTID = FC.FID");
            sb.AppendLine("        ) TBF");
            // Inner joins keep only cost rows that have an accounting record and a dimension row.
            // GetWhere filters on ACG (year, period) and on cal (system, organization, policy).
            sb.AppendLine("        INNER JOIN T_DEHS_FOODACCTG ACG ON ACG.FID = TBF.FACCTGID");
            sb.AppendLine("        INNER JOIN T_HS_CalDimensions cal  ON cal.FDIMENSIONID = ACG.FDIMENSIONID");
            sb.AppendLine("");
            sb.AppendLine("   --食品");
            // Left joins keep a row even when a food, kind, organization, department, material or
            // unit is missing; the name comes out NULL instead. The locale test sits in the join
            // condition rather than in WHERE, so a missing translation does not drop the row.
            sb.AppendLine("        LEFT JOIN POS_FoodDEF PFD ON TBF.FFOODID = PFD.FOODID");
            // AppendFormat adds no line break. The SQL comment appended next finishes the line,
            // and the join after it starts on a new line.
            sb.AppendFormat("        LEFT JOIN POS_FOODDEF_L PFDL ON pfdl.FOODID = pfd.FOODID AND pfdl.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString());
            sb.AppendLine("   --食品大类");
            // The food kind is reached through the food's KINDNO. A row whose food is not found
            // therefore also has no kind.
            sb.AppendLine("        LEFT JOIN Pos_FoodKind PFK ON PFD.KINDNO = PFK.FID");
            sb.AppendFormat("        LEFT JOIN Pos_FoodKind_L PFKL ON PFD.KINDNO = PFKL.FID and pfkl.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString());
            sb.AppendLine("   --组织");
            sb.AppendLine("        LEFT JOIN T_ORG_Organizations TORG ON TBF.FORGID = TORG.FORGID");
            sb.AppendFormat("        LEFT JOIN T_ORG_Organizations_L TORGL ON TORG.FORGID = TORGL.FORGID AND TORGL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString());
            sb.AppendLine("   --部门");
            sb.AppendLine("        LEFT JOIN T_BD_DEPARTMENT TDPT ON TDPT.FDEPTID = TBF.FDEPTID");
            sb.AppendFormat("        LEFT JOIN T_BD_DEPARTMENT_L TDPTL ON TDPTL.FDEPTID = TBF.FDEPTID AND TDPTL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString());
            sb.AppendLine("   --物料");
            sb.AppendLine("        LEFT JOIN T_BD_MATERIAL ML ON ML.FMATERIALID=TBF.FMATERIALID");
            sb.AppendFormat("        LEFT JOIN T_BD_MATERIAL_L  MLL ON MLL.FMATERIALID=ML.FMATERIALID AND MLL.FLOCALEID= {0} ", Context.UserLocale.LCID.ToString());
            sb.AppendLine("   --物料");
            sb.AppendLine("        LEFT JOIN T_BD_UNIT UN ON UN.FUNITID=TBF.FBASEUNITID");
            // This join also ends without a line break, so the WHERE clause below continues on the
            // same line.
            sb.AppendFormat("        LEFT JOIN T_BD_UNIT_L UNL ON UNL.FUNITID=UN.FUNITID AND UNL.FLOCALEID= {0} ", Context.UserLocale.LCID.ToString());
            // WHERE 1=1 lets every fragment from GetWhere and getAdvancedWhere begin with AND,
            // whether or not any of them is empty.
            sb.AppendLine(string.Format(" WHERE 1=1 {0} {1}", GetWhere(filter), getAdvancedWhere(filter)));
            // sumOrderby sets the order used to number rows: organization, year, period, day,
            // department, food kind, food, cost type, material.
            sumOrderby = " FORGID ASC, FACCOUNTYEAR ASC, FACCOUNTPERIOD ASC, FSHOPDAY ASC,FDEPTID ASC, FFOODKINDID ASC, FFOODID ASC,  FCOSTTYPE ASC,FMATERIALID ASC";
            // KSQL_SEQ holds the ROW_NUMBER expression. It writes FIDENTITYID as the sequence of
            // each row in the result table.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);
            // Year and period are copied as strings of up to 4 and 2 characters, so the result
            // table holds them as text rather than numbers.
            sb.AppendLine(" SELECT FID,FORGID,FORGNAME,CONVERT(VARCHAR(4), FACCOUNTYEAR) AS FACCOUNTYEAR,CONVERT(VARCHAR(2), FACCOUNTPERIOD) AS FACCOUNTPERIOD,FSHOPDAY,");
            sb.AppendLine(" FDEPTID,FDEPTNAME,FFOODKINDID,FFOODKINDNAME,");
            sb.AppendLine(" FFOODID,");
            sb.AppendLine(" FFOODNUMBER,");
            sb.AppendLine(" FFOODNAME,");
            sb.AppendLine("     FMATERIALID,		        --物料ID ");
            sb.AppendLine("     FMATERIALNUMBER,		    --物料编码 ");
            sb.AppendLine("     FMATERIALNAME,           --物料名称 ");
            sb.AppendLine("     FBASEUNITID,	            --物料基本单位ID ");
            sb.AppendLine("     FBASEUNITNAME,		    --物料基本单位名称 ");
            sb.AppendLine("     FSTANDARDCOSTPRICE,      --标准成本单价 ");
            sb.AppendLine("     FSTANDARDQTY,            --标准成本数量 ");
            sb.AppendLine("     FSTANDARDCOSTAMOUNT ,    --标准成本金额 ");
            sb.AppendLine("     FACTUALCOSTPRICE,	    --实际成本单价 ");
            sb.AppendLine("     FACTUALQTY,	            --实际成本数量 ");
            sb.AppendLine("     FACTUALCOSTAMOUNT ,	    --实际成本金额 ");
            sb.AppendLine("     FCOSTTYPE ,	            --成本类型 ");
            sb.AppendLine("     FCOSTTYPENAME ,	        --成本类型名称 ");
            sb.AppendLine("     FCOSTBALANCE ,	        --成本金额差异 ");
            sb.AppendLine(" FPriceDecimal,FAmountDecimal,FQtyDecimal");
            // SELECT INTO creates tableName from the scratch rows and adds the FIDENTITYID
            // sequence at the end.
            sb.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, tmpRptTbl));
            // Emptying the scratch table after the copy keeps the next query of this instance from
            // adding to old rows.
            sb.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));
            return sb.ToString();
        }

        /// <summary>
        /// Returns AND fragments for the WHERE clause, each starting with a space or a new line. It
        /// returns an empty string when no filter applies.
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder where = new StringBuilder();
            // When the report is opened by drill-down from a parent report, only the parent's
            // selected cost record is shown, and every field of the filter screen is ignored.
            // Convert.ToInt64 throws if that row's FID is not numeric.
            FilterParameter parentReportFilter = filter.GetParentReportFilter();
            if (parentReportFilter != null)
            {
                Dictionary<string, object> currentRow = filter.GetParentReportCurrentRow();
                where.AppendFormat(" AND TBF.FID={0} ", Convert.ToInt64(currentRow["FID"]));
            }
            else
            {
                // The field checks below are independent of each other; each one adds its own AND
                // condition.
                var customFilter = filter.FilterParameter.CustomFilter;
                // The accounting system, organization and policy conditions apply to the dimension
                // row joined as cal, and only when GetDataByKey returns a non-empty value for the
                // key.
                if (GetDataByKey(customFilter, "ACCTGSYSTEMID").Length > 0)
                {
                    where.AppendLine(string.Format(" AND cal.FACCTSYSTEMID = {0}", Convert.ToInt64(customFilter["ACCTGSYSTEMID_Id"].ToString().Trim())));
                }
                // Organization and policy may hold several IDs. ToIdList turns them into a checked
                // list of numbers for the IN clause.
                if (GetDataByKey(customFilter, "ACCTGORGID").Length > 0)
                {
                    where.AppendLine(string.Format(" AND cal.FFINORGID IN ({0})", ToIdList(customFilter["ACCTGORGID_Id"])));
                }
                if (GetDataByKey(customFilter, "ACCTPOLICYID").Length > 0)
                {
                    where.AppendLine(string.Format(" AND cal.FACCTPOLICYID IN ({0})", ToIdList(customFilter["ACCTPOLICYID_Id"])));
                }
                // A year or period of "0" means the field was left blank, so no condition is
                // added.
                if (customFilter["BeginYear"].ToString() != "0")
                {
                    where.AppendLine(string.Format(" AND ACG.FYEAR >= '{0}'", Convert.ToInt64(customFilter["BeginYear"].ToString().Trim())));
                }
                if (customFilter["EndYear"].ToString() != "0")
                {
                    where.AppendLine(string.Format(" AND ACG.FYEAR <= '{0}'", Convert.ToInt64(customFilter["EndYear"].ToString().Trim())));
                }
                // With a begin year also set, the OR together with the year condition above forms
                // an ordered bound. With begin year Y and begin period 5, a row from year Y period
                // 3 fails, while a row from year Y+1 period 1 passes. Without a year, only the
                // period number is compared.
                if (customFilter["BeginPeriod"].ToString() != "0")
                {
                    if (customFilter["BeginYear"].ToString() != "0")
                        where.AppendLine(string.Format(" AND (ACG.FYEAR > '{0}' OR ACG.FPERIOD >= '{1}')", Convert.ToInt64(customFilter["BeginYear"].ToString().Trim()), Convert.ToInt64(customFilter["BeginPeriod"].ToString().Trim())));
                    else
                        where.AppendLine(string.Format(" AND ACG.FPERIOD >= '{0}'", Convert.ToInt64(customFilter["BeginPeriod"].ToString().Trim())));
                }
                // Mirror of the begin bound. With end year Y and end period 4, a row from year Y
                // period 6 fails, while a row from year Y-1 period 12 passes.
                if (customFilter["EndPeriod"].ToString() != "0")
                {
                    if (customFilter["EndYear"].ToString() != "0")
                        where.AppendLine(string.Format(" AND (ACG.FYEAR < '{0}' OR ACG.FPERIOD <= '{1}')", Convert.ToInt64(customFilter["EndYear"].ToString().Trim()), Convert.ToInt64(customFilter["EndPeriod"].ToString().Trim())));
                    else
                        where.AppendLine(string.Format(" AND ACG.FPERIOD <= '{0}'", Convert.ToInt64(customFilter["EndPeriod"].ToString().Trim())));
                }
                // Department, food kind, food and material ranges compare codes (FNUMBER) as
                // strings, not IDs. The test reads the _Id entry, but the value comes from the
                // chosen object's Number, with single quotes doubled for the SQL literal.
                if (customFilter["BeginDept_Id"].ToString() != "0")
                {
                    where.AppendLine(string.Format(" AND TDPT.FNUMBER >= '{0}'", ((DynamicObject)customFilter["BeginDept"])["Number"].ToString().Replace("'", "''")));
                }
                if (customFilter["EndDept_Id"].ToString() != "0")
                {
                    where.AppendLine(string.Format(" AND TDPT.FNUMBER <= '{0}'", ((DynamicObject)customFilter["EndDept"])["Number"].ToString().Replace("'", "''")));
                }
                // The food kind range applies to PFK. That table is left-joined, so a row without
                // a kind fails any kind bound, because its NULL code does not compare.
                if (customFilter["BeginFoodKindID_Id"].ToString() != "0")
                {
                    where.AppendLine(string.Format(" AND PFK.FNUMBER >= '{0}'", ((DynamicObject)customFilter["BeginFoodKindID"])["Number"].ToString().Replace("'", "''")));
                }
                if (customFilter["EndFoodKindID_Id"].ToString() != "0")
                {
                    where.AppendLine(string.Format(" AND PFK.FNUMBER <= '{0}'", ((DynamicObject)customFilter["EndFoodKindID"])["Number"].ToString().Replace("'", "''")));
                }
                if (customFilter["BeginFoodId_Id"].ToString() != "0")
                {
                    where.AppendLine(string.Format(" AND PFD.FNUMBER >= '{0}'", ((DynamicObject)customFilter["BeginFoodId"])["Number"].ToString().Replace("'", "''")));
                }
                if (customFilter["EndFoodId_Id"].ToString() != "0")
                {
                    where.AppendLine(string.Format(" AND PFD.FNUMBER <= '{0}'", ((DynamicObject)customFilter["EndFoodId"])["Number"].ToString().Replace("'", "''")));
                }
                // The two material bounds are read from FMATERIALID and FENDMATERIALID and tested
                // against the material code ML.FNUMBER.
                if (customFilter["FMATERIALID_Id"].ToString() != "0")
                {
                    where.AppendLine(string.Format(" AND ML.FNUMBER >= '{0}'", ((DynamicObject)customFilter["FMATERIALID"])["Number"].ToString().Replace("'", "''")));
                }
                if (customFilter["FENDMATERIALID_Id"].ToString() != "0")
                {
                    where.AppendLine(string.Format(" AND ML.FNUMBER <= '{0}'", ((DynamicObject)customFilter["FENDMATERIALID"])["Number"].ToString().Replace("'", "''")));
                }
            }
            return where.ToString();
        }

        /// <summary>
        /// Splits a comma-separated value, trims each part, drops empty parts, turns each one into
        /// a long and joins them again. Example: "101, 102,," gives "101,102". A non-numeric part
        /// throws FormatException, and a null or empty value gives an empty string.
        /// </summary>
        private static string ToIdList(object value)
        {
            List<string> ids = new List<string>();
            foreach (string part in Convert.ToString(value).Split(','))
            {
                if (part.Trim().Length > 0)
                {
                    ids.Add(Convert.ToInt64(part.Trim()).ToString());
                }
            }
            return string.Join(",", ids.ToArray());
        }


        /// <summary>
        /// Turns the free filter string from the advanced filter into SQL by swapping each report
        /// field alias for the joined table column. For example, FDEPTNAME becomes TDPTL.FNAME.
        /// </summary>
        private string getAdvancedWhere(Kingdee.BOS.Core.Report.IRptParams filter)
        {
            string filterString = "";
            filterString = filter.FilterParameter.FilterString.Trim();
            // Replace swaps plain substrings, so a token is rewritten wherever it appears, even
            // inside a quoted value. No alias here is a substring of another, so the order of the
            // swaps does not change the result.
            filterString = filterString.Replace("FORGNO", "TORG.FNUMBER");
            filterString = filterString.Replace("FORGNAME", "TORGL.FNAME");
            filterString = filterString.Replace("FDEPTNO", "TDPT.FNUMBER");
            filterString = filterString.Replace("FDEPTNAME", "TDPTL.FNAME");
            filterString = filterString.Replace("FFOODKINDNO", "PFK.FNUMBER");
            filterString = filterString.Replace("FFOODKINDNAME", "PFKL.FNAME");
            filterString = filterString.Replace("FFOODNO", "PFD.FNUMBER");
            filterString = filterString.Replace("FFOODNAME", "PFDL.FNAME");
            // A leading AND is added only when the filter is not blank, which matches the WHERE
            // 1=1 pattern in GetRptDataSql.
            if (filterString != "")
            {
                filterString = " AND " + filterString;
            }
            return filterString;
        }

        /// <summary>
        /// 设置汇总栏位-子类重写实现
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Only quantities, amounts and the difference get SUM subtotals. Unit prices are left
            // out, because adding up prices per row gives no meaningful total.
            List<SummaryField> columns = new List<SummaryField>();
            SummaryField field = null;
            field = new SummaryField("FSTANDARDQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);
            field = new SummaryField("FSTANDARDCOSTAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);
            field = new SummaryField("FACTUALQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);
            field = new SummaryField("FACTUALCOSTAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);
            field = new SummaryField("FCOSTBALANCE", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            columns.Add(field);
            return columns;
        }
    }
}
