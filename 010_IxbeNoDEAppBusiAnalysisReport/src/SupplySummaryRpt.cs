/*
 * Builds a supplier supply summary: purchase in-stock entries within the chosen purchase
 * organizations, dates and code ranges are costed net of matching return entries, then rolled up
 * into detail and subtotal rows, given locale names and closed with a grand total row.
 * GetReportHeaders fixes the summary mode in summaryBaseEnum, and BuilderReportSqlAndTempTable
 * reads it to pick grouping columns, insert column orders and the ordering column list. Data
 * passes through scratch tables in a fixed order: a filter table, an in-stock amount table, a
 * grouped sum table and then tmpRptTbl, which SetRptDate copies into the report table before
 * truncating it. CREATE statements are queued in lstSql2 and run first. All data statements are
 * queued in lstSql and run in one batch, and the shared StringBuilders are cleared after each
 * statement is queued.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 供应商供货汇总表插件
    /// </summary>
    [Description("供应商供货汇总表服务端插件")]
    public class SupplySummaryRpt : DiningRptCommon
    {
        /// <summary>
        /// Custom filter object stored by BuilderReportSqlAndTempTable and read later by GetWhere;
        /// GetWhere reads it without a null check, so it must be set before the filter SQL is
        /// built.
        /// </summary>
        private DynamicObject custFilter;
        /// <summary>
        /// Select-list expression built from the base KSQL_SEQ template and the mode's column list;
        /// SetRptDate appends it after the report columns when it copies tmpRptTbl into the report
        /// table.
        /// </summary>
        private string seqSql;

        /// <summary>
        /// Names of the three scratch tables. Each Create* method asks the database service for a
        /// fresh name before building its CREATE text, and DropTable hands all three back after the
        /// data batch has run.
        /// </summary>
        string tInStockTable = string.Empty;
        string tSumTable = string.Empty;
        string tFilterOrderTable = string.Empty;

        /// <summary>
        /// Summary modes stored as char values, so the char from the filter's SummaryBased field
        /// casts straight to a member: 'B' gives KdSummarySupplierBase. A char outside A to D gives
        /// an unnamed value, and every switch in this class sends that to its default branch.
        /// </summary>
        protected enum SummaryBasedEnum
        {
            KdSummaryBase = 'A',
            KdSummarySupplierBase = 'B',
            KdSummaryStockBase = 'C',
            KdSummaryNull = 'D'
        }

        /// <summary>
        /// Assigned only in GetReportHeaders. BuilderReportSqlAndTempTable, ParamGroupBy and
        /// GetTmpRptTbl read it without setting it, and until it is assigned it holds 0, which
        /// matches no named member and so takes the default branches.
        /// </summary>
        protected SummaryBasedEnum summaryBaseEnum;
        protected bool isClassifySummary;
        /// <summary>
        /// Starts at the all-status value; SetFilter and GetWhere overwrite it when the filter's
        /// DocumentStatus is not empty, and GetWhere turns it into a WHERE condition.
        /// </summary>
        protected DiningRptEnums.BillAuditStatusEnum billAuditStatusEnum = DiningRptEnums.BillAuditStatusEnum.KdBillALLStatus;

        /// <summary>
        /// 临时表创建语句集合
        /// </summary>
        List<SqlObject> lstSql2 = new List<SqlObject>();

        /// <summary>
        /// 临时表创建语句
        /// </summary>
        StringBuilder tempSql = new StringBuilder();

        /// <summary>
        /// 数据库元数据接口
        /// </summary>
        IDBService service = ServiceHelper.GetService<IDBService>();

        /// <summary>
        /// 数据处理语句集合
        /// </summary>
        List<SqlObject> lstSql = new List<SqlObject>();

        /// <summary>
        /// 数据处理语句
        /// </summary>
        StringBuilder sbSql = new StringBuilder();

        /// <summary>
        /// Set by ParamGroupBy and read by GetSummaryData. sumFiled gets the subtotal suffix on
        /// FORDERBY 1 rows, sumAllFiled gets the total suffix on FORDERBY 2 rows, and
        /// sumSummaryFiled receives the grand-total caption. An empty value skips that step.
        /// </summary>
        string sumFiled = string.Empty;
        string sumAllFiled = string.Empty;
        string sumSummaryFiled = string.Empty;

        /// <summary>
        /// 报表初始化
        /// </summary>
        public override void Initialize()
        {
            base.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            base.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("供应商供货汇总表", "016003000000377", SubSystemType.SCM), base.Context.UserLocale.LCID);
            SetDecimalControl();//设置数量金额小数位数 
            CreateSumTable();
            base.Initialize();
        }

        /// <summary>
        /// 报表标题
        /// </summary>
        /// <param name="filter">过滤条件</param>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            if (customFilter["PurchaseOrgId"] == null || string.IsNullOrWhiteSpace(customFilter["PurchaseOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }
            // A purchase organization is present from here on, so the titles show the date span
            // and the supplier, stock and category ranges. Each begin and end object pair goes to
            // GetTitleScrope for one title.
            ReportTitles titles = new ReportTitles();
            // ToShortDateString formats each date in the current culture's short date pattern.
            titles.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customFilter, "BeginDate")).ToShortDateString());
            titles.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customFilter, "EndDate")).ToShortDateString());
            titles.AddTitle("FSupplierScope", GetTitleScrope((DynamicObject)customFilter["BeginSupplierId"], (DynamicObject)customFilter["EndSupplierId"]));
            titles.AddTitle("FStockScope", GetTitleScrope((DynamicObject)customFilter["BeginStock"], (DynamicObject)customFilter["EndStock"]));
            titles.AddTitle("FCategoryScope", GetTitleScrope((DynamicObject)customFilter["BeginCategoryID"], (DynamicObject)customFilter["EndCategoryID"]));
            return titles;
        }

        /// <summary>
        /// 供应商供货汇总表单据体过滤条件sql
        /// </summary>
        /// <param name="tableName">报表临时表名</param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            //获取过滤条件信息
            this.SetFilter(filter);

            /*
            创建报表数据临时表
             */
            this.CreateSummaryDataTable();
            // Kept in a field because GetWhere, reached later through GetFilterOrderTable and
            // GetFilterOrder, reads custFilter rather than the report parameters.
            custFilter = filter.FilterParameter.CustomFilter;

            string sColSql = string.Empty;
            // The ordering column list depends on the mode and always leads with FISSUM and
            // FPURCHASEORGNAME. KdSummaryNull has no case of its own and shares the default list,
            // which is the same as KdSummaryBase.
            switch (summaryBaseEnum)
            {
                case SummaryBasedEnum.KdSummaryBase:
                    sColSql = "  FISSUM,FPURCHASEORGNAME,FSUPPLIERNAME,FSTOCKNAME";
                    break;
                case SummaryBasedEnum.KdSummarySupplierBase:
                    sColSql = "  FISSUM,FPURCHASEORGNAME,FSUPPLIERNAME,FMATERIALTYPENAME";//供应商、物料类别
                    break;
                case SummaryBasedEnum.KdSummaryStockBase:
                    sColSql = "  FISSUM,FPURCHASEORGNAME,FSTOCKNAME,FMATERIALTYPENAME";//仓库、物料类别
                    break;
                default:
                    sColSql = "  FISSUM,FPURCHASEORGNAME,FSUPPLIERNAME,FSTOCKNAME";
                    break;
            }
            seqSql = string.Format(KSQL_SEQ, sColSql);


            #region [过滤]
            // With no purchase organization no queries are built. tmpRptTbl, just created and
            // still empty, is copied as it is, so the report shows an empty grid with its usual
            // columns.
            if (custFilter["PurchaseOrgId"] == null || string.IsNullOrWhiteSpace(custFilter["PurchaseOrgId"].ToString()))
            {
                this.SetRptDate(tableName);
                return;
            }
            // The DDL builder and list are cleared before queuing, so only the three CREATE
            // statements queued below reach CreateTable in this run.
            tempSql.Clear();
            lstSql2.Clear();
            this.CreateInStockTable();
            this.CreateSumTable();
            this.CreateAdvanceTable();
            // The scratch tables must exist before any statement in lstSql runs, so the DDL is
            // executed here, separately from the data batch.
            CreateTable(lstSql2);


            // The order of statements in lstSql matters. Filter rows go in first, then the
            // in-stock rows that join to them, then the grouped sums, then the report rows, and
            // last the labels and grand total that read those report rows.
            lstSql.Clear();
            sbSql.Clear();
            this.GetFilterOrderTable();
            this.GetInStockTable();

            //组织分组条件
            this.ParamGroupBy();//append group by

            //取单据体sql
            this.GetAllGroupBySQL(lstSql, tInStockTable, this.paramGroupBy, tSumTable);
            // GetTmpRptTbl reads tSumTable, which the group-by statements queued just before fill,
            // and GetSummaryData updates the rows GetTmpRptTbl inserts. Keep these calls in this
            // order, after ParamGroupBy has set paramGroupBy and the label fields.
            this.GetTmpRptTbl();
            this.GetSummaryData();

            // Every data statement runs in one batch. The three scratch tables are released only
            // afterwards, while tmpRptTbl is kept for SetRptDate.
            DBUtils.ExecuteBatch(this.Context, lstSql);
            this.DropTable();
            #endregion

            this.SetRptDate(tableName);

        }

        /// <summary>
        /// 报表关闭
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// 关闭报表实例
        /// </summary>
        public override void CloseReportInstance()
        {
            // tmpRptTbl is released here through the base DropTmpTbl, because DropTable only
            // releases the three scratch tables.
            this.DropTmpTbl();
            base.CloseReportInstance();
        }

        /// <summary>
        /// 获取报表设置的表头字段名称、类型动态赋值
        /// </summary>
        /// <param name="filter">过滤条件</param>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // Amount visibility comes from a permission check on the form id given. The result is
            // passed with the amount column at the end of this method.
            canViewAmount = IsCanViewAmount("PUR_PurchaseSummaryRpt");
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // With classified summary off, the mode is KdSummaryNull whatever SummaryBased holds.
            // With it on, the char in SummaryBased is cast to the enum, and that cast sets the
            // grouping used by the SQL built later.
            this.isClassifySummary = Convert.ToBoolean(customFilter["ClassSummary"]);
            //汇总依据
            if (!this.isClassifySummary)
            {
                this.summaryBaseEnum = SummaryBasedEnum.KdSummaryNull;
            }
            else
            {
                this.summaryBaseEnum = (SummaryBasedEnum)Convert.ToChar(customFilter["SummaryBased"]);
            }

            var header = new ReportHeader();
            header.Mergeable = true;//合并同行单元格
            // Columns are added in the same order as that mode's level-0 grouping columns in
            // ParamGroupBy. For example, KdSummaryStockBase lists org, stock, category, then
            // supplier.
            switch (this.summaryBaseEnum)
            {
                case SummaryBasedEnum.KdSummaryBase:
                    header.AddChild("FPURCHASEORGNAME", new LocaleValue(ResManager.LoadKDString("采购组织", "016003000000116", SubSystemType.SCM), base.Context.UserLocale.LCID));
                    header.AddChild("FSUPPLIERNAME", new LocaleValue(ResManager.LoadKDString("供应商", "016003000000378", SubSystemType.SCM), base.Context.UserLocale.LCID));
                    header.AddChild("FSTOCKNAME", new LocaleValue(ResManager.LoadKDString("仓库/部门", "016003000000379", SubSystemType.SCM), base.Context.UserLocale.LCID));
                    header.AddChild("FMATERIALTYPENAME", new LocaleValue(ResManager.LoadKDString("物料类别", "016003000000141", SubSystemType.SCM), base.Context.UserLocale.LCID));
                    break;
                case SummaryBasedEnum.KdSummarySupplierBase:
                    header.AddChild("FPURCHASEORGNAME", new LocaleValue(ResManager.LoadKDString("采购组织", "016003000000116", SubSystemType.SCM), base.Context.UserLocale.LCID));
                    header.AddChild("FSUPPLIERNAME", new LocaleValue(ResManager.LoadKDString("供应商", "016003000000378", SubSystemType.SCM), base.Context.UserLocale.LCID));
                    header.AddChild("FMATERIALTYPENAME", new LocaleValue(ResManager.LoadKDString("物料类别", "016003000000141", SubSystemType.SCM), base.Context.UserLocale.LCID));
                    header.AddChild("FSTOCKNAME", new LocaleValue(ResManager.LoadKDString("仓库/部门", "016003000000379", SubSystemType.SCM), base.Context.UserLocale.LCID));
                    break;
                case SummaryBasedEnum.KdSummaryStockBase:
                    header.AddChild("FPURCHASEORGNAME", new LocaleValue(ResManager.LoadKDString("采购组织", "016003000000116", SubSystemType.SCM), base.Context.UserLocale.LCID));
                    header.AddChild("FSTOCKNAME", new LocaleValue(ResManager.LoadKDString("仓库/部门", "016003000000379", SubSystemType.SCM), base.Context.UserLocale.LCID));
                    header.AddChild("FMATERIALTYPENAME", new LocaleValue(ResManager.LoadKDString("物料类别", "016003000000141", SubSystemType.SCM), base.Context.UserLocale.LCID));
                    header.AddChild("FSUPPLIERNAME", new LocaleValue(ResManager.LoadKDString("供应商", "016003000000378", SubSystemType.SCM), base.Context.UserLocale.LCID));
                    break;
                default:
                    header.AddChild("FPURCHASEORGNAME", new LocaleValue(ResManager.LoadKDString("采购组织", "016003000000116", SubSystemType.SCM), base.Context.UserLocale.LCID));
                    header.AddChild("FSUPPLIERNAME", new LocaleValue(ResManager.LoadKDString("供应商", "016003000000378", SubSystemType.SCM), base.Context.UserLocale.LCID));
                    header.AddChild("FSTOCKNAME", new LocaleValue(ResManager.LoadKDString("仓库/部门", "016003000000379", SubSystemType.SCM), base.Context.UserLocale.LCID));
                    header.AddChild("FMATERIALTYPENAME", new LocaleValue(ResManager.LoadKDString("物料类别", "016003000000141", SubSystemType.SCM), base.Context.UserLocale.LCID));
                    break;
            }
            // The amount column is typed as money and receives the canViewAmount flag computed at
            // the top of this method.
            header.AddChild("FSUMMARYAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), base.Context.UserLocale.LCID), SqlStorageType.Sqlmoney, canViewAmount);
            return header;
        }

        /// <summary>
        /// 创建入库单表
        /// </summary>
        public void CreateInStockTable()
        {
            // A new temporary name is taken before the CREATE text is built. The statement is only
            // queued in lstSql2 and runs later in CreateTable. The table holds one row per
            // in-stock entry, with receipt amount FAMOUNT and return amount FMRBAMOUNT, and
            // GetGroupBySQL sums their difference.
            tInStockTable = service.CreateTemporaryTableName(Context);
            tempSql.AppendLine(string.Format("CREATE TABLE {0} ( ", tInStockTable));
            tempSql.AppendLine("  FPURCHASEORGID INT--采购组织 ");
            tempSql.AppendLine(" ,FSUPPLIERID INT--供应商ID ");
            tempSql.AppendLine(" ,FSTOCKID INT--仓库ID");
            // FCURRENCYID carries the local currency from the in-stock finance record, and
            // GetTmpRptTbl uses it to look up each row's amount precision.
            tempSql.AppendLine("  ,FCURRENCYID INT --本位币");
            tempSql.AppendLine(" ,FMATERIALTYPEID  INT  --物料类别");
            tempSql.AppendLine(" ,FAMOUNT DECIMAL(23,10)--入库单金额 ");
            tempSql.AppendLine(" ,FMRBAMOUNT DECIMAL(23,10) --退料单金额");
            tempSql.AppendLine(" ) ;");

            lstSql2.Add(new SqlObject(tempSql.ToString(), new List<SqlParam>()));
            tempSql.Clear();
        }

        /// <summary>
        /// 创建供应商供货汇总表
        /// </summary>
        public void CreateSumTable()
        {
            // FORDERBY stores the grouping level from GetAllGroupBySQL, 0 for detail rows and 1
            // for subtotal rows. Columns outside a level's grouping stay NULL in that level's
            // rows.
            tSumTable = service.CreateTemporaryTableName(Context);
            tempSql.AppendLine(string.Format("CREATE TABLE {0} ( ", tSumTable));
            // The FORDERBY column line is loaded as a localizable resource string and becomes part
            // of the DDL text, so that resource must keep a valid column definition.
            tempSql.AppendLine(ResManager.LoadKDString("  FORDERBY INT　--排序", "016003000000380", SubSystemType.SCM));
            tempSql.AppendLine("  ,FPURCHASEORGID INT--采购组织 ");
            tempSql.AppendLine("  ,FSUPPLIERID INT--供应商ID ");
            tempSql.AppendLine("  ,FSTOCKID INT--仓库ID");
            tempSql.AppendLine("  ,FCURRENCYID INT --本位币");
            tempSql.AppendLine("  ,FMATERIALTYPEID  INT  --物料类别");
            tempSql.AppendLine("  ,FSUMMARYAMOUNT DECIMAL(23,10)--汇总金额");
            tempSql.AppendLine(" ) ;");

            lstSql2.Add(new SqlObject(tempSql.ToString(), new List<SqlParam>()));
            tempSql.Clear();
        }

        /// <summary>
        /// 组织订单数据
        /// </summary>
        private void CreateAdvanceTable()
        {
            // The id columns here are nvarchar, unlike the INT ids in the other scratch tables,
            // and GetInStockTable compares FID, FSTOCKID and FMATERIALTYPEID against them. The
            // number and name columns are the columns the user's filter string, moreFilter, is
            // tested against.
            this.tFilterOrderTable = service.CreateTemporaryTableName(Context);
            tempSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tFilterOrderTable));
            tempSql.AppendLine("  FID int null--订单分录ID");
            tempSql.AppendLine(" ,FPURCHASEORGID nvarchar(100) null");
            tempSql.AppendLine(" ,FPURCHASEORGNUMBER nvarchar(100) null")
                ;
            tempSql.AppendLine(" ,FPURCHASEORGNAME nvarchar(100) null");
            tempSql.AppendLine(" ,FSUPPLIERID  nvarchar(100) null");
            tempSql.AppendLine(" ,FSUPPLIERNUMBER  nvarchar(100) null");
            tempSql.AppendLine(" ,FSUPPLIERNAME nvarchar(100) null");
            tempSql.AppendLine(" ,FSTOCKID nvarchar(100) null");
            tempSql.AppendLine(" ,FSTOCKNUMBER nvarchar(100) null");
            tempSql.AppendLine(" ,FSTOCKNAME nvarchar(100) null");
            tempSql.AppendLine(" ,FMATERIALTYPEID nvarchar(100) null");
            tempSql.AppendLine(" ,FMATERIALTYPENUMBER nvarchar(100) null");
            tempSql.AppendLine(" ,FMATERIALTYPENAME nvarchar(100) null");
            tempSql.AppendLine(" ) ");
            lstSql2.Add(new SqlObject(tempSql.ToString(), new List<SqlParam>()));
            tempSql.Clear();
        }

        /// <summary>
        /// 数据过滤
        /// </summary>
        public void GetFilterOrderTable()
        {

            // Queues the INSERT that fills the filter table from GetFilterOrder; GetInStockTable
            // then applies moreFilter when it reads from this table.
            if (moreFilter.Length > 0)
            {
                lstSql.Add(new SqlObject(GetFilterOrder(tFilterOrderTable, true), new List<SqlParam>()));
            }
            else
            {
                lstSql.Add(new SqlObject(GetFilterOrder(tFilterOrderTable, false), new List<SqlParam>()));
            }
            // Clearing leaves the shared builder empty for GetInStockTable, which appends to it
            // directly.
            sbSql.Clear();
        }

        /// <summary>
        /// 插入入库单表
        /// </summary>
        public void GetInStockTable()
        {
            // Rebuilds the rows as amount rows for the entries that survive the filter table, and
            // tags each with org, supplier, stock, local currency and material category.
            sbSql.AppendLine(" --从t_STK_InStock获取过程数据 ");
            sbSql.AppendLine(string.Format(" INSERT INTO {0} ", tInStockTable));
            sbSql.AppendLine(" (FPURCHASEORGID,FSUPPLIERID,FSTOCKID,FCURRENCYID,FMATERIALTYPEID,FAMOUNT,FMRBAMOUNT)");
            sbSql.AppendLine(" select                                                                                                           ");
            sbSql.AppendLine(" TIS.FPURCHASEORGID --采购组织                                                                                     ");
            sbSql.AppendLine(" ,TIS.FSUPPLIERID --供应商                                                                                         ");
            sbSql.AppendLine(" ,TISE.FSTOCKID --仓库                                                                                            ");
            sbSql.AppendLine(" ,TISF.FLOCALCURRID --本位币                                                                                           ");
            sbSql.AppendLine(

@" ,T22.FCATEGORYID AS FMATERIALTYPEID--物料类别                                                                     ");
            // ISNULL makes a missing quantity or price count as 0. For example, quantity 10 at
            // price 2.5 gives FAMOUNT 25, and an entry with no matching return gets FMRBAMOUNT 0.
            sbSql.AppendLine(" ,ISNULL(TISE.FREALQTY,0)*ISNULL(TSEF.FPRICE,0) FAMOUNT--入库单金额                                                ");
            sbSql.AppendLine(@" ,ISNULL(V1.FRMREALQTY,0)*ISNULL(V1.FPRICE,0) FMRBAMOUNT--退料单金额                                               ");
            sbSql.AppendLine(" from                                                                                                             ");
            sbSql.AppendLine(" 	t_STK_InStock TIS JOIN t_STK_InStockENTRY TISE ON TIS.FID=TISE.FID                                              ");
            sbSql.AppendLine(" 	INNER JOIN T_STK_INSTOCKENTRY_F TSEF ON TISE.FID=TSEF.FID AND TISE.FENTRYID=TSEF.FENTRYID                       ");
            sbSql.AppendLine(" 	INNER JOIN T_ORG_ORGANIZATIONS TORG ON TIS.FPURCHASEORGID=TORG.FORGID                                           ");
            sbSql.AppendLine(" 	LEFT JOIN                                                                                                       ");
            sbSql.AppendLine(" 	 (--退料单                                                                                                       ");
            sbSql.AppendLine(@" 	 SELECT MRB.fbillno,MRB.FSTOCKORGID,MRB.FSUPPLIERID,MRBE.FMATERIALID,MRBE.FSTOCKID,MRBE.FRMREALQTY, MRBF.FPRICE ");
            sbSql.AppendLine(" 		FROM t_PUR_MRB MRB INNER JOIN t_PUR_MRBENTRY MRBE ON MRB.FID=MRBE.FID                                       ");
            sbSql.AppendLine(" 		LEFT JOIN t_PUR_MRBENTRY_F MRBF ON  MRBE.FID=MRBF.FID AND MRBE.FENTRYID=MRBF.FENTRYID                       ");
            // Return entries are matched on stock org against purchase org, plus supplier,
            // material and stock, not on a document link. Each matching return entry yields its
            // own row for the in-stock entry.
            sbSql.AppendLine(" 	 )V1 ON TIS.FPURCHASEORGID=V1.FSTOCKORGID AND TIS.FSUPPLIERID=V1.FSUPPLIERID                                    ");
            sbSql.AppendLine(" 	 AND TISE.FMATERIALID=V1.FMATERIALID AND TISE.FSTOCKID=V1.FSTOCKID                                              ");
            sbSql.AppendLine(" 	LEFT JOIN T_BD_MATERIALBASE T22 ON TISE.FMATERIALID = T22.FMATERIALID--物料类别表                                ");
            sbSql.AppendLine(" 	LEFT JOIN t_STK_InStockfin TISF ON TISF.FID=TIS.FID  --入库单明细-关联信息                                ");
            sbSql.AppendLine(" INNER JOIN (");
            // DISTINCT reduces the filter table to one row per document, stock and category, so
            // several filter rows with the same key do not repeat in-stock rows.
            sbSql.AppendLine(string.Format(@"    SELECT DISTINCT FID,FSTOCKID,FMATERIALTYPEID FROM {0} WHERE 1=1 ", tFilterOrderTable));
            if (moreFilter.Length > 0)
            {
                // moreFilter is the trimmed framework filter string. It is appended as it stands
                // and is evaluated against the filter table's columns.
                sbSql.AppendLine(" AND " + moreFilter);
            }
            // An entry whose material has no category gets a NULL T22.FCATEGORYID, fails this
            // equality, and drops out of the report.
            sbSql.AppendLine(@"   ) T1 ON T1.FID =TIS.FID AND tise.FSTOCKID=t1.FSTOCKID AND tise.FSTOCKID=t1.FSTOCKID AND T22.FCATEGORYID=t1.FMATERIALTYPEID ");
            // Only the two bill type ids listed are taken, the same pair GetFilterOrder filters
            // on, so the two lists must change together.
            sbSql.AppendLine("  where (TIS.FBILLTYPEID ='a1ff32276cd9469dad3bf2494366fa4f'--标准采购入库                                         ");
            sbSql.AppendLine(" or TIS.FBILLTYPEID ='646a1bfb6e6d465a98c682e7839f6887')--外购直拨单                                               ");

            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            sbSql.Clear();
        }

        /// <summary>
        /// 更新金额
        /// </summary>
        public void UpdateAmount()
        {
            sbSql.AppendLine("--更新金额  后续增加处理数量按照金额小数位数截位处理");
            sbSql.AppendLine(string.Format("UPDATE {0} SET ", tInStockTable));
            sbSql.AppendLine(" FRECIVEAMOUNT=FORDERAMOUNT/(CASE WHEN FORDERQTY=0 THEN 1 ELSE FORDERQTY END)*FRECIVEQTY");
            sbSql.AppendLine(",FREMAINRECEIVEAMOUNT=FORDERAMOUNT/(CASE WHEN FORDERQTY=0 THEN 1 ELSE FORDERQTY END)*FREMAINRECEIVEQTY");
            sbSql.AppendLine(",FINSTOCKAMOUNT=FORDERAMOUNT/(CASE WHEN FORDERQTY=0 THEN 1 ELSE FORDERQTY END)*FINSTOCKQTY");
            sbSql.AppendLine(",FREMAINSTOCKAMOUNT=FORDERAMOUNT/(CASE WHEN FORDERQTY=0 THEN 1 ELSE FORDERQTY END)*FREMAINSTOCKQTY");
            sbSql.AppendLine(",FRETURNAMOUNT=FORDERAMOUNT/(CASE WHEN FORDERQTY=0 THEN 1 ELSE FORDERQTY END)*FRETURNQTY");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            sbSql.Clear();
        }

        /// <summary>
        /// Grouping column lists, one per level. The array index becomes FORDERBY, so element 0
        /// produces detail rows and element 1 produces subtotal rows.
        /// </summary>
        string[] paramGroupBy;

        /// <summary>
        /// 组织分组条件
        /// </summary>
        public void ParamGroupBy()
        {
            switch (summaryBaseEnum)
            {
                case SummaryBasedEnum.KdSummaryBase:
                    // Example for KdSummaryBase: level 0 groups by org, supplier, stock, category
                    // and currency, and level 1 by org and supplier. Each supplier therefore gets
                    // one subtotal row whose stock, category and currency stay NULL.
                    paramGroupBy = new string[] { " FPURCHASEORGID,FSUPPLIERID,FSTOCKID,FMATERIALTYPEID,FCURRENCYID", " FPURCHASEORGID,FSUPPLIERID" };
                    sumFiled = "FSUPPLIERNAME";
                    sumAllFiled = "FPURCHASEORGNAME";
                    sumSummaryFiled = "FSUPPLIERNAME";
                    break;
                case SummaryBasedEnum.KdSummarySupplierBase:
                    paramGroupBy = new string[] { " FPURCHASEORGID,FSUPPLIERID,FMATERIALTYPEID,FSTOCKID,FCURRENCYID", " FPURCHASEORGID,FSUPPLIERID" };
                    sumFiled = "FSUPPLIERNAME";
                    sumAllFiled = "FPURCHASEORGNAME";
                    sumSummaryFiled = "FSUPPLIERNAME";
                    break;
                case SummaryBasedEnum.KdSummaryStockBase:
                    // Stock mode puts subtotals per org and stock, and GetSummaryData adds the
                    // subtotal suffix to the stock name.
                    paramGroupBy = new string[] { " FPURCHASEORGID,FSTOCKID,FMATERIALTYPEID,FSUPPLIERID,FCURRENCYID", " FPURCHASEORGID,FSTOCKID" };
                    sumFiled = "FSTOCKNAME";
                    sumAllFiled = "FPURCHASEORGNAME";
                    sumSummaryFiled = "FSTOCKNAME";
                    break;
                default:
                    // In the default mode the second level groups by org alone, and the subtotal
                    // suffix goes on the org name. sumAllFiled is not assigned here and keeps
                    // whatever value it already has.
                    paramGroupBy = new string[] { " FPURCHASEORGID,FSUPPLIERID,FSTOCKID,FMATERIALTYPEID,FCURRENCYID", "FPURCHASEORGID" };
                    sumFiled = "FPURCHASEORGNAME";
                    sumSummaryFiled = "FSUPPLIERNAME";
                    break;
            }
        }

        /// <summary>
        /// 报表置数
        /// </summary>
        public void GetTmpRptTbl()
        {
            // Insert columns and select expressions are matched by position, so each case in the
            // second switch must list the same columns in the same order as the matching case in
            // the first.
            sbSql.AppendLine(string.Format(" INSERT INTO {0} ", tmpRptTbl));
            sbSql.AppendLine(" (FPURCHASEORGID,FPURCHASEORGNAME");
            switch (summaryBaseEnum)
            {
                case SummaryBasedEnum.KdSummaryBase:
                    sbSql.AppendLine(" ,FSUPPLIERID,FSUPPLIERNAME,FSTOCKID,FSTOCKNAME,FMATERIALTYPENAME");
                    break;
                case SummaryBasedEnum.KdSummarySupplierBase:
                    sbSql.AppendLine(" ,FSUPPLIERID,FSUPPLIERNAME,FMATERIALTYPEID,FMATERIALTYPENAME,FSTOCKNAME");
                    break;
                case SummaryBasedEnum.KdSummaryStockBase:
                    sbSql.AppendLine(" ,FSTOCKID,FSTOCKNAME,FMATERIALTYPEID,FMATERIALTYPENAME,FSUPPLIERNAME");
                    break;
                default:
                    sbSql.AppendLine(" ,FSUPPLIERID,FSUPPLIERNAME,FSTOCKID,FSTOCKNAME,FMATERIALTYPENAME");
                    break;
            }
            sbSql.AppendLine("     ,FSUMMARYAMOUNT --汇总金额");
            sbSql.AppendLine("    ,FSUMMARYAMOUNTDECIMAL  --金额精度控制字段 ");
            sbSql.AppendLine("     ,FORDERBY --用来排序汇总");
            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" SELECT ");
            // Names come from left joins filtered on the user's locale id, so a missing
            // translation leaves the name NULL rather than dropping the row.
            sbSql.AppendLine(" T1.FPURCHASEORGID,VIOL.FNAME AS FPURCHASEORGNAME --采购组织名称 ");
            switch (summaryBaseEnum)
            {
                case SummaryBasedEnum.KdSummaryBase:
                    sbSql.AppendLine(" ,T1.FSUPPLIERID --供应商 ");
                    sbSql.AppendLine(" ,TSUP.FNAME AS FSUPPLIERNAME --供应商名称");
                    sbSql.AppendLine(" ,T1.FSTOCKID --仓库 ");
                    sbSql.AppendLine(" ,TBSL.FNAME AS FSTOCKNAME --仓库名称");
                    sbSql.AppendLine(" ,T23.FName AS FMATERIALTYPENAME--物料类别名称");
                    break;
                case SummaryBasedEnum.KdSummarySupplierBase:
                    sbSql.AppendLine(" ,T1.FSUPPLIERID --供应商 ");
                    sbSql.AppendLine(" ,TSUP.FNAME AS FSUPPLIERNAME --供应商名称");
                    sbSql.AppendLine(" ,T1.FMATERIALTYPEID--物料类别 ");
                    sbSql.AppendLine(" ,T23.FName AS FMATERIALTYPENAME--物料类别名称");
                    sbSql.AppendLine(" ,TBSL.FNAME AS FSTOCKNAME --仓库名称");
                    break;
                case SummaryBasedEnum.KdSummaryStockBase:
                    sbSql.AppendLine(" ,T1.FSTOCKID --仓库 ");
                    sbSql.AppendLine(" ,TBSL.FNAME AS FSTOCKNAME --仓库名称");
                    sbSql.AppendLine(" ,T1.FMATERIALTYPEID--物料类别 ");
                    sbSql.AppendLine(" ,T23.FName AS FMATERIALTYPENAME--物料类别名称");
                    sbSql.AppendLine(" ,TSUP.FNAME AS FSUPPLIERNAME --供应商名称");
                    break;
                default:
                    sbSql.AppendLine(" ,T1.FSUPPLIERID --供应商 ");
                    sbSql.AppendLine(" ,TSUP.FNAME AS FSUPPLIERNAME --供应商名称");
                    sbSql.AppendLine(" ,T1.FSTOCKID --仓库 ");
                    sbSql.AppendLine(" ,TBSL.FNAME AS FSTOCKNAME --仓库名称");
                    sbSql.AppendLine(" ,T23.FName AS FMATERIALTYPENAME--物料类别名称");
                    break;
            }
            sbSql.AppendLine("  ,T1.FSUMMARYAMOUNT --汇总金额");
            sbSql.AppendLine("  ,CU.FAMOUNTDIGITS AS FSUMMARYAMOUNTDECIMAL --金额精度");
            sbSql.AppendLine("  ,T1.FORDERBY --排序字段");
            sbSql.AppendLine(string.Format(" FROM {0} T1 ", tSumTable));
            sbSql.AppendLine(" LEFT  JOIN  V_ITEMCLASS_OWNER_L VIOL--组织多语言表");
            sbSql.AppendLine(string.Format("  ON T1.FPURCHASEORGID=VIOL.FITEMID AND VIOL.FLOCALEID={0}", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" LEFT JOIN T_BD_SUPPLIER_L TSUP --供应商多语言表  ");
            sbSql.AppendLine(string.Format("  ON T1.FSUPPLIERID=TSUP.FSUPPLIERID AND TSUP.FLOCALEID={0}", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" LEFT JOIN T_BD_STOCK_L TBSL  --仓库多语言表  ");
            sbSql.AppendLine(string.Format(" ON T1.FSTOCKID=TBSL.FSTOCKID AND TBSL.FLOCALEID={0}", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" LEFT JOIN T_BD_MATERIALCATEGORY_L T23--物料类别多语言表  ");
            sbSql.AppendLine(string.Format(" ON T1.FMATERIALTYPEID = T23.FCATEGORYID AND T23.FLOCALEID ={0} ", Context.UserLocale.LCID.ToString()));
            // Subtotal rows have a NULL FCURRENCYID and so get NULL precision here. GetSummaryData
            // fills their precision in from the detail rows.
            sbSql.AppendLine(" LEFT JOIN T_BD_CURRENCY CU ON CU.FCURRENCYID=T1.FCURRENCYID --币别表 获取单价、金额精度 ");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            sbSql.Clear();
        }

        /// <summary>
        /// 汇总数据
        /// </summary>
        public void GetSummaryData()
        {
            //小合计
            if (sumFiled.Length > 0)
            {
                // Subtotal rows, FORDERBY 1, get the localized subtotal suffix joined on with ||.
                // They also take the largest precision found among the detail rows, FORDERBY 0.
                sbSql.AppendLine(string.Format(" UPDATE {0} ", tmpRptTbl));
                sbSql.AppendLine(string.Format(" SET {0}={1}||'{2}'", sumFiled, sumFiled, ResManager.LoadKDString("（小计）", "016003000000217", Kingdee.BOS.Resource.SubSystemType.SCM)));
                sbSql.AppendLine(string.Format(" ,FSUMMARYAMOUNTDECIMAL=(SELECT MAX(FSUMMARYAMOUNTDECIMAL) FROM {0} WHERE FORDERBY=0 )", tmpRptTbl));
                sbSql.AppendLine(" WHERE FORDERBY=1");
                lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
                sbSql.Clear();
            }

            //大合计
            if (sumAllFiled.Length > 0)
            {
                // The same labelling is applied to FORDERBY 2 rows, using the total suffix and the
                // detail rows' largest precision.
                sbSql.AppendLine(string.Format(" UPDATE {0} ", tmpRptTbl));
                sbSql.AppendLine(string.Format(" SET {0}={1}||'{2}'", sumAllFiled, sumAllFiled, ResManager.LoadKDString("（合计）", "016003000000218", Kingdee.BOS.Resource.SubSystemType.SCM)));
                sbSql.AppendLine(string.Format(" ,FSUMMARYAMOUNTDECIMAL=(SELECT MAX(FSUMMARYAMOUNTDECIMAL) FROM {0} WHERE FORDERBY=0)", tmpRptTbl));
                sbSql.AppendLine(" WHERE FORDERBY=2");
                lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
                sbSql.Clear();
            }

            //FSUMMARYAMOUNT
            if (sumSummaryFiled.Length > 0)
            {
                // Adds one grand-total row with FISSUM 1 and FORDERBY 3, summing detail rows only
                // so subtotals are not counted twice. Details of 130 and 70 under a 200 subtotal
                // give 200, not 400. With no detail rows the aggregate still returns one row, with
                // a NULL sum.
                sbSql.AppendLine(string.Format(" INSERT INTO {0} ", tmpRptTbl));
                sbSql.AppendLine(string.Format("({0},FISSUM ,FORDERBY", sumSummaryFiled));
                sbSql.AppendLine(" ,FSUMMARYAMOUNT,FSUMMARYAMOUNTDECIMAL)");
                sbSql.AppendLine(string.Format(" SELECT '{0}',1 AS FISSUM", ResManager.LoadKDString("总计", "016003000000381", SubSystemType.SCM)));
                sbSql.AppendLine("  ,3 AS  FORDERBY,SUM(FSUMMARYAMOUNT) AS FSUMMARYAMOUNT,MAX(FSUMMARYAMOUNTDECIMAL)");
                sbSql.AppendLine(string.Format(" FROM {0} ", tmpRptTbl));
                sbSql.AppendLine(" WHERE FORDERBY=0 ");
                lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
                sbSql.Clear();
            }
        }

        /// <summary>
        /// 删除临时表
        /// </summary>
        public void DropTable()
        {
            // Releases only the scratch tables named in this run. tmpRptTbl is left for SetRptDate
            // and for DropTmpTbl when the instance closes.
            service.DeleteTemporaryTableName(Context, new string[] { tInStockTable, tSumTable, tFilterOrderTable });
        }



        /// <summary>
        /// Builds one INSERT ... SELECT ... GROUP BY for a single level. With "
        /// FPURCHASEORGID,FSUPPLIERID" and index 1 it inserts those two columns, the summed net
        /// amount and FORDERBY 1 into the sum table.
        /// </summary>
        private string GetGroupBySQL(string tDetailTableName, string sGroupBy, string sSumTableName, int groupByIndex)
        {
            string sOrderbyFieldName = "FORDERBY";
            StringBuilder sbSql = new StringBuilder();
            // The net amount is receipts minus returns. With entries of 100/20 and 50/0 in one
            // group, the sum is 130.
            string sAmountField = "SUM(FAMOUNT-FMRBAMOUNT)";
            string sSumFieldName = "FSUMMARYAMOUNT";
            sbSql.AppendLine(string.Format("INSERT INTO {0}", sSumTableName));
            sbSql.AppendLine(string.Format("({0},{1},{2})", sGroupBy, sSumFieldName, sOrderbyFieldName));
            sbSql.AppendLine(string.Format("SELECT {0},{1},{2}", sGroupBy, sAmountField, groupByIndex));
            sbSql.AppendLine(string.Format("FROM {0}", tDetailTableName));
            sbSql.AppendLine(string.Format("GROUP BY {0}", sGroupBy));
            return sbSql.ToString();
        }

        //生成各层级分组统计语句
        private void GetAllGroupBySQL(List<SqlObject> lstAllSql, string tDetailTableName, string[] sGroupBys, string sSumTableName)
        {
            // A null level list queues nothing, so the sum table stays empty and the report gets
            // no detail rows.
            if (sGroupBys == null)
            {
                return;
            }

            if (lstAllSql == null)
            {
                // A list created here is local, so its statements never reach the caller. Callers
                // have to pass their own list, as BuilderReportSqlAndTempTable passes lstSql.
                lstAllSql = new List<SqlObject>();
            }

            for (int i = 0; i < sGroupBys.Length; i++)
            {
                // Blank levels are skipped, but they still use up their index, so FORDERBY keeps
                // each level's position.
                if (sGroupBys[i].Length > 0)
                {
                    lstAllSql.Add(new SqlObject(GetGroupBySQL(tDetailTableName, sGroupBys[i], sSumTableName, i), new List<SqlParam>()));
                }
            }
        }

        /// <summary>
        /// 置报表数据
        /// </summary>
        /// <param name="tableName">报表临时表名</param>
        private void SetRptDate(string tableName)
        {
            // SELECT ... INTO creates the framework's report table from tmpRptTbl, with the report
            // columns plus the seqSql expression. The truncate that follows empties tmpRptTbl but
            // keeps it, so DropTmpTbl can release it when the instance closes.
            StringBuilder OrgIdRdSb = new StringBuilder();
            OrgIdRdSb.AppendLine(" SELECT ");
            OrgIdRdSb.AppendLine(GetRptFieldSql());
            OrgIdRdSb.AppendLine(string.Format(" , {0} INTO {1} FROM {2} ", seqSql, tableName, tmpRptTbl));
            DBUtils.Execute(Context, OrgIdRdSb.ToString());

            OrgIdRdSb.Clear();
            OrgIdRdSb.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));
            DBUtils.Execute(Context, OrgIdRdSb.ToString());
        }

        #region 公共方法

        /// <summary>
        /// 生成筛选临时表
        /// </summary>
        /// <param name="tempTable"></param>
        /// <param name="bNeedAdvanceFilter"></param>
        /// <returns></returns>
        private string GetFilterOrder(string tempTable, bool bNeedAdvanceFilter)
        {
            // The insert column list is matched by position, so aliases such as FSUPPLIERNAM have
            // no effect; only the order of the select items must match the list.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(string.Format(" INSERT INTO {0} ", tempTable));
            sbSql.AppendLine("(FID ");
            sbSql.AppendLine(",FPURCHASEORGID,FPURCHASEORGNUMBER,FPURCHASEORGNAME,FSUPPLIERID,FSUPPLIERNUMBER,FSUPPLIERNAME");
            sbSql.AppendLine(",FSTOCKID,FSTOCKNUMBER,FSTOCKNAME,FMATERIALTYPEID,FMATERIALTYPENUMBER,FMATERIALTYPENAME");
            sbSql.AppendLine(")");
            sbSql.AppendLine("select TIS.FID,                                                                                                    ");
            sbSql.AppendLine(" TIS.FPURCHASEORGID --采购组织                                                                                                      ");
            sbSql.AppendLine(" ,TORG.FNUMBER --采购组织                                                                                                      ");
            sbSql.AppendLine(" ,VIOL.FNAME AS FPURCHASEORGNAME --采购组织名称                                                                                     ");
            sbSql.AppendLine(" ,TIS.FSUPPLIERID --供应商                                                                                                          ");
            sbSql.AppendLine(" ,TSU.FNUMBER --供应商                                                                                                          ");
            sbSql.AppendLine(" ,TSUP.FNAME AS FSUPPLIERNAM --供应商名称                                                                                           ");
            sbSql.AppendLine(" ,TISE.FSTOCKID --仓库                                                                                                             ");
            sbSql.AppendLine(" ,TBS.FNUMBER --仓库                                                                                                             ");
            sbSql.AppendLine(" ,TBSL.FNAME AS FSTOCKNAME --仓库名称                                                                                               ");
            sbSql.AppendLine(" ,T22.FCATEGORYID AS FMATERIALTYPEID--物料类别                                                                                      ");
            sbSql.AppendLine(" ,T24.FNUMBER--物料类别                                                                                      ");
            sbSql.AppendLine(" ,T23.FName AS FMATERIALTYPENAME--物料类别名称                                                                                      ");
            sbSql.AppendLine(" from                                                                                                                              ");
            sbSql.AppendLine(" 	t_STK_InStock TIS JOIN t_STK_InStockENTRY TISE ON TIS.FID=TISE.FID                                                            ");
            sbSql.AppendLine(" 	INNER JOIN T_STK_INSTOCKENTRY_F TSEF ON TISE.FID=TSEF.FID AND TISE.FENTRYID=TSEF.FENTRYID                                     ");
            sbSql.AppendLine(" 	INNER JOIN T_ORG_ORGANIZATIONS TORG ON TIS.FPURCHASEORGID=TORG.FORGID	                                                      ");
            sbSql.AppendLine(" 	LEFT  JOIN V_ITEMCLASS_OWNER_L VIOL--组织多语言表                                                                              ");
            sbSql.AppendLine(string.Format("  ON TIS.FPURCHASEORGID=VIOL.FITEMID AND VIOL.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" 	LEFT JOIN T_BD_SUPPLIER TSU ON TIS.FSUPPLIERID=TSU.FSUPPLIERID                                                                ");
            sbSql.AppendLine(" 	LEFT JOIN T_BD_SUPPLIER_L TSUP --供应商多语言表                                                                                ");
            sbSql.AppendLine(string.Format("  ON TIS.FSUPPLIERID=TSUP.FSUPPLIERID AND TSUP.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            // Inner joins to the organization and stock tables drop entries whose org or stock has
            // no record. The supplier and category joins are left joins, so those columns just
            // stay NULL.
            sbSql.AppendLine(" 	INNER JOIN T_BD_STOCK TBS ON TISE.FSTOCKID=TBS.FSTOCKID --仓库 表                                                              ");
            sbSql.AppendLine(string.Format(" LEFT JOIN T_BD_STOCK_L TBSL ON TISE.FSTOCKID=TBSL.FSTOCKID AND TBSL.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" 	LEFT JOIN T_BD_MATERIALBASE T22 ON TISE.FMATERIALID = T22.FMATERIALID--物料类别表                                              ");
            sbSql.AppendLine(" 	LEFT JOIN T_BD_MATERIALCATEGORY T24 ON T22.FCATEGORYID = T24.FCATEGORYID--物料类别表  ");
            sbSql.AppendLine(" 	LEFT JOIN T_BD_MATERIALCATEGORY_L T23  ");
            sbSql.AppendLine(string.Format(" ON T22.FCATEGORYID = T23.FCATEGORYID AND T23.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" where (TIS.FBILLTYPEID ='a1ff32276cd9469dad3bf2494366fa4f'--标准采购入库                                                           ");
            sbSql.AppendLine(" or TIS.FBILLTYPEID ='646a1bfb6e6d465a98c682e7839f6887')--外购直拨单                                                                ");

            // Every condition from GetWhere begins with AND, so it attaches to the bill-type
            // condition above. GetWhere also reloads the org and date fields as it builds them.
            string sWhere = GetWhere();
            if (sWhere.Length > 0)
            {
                sbSql.AppendLine(sWhere);
            }

            return sbSql.ToString();
        }

        /// <summary>
        /// 构建过滤条件
        /// </summary>
        /// <returns></returns>
        private string GetWhere()
        {
            // The inherited range fields are reset first, so values left by SetFilter or an
            // earlier run never carry into this condition.
            StringBuilder sbSql = new StringBuilder();
            DynamicObject sFilter = custFilter;
            BeginSupplierId = "";
            EndSupplierId = "";
            BeginStock = "";
            EndStock = "";
            BeginCategoryID = "";
            EndCategoryID = "";
            string BeginSupplierNumber = "";
            string EndSupplierNumber = "";
            string BeginStockNumber = "";
            string EndStockNumber = "";
            string BeginCategoryNumber = "";
            string EndCategoryNumber = "";
            //供应商数据过滤
            DynamicObject BeginSupplierIdCur = null;
            // Each range entry is a base data object or null. Its ID decides whether the bound
            // applies, and its Number is the value compared in SQL.
            BeginSupplierIdCur = (DynamicObject)sFilter["BeginSupplierId"];
            if (BeginSupplierIdCur != null)
            {
                BeginSupplierId = BeginSupplierIdCur["ID"].ToString();
                BeginSupplierNumber = BeginSupplierIdCur["Number"].ToString();
            }
            BeginSupplierIdCur = (DynamicObject)sFilter["EndSupplierId"];
            if (BeginSupplierIdCur != null)
            {
                EndSupplierId = BeginSupplierIdCur["ID"].ToString();
                EndSupplierNumber = BeginSupplierIdCur["Number"].ToString();
            }

            //仓库数据过滤
            BeginSupplierIdCur = (DynamicObject)sFilter["BeginStock"];
            if (BeginSupplierIdCur != null)
            {
                BeginStock = BeginSupplierIdCur["ID"].ToString();
                BeginStockNumber = BeginSupplierIdCur["Number"].ToString();
            }

            BeginSupplierIdCur = (DynamicObject)sFilter["EndStock"];
            if (BeginSupplierIdCur != null)
            {
                EndStock = BeginSupplierIdCur["ID"].ToString();
                EndStockNumber = BeginSupplierIdCur["Number"].ToString();
            }

            BeginSupplierIdCur = (DynamicObject)sFilter["BeginCategoryID"];
            if (BeginSupplierIdCur != null)
            {
                BeginCategoryID = BeginSupplierIdCur["ID"].ToString();
                BeginCategoryNumber = BeginSupplierIdCur["Number"].ToString();
            }

            BeginSupplierIdCur = (DynamicObject)sFilter["EndCategoryID"];
            if (BeginSupplierIdCur != null)
            {
                EndCategoryID = BeginSupplierIdCur["ID"].ToString();
                EndCategoryNumber = BeginSupplierIdCur["Number"].ToString();
            }

            // A blank org becomes "0". ToIdList then keeps only numeric parts, so the IN list
            // always holds at least one value.
            this.purchaseOrgId = GetDataByKey(sFilter, "PurchaseOrgId").Trim() == "" ? "0" : GetDataByKey(sFilter, "PurchaseOrgId");
            this.beginDate = Convert.ToDateTime(GetDataByKey(sFilter, "BeginDate"));
            this.endDate = Convert.ToDateTime(GetDataByKey(sFilter, "EndDate"));

            sbSql.AppendLine(string.Format(" AND  TIS.FPURCHASEORGID IN ({0})", ToIdList(this.purchaseOrgId)));
            // Date bounds are inclusive. Each is added only when the date is above MinValue or
            // below MaxValue, and GetKsqlDatetime provides the text placed in the SQL.
            if (beginDate > DateTime.MinValue)
            {
                sbSql.AppendLine(string.Format(" AND TIS.FDATE >={0}", GetKsqlDatetime(this.beginDate).ToString()));
            }
            if (endDate < DateTime.MaxValue)
            {
                sbSql.AppendLine(string.Format(" AND TIS.FDATE <= {0}", GetKsqlDatetime(this.endDate).ToString()));
            }

            //报表项目
            if (!string.IsNullOrWhiteSpace(BeginSupplierId))
            {
                // Ranges compare codes as strings and include both ends, so 'S10' sorts before
                // 'S2'. Single quotes are doubled so a code cannot close the literal early.
                sbSql.AppendLine(string.Format(" AND TSU.FNUMBER>='{0}' ", BeginSupplierNumber.Replace("'", "''")));
            }
            if (!string.IsNullOrWhiteSpace(EndSupplierId))
            {
                sbSql.AppendLine(string.Format(" AND TSU.FNUMBER<='{0}' ", EndSupplierNumber.Replace("'", "''")));
            }
            if (!string.IsNullOrWhiteSpace(BeginStock))
            {
                sbSql.AppendLine(string.Format(" AND TBS.FNUMBER>='{0}'", BeginStockNumber.Replace("'", "''")));
            }
            if (!string.IsNullOrWhiteSpace(EndStock))
            {
                sbSql.AppendLine(string.Format(" AND TBS.FNUMBER<='{0}'", EndStockNumber.Replace("'", "''")));
            }
            if (!string.IsNullOrWhiteSpace(BeginCategoryID))
            {
                sbSql.AppendLine(string.Format(" AND T24.fnumber>='{0}' ", BeginCategoryNumber.Replace("'", "''")));
            }
            if (!string.IsNullOrWhiteSpace(EndCategoryID))
            {
                sbSql.AppendLine(string.Format(" AND T24.fnumber<='{0}' ", EndCategoryNumber.Replace("'", "''")));
            }

            //单据状态
            if (sFilter["DocumentStatus"].ToString() != "")
            {
                // DocumentStatus holds one char, which is cast to the inherited status enum. The
                // all-status case adds nothing, and any value other than the three named cases
                // falls to the default condition.
                this.billAuditStatusEnum = (DiningRptEnums.BillAuditStatusEnum)(Convert.ToChar(sFilter["DocumentStatus"]));
                switch (this.billAuditStatusEnum)
                {
                    case DiningRptEnums.BillAuditStatusEnum.KdBillALLStatus:
                        break;
                    case DiningRptEnums.BillAuditStatusEnum.KdBillStatus:
                        sbSql.AppendLine(" AND TIS.FDOCUMENTSTATUS='C' ");
                        break;
                    case DiningRptEnums.BillAuditStatusEnum.KdBillCloseStatus:
                        sbSql.AppendLine(" AND TIS.FCLOSESTATUS='B' ");
                        break;
                    default:
                        sbSql.AppendLine("  AND  (TIS.FCLOSESTATUS='A' AND ( TIS.FDOCUMENTSTATUS='A' OR  TIS.FDOCUMENTSTATUS='B' OR  TIS.FDOCUMENTSTATUS='D'))");
                        break;

                }
            }
            return sbSql.ToString();
        }


        /// <summary>
        /// Example: "100, x,200" gives "100,200", while null or "abc" gives "0". Parsing to long
        /// and printing back puts only the numeric values into the SQL text.
        /// </summary>
        private static string ToIdList(string ids)
        {
            List<string> list = new List<string>();
            foreach (string part in (ids ?? string.Empty).Split(','))
            {
                long id;
                if (long.TryParse(part.Trim(), out id))
                {
                    list.Add(id.ToString());
                }
            }
            return list.Count > 0 ? string.Join(",", list.ToArray()) : "0";
        }

        /// <summary>
        /// Each column named here must exist in the table CreateSummaryDataTable builds, because
        /// SetRptDate selects them from tmpRptTbl.
        /// </summary>
        protected string GetRptFieldSql()
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(" FID,FORDERBY,FPURCHASEORGID,FPURCHASEORGNAME,");
            sbSql.AppendLine(" FSUPPLIERID,FSUPPLIERNAME,FSTOCKID,FSTOCKNAME,FMATERIALTYPEID,FMATERIALTYPENAME,");
            sbSql.AppendLine(" FSUMMARYAMOUNT, FSUMMARYAMOUNTDECIMAL");
            return sbSql.ToString();
        }

        /// <summary>
        /// 创建报表数据临时表
        /// </summary>
        protected void CreateDataTable()
        {
            IDBService idbService = ServiceHelper.GetService<IDBService>();

            this.tmpRptTbl = idbService.CreateTemporaryTableName(Context);
            StringBuilder createTmpTabe = new StringBuilder();
            createTmpTabe.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpRptTbl));
            createTmpTabe.AppendLine("     FGUID varchar(36) null, ");
            createTmpTabe.AppendLine(ResManager.LoadKDString("     FORDERBY INT　null default(0), --用来排序汇总", "016003000000236", SubSystemType.SCM));//这个字段用于汇总
            createTmpTabe.AppendLine("     FISSUM INT null default(0),");//这字段用于差异分析
            createTmpTabe.AppendLine("     FORGID  int  null default(0), ");//供应商组织
            createTmpTabe.AppendLine("     FORGNAME  nvarchar(100)  null, ");//供应商组织
            createTmpTabe.AppendLine("     FSUPPLIERID   int  null default(0),");//供应商id
            createTmpTabe.AppendLine("     FSUPPLIERNAME  nvarchar(100)  null, ");//供应商
            createTmpTabe.AppendLine("     FSTOCKID  int  null default(0), ");//仓库id
            createTmpTabe.AppendLine("     FSTOCKNAME  nvarchar(100)  null, ");//仓库
            createTmpTabe.AppendLine("     FCATEGORYID  int  null default(0), ");//物料类别
            createTmpTabe.AppendLine("     FCATEGORYNAME nvarchar(100)  null,");//物料类别名称
            createTmpTabe.AppendLine("     FAMOUNT decimal(23,10)  null default(0), ");//收货金额
            createTmpTabe.AppendLine("     FSUMMARYAMOUNTDECIMAL int  null default (0)--金额精度控制字段 ");
            createTmpTabe.AppendLine(" ) ");
            //创建临时表
            using (KDTransactionScope transactionScope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(Context, createTmpTabe.ToString());
                transactionScope.Complete();
            }
        }

        /// <summary>
        /// 创建报表数据临时表
        /// </summary>
        protected void CreateSummaryDataTable()
        {
            // Each call replaces the tmpRptTbl name with a new temporary table. The CREATE runs at
            // once in its own RequiresNew transaction scope, so it commits independently of any
            // ambient transaction.
            IDBService idbService = ServiceHelper.GetService<IDBService>();

            this.tmpRptTbl = idbService.CreateTemporaryTableName(Context);
            StringBuilder createTmpTabe = new StringBuilder();
            createTmpTabe.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpRptTbl));
            createTmpTabe.AppendLine("     FID INT null ,");
            createTmpTabe.AppendLine(ResManager.LoadKDString("     FORDERBY INT　null default(0), --用来排序汇总", "016003000000236", SubSystemType.SCM));//这个字段用于汇总
            // FISSUM stays at its default of 0 on all rows except the grand-total row, which
            // GetSummaryData inserts with 1.
            createTmpTabe.AppendLine("     FISSUM INT null default(0),");//这字段用于差异分析
            createTmpTabe.AppendLine("     FPURCHASEORGID  int  null , --采购组织");//采购组织
            createTmpTabe.AppendLine("     FPURCHASEORGNAME  nvarchar(100)  null, --采购组织名称 ");//采购组织
            createTmpTabe.AppendLine("     FSUPPLIERID  int  null  , --供应商");//供应商id
            createTmpTabe.AppendLine("     FSUPPLIERNAME  nvarchar(100)  null, --供应商名称");//供应商
            createTmpTabe.AppendLine("     FSTOCKID  int  null , --仓库");//仓库
            createTmpTabe.AppendLine("     FSTOCKNAME  nvarchar(100)  null , --仓库名称");//仓库
            createTmpTabe.AppendLine("     FMATERIALTYPEID int  null , --物料类别");//物料类别
            createTmpTabe.AppendLine("     FMATERIALTYPENAME  nvarchar(100)  null, --物料类别名称");//物料类别名称

            createTmpTabe.AppendLine("     FSUMMARYAMOUNT DECIMAL(23,10), --汇总金额");
            createTmpTabe.AppendLine("     FSUMMARYAMOUNTDECIMAL int  null default (0),--入库单金额精度控制字段 ");
            createTmpTabe.AppendLine("     FMRBAMOUNTDECIMAL int  null default (0)--退料单金额精度控制字段 ");
            createTmpTabe.AppendLine(" ) ");
            //创建临时表
            using (KDTransactionScope transactionScope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(Context, createTmpTabe.ToString());
                transactionScope.Complete();
            }
        }

        /// <summary>
        /// 取得KSQL参数列表
        /// </summary>
        /// <param name="filter">过滤条件</param>
        protected void SetFilter(IRptParams filter)
        {
            // Called first in BuilderReportSqlAndTempTable. The moreFilter read here is the filter
            // string that GetFilterOrderTable and GetInStockTable test against.
            DynamicObject sFilter = filter.FilterParameter.CustomFilter;

            this.moreFilter = filter.FilterParameter.FilterString.Trim();
            this.purchaseOrgId = GetDataByKey(sFilter, "PurchaseOrgId").Trim() == "" ? "0" : GetDataByKey(sFilter, "PurchaseOrgId");
            // Blank dates become MinValue here, and GetWhere later parses both dates again from
            // the custom filter itself.
            this.beginDate = GetDataByKey(sFilter, "BeginDate").Trim() == string.Empty ? DateTime.MinValue : Convert.ToDateTime(GetDataByKey(sFilter, "BeginDate"));
            this.endDate = GetDataByKey(sFilter, "EndDate").Trim() == string.Empty ? DateTime.MinValue : Convert.ToDateTime(GetDataByKey(sFilter, "EndDate"));
            // These range values are overwritten by GetWhere from the filter objects before any
            // SQL uses them.
            this.BeginSupplierId = GetDataByKey(sFilter, "BeginSupplierId");
            this.EndSupplierId = GetDataByKey(sFilter, "EndSupplierId");
            this.BeginStock = GetDataByKey(sFilter, "BeginStock");
            this.EndStock = GetDataByKey(sFilter, "EndStock");
            this.BeginCategoryID = GetDataByKey(sFilter, "BeginCategoryID");
            this.EndCategoryID = GetDataByKey(sFilter, "EndCategoryID");

            // The same status parse as in GetWhere: the string from GetDataByKey is tested for
            // emptiness, and the raw filter value is cast.
            if (GetDataByKey(sFilter, "DocumentStatus") != "")
            {
                this.billAuditStatusEnum = (DiningRptEnums.BillAuditStatusEnum)(Convert.ToChar(sFilter["DocumentStatus"]));
            }
        }

        #endregion
    }
}
