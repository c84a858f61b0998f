/*
 * Builds a food cost report that lists, for each organization, accounting year and period,
 * business day, combo and food, the sales quantity and income, the standard and actual cost, the
 * profit and two cost ratios. Initialize sets the report properties and creates a staging table.
 * BuilderReportSqlAndTempTable then runs one SQL batch: it fills the staging table from the food
 * cost records joined to accounting, dimension and lookup tables, copies the rows with a row
 * number into the result table the caller names, and empties the staging table. Filter conditions
 * come from the filter form's custom fields; when no accounting system is chosen there, they come
 * from an OpenParameter dictionary, and with neither the report returns no rows. The header keys,
 * the ID-to-name display swaps and the footer summary SQL all use the column names defined in
 * CreateDataTable, so a renamed column must change in every one of those places.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using System.ComponentModel;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.FIN.HS.App.Report
{
    /// <summary>
    /// Each instance creates its own staging table in Initialize, keeps its name in tmpRptTbl,
    /// reuses it on every refresh, and has it dropped in CloseReportInstance.
    /// </summary>
    [DisplayName("食品成本核算报告")]
    [Description("食品成本核算报告服务端插件")]
    public class FoodCostHSRpt : FoodCostHSRptCommon
    {
        #region 操作变量定义

        /// <summary>
        /// 排序的字符串
        /// </summary>
        private string sumOrderby = string.Empty;
        /// <summary>
        /// 销售临时表
        /// </summary>
        private string tempStatusTable = string.Empty;
        /// <summary>
        /// 销售临时表（即滤除退库的采购订单）
        /// </summary>
        private string tOrderTable = string.Empty;
        /// <summary>
        /// 采购订单收料临时表
        /// </summary>
        private string tReciveTable = string.Empty;
        /// <summary>
        /// 采购订单入库临时表
        /// </summary>
        private string tInStockTable = string.Empty;
        /// <summary>
        /// 采购订单退料临时表
        /// </summary>
        private string tReturnTable = string.Empty;
        /// <summary>
        /// 选择过滤后的采购订单临时表
        /// </summary>
        private string tFilterOrderTable = string.Empty;
        /// <summary>
        /// 合计所需的临时表
        /// </summary>
        private string tSummaryTable = string.Empty;
        private List<SqlObject> lstSql2 = new List<SqlObject>();
        private List<SqlObject> lstSql = new List<SqlObject>();
        private StringBuilder tempSql = new StringBuilder();
        private StringBuilder sbSql = new StringBuilder();
        private Kingdee.BOS.Contracts.IDBService service = Kingdee.BOS.App.ServiceHelper.GetService<Kingdee.BOS.Contracts.IDBService>();


        #endregion
        private bool onlyShowSummary = false;               //是否只显示合计行 
        private DynamicObject custFilter;                   //过滤自定义列 
        private string orderBy;

        /// <summary>
        /// 插件初始化，导入成本报表模版
        /// </summary>
        public override void Initialize()
        {
            /**
               * 报表属性设置
               * 1.1、显示类型ReportType
                 * 1.1.1、表格报表
                 * 1.1.2、列表报表
                 * 1.1.2、是否简单所有列报表
               * 1.2、报表基本信息
                 * 1.2.1、报表分录单据编码，数据表标识，报表名称
             */
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;   //普通表格报表  
            this.ReportProperty.DetailReportType = ReportType.REPORTTYPE_NORMAL;  //分录报表类型
            // Drill-down rows open the report with this form id, shown as the same plain grid type
            // as this report.
            this.ReportProperty.DetailReportId = "DE_FINHS_FoodCostDetailReport";    //分录报表标识
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("食品成本核算报告", "016003000000277", SubSystemType.BOS), base.Context.UserLocale.LCID);

            //设置默认要替换的代码列及名称列                                             
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns = new Dictionary<string, string>();
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FORGID", "FORGNAME");   //组织机构
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FDEPTID", "FDEPTNAME");    //部门
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FFOODKINDID", "FFOODKINDNAME"); //食品大类
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FFOODID", "FFOODNAME");   //食品
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FCOMBOID", "FCOMBONAME");   //套餐
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FTYPEID", "FTYPENAME");   //食品类型

            this.ReportProperty.SimpleAllCols = true;   //简单报表   
            this.ReportProperty.IsGroupSummary = true;               //是否启用分组汇总

            SetDecimalControl();      //精度控制设置


            // The staging table must exist before BuilderReportSqlAndTempTable inserts into it. It
            // is created once per instance and reused on each refresh, which is why GetRptDataSql
            // truncates it at the end of every batch.
            CreateDataTable(); //创建临时表

            base.Initialize();
        }

        /// <summary>
        /// 报表主标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return BuildRptTitle(filter);
        }

        /// <summary>
        /// 报表列头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            return BuildRptHeader(filter);
        }

        /// <summary>
        /// 生成报表数据
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            //判断是否按过滤查询，若没有设置过滤条件，报表直接返回空 为了使查询时精度生效
            SetRptDate(tableName, filter);
        }

        /// <summary>
        /// 执行H5 报表重写此方法 关闭报表WEB 关界面时调用此方 关闭大文本 关闭 计算临时表
        /// </summary>
        public override void CloseReport()
        {

            base.CloseReport();
        }

        /// <summary>
        /// 执行H5 报表重写此方法 关闭报表WEB 关界面时调用 删除临时表
        /// </summary>
        public override void CloseReportInstance()
        {
            // Dropping the table here rather than in CloseReport ties the staging table's lifetime
            // to the instance that created it in Initialize.
            DropTmpTbl(); //删除临时表
            base.CloseReportInstance();
        }


        #region 报表表头相关
        /// <summary>
        /// 构建报表的表头信息
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            // Every header key is a column name of the result table. The three unnamed child
            // headers group two columns each under the sales, standard cost and actual cost
            // captions. Amount and price columns are typed SqlMoney, while quantities and ratios
            // are SqlDecimal.
            ReportHeader header = new ReportHeader();

            header.AddChild("FORGID", new LocaleValue(ResManager.LoadKDString("组织机构", "016003000000278", SubSystemType.BOS), base.Context.UserLocale.LCID));
            header.AddChild("FACCOUNTYEAR", new LocaleValue(ResManager.LoadKDString("会计年度", "016003000000279", SubSystemType.BOS), base.Context.UserLocale.LCID));
            header.AddChild("FACCOUNTPERIOD", new LocaleValue(ResManager.LoadKDString("会计期间", "016003000000280", SubSystemType.BOS), base.Context.UserLocale.LCID));
            header.AddChild("FSHOPDAY", new LocaleValue(ResManager.LoadKDString("营业日期", "016003000000231", SubSystemType.BOS), base.Context.UserLocale.LCID));
            header.AddChild("FCOMBONUMBER", new LocaleValue(ResManager.LoadKDString("套餐编码", "016003000000286", SubSystemType.BOS), base.Context.UserLocale.LCID));
            header.AddChild("FCOMBOID", new LocaleValue(ResManager.LoadKDString("套餐名称", "016003000000285", SubSystemType.BOS), base.Context.UserLocale.LCID));
            header.AddChild("FFOODNUMBER", new LocaleValue(ResManager.LoadKDString("食品编码", "016003000000084", SubSystemType.BOS), base.Context.UserLocale.LCID));
            header.AddChild("FFOODID", new LocaleValue(ResManager.LoadKDString("食品名称", "016003000000067", SubSystemType.BOS), base.Context.UserLocale.LCID));
            header.AddChild("FTYPEID", new LocaleValue(ResManager.LoadKDString("食品类型", "016003000000288", SubSystemType.BOS), base.Context.UserLocale.LCID));
            header.AddChild("FFOODKINDID", new LocaleValue(ResManager.LoadKDString("食品大类", "016003000000283", SubSystemType.BOS), base.Context.UserLocale.LCID));
            header.AddChild("FDEPTID", new LocaleValue(ResManager.LoadKDString("部门名称", "016003000000282", SubSystemType.BOS), base.Context.UserLocale.LCID));

            ListHeader salesHeader = header.AddChild();
            salesHeader.Caption = new LocaleValue(ResManager.LoadKDString("销售", "016003000000286", SubSystemType.BOS), base.Context.UserLocale.LCID);
            salesHeader.AddChild("FCOSTQTY", new LocaleValue(ResManager.LoadKDString("数量", "016003000000287", SubSystemType.BOS), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            salesHeader.AddChild("FINCOMEAMT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.BOS), base.Context.UserLocale.LCID), SqlStorageType.SqlMoney);

            ListHeader standardCostHeader = header.AddChild();
            standardCostHeader.Caption = new LocaleValue(ResManager.LoadKDString("标准成本", "016003000000292", SubSystemType.BOS), base.Context.UserLocale.LCID);
            standardCostHeader.AddChild("FSTANDARDCOSTPRICE", new LocaleValue(ResManager.LoadKDString("成本价", "016003000000293", SubSystemType.BOS), base.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            standardCostHeader.AddChild("FSTANDARDCOSTAMOUNT", new LocaleValue(ResManager.LoadKDString("成本金额", "016003000000294", SubSystemType.BOS), base.Context.UserLocale.LCID), SqlStorageType.SqlMoney);

            ListHeader actualCostHeader = header.AddChild();
            actualCostHeader.Caption = new LocaleValue(ResManager.LoadKDString("实际成本", "016003000000243", SubSystemType.BOS), base.Context.UserLocale.LCID);
            actualCostHeader.AddChild("FACTUALCOSTPRICE", new LocaleValue(ResManager.LoadKDString("成本价", "016003000000293", SubSystemType.BOS), base.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            actualCostHeader.AddChild("FACTUALCOSTAMOUNT", new LocaleValue(ResManager.LoadKDString("成本金额", "016003000000294", SubSystemType.BOS), base.Context.UserLocale.LCID), SqlStorageType.SqlMoney);

            // FASRATE is a plain ratio of actual to standard cost. FPROFITRATE is already scaled
            // to percent, both in the detail rows and in the footer total, which matches its
            // caption.
            header.AddChild("FASRATE", new LocaleValue(ResManager.LoadKDString("实际标准成本比", "016003000000295", SubSystemType.BOS), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            header.AddChild("FPROFITAMOUNT", new LocaleValue(ResManager.LoadKDString("利润额", "016003000000297", SubSystemType.BOS), base.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            header.AddChild("FPROFITRATE", new LocaleValue(ResManager.LoadKDString("利润率%", "016003000000298", SubSystemType.BOS), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal); return header;
        }
        #endregion

        #region 报表数据相关操作
        /// <summary>
        /// 生成报表数据到报表临时表
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        private void SetRptDate(string tableName, IRptParams filter)
        {
            // The whole multi-statement string from GetRptDataSql is sent as one SqlObject with no
            // parameters, so every filter value is already written into the SQL text.
            List<SqlObject> lstSql = new List<SqlObject>();
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(GetRptDataSql(tableName, filter));
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            // The batch runs the insert, the numbered copy and the truncate in the order
            // GetRptDataSql appended them.
            DBUtils.ExecuteBatch(Context, lstSql);
        }


        /// <summary>
        /// 创建报表事务临时表-查询过程中数据过多时存储的临时表
        /// </summary>
        protected void CreateDataTable()
        {
            //创建临时表
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            // The name comes from the database service and is kept in tmpRptTbl. The insert, the
            // copy, the truncate and the later drop all use it.
            tmpRptTbl = dbService.CreateTemporaryTableName(base.Context);

            StringBuilder sb = new StringBuilder();
            // The columns and types here must fit the insert list in GetRptDataSql. DECIMAL(23,10)
            // keeps ten fractional digits, and the rounding shown to the user is driven by the
            // four precision columns at the end.
            sb.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpRptTbl));
            sb.AppendLine("     FID BIGINT NOT NULL ,						     ");
            sb.AppendLine("     FORGID INT NOT NULL DEFAULT(0),						    --组织机构 ");
            sb.AppendLine("     FORGNAME NVARCHAR(100) NOT NULL DEFAULT(''),				--组织机构NAME ");
            sb.AppendLine("     FACCOUNTYEAR INT NOT NULL ,				                --会计年度 ");
            sb.AppendLine("     FACCOUNTPERIOD INT NOT NULL,				                --会计期间 ");
            sb.AppendLine("     FSHOPDAY datetime  NULL ,				                --营业日期 ");

            sb.AppendLine("     FDEPTID INT NOT NULL DEFAULT(0),					        --部门ID ");
            sb.AppendLine("     FDEPTNAME NVARCHAR(100) NOT NULL DEFAULT(''),		    --部门名称 ");

            sb.AppendLine("     FCOMBOID INT NOT NULL DEFAULT(0),					    --套餐ID ");
            sb.AppendLine("     FCOMBONUMBER VARCHAR(20) DEFAULT(''),					--套餐编码 ");
            sb.AppendLine("     FCOMBONAME NVARCHAR(100) DEFAULT(''),		            --套餐名称 ");

            sb.AppendLine("     FTYPEID INT NOT NULL DEFAULT(0),					        --套餐3、套餐明细4、普通食品1 ");

            sb.AppendLine("     FFOODKINDID	INT NOT NULL DEFAULT(0),				    --食品大类ID ");
            sb.AppendLine("     FFOODKINDNAME NVARCHAR(100) NOT NULL DEFAULT(''),	    --食品大类名称 ");

            sb.AppendLine("     FFOODID INT NOT NULL DEFAULT(0),					        --食品ID ");
            sb.AppendLine("     FFOODNUMBER VARCHAR(20) DEFAULT(''),					    --食品编码 ");
            sb.AppendLine("     FFOODNAME NVARCHAR(100) NOT NULL DEFAULT(''),		    --食品名称 ");

            sb.AppendLine("     FISUSERDEFINE INT NOT NULL DEFAULT(0),		            --是否自定义食品 ");

            sb.AppendLine("     FCOSTQTY DECIMAL(23,10) NOT NULL DEFAULT(0),		        --数量 ");
            sb.AppendLine("     FINCOMEAMT DECIMAL(23,10) NOT NULL DEFAULT(0),	    --金额 ");

            sb.AppendLine("     FSTANDARDCOSTPRICE DECIMAL(23,10) NOT NULL DEFAULT(0),   --标准成本单价 ");
            sb.AppendLine("     FSTANDARDCOSTAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0), --标准成本金额 ");

            sb.AppendLine("     FACTUALCOSTPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0),	--实际成本单价 ");
            sb.AppendLine("     FACTUALCOSTAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0),	--实际成本金额 ");

            sb.AppendLine("     FPROFITAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0),	    --利润额 ");
            sb.AppendLine("     FPROFITRATE DECIMAL(23,10) NOT NULL DEFAULT(0),          --利润率 ");
            sb.AppendLine("     FASRATE DECIMAL(23,10) NOT NULL DEFAULT(0),	            --实际标准成本比 ");

            sb.AppendLine("     FPriceDecimal int  null default (0),                     --单价精度控制字段  ");
            sb.AppendLine("     FAmountDecimal int  null default (0),                    --金额精度控制字段  ");
            sb.AppendLine("     FQtyDecimal int  null default (0),                       --数量精度控制字段 ");
            sb.AppendLine("     FRateDecimal int  null default (0),                       --比率精度控制字段 ");
            sb.AppendLine("     FSUMSORT  INT  default(0)                                --0：明细行，100:小计 101：合计  ");
            sb.AppendLine(" ) ");
            // RequiresNew runs the CREATE TABLE in a transaction of its own, which commits at
            // Complete whatever transaction the caller holds.
            using (KDTransactionScope ts = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(base.Context, sb.ToString());
                ts.Complete();
            }
        }

        /// <summary>
        /// 获取报表的数据语句
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            // Builds a batch of three statements: an INSERT ... SELECT into the staging table; a
            // SELECT ... INTO the result table that adds the row number and the type name; and a
            // TRUNCATE that leaves the staging table empty for the next refresh.
            StringBuilder sbSql = new StringBuilder();

            // The columns listed here are matched by position to the select list that follows, so
            // both lists must keep the same order.
            sbSql.AppendLine(string.Format(" INSERT INTO {0}", tmpRptTbl));
            sbSql.AppendLine(" (");
            sbSql.AppendLine("     FID ,			  ");
            sbSql.AppendLine("     FORGID ,		      ");
            sbSql.AppendLine("     FORGNAME,	      ");
            sbSql.AppendLine("     FACCOUNTYEAR ,	  ");
            sbSql.AppendLine("     FACCOUNTPERIOD ,	  ");
            sbSql.AppendLine("     FSHOPDAY  ,		  ");
            sbSql.AppendLine("     FDEPTID,			  ");
            sbSql.AppendLine("     FDEPTNAME,		  ");
            sbSql.AppendLine("     FCOMBOID,		  ");
            sbSql.AppendLine("     FCOMBONUMBER,      ");
            sbSql.AppendLine("     FCOMBONAME,        ");
            sbSql.AppendLine("     FTYPEID,	          ");
            sbSql.AppendLine("     FFOODKINDID,	      ");
            sbSql.AppendLine("     FFOODKINDNAME,     ");
            sbSql.AppendLine("     FFOODID,           ");
            sbSql.AppendLine("     FFOODNUMBER,       ");
            sbSql.AppendLine("     FFOODNAME,         ");
            sbSql.AppendLine("     FCOSTQTY,		  ");
            sbSql.AppendLine("     FINCOMEAMT,	      ");
            sbSql.AppendLine("     FSTANDARDCOSTPRICE, ");
            sbSql.AppendLine("     FSTANDARDCOSTAMOUNT,");
            sbSql.AppendLine("     FACTUALCOSTPRICE,   ");
            sbSql.AppendLine("     FACTUALCOSTAMOUNT , ");
            sbSql.AppendLine("     FPROFITAMOUNT,	   ");
            sbSql.AppendLine("     FPROFITRATE,        ");
            sbSql.AppendLine("     FASRATE,	           ");
            sbSql.AppendLine("     FPriceDecimal,	   ");
            sbSql.AppendLine("     FAmountDecimal,	   ");
            sbSql.AppendLine("     FQtyDecimal,	       ");
            sbSql.AppendLine("     FRateDecimal,	   ");
            sbSql.AppendLine("     FSUMSORT		       ");
            sbSql.AppendLine(" )");

            //全部数据
            sbSql.AppendLine(" SELECT TBF.FID ,");
            // The figures come from the cost record TBF, while the accounting year and period come
            // from the joined accounting record ACG.
            sbSql.AppendLine("        TBF.FORGID ,");
            sbSql.AppendLine("        TORGL.FNAME AS FORGNAME ,");
            sbSql.AppendLine("        ACG.FYEAR AS FACCOUNTYEAR ,");
            sbSql.AppendLine("        ACG.FPERIOD AS FACCOUNTPERIOD ,");
            sbSql.AppendLine("        TBF.FSHOPDAY ,");
            sbSql.AppendLine("        TBF.FDEPTID ,");
            sbSql.AppendLine("        TDPTL.FNAME AS FDEPTNAME ,");
            sbSql.AppendLine("        TBF.FCOMBOID ,");
            sbSql.AppendLine("        PFC.FNUMBER AS FCOMBONUMBER ,");
            sbSql.AppendLine("        PFCL.FNAME AS  FCOMBONAME ,");
            // Derives the row type from the combo link. FCOMBOID 0 gives 1 (ordinary food).
            // FCOMBOID 57 with FFOODID 57 gives 3 (the combo itself). FCOMBOID 57 with FFOODID 88
            // gives 4 (a food inside that combo).
            sbSql.AppendLine("        case when TBF.FCOMBOID=0 then 1 when TBF.FCOMBOID=TBF.FFOODID then 3 else 4 end FTYPEID   ,");
            sbSql.AppendLine("        PFK.FID AS FFOODKINDID ,");
            sbSql.AppendLine("        PFKL.FNAME AS FFOODKINDNAME ,");
            sbSql.AppendLine("        TBF.FFOODID ,");
            sbSql.AppendLine("        PFD.FNUMBER AS FFOODNUMBER ,");
            // When the record is marked user-defined, the localized food name gets a fixed prefix;
            // otherwise the name is used as it stands.
            sbSql.AppendLine("  CASE WHEN TBF.FISUSERDEFINE = 1 THEN '自定义食品--' || pfdl.FNAME ELSE pfdl.FNAME END AS FFOODNAME,");
            sbSql.AppendLine("        TBF.FCOSTQTY ,");
            sbSql.AppendLine("        TBF.FINCOMEAMT ,");
            sbSql.AppendLine("        TBF.FSTANDARDCOSTPRICE ,");
            sbSql.AppendLine("        TBF.FSTANDARDCOSTAMOUNT ,");
            sbSql.AppendLine("        TBF.FACTUALCOSTPRICE ,");
            sbSql.AppendLine("        TBF.FACTUALCOSTAMOUNT ,");
            sbSql.AppendLine("        TBF.FPROFITAMOUNT ,");
            // The stored profit rate is multiplied by 100, so FPROFITRATE in the report is a
            // percentage: a stored 0.25 becomes 25. FASRATE is copied unchanged.
            sbSql.AppendLine("        TBF.FPROFITRATE*100 ,");
            sbSql.AppendLine("        TBF.FASRATE,");
            // Fixed precision for every row: 6 decimals for price and quantity, 2 for amount and
            // rate.
            sbSql.AppendLine("        6 AS FPriceDecimal ,");
            sbSql.AppendLine("        2 AS FAmountDecimal ,");
            sbSql.AppendLine("        6 AS FQtyDecimal ,");
            sbSql.AppendLine("        2 AS FRateDecimal ,");
            // Every row this insert writes is a detail row (FSUMSORT 0).
            sbSql.AppendLine("        0 AS FSUMSORT");
            sbSql.AppendLine(" FROM   T_DEHS_FOODCOST TBF");
            // These inner joins drop any cost row whose accounting record or calculation dimension
            // is missing. The cal alias must stay, because GetWhere filters on its system,
            // organization and policy columns.
            sbSql.AppendLine("        INNER JOIN T_DEHS_FOODACCTG ACG ON ACG.FID = TBF.FACCTGID");
            sbSql.AppendLine("        INNER JOIN T_HS_CalDimensions cal  ON cal.FDIMENSIONID = ACG.FDIMENSIONID");
            sbSql.AppendLine();
            // 食品
            sbSql.AppendLine("   --食品");
            sbSql.AppendLine("        LEFT JOIN POS_FoodDEF PFD ON TBF.FFOODID = PFD.FOODID");
            // AppendFormat adds no line break, so the next label line lands on this same line
            // after the locale ID. Its leading "--" turns only the label into an SQL comment, and
            // any SQL placed on a label line would be commented out as well.
            sbSql.AppendFormat("        LEFT JOIN POS_FOODDEF_L PFDL ON pfdl.FOODID = pfd.FOODID AND pfdl.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString());
            //大类
            sbSql.AppendLine("   --食品大类");
            // The food category is reached through PFD.KINDNO. A food with no POS_FoodDEF row
            // therefore also gets empty category fields, and the PFK.FNUMBER range filter drops
            // it.
            sbSql.AppendLine("        LEFT JOIN Pos_FoodKind PFK ON PFD.KINDNO = PFK.FID");
            sbSql.AppendFormat("        LEFT JOIN Pos_FoodKind_L PFKL ON PFD.KINDNO = PFKL.FID and pfkl.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString());
            // 组织
            sbSql.AppendLine("   --组织");
            sbSql.AppendLine("        LEFT JOIN T_ORG_Organizations TORG ON TBF.FORGID = TORG.FORGID");
            sbSql.AppendFormat("        LEFT JOIN T_ORG_Organizations_L TORGL ON TORG.FORGID = TORGL.FORGID AND TORGL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString());
            //部门
            sbSql.AppendLine("   --部门");
            // TDPT is joined even though only its number is used, because GetWhere's department
            // range compares TDPT.FNUMBER.
            sbSql.AppendLine("        LEFT JOIN T_BD_DEPARTMENT TDPT ON TDPT.FDEPTID = TBF.FDEPTID");
            sbSql.AppendFormat("        LEFT JOIN T_BD_DEPARTMENT_L TDPTL ON TDPTL.FDEPTID = TBF.FDEPTID AND TDPTL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString());
            //套餐
            sbSql.AppendLine("   --套餐");
            // The combo name comes from the same food table under the alias PFC. For ordinary
            // foods FCOMBOID is 0, finds no row, and leaves the combo number and name empty.
            sbSql.AppendLine("        LEFT JOIN POS_FoodDEF PFC ON TBF.FCOMBOID = PFC.FOODID");
            sbSql.AppendFormat("      LEFT JOIN POS_FOODDEF_L PFCL ON PFCL.FOODID = PFC.FOODID AND PFCL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString());
            // WHERE 1=1 lets both fragment builders start every condition with AND. Their
            // fragments refer to the aliases cal, ACG, TBF, TDPT, TDPTL, TORG, TORGL, PFK, PFKL,
            // PFD and PFDL, so those aliases must keep their names.
            sbSql.AppendLine(string.Format(" WHERE 1=1 {0} {1}", GetWhere(filter), getAdvancedWhere(filter)));

            //对明细报表的数据进行 分组
            sumOrderby = " FORGID ASC, FACCOUNTYEAR ASC, FACCOUNTPERIOD ASC, FSHOPDAY ASC,FCOMBOID ASC, FTYPEID ASC, FFOODID ASC ";
            // KSQL_SEQ becomes a ROW_NUMBER column named FIDENTITYID in the result table, numbered
            // in the sumOrderby order.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);

            #region 明细数据 用在报表

            // Year and period are turned into text of width 4 and 2 in the result table, so they
            // are shown as labels rather than as numbers.
            sbSql.AppendLine(" SELECT FID,FORGID,FORGNAME,CONVERT(VARCHAR(4), FACCOUNTYEAR) AS FACCOUNTYEAR,CONVERT(VARCHAR(2), FACCOUNTPERIOD) AS FACCOUNTPERIOD,FSHOPDAY,");
            // The type name mirrors the codes from the insert: 1 is ordinary food, 3 is main
            // combo, and any other code becomes combo detail.
            sbSql.AppendLine(" FDEPTID,FDEPTNAME,FCOMBOID,FCOMBONUMBER,FCOMBONAME,FTYPEID,case when FTYPEID=1 then '普通食品' when FTYPEID=3 then '主套餐' else '套餐明细' end FTYPENAME, FFOODKINDID,FFOODKINDNAME,");
            sbSql.AppendLine(" FFOODID,FFOODNUMBER,FFOODNAME,");
            sbSql.AppendLine("     FCOSTQTY,		        --数量 ");
            sbSql.AppendLine("     FINCOMEAMT,	            --金额 ");
            sbSql.AppendLine("     FSTANDARDCOSTPRICE,      --标准成本单价 ");
            sbSql.AppendLine("     FSTANDARDCOSTAMOUNT ,    --标准成本金额 ");
            sbSql.AppendLine("     FACTUALCOSTPRICE,	    --实际成本单价 ");
            sbSql.AppendLine("     FACTUALCOSTAMOUNT ,	    --实际成本金额 ");
            sbSql.AppendLine("     FPROFITAMOUNT,	        --利润额 ");
            sbSql.AppendLine("     FPROFITRATE,             --利润率 ");
            sbSql.AppendLine("     FASRATE,	                --实际标准成本比 ");
            sbSql.AppendLine(" FPriceDecimal,FAmountDecimal,FQtyDecimal,FRateDecimal,FSUMSORT");
            // SELECT ... INTO creates tableName from the staging rows, including the computed
            // FTYPENAME and FIDENTITYID.
            sbSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, tmpRptTbl));
            // Emptying the staging table after the copy lets the next refresh insert into it again
            // without duplicating rows.
            sbSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));//删除临时表
            #endregion


            return sbSql.ToString();
        }

        /// <summary>
        /// Returns conditions that each start with AND. The custom filter path is taken only when
        /// the accounting system ID is non-zero; otherwise the OpenParameter dictionary is used,
        /// and when that has no ACCTGORGID entry the result matches nothing.
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder str = new StringBuilder();
            if (filter != null && filter.FilterParameter.CustomFilter != null && Convert.ToInt64(filter.FilterParameter.CustomFilter["ACCTGSYSTEMID_Id"]) != 0)
            {
                DynamicObject dyFilter = filter.FilterParameter.CustomFilter;
                if (GetDataByKey(dyFilter, "ACCTGSYSTEMID").Length > 0)
                {
                    // The ID goes through Convert.ToInt64, so only a number is written into the
                    // SQL text.
                    str.AppendLine(string.Format(" AND cal.FACCTSYSTEMID = {0}", Convert.ToInt64(dyFilter["ACCTGSYSTEMID_Id"])));
                }
                if (GetDataByKey(dyFilter, "ACCTGORGID").Length > 0)
                {
                    // Organization and policy IDs may hold several values, which ToIdList turns
                    // into a numeric IN list.
                    str.AppendLine(string.Format(" AND cal.FFINORGID IN ({0})", ToIdList(dyFilter["ACCTGORGID_Id"])));
                }
                if (GetDataByKey(dyFilter, "ACCTPOLICYID").Length > 0)
                {
                    str.AppendLine(string.Format(" AND cal.FACCTPOLICYID IN ({0})", ToIdList(dyFilter["ACCTPOLICYID_Id"])));
                    // 会计年度
                }
                // A zero year or period means that bound was left unset, and its condition is
                // skipped.
                if (dyFilter["BeginYear"].ToString() != "0")
                {
                    str.AppendLine(string.Format(" AND ACG.FYEAR >= '{0}'", Convert.ToInt32(dyFilter["BeginYear"])));
                }
                if (dyFilter["EndYear"].ToString() != "0")
                {
                    str.AppendLine(string.Format(" AND ACG.FYEAR <= '{0}'", Convert.ToInt32(dyFilter["EndYear"])));
                    // 会计期间
                }
                if (dyFilter["BeginPeriod"].ToString() != "0")
                {
                    // With a begin year Y and begin period 6, this clause lets through rows of any
                    // year after Y whatever their period. Combined with FYEAR >= Y, rows of year Y
                    // itself need period 6 or later.
                    if (dyFilter["BeginYear"].ToString() != "0")
                        str.AppendLine(string.Format(" AND (ACG.FYEAR > '{0}' OR ACG.FPERIOD >= '{1}')", Convert.ToInt32(dyFilter["BeginYear"]), Convert.ToInt32(dyFilter["BeginPeriod"])));
                    else
                        str.AppendLine(string.Format(" AND ACG.FPERIOD >= '{0}'", Convert.ToInt32(dyFilter["BeginPeriod"])));
                }
                if (dyFilter["EndPeriod"].ToString() != "0")
                {
                    // Mirrors the begin bound: with end year Y and end period 3, rows before Y
                    // pass at any period, and rows of year Y need period 3 or earlier.
                    if (dyFilter["EndYear"].ToString() != "0")
                        str.AppendLine(string.Format(" AND (ACG.FYEAR < '{0}' OR ACG.FPERIOD <= '{1}')", Convert.ToInt32(dyFilter["EndYear"]), Convert.ToInt32(dyFilter["EndPeriod"])));
                    else
                        str.AppendLine(string.Format(" AND ACG.FPERIOD <= '{0}'", Convert.ToInt32(dyFilter["EndPeriod"])));
                }
                // 部门编码范围
                if (dyFilter["BeginDept_Id"].ToString() != "0")
                {
                    // Department range bounds compare number codes as strings, and single quotes
                    // are doubled before the code is placed inside the SQL literal.
                    str.AppendLine(string.Format(" AND TDPT.FNUMBER >= '{0}'", ((DynamicObject)dyFilter["BeginDept"])["Number"].ToString().Replace("'", "''")));
                }

                if (dyFilter["EndDept_Id"].ToString() != "0")
                {
                    str.AppendLine(string.Format(" AND TDPT.FNUMBER <= '{0}'", ((DynamicObject)dyFilter["EndDept"])["Number"].ToString().Replace("'", "''")));
                }

                //大类编码范围	
                if (dyFilter["BeginFoodKindID_Id"].ToString() != "0")
                {
                    // Category code range on PFK, using the same string comparison and quote
                    // doubling as the department range.
                    str.AppendLine(string.Format(" AND PFK.FNUMBER >= '{0}'", ((DynamicObject)dyFilter["BeginFoodKindID"])["Number"].ToString().Replace("'", "''")));
                }
                if (dyFilter["EndFoodKindID_Id"].ToString() != "0")
                {
                    str.AppendLine(string.Format(" AND PFK.FNUMBER <= '{0}'", ((DynamicObject)dyFilter["EndFoodKindID"])["Number"].ToString().Replace("'", "''")));
                }
                //食品编码范围	
                if (dyFilter["BeginFoodId_Id"].ToString() != "0")
                {
                    // Food code range on PFD, using the same string comparison and quote doubling.
                    str.AppendLine(string.Format(" AND PFD.FNUMBER >= '{0}'", ((DynamicObject)dyFilter["BeginFoodId"])["Number"].ToString().Replace("'", "''")));
                }

                if (dyFilter["EndFoodId_Id"].ToString() != "0")
                {
                    str.AppendLine(string.Format(" AND PFD.FNUMBER <= '{0}'", ((DynamicObject)dyFilter["EndFoodId"])["Number"].ToString().Replace("'", "''")));

                }

                //是否显示套餐明细行	
                if (Convert.ToBoolean(dyFilter["COMBODETAIL"]) == false)
                {
                    str.AppendLine(" AND (TBF.FCOMBOID=0 or TBF.FCOMBOID=TBF.FFOODID)  ");
                }
            }
            else
            {
                // If OpenParameter is missing or is not a Dictionary<string, object>, the as cast
                // gives null and the report falls to the condition that matches nothing.
                Dictionary<string, object> dictFilter = filter.CustomParams["OpenParameter"] as Dictionary<string, object>;
                if (dictFilter != null && dictFilter.Any(o => o.Key.Equals("ACCTGORGID")))
                {
                    object AcctSysId = "0";
                    // TryGetValue sets the out value to null when a key is absent, which replaces
                    // the "0" start value. Convert.ToInt32(null) then gives 0, so a missing key
                    // still yields a condition on 0.
                    dictFilter.TryGetValue("ACCTGSYSTEMID", out AcctSysId);
                    object AcctOrg = "0";
                    dictFilter.TryGetValue("ACCTGORGID", out AcctOrg);
                    object AcctPolicy = "0";
                    dictFilter.TryGetValue("ACCTPOLICYID", out AcctPolicy);
                    object AcctBeginYear = "0";
                    dictFilter.TryGetValue("BeginYear", out AcctBeginYear);
                    object AcctEndYear = "0";
                    dictFilter.TryGetValue("EndYear", out AcctEndYear);
                    object AcctBeginPeriod = "0";
                    dictFilter.TryGetValue("BeginPeriod", out AcctBeginPeriod);
                    object AcctEndPeriod = "0";
                    dictFilter.TryGetValue("EndPeriod", out AcctEndPeriod);
                    // On this path all seven conditions are always added, and organization and
                    // policy each take a single ID.
                    str.AppendLine(string.Format(" AND cal.FACCTSYSTEMID  = {0}", Convert.ToInt32(AcctSysId)));
                    str.AppendLine(string.Format(" AND cal.FFINORGID IN ({0})", Convert.ToInt32(AcctOrg)));
                    str.AppendLine(string.Format(" AND cal.FACCTPOLICYID IN ({0})", Convert.ToInt32(AcctPolicy)));
                    str.AppendLine(string.Format("  AND ACG.FYEAR >= '{0}'", Convert.ToInt32(AcctBeginYear)));
                    str.AppendLine(string.Format("  AND ACG.FYEAR <= '{0}'", Convert.ToInt32(AcctEndYear)));
                    str.AppendLine(string.Format(" AND ACG.FPERIOD >= '{0}'", Convert.ToInt32(AcctBeginPeriod)));
                    str.AppendLine(string.Format(" AND ACG.FPERIOD <= '{0}'", Convert.ToInt32(AcctEndPeriod)));
                    // On this path combo detail rows are always hidden.
                    str.AppendLine(" AND (TBF.FCOMBOID=0 or TBF.FCOMBOID=TBF.FFOODID) ");
                }
                else
                {
                    // Makes the WHERE clause false, so the insert writes no rows and the report
                    // comes out empty.
                    str.AppendLine(" AND 1<>1");
                }
            }
            return str.ToString();
        }

        /// <summary>
        /// Turns a comma-separated ID string into a clean numeric list. For example, " 12, 7,,30"
        /// becomes "12,7,30": empty entries are skipped and each entry is trimmed and parsed. A
        /// part that is not a number makes Convert.ToInt64 throw.
        /// </summary>
        private static string ToIdList(object value)
        {
            return string.Join(",", Convert.ToString(value)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => Convert.ToInt64(s.Trim()).ToString())
                .ToArray());
        }



        /// <summary>
        /// 获取高级条件 
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string getAdvancedWhere(IRptParams filter)
        {
            // Maps the field names of the advanced filter string onto the joined table columns, so
            // the filter can be appended to the same WHERE clause. None of the names searched for
            // is part of another, so the order of the Replace calls does not change the result.
            string where = "";
            where = filter.FilterParameter.FilterString.Trim();
            where = where.Replace("FORGNO", "TORG.FNUMBER");
            where = where.Replace("FORGNAME", "TORGL.FNAME");
            where = where.Replace("FDEPTNO", "TDPT.FNUMBER");
            where = where.Replace("FDEPTNAME", "TDPTL.FNAME");
            where = where.Replace("FFOODKINDNO", "PFK.FNUMBER");
            where = where.Replace("FFOODKINDNAME", "PFKL.FNAME");
            where = where.Replace("FFOODNO", "PFD.FNUMBER");
            where = where.Replace("FFOODNAME", "PFDL.FNAME");

            // A blank filter adds nothing; otherwise the text is joined to the earlier conditions
            // with AND.
            if (where != "")
            {
                where = " AND " + where;
            }
            return where;
        }

        #region 表尾合计处理 对BOS的动态报表表尾合计处理，使用这个出来是表尾合计行

        //添加报表合计
        /// <summary>
        /// 表头合计配置
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Five footer columns are plain sums. The two ratios are marked SELFDEFINE so that
            // GetSummaryColumsSQL recomputes them from the summed amounts, rather than adding up
            // row ratios.
            List<SummaryField> lst = new List<SummaryField>();
            SummaryField summaryField = null;
            summaryField = new SummaryField("FCOSTQTY", BOSEnums.Enu_SummaryType.SUM);
            lst.Add(summaryField);
            summaryField = new SummaryField("FINCOMEAMT", BOSEnums.Enu_SummaryType.SUM);
            lst.Add(summaryField);
            summaryField = new SummaryField("FSTANDARDCOSTAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            lst.Add(summaryField);
            summaryField = new SummaryField("FACTUALCOSTAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            lst.Add(summaryField);
            summaryField = new SummaryField("FPROFITAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            lst.Add(summaryField);
            // Adding row rates would be meaningless. Rows with profit 10 on cost 20 (50%) and
            // profit 10 on cost 100 (10%) would total 60, while the recomputed total is 20/120*100
            // = 16.67.
            summaryField = new SummaryField("FPROFITRATE", BOSEnums.Enu_SummaryType.SELFDEFINE);
            lst.Add(summaryField);
            summaryField = new SummaryField("FASRATE", BOSEnums.Enu_SummaryType.SELFDEFINE);
            lst.Add(summaryField);


            return lst;
        }


        /// <summary>
        /// 表头合计 合计项
        /// </summary>
        /// <param name="summaryFields"></param>
        /// <returns></returns>
        protected override string GetSummaryColumsSQL(List<SummaryField> summaryFields)
        {
            // Builds one select list from the summary fields, each piece followed by a comma. NONE
            // fields, and SELFDEFINE fields other than the two ratios, contribute nothing.
            StringBuilder strSumSql = new StringBuilder();
            foreach (SummaryField field in summaryFields)
            {
                BOSEnums.Enu_SummaryType sumType = field.SummaryType;

                switch (sumType)
                {
                    case BOSEnums.Enu_SummaryType.SELFDEFINE:
                        if (field.Key == "FPROFITRATE")
                        {
                            // Uses the same percent scale as the detail rows: summed profit 30
                            // over summed actual cost 120 gives 25. A zero cost total gives 0
                            // instead of dividing by zero.
                            strSumSql.AppendFormat("case when sum(FACTUALCOSTAMOUNT)<>0 then sum(FPROFITAMOUNT)/sum(FACTUALCOSTAMOUNT)*100 else 0 end AS {0}", field.Key);
                            strSumSql.Append(",");
                        }
                        else if (field.Key == "FASRATE")
                        {
                            // Summed actual cost 110 over summed standard cost 100 gives 1.1. A
                            // zero standard total gives 0.
                            strSumSql.AppendFormat("case when sum(FSTANDARDCOSTAMOUNT)<>0 then sum(FACTUALCOSTAMOUNT)/sum(FSTANDARDCOSTAMOUNT) else 0 end AS {0}", field.Key);
                            strSumSql.Append(",");
                        }
                        break;
                    case BOSEnums.Enu_SummaryType.NONE:
                        break;
                    case BOSEnums.Enu_SummaryType.SUM:
                        strSumSql.AppendFormat("SUM({0}) AS {0}", field.Key);
                        strSumSql.Append(",");
                        break;
                    case BOSEnums.Enu_SummaryType.COUNT:
                        strSumSql.AppendFormat("Count(*) AS {0}", field.Key);
                        strSumSql.Append(",");
                        break;
                    case BOSEnums.Enu_SummaryType.MAX:
                        strSumSql.AppendFormat("MAX({0}) AS {0}", field.Key);
                        strSumSql.Append(",");
                        break;
                    case BOSEnums.Enu_SummaryType.MIN:
                        strSumSql.AppendFormat("MIN({0}) AS {0}", field.Key);
                        strSumSql.Append(",");
                        break;
                    case BOSEnums.Enu_SummaryType.AVG:
                        // The average is rounded to 10 decimals, the same scale as the
                        // DECIMAL(23,10) columns.
                        strSumSql.AppendFormat("ROUND(AVG({0}),10) AS {0}", field.Key);
                        strSumSql.Append(",");
                        break;
                }
            }
            // Removes the comma after the last piece. This relies on at least one field having
            // produced a piece; with none, the start index is -1 and Remove throws. The seven
            // fields from GetSummaryColumnInfo all produce one.
            strSumSql.Remove(strSumSql.Length - 1, 1);
            return strSumSql.ToString();
        }


        #endregion
        #endregion
    }
}
