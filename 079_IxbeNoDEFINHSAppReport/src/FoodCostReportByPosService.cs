/*
 * Builds a paged food cost report that splits each food's cost record by POS bill type. For the
 * dimension row at the current page position, it first sums sales quantities and amounts per
 * organization, department, food, combo and bill type into one session table. Those sums are then
 * joined to food cost records to fill a second session table with per-bill-type quantities, costs,
 * profit and ratios. When combo detail is hidden, combo header rows take their combo's totals and
 * only ordinary and header rows are copied into the report table. The combo-detail flag is set
 * while the sales filter is built, so that step must run before the flag is read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.DynamicForm;
using System.Data.SqlClient;


namespace IxbeNo.DE.FIN.HS.App.Report
{
    /// <summary>
    /// Report plug-in that derives from FoodCostReportService and overrides its setup, headers and
    /// data build so that every row carries a POS bill type. GetList, GetWhere, GetDataRowWhere,
    /// getAdvancedWhere, CacheDataList, isShowComboDetail and KSQL_SEQ are inherited, not declared
    /// here.
    /// </summary>
    [Description("食品成本核算报告服务插件-分页帐表"), HotUpdate]
    public class FoodCostReportByPosService : IxbeNo.DE.FIN.HS.App.Report.FoodCostReportService
    {
        /// <summary>
        /// Calls base.Initialize before changing any property, so the base setup cannot replace the
        /// detail report id, report name and column mapping set below.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Empties DetailReportId after the base setup, replacing any value the base gave it.
            base.ReportProperty.DetailReportId = "";
            this.ReportProperty.ReportName = new LocaleValue("食品成本核算报告（账单类型）", base.Context.UserLocale.LCID);
            // Registers FPosBillTypeName to be shown in place of FPosBillTypeId. The id column
            // added in GetReportHeaders therefore displays the bill type name, and both names
            // correspond to the FPOSBILLTYPEID and FPOSBILLTYPENAME columns that SetRptBosTable
            // writes.
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FPosBillTypeId", "FPosBillTypeName");
           
        }

        /// <summary>
        /// Takes the header set built by the base report and appends one more column,
        /// FPosBillTypeId, captioned in the user's locale.
        /// </summary>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            header = base.GetReportHeaders(filter);
             header.AddChild("FPosBillTypeId", new LocaleValue("账单类型", base.Context.UserLocale.LCID));
            return header;
        }

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {

            DataRow rptCursor = null;
            // The current dimension row comes either from the cached list or from a fresh query,
            // and in both cases it is picked by filter.CurrentPosition. If the fresh query returns
            // no rows, rptCursor stays null and the report is left empty.
            if (base.CacheDataList == null)
            {
                // GetList runs only when no cached list exists. The zero-based CurrentPosition
                // must fall within the returned rows whenever there are any.
                var dt = GetList(filter);
                if (dt.Rows.Count > 0)
                    rptCursor = dt.Rows[filter.CurrentPosition];// 取核算维度列表
            }
            else
            {
                rptCursor = base.CacheDataList[filter.CurrentPosition];
            }
            // Both session tables are created even when rptCursor is null. The later steps then
            // run against an empty food cost table, so tableName still receives the expected
            // columns with no rows.
            using (new SessionScope())
            {
                // Every later query uses the names returned by CreateSessionTemplateTable, not the
                // template names passed in.
                string billTypeTempTable = DBUtils.CreateSessionTemplateTable(Context, "TempFoodSummaryByPosBillType", CreateBillTypeTempTableSQL());
                string foodCostTempTableName = DBUtils.CreateSessionTemplateTable(Context, "TempFoodCost", CreateFoodCostTempTableSQL());
                // This step must come before the check on isShowComboDetail below, because
                // building its WHERE clause through GetBillTypeWhere is where that flag is
                // assigned from the filter.
                if (rptCursor != null) { GetFoodSummaryByPosBillType(filter, rptCursor, billTypeTempTable); }

                // Depends on the summary filled above: each food cost record is split across the
                // bill-type rows found there.
                if (rptCursor != null) { CreateReportData(filter, rptCursor, billTypeTempTable, foodCostTempTableName); }
                // Profit and ratios are filled for every row before the combo roll-up. The roll-up
                // sums FPROFITAMOUNT from the detail rows, which would otherwise still hold their
                // default of 0.
                UpdateReportData(foodCostTempTableName);
                // Header rows are overwritten with combo totals only when details are hidden. When
                // details are shown, header and detail rows keep their own values.
                if (!isShowComboDetail) { CalculateComboCost(foodCostTempTableName); }

                // Copies the rows into tableName. The food cost table is dropped right after this,
                // so no later step can read it.
                SetRptBosTable(tableName, filter, foodCostTempTableName);
                DBUtils.DropSessionTemplateTable(Context, foodCostTempTableName);
            }
        }

        /// <summary>
        /// Returns only the parenthesized column list, which CreateSessionTemplateTable takes as
        /// the table body. GetFoodSummaryByPosBillType fills one row per organization, department,
        /// combo, food and bill type group, and every column defaults to 0.
        /// </summary>
        private string CreateBillTypeTempTableSQL()
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(" ( ");
            sql.AppendLine("     FORGID INT NOT NULL DEFAULT(0),						    --组织机构 ");
            sql.AppendLine("     FDEPTID INT NOT NULL DEFAULT(0),					        --部门ID ");
            sql.AppendLine("     FCOMBOID INT NOT NULL DEFAULT(0),						    --套餐ID ");
            sql.AppendLine("     FFOODID INT NOT NULL DEFAULT(0),					        --食品ID ");
            sql.AppendLine("     FPOSBILLTYPEID INT NOT NULL DEFAULT(0),					    --账单类型ID ");
            sql.AppendLine("     FPOSBILLTYPEQTY DECIMAL(23,10) NOT NULL DEFAULT(0),        --账单类型数量 ");
            sql.AppendLine("     FINCOMEAMT DECIMAL(23,10) NOT NULL DEFAULT(0)	        --金额 ");
            sql.AppendLine(" ) ");
            return sql.ToString();
        }


        /// <summary>
        /// Column list for the report rows. Quantities and money use DECIMAL(23,10), so products
        /// and divisions keep ten decimal places, while the four *Decimal columns carry the display
        /// precision. FID, FACCTGID, FACCOUNTYEAR and FACCOUNTPERIOD have no default, so every
        /// insert must supply them.
        /// </summary>
        private string CreateFoodCostTempTableSQL()
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(" ( ");
            sql.AppendLine("     FID BIGINT NOT NULL ,						         ");
            sql.AppendLine("     FACCTGID INT NOT NULL ,						         ");
            sql.AppendLine("     FORGID INT NOT NULL DEFAULT(0),						    --组织机构 ");
            sql.AppendLine("     FORGNAME NVARCHAR(100) NOT NULL DEFAULT(''),				--组织机构NAME ");
            sql.AppendLine("     FACCOUNTYEAR INT NOT NULL ,				                --会计年度 ");
            sql.AppendLine("     FACCOUNTPERIOD INT NOT NULL,				                --会计期间 ");
            sql.AppendLine("     FSHOPDAY datetime  NULL ,				                --营业日期 ");
            sql.AppendLine("     FDEPTID INT NOT NULL DEFAULT(0),					        --部门ID ");
            sql.AppendLine("     FDEPTNAME NVARCHAR(100) NOT NULL DEFAULT(''),		    --部门名称 ");
            sql.AppendLine("     FCOMBOID INT NOT NULL DEFAULT(0),						    --套餐ID ");
            sql.AppendLine("     FCOMBONUMBER VARCHAR(20) DEFAULT(''),						--套餐编码 ");
            sql.AppendLine("     FCOMBONAME NVARCHAR(100) DEFAULT(''),		            --套餐名称 ");
            sql.AppendLine("     FTYPEID INT NOT NULL DEFAULT(0),					        --套餐3、套餐明细4、普通食品1 ");
            sql.AppendLine("     FFOODKINDID	INT NOT NULL DEFAULT(0),				    --食品大类ID ");
            sql.AppendLine("     FFOODKINDNAME NVARCHAR(100) NOT NULL DEFAULT(''),	    --食品大类名称 ");
            sql.AppendLine("     FFOODID INT NOT NULL DEFAULT(0),					        --食品ID ");
            sql.AppendLine("     FFOODNUMBER VARCHAR(20) DEFAULT(''),						    --食品编码 ");
            sql.AppendLine("     FFOODNAME NVARCHAR(100) NOT NULL DEFAULT(''),		    --食品名称 ");
            sql.AppendLine("     FPOSBILLTYPEID INT NOT NULL DEFAULT(0),						--账单类型Id ");
            sql.AppendLine("     FPOSBILLTYPENAME NVARCHAR(100) DEFAULT(''),		        --账单类型名称 ");
            sql.AppendLine("     FPOSBILLTYPEQTY DECIMAL(23,10) NOT NULL DEFAULT(0),		--账单类型数量 ");
            sql.AppendLine("     FPOSBILLTYPERATE DECIMAL(23,10) NOT NULL DEFAULT(0),		--账单类型占比 ");
            sql.AppendLine("     FISUSERDEFINE INT NOT NULL DEFAULT(0),				    --是否自定义食品 ");
            sql.AppendLine("     FCOSTQTY DECIMAL(23,10) NOT NULL DEFAULT(0),				--数量 ");
            sql.AppendLine("     FINCOMEAMT DECIMAL(23,10) NOT NULL DEFAULT(0),		    --金额 ");
            sql.AppendLine("     FSTANDARDCOSTPRICE DECIMAL(23,10) NOT NULL DEFAULT(0),   --标准成本单价 ");
            sql.AppendLine("     FSTANDARDCOSTAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), --标准成本金额 ");
            sql.AppendLine("     FACTUALCOSTPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0),	--实际成本单价 ");
            sql.AppendLine("     FACTUALCOSTAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0),	--实际成本金额 ");
            sql.AppendLine("     FPROFITAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0),		--利润额 ");
            sql.AppendLine("     FPROFITRATE DECIMAL(23,10) NOT NULL DEFAULT(0),          --利润率 ");
            sql.AppendLine("     FASRATE DECIMAL(23,10) NOT NULL DEFAULT(0),				--实际标准成本比 ");
            sql.AppendLine("     FPriceDecimal int  null default (0),                     --单价精度控制字段  ");
            sql.AppendLine("     FAmountDecimal int  null default (0),                    --金额精度控制字段  ");
            sql.AppendLine("     FQtyDecimal int  null default (0),                       --数量精度控制字段 ");
            sql.AppendLine("     FRateDecimal int  null default (0),                       --比率精度控制字段 ");
            sql.AppendLine("     FSUMSORT  INT  default(0)                                --0：明细行，100:小计 101：合计  ");
            sql.AppendLine(" ) ");

            return sql.ToString();
        }

        /// <summary>
        /// Sums sales quantity and amount into tempTableName, limited to the current row's
        /// organization and accounting period dates plus any custom filter ranges. Only bills with
        /// FDOCUMENTSTATUS 'C' and FISENDDAY = 1 are counted.
        /// </summary>
        private void GetFoodSummaryByPosBillType(IRptParams filter, DataRow currentRow, String tempTableName)
        {
            StringBuilder sql = new StringBuilder();

            sql.AppendFormat(@"INSERT  INTO {0}", tempTableName);
            sql.AppendLine(@"        ( FORGID ,
                  FDEPTID ,
                  FFOODID ,
                  FCOMBOID ,
                  FPOSBILLTYPEID, 
                  FPOSBILLTYPEQTY, 
                  FINCOMEAMT 
                )");
            // Rows whose bill carries FBILLMARK 'B' are subtracted. For example, a sale of 5 and a
            // 'B' bill of 2 for the same food and bill type give a quantity of 3, and a net result
            // can fall below zero.
            sql.AppendLine(@"        SELECT  b.FORGID  ,
                        b.FDEPTID  ,
                        be.FFOODID  ,
                        be.FFOODCOMBINEID FCOMBOID ,
                        b.FPOSBILLTYPEID ,
                        SUM(CASE  b.FBILLMARK WHEN 'B' THEN 0-be.FQTY ELSE be.FQTY END) FPOSBILLTYPEQTY ,
                        SUM(CASE  b.FBILLMARK WHEN 'B' THEN 0-be.FAMOUNT ELSE be.FAMOUNT END) FINCOMEAMT");
            sql.AppendLine(@"        FROM    T_TALNOVEL_POSSalesBill b ");
            // The condition be.FQTY > 0 sits in the join, so entries with zero or negative
            // quantity never reach the sums, whatever their bill mark.
            sql.AppendLine(@"        INNER JOIN T_TALNOVEL_POSSalesBillEntry be ON be.FID = b.FID AND be.FQTY > 0");
            sql.AppendLine(@"   --食品");
            // These LEFT JOINs add no selected columns. They supply the aliases PFD, PFK and TDPT
            // that the range conditions from GetBillTypeWhere compare against, so removing them
            // breaks those filters.
            sql.AppendLine(@"        LEFT JOIN POS_FoodDEF PFD ON be.FFOODID = PFD.FOODID");
            // The SQL comments such as the food kind label are added with AppendLine, which ends
            // the line. The AppendFormat joins add no line break of their own, so a comment added
            // with plain Append would comment out the SQL that follows on the same line.
            sql.AppendFormat(@"        LEFT JOIN POS_FOODDEF_L PFDL ON pfdl.FOODID = pfd.FOODID AND pfdl.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString());
            sql.AppendLine(@"   --食品大类");
            sql.AppendLine(@"        LEFT JOIN Pos_FoodKind PFK ON PFD.KINDNO = PFK.FID");
            sql.AppendFormat(@"        LEFT JOIN Pos_FoodKind_L PFKL ON PFD.KINDNO = PFKL.FID and pfkl.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString());
            sql.AppendLine(@"   --组织");
            sql.AppendLine(@"        LEFT JOIN T_ORG_Organizations TORG ON b.FORGID = TORG.FORGID");
            sql.AppendFormat(@"        LEFT JOIN T_ORG_Organizations_L TORGL ON TORG.FORGID = TORGL.FORGID AND TORGL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString());
            sql.AppendLine(@"   --部门");
            sql.AppendLine(@"        LEFT JOIN T_BD_DEPARTMENT TDPT ON TDPT.FDEPTID = b.FDEPTID");
            sql.AppendFormat(@"        LEFT JOIN T_BD_DEPARTMENT_L TDPTL ON TDPTL.FDEPTID = b.FDEPTID AND TDPTL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString());
            sql.AppendLine(@"   --套餐");
            sql.AppendLine(@"        LEFT JOIN POS_FoodDEF PFC ON be.FFOODCOMBINEID = PFC.FOODID");
            sql.AppendFormat(@"      LEFT JOIN POS_FOODDEF_L PFCL ON PFCL.FOODID = PFC.FOODID AND PFCL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString());
            // GetBillTypeWhere returns text that begins with " and", so it attaches directly to
            // this condition. Calling it also sets isShowComboDetail as a side effect.
            sql.AppendFormat(@"      WHERE  b.FDOCUMENTSTATUS = 'C' and   b.FISENDDAY = 1  {0} ", GetBillTypeWhere(filter, currentRow));
            // The grouping keys match the inserted key columns, giving exactly one summary row per
            // organization, department, food, combo and bill type.
            sql.AppendLine(@"        GROUP BY b.FORGID ,
                        b.FDEPTID ,
                        be.FFOODID ,
                        be.FFOODCOMBINEID ,
                        b.FPOSBILLTYPEID ");
            DBUtils.Execute(Context, sql.ToString());
        }

        /// <summary>
        /// Writes one report row for each pairing of a food cost record with a summary row that has
        /// the same organization, department, food and combo, so a record sold under three bill
        /// types yields three rows. The inner joins drop records with no matching summary row, no
        /// accounting record, or no dimension record.
        /// </summary>
        private void CreateReportData(IRptParams filter, DataRow currentRow, String billTypeTempTable, String foodCostTempTable)
        {
            StringBuilder billtypeSQL = new StringBuilder();

            billtypeSQL.AppendLine(String.Format(@" INSERT INTO {0}", foodCostTempTable));
            billtypeSQL.AppendLine(@" (");
            billtypeSQL.AppendLine(@"     FID ,			  ");
            billtypeSQL.AppendLine(@"     FACCTGID ,		  ");
            billtypeSQL.AppendLine(@"     FORGID ,		      ");
            billtypeSQL.AppendLine(@"     FORGNAME,	      ");
            billtypeSQL.AppendLine(@"     FACCOUNTYEAR ,	  ");
            billtypeSQL.AppendLine(@"     FACCOUNTPERIOD ,	  ");
            billtypeSQL.AppendLine(@"     FSHOPDAY  ,		  ");
            billtypeSQL.AppendLine(@"     FDEPTID,			  ");
            billtypeSQL.AppendLine(@"     FDEPTNAME,		  ");
            billtypeSQL.AppendLine(@"     FCOMBOID,		  ");
            billtypeSQL.AppendLine(@"     FCOMBONUMBER,      ");
            billtypeSQL.AppendLine(@"     FCOMBONAME,        ");
            billtypeSQL.AppendLine(@"     FTYPEID,	          ");
            billtypeSQL.AppendLine(@"     FFOODKINDID,	      ");
            billtypeSQL.AppendLine(@"     FFOODKINDNAME,     ");
            billtypeSQL.AppendLine(@"     FFOODID,           ");
            billtypeSQL.AppendLine(@"     FFOODNUMBER,       ");
            billtypeSQL.AppendLine(@"     FFOODNAME,         ");
            billtypeSQL.AppendLine(@"     FPOSBILLTYPEID,    ");
            billtypeSQL.AppendLine(@"     FPOSBILLTYPENAME,  ");
            billtypeSQL.AppendLine(@"     FCOSTQTY,		  ");
            billtypeSQL.AppendLine(@"     FINCOMEAMT,	      ");
            billtypeSQL.AppendLine(@"     FSTANDARDCOSTPRICE, ");
            billtypeSQL.AppendLine(@"     FSTANDARDCOSTAMOUNT,");
            billtypeSQL.AppendLine(@"     FACTUALCOSTPRICE,   ");
            billtypeSQL.AppendLine(@"     FACTUALCOSTAMOUNT , ");
            billtypeSQL.AppendLine(@"     FPriceDecimal,	   ");
            billtypeSQL.AppendLine(@"     FAmountDecimal,	   ");
            billtypeSQL.AppendLine(@"     FQtyDecimal,	       ");
            billtypeSQL.AppendLine(@"     FRateDecimal,	   ");
            billtypeSQL.AppendLine(@"     FSUMSORT		       ");
            billtypeSQL.AppendLine(@" )");
            billtypeSQL.AppendLine(@" SELECT TBF.FID ,");
            billtypeSQL.AppendLine(@"        TBF.FACCTGID ,");
            billtypeSQL.AppendLine(@"        TBF.FORGID ,");
            billtypeSQL.AppendLine(@"        TORGL.FNAME AS FORGNAME ,");
            billtypeSQL.AppendLine(@"        ACG.FYEAR AS FACCOUNTYEAR ,");
            billtypeSQL.AppendLine(@"        ACG.FPERIOD AS FACCOUNTPERIOD ,");
            billtypeSQL.AppendLine(@"        TBF.FSHOPDAY ,");
            billtypeSQL.AppendLine(@"        TBF.FDEPTID ,");
            billtypeSQL.AppendLine(@"        TDPTL.FNAME AS FDEPTNAME ,");
            billtypeSQL.AppendLine(@"        TBF.FCOMBOID ,");
            billtypeSQL.AppendLine(@"        PFC.FNUMBER AS FCOMBONUMBER ,");
            billtypeSQL.AppendLine(@"        PFCL.FNAME AS  FCOMBONAME ,");
            // Worked example: FCOMBOID 0 gives 1 (ordinary food), FCOMBOID 88 with FFOODID 88
            // gives 3 (combo header), and FCOMBOID 88 with FFOODID 90 gives 4 (a food inside the
            // combo).
            billtypeSQL.AppendLine(@"        case when TBF.FCOMBOID=0 then 1 when TBF.FCOMBOID=TBF.FFOODID then 3 else 4 end FTYPEID   ,");
            billtypeSQL.AppendLine(@"        PFK.FID AS FFOODKINDID ,");
            billtypeSQL.AppendLine(@"        PFKL.FNAME AS FFOODKINDNAME ,");
            billtypeSQL.AppendLine(@"        TBF.FFOODID ,");
            billtypeSQL.AppendLine(@"        PFD.FNUMBER AS FFOODNUMBER ,");
            billtypeSQL.AppendLine(@"        pfdl.FNAME AS FFOODNAME,");
            billtypeSQL.AppendLine(@"        B.FPOSBILLTYPEID,    ");
            billtypeSQL.AppendLine(@"        BL.FNAME FPOSBILLTYPENAME,  ");
            // The quantity comes from the bill-type summary, not from the cost record. Both cost
            // amounts are this quantity times the record's unit price: a standard price of 4 and a
            // bill-type quantity of 3 give a standard amount of 12.
            billtypeSQL.AppendLine(@"        B.FPOSBILLTYPEQTY AS FCOSTQTY ,");
            billtypeSQL.AppendLine(@"        B.FINCOMEAMT ,");
            billtypeSQL.AppendLine(@"        TBF.FSTANDARDCOSTPRICE ,");
            billtypeSQL.AppendLine(@"       TBF.FSTANDARDCOSTPRICE*B.FPOSBILLTYPEQTY AS FSTANDARDCOSTAMOUNT ,");
            billtypeSQL.AppendLine(@"        TBF.FACTUALCOSTPRICE ,");
            billtypeSQL.AppendLine(@"        TBF.FACTUALCOSTPRICE*B.FPOSBILLTYPEQTY FACTUALCOSTAMOUNT ,");
            // Display precision is fixed here: 6 decimals for price and quantity, 2 for amount and
            // rate. FSUMSORT 0 marks every inserted row as a detail row.
            billtypeSQL.AppendLine(@"        6 AS FPriceDecimal ,");
            billtypeSQL.AppendLine(@"        2 AS FAmountDecimal ,");
            billtypeSQL.AppendLine(@"        6 AS FQtyDecimal ,");
            billtypeSQL.AppendLine(@"        2 AS FRateDecimal ,");
            billtypeSQL.AppendLine(@"        0 AS FSUMSORT");
            billtypeSQL.AppendLine(@" FROM   T_DEHS_FOODCOST TBF");
            billtypeSQL.AppendLine(@"        INNER JOIN T_DEHS_FOODACCTG ACG ON ACG.FID = TBF.FACCTGID");
            billtypeSQL.AppendLine(@"        INNER JOIN T_HS_CalDimensions cal  ON cal.FDIMENSIONID = ACG.FDIMENSIONID");
            // The summary is joined on organization, department, food and combo only. It has no
            // accounting record column, so its rows pair with every cost record that shares those
            // four keys.
            billtypeSQL.AppendFormat(@"      INNER JOIN {0} B on TBF.FORGID=B.FORGID and TBF.FDEPTID=B.FDEPTID and TBF.FFOODID=B.FFOODID and TBF.FCOMBOID=B.FCOMBOID ", billTypeTempTable);
            billtypeSQL.AppendFormat(@"         LEFT JOIN T_TALNOVEL_POSBillType_L BL ON BL.FID = B.FPOSBILLTYPEID and BL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString());
            billtypeSQL.AppendLine(@"   --食品");
            billtypeSQL.AppendLine(@"        LEFT JOIN POS_FoodDEF PFD ON TBF.FFOODID = PFD.FOODID");
            billtypeSQL.AppendFormat(@"        LEFT JOIN POS_FOODDEF_L PFDL ON pfdl.FOODID = pfd.FOODID AND pfdl.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString());
            billtypeSQL.AppendLine(@"   --食品大类");
            billtypeSQL.AppendLine(@"        LEFT JOIN Pos_FoodKind PFK ON PFD.KINDNO = PFK.FID");
            billtypeSQL.AppendFormat(@"        LEFT JOIN Pos_FoodKind_L PFKL ON PFD.KINDNO = PFKL.FID and pfkl.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString());
            billtypeSQL.AppendLine(@"   --组织");
            billtypeSQL.AppendLine(@"        LEFT JOIN T_ORG_Organizations TORG ON TBF.FORGID = TORG.FORGID");
            billtypeSQL.AppendFormat(@"        LEFT JOIN T_ORG_Organizations_L TORGL ON TORG.FORGID = TORGL.FORGID AND TORGL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString());
            billtypeSQL.AppendLine(@"   --部门");
            billtypeSQL.AppendLine(@"        LEFT JOIN T_BD_DEPARTMENT TDPT ON TDPT.FDEPTID = TBF.FDEPTID");
            billtypeSQL.AppendFormat(@"        LEFT JOIN T_BD_DEPARTMENT_L TDPTL ON TDPTL.FDEPTID = TBF.FDEPTID AND TDPTL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString());
            billtypeSQL.AppendLine(@"   --套餐");
            billtypeSQL.AppendLine(@"        LEFT JOIN POS_FoodDEF PFC ON TBF.FCOMBOID = PFC.FOODID");
            billtypeSQL.AppendFormat(@"      LEFT JOIN POS_FOODDEF_L PFCL ON PFCL.FOODID = PFC.FOODID AND PFCL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString());
            // WHERE 1=1 gives the text from GetWhere and GetDataRowWhere a clause to extend, and
            // the statement still parses if both return empty strings.
            billtypeSQL.AppendLine(String.Format(@" WHERE 1=1 {0} {1}", GetWhere(filter), GetDataRowWhere(currentRow)));
            DBUtils.Execute(Context, billtypeSQL.ToString());
        }

        /// <summary>
        /// Wraps the profit update in a one-item batch with no parameters and runs it through
        /// ExecuteBatch.
        /// </summary>
        private void UpdateReportData(String foodCostTempTable)
        {
            List<SqlObject> batchItems = new List<SqlObject>();
            batchItems.Add(new SqlObject(UpdateProfit(foodCostTempTable), new List<SqlParam>()));
            DBUtils.ExecuteBatch(Context, batchItems);
        }

        /// <summary>
        /// Builds an UPDATE with no WHERE, so every row gets profit, profit rate and the
        /// actual-to-standard ratio. Example: income 90, actual cost 60 and standard cost 50 give a
        /// profit of 30, a profit rate of 50 (a percentage) and an FASRATE of 1.2 (a plain ratio).
        /// When a cost is zero or negative, the matching rate is set to 0 instead of dividing.
        /// </summary>
        private String UpdateProfit(String foodCostTempTable)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendFormat(" update {0} set ", foodCostTempTable);
            sql.AppendLine(" FPROFITAMOUNT = FINCOMEAMT - FACTUALCOSTAMOUNT, ");
            sql.AppendLine(@"        FPROFITRATE = CASE WHEN FACTUALCOSTAMOUNT > 0");
            sql.AppendLine(@"                          THEN (FINCOMEAMT - FACTUALCOSTAMOUNT) / FACTUALCOSTAMOUNT*100");
            sql.AppendLine(@"                          ELSE 0");
            sql.AppendLine(@"                     END ,");
            sql.AppendLine(@"        FASRATE = CASE WHEN FSTANDARDCOSTAMOUNT > 0");
            sql.AppendLine(@"                      THEN FACTUALCOSTAMOUNT / FSTANDARDCOSTAMOUNT");
            sql.AppendLine(@"                      ELSE 0");
            sql.AppendLine(@"                     END ");

            return sql.ToString();
        }


        /// <summary>
        /// Rolls combo totals up into combo header rows, then recomputes each header's unit prices
        /// and rates from those totals. Both statements go to the database in a single Execute
        /// call.
        /// </summary>
        private void CalculateComboCost(String tableName)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(@"/*dialect*/");
            sql.AppendFormat("MERGE INTO {0} t", tableName);
            sql.AppendLine("  USING");
            sql.AppendLine("    ( SELECT    FORGID ,");
            sql.AppendLine("                FDEPTID ,");
            sql.AppendLine("                FPOSBILLTYPEID ,");
            sql.AppendLine("                FCOMBOID ,");
            sql.AppendLine("                SUM(FINCOMEAMT) AS FINCOMEAMT ,");
            sql.AppendLine("                SUM(FSTANDARDCOSTAMOUNT) AS FSTANDARDCOSTAMOUNT ,");
            sql.AppendLine("                SUM(FACTUALCOSTAMOUNT) AS FACTUALCOSTAMOUNT ,");
            sql.AppendLine("                SUM(FPROFITAMOUNT) AS FPROFITAMOUNT ");
            sql.AppendFormat("      FROM      {0}", tableName);
            // Every row that belongs to a combo is summed, the header row itself included, because
            // its FCOMBOID is greater than zero. The sum is grouped by organization, department,
            // bill type and combo, across all accounting records in the table.
            sql.AppendLine("      WHERE     FCOMBOID > 0");
            // The grouping keys are the same four columns the ON clause compares. Each target row
            // therefore matches at most one source row, which MERGE needs.
            sql.AppendLine("      GROUP BY  FORGID ,");
            sql.AppendLine("                FDEPTID ,");
            sql.AppendLine("                FPOSBILLTYPEID ,");
            sql.AppendLine("                FCOMBOID");
            sql.AppendLine("    ) AS src");
            // The header is found by matching its food id to the combo id. The match also uses
            // department and bill type, so each header row receives the totals of its own
            // department and bill type.
            sql.AppendLine(" ON src.FORGID = t.FORGID");
            sql.AppendLine("    AND src.FDEPTID = t.FDEPTID");
            sql.AppendLine("    AND src.FPOSBILLTYPEID = t.FPOSBILLTYPEID");
            sql.AppendLine("    AND src.FCOMBOID = t.FFOODID");
            // ON alone would also match an ordinary or detail row whose food id equals the combo
            // id, for example a row with FCOMBOID 0 and FFOODID 88 against combo 88. This
            // condition limits the update to header rows.
            sql.AppendLine(" WHEN MATCHED AND t.FCOMBOID = t.FFOODID THEN");
            // Quantity is not rolled up: the header keeps its own FCOSTQTY, and the UPDATE below
            // divides the summed amounts by it.
            sql.AppendLine("    UPDATE SET t.FINCOMEAMT = src.FINCOMEAMT ,");
            sql.AppendLine("               t.FSTANDARDCOSTAMOUNT = src.FSTANDARDCOSTAMOUNT ,");
            sql.AppendLine("               t.FACTUALCOSTAMOUNT = src.FACTUALCOSTAMOUNT ,");
            // The semicolon ends the MERGE, so the UPDATE that follows runs as a separate
            // statement in the same batch.
            sql.AppendLine("               t.FPROFITAMOUNT = src.FPROFITAMOUNT ;");

            // A header's unit price becomes its summed amount divided by its own quantity; a
            // summed actual cost of 40 over a header quantity of 4 gives an actual price of 10.
            // FPROFITAMOUNT is not recomputed and keeps the summed value from the MERGE.
            sql.AppendFormat(" UPDATE  {0}", tableName);
            sql.AppendLine("  SET     FSTANDARDCOSTPRICE = CASE WHEN FCOSTQTY > 0");
            sql.AppendLine("                                 THEN FSTANDARDCOSTAMOUNT / FCOSTQTY");
            sql.AppendLine("                                 ELSE 0");
            sql.AppendLine("                            END ,");
            sql.AppendLine("        FACTUALCOSTPRICE = CASE WHEN FCOSTQTY > 0");
            sql.AppendLine("                               THEN FACTUALCOSTAMOUNT / FCOSTQTY");
            sql.AppendLine("                               ELSE 0");
            sql.AppendLine("                          END ,");
            // In this statement the profit rate is a percentage, multiplied by 100. For
            // example, a profit of 30 on an actual cost of 60 gives 50.
            sql.AppendLine("        FPROFITRATE = CASE WHEN FACTUALCOSTAMOUNT > 0");
            sql.AppendLine("                          THEN FPROFITAMOUNT / FACTUALCOSTAMOUNT*100");
            sql.AppendLine("                          ELSE 0");
            sql.AppendLine("                     END ,");
            sql.AppendLine("        FASRATE = CASE WHEN FSTANDARDCOSTAMOUNT > 0");
            sql.AppendLine("                      THEN FACTUALCOSTAMOUNT / FSTANDARDCOSTAMOUNT");
            sql.AppendLine("                      ELSE 0");
            sql.AppendLine("                 END");
            // Ordinary and detail rows are left with the values UpdateProfit gave them.
            sql.AppendLine(" WHERE   FCOMBOID = FFOODID;");

            DBUtils.Execute(Context, sql.ToString());
        }

        /// <summary>
        /// Creates tableName from the food cost rows with SELECT ... INTO, adding FTYPENAME and a
        /// FIDENTITYID row number. The numbering, stored in KSQL_SEQ, orders by organization, year,
        /// period, shop day, combo, type and food. Ordinary foods (combo 0) therefore come before
        /// combo rows on the same day, and a combo's header (type 3) comes before its details (type
        /// 4).
        /// </summary>
        private void SetRptBosTable(String tableName, IRptParams filter, String foodCostTempTable)
        {
            String groupByFields = " FORGID ASC, FACCOUNTYEAR ASC, FACCOUNTPERIOD ASC, FSHOPDAY ASC,FCOMBOID ASC, FTYPEID ASC, FFOODID ASC ";
            StringBuilder sql = new StringBuilder();

            KSQL_SEQ = String.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", groupByFields);
            // Year and period are turned into text of at most 4 and 2 characters, so a period of 2
            // arrives as '2', not '02'.
            sql.AppendLine(" SELECT FID,FACCTGID,FORGID,FORGNAME,CONVERT(VARCHAR(4), FACCOUNTYEAR) AS FACCOUNTYEAR,CONVERT(VARCHAR(2), FACCOUNTPERIOD) AS FACCOUNTPERIOD,FSHOPDAY,");
            // Type 1 maps to ordinary food and type 3 to combo; any other code, including 4, maps
            // to combo detail.
            sql.AppendLine(" FDEPTID,FDEPTNAME,FCOMBOID,FCOMBONUMBER,FCOMBONAME,FTYPEID,case when FTYPEID=1 then '普通食品' when FTYPEID=3 then '套餐' else '套餐明细' end FTYPENAME, FFOODKINDID,FFOODKINDNAME,");
            sql.AppendLine(" FFOODID,FFOODNUMBER,FFOODNAME,");
            sql.AppendLine(" FPOSBILLTYPEID,FPOSBILLTYPENAME,");
            sql.AppendLine("     FCOSTQTY,		        --数量 ");
            sql.AppendLine("     FINCOMEAMT,	            --金额 ");
            sql.AppendLine("     FSTANDARDCOSTPRICE,      --标准成本单价 ");
            sql.AppendLine("     FSTANDARDCOSTAMOUNT ,    --标准成本金额 ");
            sql.AppendLine("     FACTUALCOSTPRICE,	    --实际成本单价 ");
            sql.AppendLine("     FACTUALCOSTAMOUNT ,	    --实际成本金额 ");
            sql.AppendLine("     FPROFITAMOUNT,	        --利润额 ");
            sql.AppendLine("     FPROFITRATE,             --利润率 ");
            sql.AppendLine("     FASRATE,	                --实际标准成本比 ");
            sql.AppendLine(" FPriceDecimal,FAmountDecimal,FQtyDecimal,FRateDecimal,FSUMSORT");
            // ROW_NUMBER is evaluated over the rows left after the WHERE below, so the numbering
            // has no gaps when details are hidden.
            sql.AppendLine(String.Format(" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, foodCostTempTable));
            if (!isShowComboDetail)
            {
                // With combo detail hidden, only ordinary rows (combo 0) and header rows are
                // copied. Detail rows stay in the temp table, which is dropped afterwards.
                sql.AppendLine(" WHERE (FCOMBOID=0 or FCOMBOID=FFOODID) ");
            }
            DBUtils.Execute(Context, sql.ToString());
        }

        /// <summary>
        /// Builds the sales-bill conditions for one dimension row: organization, the accounting
        /// record's period dates, optional department, food kind and food number ranges, and the
        /// advanced filter text. It also assigns isShowComboDetail from the COMBODETAIL field.
        /// </summary>
        private string GetBillTypeWhere(IRptParams filter, DataRow currentRow)
        {
            StringBuilder where = new StringBuilder();

            // A null row raises ArgumentNullException before any SQL is built.
            if (currentRow == null)
            {
                throw new ArgumentNullException("currentRow is null");
            }

            where.AppendLine(String.Format(" and  b.FORGID={0}", currentRow["FORGID"].ToString()));
            String sql = string.Format("SELECT FPERIODSTARTDATE,FPERIODENDDATE FROM T_DEHS_FOODACCTG WHERE FID=@FACCTGID ");
            // The sales date range comes from the accounting record of the current row, and
            // acctgPeriods[0] assumes that record exists. Both ends of the range are inclusive.
            var acctgPeriods = DBUtils.ExecuteDynamicObject(base.Context, sql, null, null, System.Data.CommandType.Text, new[] { new SqlParam("@FACCTGID", KDDbType.Int32, currentRow["FACCTGID"]) });
            // DateTime.Parse reads the dates from their string form in the thread culture, and the
            // AppendFormat below writes them back in that same culture's format.
            DateTime startDate = DateTime.Parse(acctgPeriods[0]["FPERIODSTARTDATE"].ToString());
            DateTime endDate = DateTime.Parse(acctgPeriods[0]["FPERIODENDDATE"].ToString());
            where.AppendFormat("  and  b.FBUSINESSDATE >= '{0}' AND b.FBUSINESSDATE <= '{1}'", startDate, endDate);

            //核算维度范围
            if (filter != null && filter.FilterParameter.CustomFilter != null)
            {
                // Each bound is added only when its _Id field is not "0", so an unset bound leaves
                // that side of the range open.
                DynamicObject custFilter = filter.FilterParameter.CustomFilter;
                // Codes are compared as text, so '10' sorts before '9'. Each single quote in a
                // code is doubled before it goes into the literal.
                if (custFilter["BeginDept_Id"].ToString() != "0") { where.AppendLine(string.Format(" AND TDPT.FNUMBER >= '{0}'", (custFilter["BeginDept"] as DynamicObject)["Number"].ToString().Replace("'", "''"))); }
                if (custFilter["EndDept_Id"].ToString() != "0") { where.AppendLine(string.Format(" AND TDPT.FNUMBER <= '{0}'", (custFilter["EndDept"] as DynamicObject)["Number"].ToString().Replace("'", "''"))); }
                if (custFilter["BeginFoodKindID_Id"].ToString() != "0") { where.AppendLine(string.Format(" AND PFK.FNUMBER >= '{0}'", (custFilter["BeginFoodKindID"] as DynamicObject)["Number"].ToString().Replace("'", "''"))); }
                if (custFilter["EndFoodKindID_Id"].ToString() != "0") { where.AppendLine(string.Format(" AND PFK.FNUMBER <= '{0}'", (custFilter["EndFoodKindID"] as DynamicObject)["Number"].ToString().Replace("'", "''"))); }
                if (custFilter["BeginFoodId_Id"].ToString() != "0") { where.AppendLine(string.Format(" AND PFD.FNUMBER >= '{0}'", (custFilter["BeginFoodId"] as DynamicObject)["Number"].ToString().Replace("'", "''"))); }
                if (custFilter["EndFoodId_Id"].ToString() != "0") { where.AppendLine(string.Format(" AND PFD.FNUMBER <= '{0}'", (custFilter["EndFoodId"] as DynamicObject)["Number"].ToString().Replace("'", "''"))); }
                // In this class the flag is assigned only here, and only when a custom filter
                // exists. BuilderReportSqlAndTempTable reads it after this call to decide on the
                // combo roll-up and on which rows to copy.
                if (!Convert.ToBoolean(custFilter["COMBODETAIL"])) { isShowComboDetail = false; } else { isShowComboDetail = true; }
                where.AppendLine(getAdvancedWhere(filter));
            }
            // Without a custom filter, the result holds only the organization and date conditions.
            return where.ToString();
        }
    }
}
