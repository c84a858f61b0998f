/*
 * Produces a detail report of credit bills and the receipt-note entries that pay them, through the
 * report framework that calls these overrides. Initialize creates a work table for each instance.
 * On each query BuilderReportSqlAndTempTable settles the filter, then SetRptData and GetRptDataSql
 * load credit rows and/or receipt rows into the work table according to the operation type, copy
 * them with a row number into the framework's table and empty the work table. GetReportData reads
 * that table, writes each credit row's received total from its receipt rows and returns the
 * requested row range. CloseReportInstance drops the work table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Transactions;
using Kingdee.BOS;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.App;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core;
namespace IxbeNo.DE.App.CRM.Report
{
    /// <summary>
    /// 挂账回款明细报表
    /// </summary>
    [Description("挂账回款明细报表")]
    public class CreditBillDetailRpt : CreditBillDetailRptCommon
    {
        /// <summary>
        /// Ordering used inside ROW_NUMBER in GetRptDataSql, taken from the user's sort string or,
        /// when that is empty, the fixed default set there.
        /// </summary>
        private string sumOrderby = string.Empty;
        private string tempStatusTable = string.Empty;
        private string tOrderTable = string.Empty;
        private string tReciveTable = string.Empty;
        private string tInStockTable = string.Empty;
        private string tReturnTable = string.Empty;
        private string tFilterOrderTable = string.Empty;
        private string tSummaryTable = string.Empty;
        private List<SqlObject> lstSql2 = new List<SqlObject>();
        private List<SqlObject> lstSql = new List<SqlObject>();
        private StringBuilder tempSql = new StringBuilder();
        private StringBuilder sbSql = new StringBuilder();
        private IDBService service = ServiceHelper.GetService<IDBService>();
        /// <summary>
        /// Appended after the SELECT ... INTO in GetRptDataSql; the row numbers themselves come
        /// from sumOrderby, not from this clause.
        /// </summary>
        private string orderBy = "order by FCreditOrgID,FAgreeOrgID,FAgreeNo,FGuestNo";
        /// <summary>
        /// Starts at 0, and BuilderReportSqlAndTempTable sets it to 1 after the first drill-down
        /// query, so later queries of the same instance build their filter from the user's own
        /// conditions instead of from the parent row again.
        /// </summary>
        private int flag;//详情标识
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            this.ReportProperty.ReportType = Kingdee.BOS.Core.Report.ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.SimpleAllCols = true;           // 设置查询出动态列，避免列名称过长报错
            this.ReportProperty.IsGroupSummary = true;
            // These three names tell the framework which result columns identify the source form,
            // bill id and bill number of each row; FFormID holds either the credit bill form or
            // the receivable note form, as set by the two insert queries.
            this.ReportProperty.FormIdFieldName = "FFORMID";
            this.ReportProperty.BillKeyFieldName = "FBILLID";
            this.ReportProperty.PrimaryKeyFieldName = "FBILLNO";
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("挂账回款明细报表", "016024000000506", SubSystemType.BOS), base.Context.UserLocale.LCID);
            
            // CreateDataTable has to run during initialization so that tmpRptTbl exists before any
            // query reaches the insert methods.
            SetDecimalControl();
            CreateDataTable();
            base.Initialize();
        }
        /// <summary>
        /// 生成报表查询的临时表
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // 应根据过滤条件，向表tableName中插入符合过滤结果的数据
            var parentFilterParameter = filter.GetParentReportFilter();
            // Taken only for the first query of a report opened from a parent report row: the
            // parent's begin and end dates are copied, and the quick filter becomes the parent's
            // quick filter narrowed to the agreement, guest and credit organization of the clicked
            // row. Every later query takes the else branch.
            if (parentFilterParameter != null && flag==0)
            {
                filter.FilterParameter.CustomFilter["FBeginDate"] = parentFilterParameter.CustomFilter["FBeginDate"];
                filter.FilterParameter.CustomFilter["FEndDate"] = parentFilterParameter.CustomFilter["FEndDate"];

                var parentReportCurrentRow = filter.GetParentReportCurrentRow();
                // The three ids go through Convert.ToInt64 before being spliced into the SQL text,
                // so a cell that does not convert throws here instead of reaching the query.
                filter.FilterParameter.QuickFilterString = string.Format(@" {0} And {1} and {2} and {3} ",
                    parentFilterParameter.QuickFilterString,
                    " FAgreeID = "+ Convert.ToInt64(parentReportCurrentRow["FAgreeID"]),
                    " FGuestID = " + Convert.ToInt64(parentReportCurrentRow["FGuestID"]),
                    " FCreditOrgID = " + Convert.ToInt64(parentReportCurrentRow["FCreditOrgID"]));

                // Custom params are cleared once the parent conditions have been moved into the
                // filter.
                filter.CustomParams.Clear();
                flag = 1;
            }
            else
            {
                // 设置过滤条件
                filter.FilterParameter.QuickFilterString = ContactString(GetWhere(filter),getAdvancedWhere(filter));
            }
            // 往传入的表名 tableName中插入符合查询条件的报表数据
            SetRptData(tableName, filter);
        }

        /// <summary>
        /// 处理报表数据
        /// </summary>
        private void SetRptData(string tableName, IRptParams filter)
        {
            List<SqlObject> lstSql = new List<SqlObject>();
            StringBuilder rptDataSql = new StringBuilder();
            // GetRptDataSql runs the credit and receipt inserts into the work table itself while
            // it builds this text, so those rows are already there when the batch below runs.
            rptDataSql.AppendLine(GetRptDataSql(tableName, filter));
            lstSql.Add(new SqlObject(rptDataSql.ToString(), new List<SqlParam>()));
            // The returned text, which can hold an UPDATE, a SELECT INTO and a TRUNCATE, goes in
            // as a single parameterless SqlObject and runs as one batch.
            DBUtils.ExecuteBatch(this.Context, lstSql);
        }

        /// <summary>
        /// 关闭报表
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }

        public override void CloseReportInstance()
        {
            // The work table created in Initialize lives for the whole report instance and is
            // dropped here, before the base cleanup.
            DropTmpTbl();//删除临时表
            base.CloseReportInstance();
        }
        /// <summary>
        /// 构建报表标题头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return BuildRptTitle(filter);
        }

        /// <summary>
        /// 返回报表表头列
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header;
            // 产生树型结果报表表头同时，一定要把分录表头的c所有的字段的类型属性 用SqlStorageType指定才可以呈现
            header = new ReportHeader();

            //添加表头列,包括字段的名称，数据类型，是否单据体字段（多维报表需求）取数策略
            //特别说明，文本超链接中 可以设置value为UI动态表单的标识，ListShowParameter 会把一行行的值做为定位条件 FilterParameter 的过滤条件进行呈现动态列表
            header.AddChild("FShowDate", new LocaleValue(ResManager.LoadKDString("日期", "", SubSystemType.SL), base.Context.UserLocale.LCID));
            // Header keys must match column names of the table built by GetRptDataSql; id columns
            // such as FCreditOrgID stay in the data without a header, and captions load in the
            // user's locale.
            header.AddChild("FCreditOrgName", new LocaleValue(ResManager.LoadKDString("挂账组织", "", SubSystemType.SL), base.Context.UserLocale.LCID));
            header.AddChild("FAgreeOrgName", new LocaleValue(ResManager.LoadKDString("协议组织", "", SubSystemType.SL), base.Context.UserLocale.LCID));
            header.AddChild("FAgreeNo", new LocaleValue(ResManager.LoadKDString("协议编码", "", SubSystemType.SL), base.Context.UserLocale.LCID));
            header.AddChild("FAgreeName", new LocaleValue(ResManager.LoadKDString("协议名称", "", SubSystemType.SL), base.Context.UserLocale.LCID));
            header.AddChild("FAgreeTypeName", new LocaleValue(ResManager.LoadKDString("协议类型", "", SubSystemType.SL), base.Context.UserLocale.LCID));
            header.AddChild("FGuestNo", new LocaleValue(ResManager.LoadKDString("客户编码", "", SubSystemType.SL), base.Context.UserLocale.LCID));
            header.AddChild("FGuestName", new LocaleValue(ResManager.LoadKDString("客户名称", "", SubSystemType.SL), base.Context.UserLocale.LCID));
            header.AddChild("FFormName", new LocaleValue(ResManager.LoadKDString("业务单据", "", SubSystemType.SL), base.Context.UserLocale.LCID));
            header.AddChild("FBillTypeName", new LocaleValue(ResManager.LoadKDString("单据类型", "", SubSystemType.SL), base.Context.UserLocale.LCID));
            header.AddChild("FBillNo", new LocaleValue(ResManager.LoadKDString("单据编号", "", SubSystemType.SL), base.Context.UserLocale.LCID));
            header.AddChild("FSettleTypeName", new LocaleValue(ResManager.LoadKDString("回款方式", "", SubSystemType.SL), base.Context.UserLocale.LCID));
            // The three amount columns are declared as decimal, matching the three SUM fields that
            // GetSummaryColumnInfo returns.
            header.AddChild("FBillAmount", new LocaleValue(ResManager.LoadKDString("挂账金额", "", SubSystemType.SL), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FReceivedAmt", new LocaleValue(ResManager.LoadKDString("回款金额", "", SubSystemType.SL), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FReceivableAmt", new LocaleValue(ResManager.LoadKDString("未回款金额", "", SubSystemType.SL), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return header;
        }
        /// <summary>
        /// 取数据库中的表名称
        /// </summary>
        /// <param name="tablename">表名</param>
        /// <param name="filter">过滤器</param>
        /// <returns>数据</returns>
        protected override DataTable GetReportData(string tablename, IRptParams filter)
        {       
            // Reading goes through GetThisRptReceivebleData, which recomputes credit rows'
            // received totals and cuts out the requested page instead of returning the table as
            // stored.
            return GetThisRptReceivebleData( tablename, filter);
        }

        /// <summary>
        /// 创建临时表
        /// </summary>
        protected void CreateDataTable()
        {
            // The generated name is stored in the inherited tmpRptTbl, which both insert queries
            // and GetRptDataSql use as the work table.
            var service = ServiceHelper.GetService<IDBService>();
            tmpRptTbl = service.CreateTemporaryTableName(this.Context);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(@"CREATE TABLE {0} ( ", tmpRptTbl));
            sb.AppendLine(@"     FDate  datetime  NULL, ");
            sb.AppendLine(@"     FShowDate  datetime  NULL, ");
            sb.AppendLine(@"     FCreditOrgID  INT  NULL, ");
            sb.AppendLine(@"     FCreditOrgName  NVARCHAR(100) NULL, ");
            sb.AppendLine(@"     FAgreeOrgID  INT  NULL, ");
            sb.AppendLine(@"     FAgreeOrgName  NVARCHAR(100) NULL, ");
            sb.AppendLine(@"     FAgreeID  INT  NULL, ");
            sb.AppendLine(@"     FAgreeNo NVARCHAR(100) NULL, ");
            sb.AppendLine(@"     FAgreeName NVARCHAR(100) NULL, ");
            sb.AppendLine(@"     FAgreeTypeID  NVARCHAR(36)  NULL, ");
            sb.AppendLine(@"     FAgreeTypeName  NVARCHAR(100)  NULL, ");
            sb.AppendLine(@"     FGuestID  INT  NULL, ");
            sb.AppendLine(@"     FGuestNo  NVARCHAR(100)  NULL, ");
            sb.AppendLine(@"     FGuestName  NVARCHAR(100)  NULL, ");
            sb.AppendLine(@"     FGuestLevelID NVARCHAR(36)  NULL, ");             
            sb.AppendLine(@"     FGuestLevelName  NVARCHAR(100)  NULL, ");
            sb.AppendLine(@"     FFormID  NVARCHAR(100)  NULL, ");
            sb.AppendLine(@"     FFormName  NVARCHAR(100)  NULL, ");
            sb.AppendLine(@"     FBillTypeID  NVARCHAR(36)  NULL, ");
            sb.AppendLine(@"     FBillTypeName  NVARCHAR(100)  NULL, ");
            sb.AppendLine(@"     FBILLID  INT  NULL, ");
            sb.AppendLine(@"     FBillNo  NVARCHAR(100)  NULL, ");
            sb.AppendLine(@"     FSettleTypeID  NVARCHAR(36)  NULL, ");
            sb.AppendLine(@"     FSettleTypeName  NVARCHAR(100)  NULL, ");
            sb.AppendLine(@"     FBillAmount  DECIMAL(23,10) DEFAULT(0), ");
            sb.AppendLine(@"     FReceivedAmt DECIMAL(23,10) DEFAULT(0), ");
            sb.AppendLine(@"     FReceivableAmt DECIMAL(23,10) DEFAULT(0), ");
            sb.AppendLine(@"     FCREDITID INT  NULL, ");
            sb.AppendLine(@"     FRECEIVEDID INT  NULL, ");

            // Credit rows store the bill's own write-off value and receipt rows 2 or 3, so the A
            // to D cases in GetWhere can tell all four apart through this one column.
            sb.AppendLine(@"     FISWRITEOFF INT  NULL, ");
            sb.AppendLine("     FPriceDecimal int  null default (0),--单价精度控制字段 ");
            sb.AppendLine("     FAmountDecimal int  null default (0),--金额精度控制字段 ");
            sb.AppendLine("     FQtyDecimal int  null default (0), --数量精度控制字段");
            // FORDER is text; the inserts store -100 for credit rows and 0 for receipt rows, and
            // GetThisRptReceivebleData converts it back to int to tell the two kinds apart.
            sb.AppendLine("     FORDER  VARCHAR(10) not null default(''), --排序");
            sb.AppendLine("     FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");          
            sb.AppendLine(@" ) ");
            // RequiresNew runs the CREATE TABLE in its own transaction, committed at Complete,
            // independent of any transaction the caller has open.
            using (KDTransactionScope transactionScope = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, sb.ToString());
                transactionScope.Complete();
            }
        }

        #region 执行挂账的SQL
        /// <summary>
        /// 执行挂账的SQL
        /// </summary>
        protected void GetCreditDataSql(string tableName, IRptParams filter)
        {
            var filterCustom = filter.FilterParameter.CustomFilter;
            StringBuilder tempSql = new StringBuilder();
            // Rows go into the work table tmpRptTbl, not into tableName; GetRptDataSql copies them
            // across afterwards.
            tempSql.AppendLine(string.Format(@" INSERT INTO {0}", this.tmpRptTbl));
            tempSql.AppendLine(@" (");
            tempSql.AppendLine(@"     FDate, ");
            tempSql.AppendLine(@"     FShowDate, ");
            tempSql.AppendLine(@"     FCreditOrgID, ");
            tempSql.AppendLine(@"     FCreditOrgName, ");
            tempSql.AppendLine(@"     FAgreeOrgID, ");
            tempSql.AppendLine(@"     FAgreeOrgName, ");
            tempSql.AppendLine(@"     FAgreeID, ");
            tempSql.AppendLine(@"     FAgreeNo, ");
            tempSql.AppendLine(@"     FAgreeName, ");
            tempSql.AppendLine(@"     FAgreeTypeID, ");
            tempSql.AppendLine(@"     FAgreeTypeName, ");
            tempSql.AppendLine(@"     FGuestID, ");
            tempSql.AppendLine(@"     FGuestNo, ");
            tempSql.AppendLine(@"     FGuestName, ");            
            tempSql.AppendLine(@"     FGuestLevelID, ");
            tempSql.AppendLine(@"     FGuestLevelName, ");
            tempSql.AppendLine(@"     FFormID, ");
            tempSql.AppendLine(@"     FFormName, ");
            tempSql.AppendLine(@"     FBillTypeID, ");
            tempSql.AppendLine(@"     FBillTypeName, ");
            tempSql.AppendLine(@"     FBILLID, ");
            tempSql.AppendLine(@"     FBillNo, ");
            tempSql.AppendLine(@"     FSettleTypeID, ");
            tempSql.AppendLine(@"     FSettleTypeName, ");
            tempSql.AppendLine(@"     FBillAmount, ");
            tempSql.AppendLine(@"     FReceivedAmt, ");
            tempSql.AppendLine(@"     FReceivableAmt, ");
            tempSql.AppendLine(@"     FCREDITID, ");
            tempSql.AppendLine(@"     FRECEIVEDID, ");

            tempSql.AppendLine(@"     FISWRITEOFF, ");
            tempSql.AppendLine("     FPriceDecimal,--单价精度控制字段 ");
            tempSql.AppendLine("     FAmountDecimal,--金额精度控制字段 ");
            tempSql.AppendLine("     FQtyDecimal, --数量精度控制字段");
            tempSql.AppendLine("     FORDER, --排序");
            tempSql.AppendLine("     FSUMSORT --0：明细行，100:小计 101：合计，");
            tempSql.AppendLine(@" )");            
            // Inner columns line up with the insert list by position, so the order matters and the
            // alias names do not; FDate is selected twice, so the credit date fills both FDate and
            // FShowDate. Credit rows carry receipt id 0, settlement type 0 with an empty name,
            // FORDER -100, and the bill's own credited, received and receivable amounts. The
            // settlement join condition 1<>1 never holds. Only document status 'C' is read, and
            // bills whose number appears as a source bill number in the change-bill table are left
            // out.
            string creditSelectSql = @"
            SELECT E.* FROM (
                SELECT 
                    TCC.FDate AS FDate,						            --挂账业务日期 
                    TCC.FDate AS FDate1,						        --挂账业务日期 
                    TCC.FSTOREORGID AS FCreditOrgID,					--挂账组织 
                    TCORGL.FNAME AS FCreditOrgName,						--挂账组织名称
                    TCA.FUSEORGID AS FAgreeOrgID,						--协议组织ID 
                    TAORGL.FNAME AS FAgreeOrgName,						--协议组织名称  
                    TCA.FID AS FAgreeID,								--协议ID  
                    TCA.FNUMBER AS FAgreeNo,							--协议编码  
                    TCAL.FNAME AS FAgreeName,							--协议名称 
                    TCA.FAGREETYPEID AS FAgreeTypeID,                   --协议类型ID 
                    TBALA.FDATAVALUE AS FAgreeTypeName,                 --协议类型 
                    TCC.FGuestID,										--客户id 
                    TCG.FNUMBER AS FGuestNo,							--客户编码 
                    TCGL.FNAME AS FGuestName,							--客户名称
	                TCG.FLEVELID AS FGuestLevelID,						--客户级别ID
	                TBALG.FDATAVALUE AS FGuestLevelName,                --客户级别名称  
                    'DE_CRM_CreditBill' AS FFormID,                     --业务单据 
	                '挂账账单' AS FFormName,                            --单据名称
                    TCC.FBILLTYPEID AS FBillTypeID,                     --单据类型 
                    TBTL.FNAME AS FBillTypeName,                        --单据类型 
                    TCC.FID AS FBILLID,                                 --单据id 
                    TCC.FBILLNO AS FBillNo,                             --单据编号 
                    0 AS FSettleTypeID,                                 --回款方式ID 
                    '' AS FSettleTyeName,                               --回款方式 
                    TCC.FCREDITAMOUNT AS FBillAmount,					--账单金额 
                    TCC.FREDEIVEDAMOUNT AS FReceivedAmt,				--回款金额 
                    TCC.FRECEIVABLEAMOUNT AS FReceivableAmt,			--未回款金额 
                    TCC.FID AS FCREDITID,                               --挂账ID
                    0 AS FRECEIVEDID,                                   --回款ID
                	TCC.FISWRITEOFF AS FISWRITEOFF,                     --操作类型
                    2 AS FPriceDecimal,                                 --单价精度控制字段  
                    2 AS FAmountDecimal,                                --金额精度控制字段  
                    2 AS FQtyDecimal,                                   --数量精度控制字段 
                    -100 AS FORDER,                                     --排序 
                    0 AS FSUMSORT                                       --0：明细行，100:小计 101：合计， 
                    FROM T_CRM_CreditBill TCC 
                    LEFT JOIN T_CRM_AGREEMANAGE TCA ON TCA.FID = TCC.FAgreementID 
                    LEFT JOIN T_CRM_AGREEMANAGE_L TCAL ON TCA.FID = TCAL.FID AND TCAL.FLOCALEID = {2}  
                    --协议组织 
	                LEFT JOIN T_ORG_Organizations_L TAORGL ON TCA.FUSEORGID = TAORGL.FORGID AND TAORGL.FLOCALEID = {2}
                    --挂账组织 
	                LEFT JOIN T_ORG_Organizations_L TCORGL ON TCC.FSTOREORGID = TCORGL.FORGID AND TCORGL.FLOCALEID = {2}
                    --协议类型 
                    LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L TBALA ON TBALA.FENTRYID = TCA.FAGREETYPEID AND TBALA.FLOCALEID = {2} 
                    --客户(餐饮) 
                    LEFT JOIN T_CRM_GUEST TCG ON TCC.FGuestID = TCG.FID 
	                LEFT JOIN T_CRM_GUEST_L TCGL ON TCG.FID = TCGL.FID AND TCGL.FLOCALEID = {2}
                    --单据类型 
	                LEFT JOIN T_BAS_BILLTYPE_L TBTL ON TCC.FBILLTYPEID = TBTL.FBILLTYPEID AND TBTL.FLOCALEID = {2}
                    --结算方式 
                    LEFT JOIN T_BD_SETTLETYPE_L TSTL ON 1<>1 AND TSTL.FLOCALEID = {2} 
                    --客户级别
                    LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L TBALG ON TBALG.FENTRYID = TCG.FLEVELID AND TBALG.FLOCALEID = {2}
                    WHERE TCC.FDOCUMENTSTATUS = 'C' AND TCC.FBILLNO NOT IN (SELECT DISTINCT FSOURCEBILLNO FROM T_CRM_CreditBillChangeBill) 
            ) E WHERE 1=1 {0} {1} ";
            // Placeholders are {0} for the header conditions from GetWhere, {1} for the advanced
            // filter and {2} for the user's locale id used by every localized name join; the
            // conditions apply to the outer aliases such as FDate and FGuestNo.
            tempSql.AppendLine(string.Format(creditSelectSql, GetWhere(filter),getAdvancedWhere(filter),base.Context.UserLocale.LCID.ToString()));
            
            using (KDTransactionScope transactionScope = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                // Each insert commits in its own new transaction before GetRptDataSql's batch
                // copies the work table.
                DBUtils.Execute(this.Context, tempSql.ToString());
                transactionScope.Complete();
            }
        }
        #endregion

        #region 执行回款的SQL
        /// <summary>
        /// 执行回款的SQL
        /// </summary>
        protected void GetReceivedDataSql(string tableName, IRptParams filter)
        {
            var filterCustom = filter.FilterParameter.CustomFilter;
            StringBuilder tempSql = new StringBuilder();
            tempSql.AppendLine(string.Format(@" INSERT INTO {0}", this.tmpRptTbl));
            tempSql.AppendLine(@" (");
            tempSql.AppendLine(@"     FDate, ");
            tempSql.AppendLine(@"     FShowDate, ");
            tempSql.AppendLine(@"     FCreditOrgID, ");
            tempSql.AppendLine(@"     FCreditOrgName, ");
            tempSql.AppendLine(@"     FAgreeOrgID, ");
            tempSql.AppendLine(@"     FAgreeOrgName, ");
            tempSql.AppendLine(@"     FAgreeID, ");
            tempSql.AppendLine(@"     FAgreeNo, ");
            tempSql.AppendLine(@"     FAgreeName, ");
            tempSql.AppendLine(@"     FAgreeTypeID, ");
            tempSql.AppendLine(@"     FAgreeTypeName, ");
            tempSql.AppendLine(@"     FGuestID, ");
            tempSql.AppendLine(@"     FGuestNo, ");
            tempSql.AppendLine(@"     FGuestName, ");            
            tempSql.AppendLine(@"     FGuestLevelID, ");
            tempSql.AppendLine(@"     FGuestLevelName, ");
            tempSql.AppendLine(@"     FFormID, ");
            tempSql.AppendLine(@"     FFormName, ");
            tempSql.AppendLine(@"     FBillTypeID, ");
            tempSql.AppendLine(@"     FBillTypeName, ");
            tempSql.AppendLine(@"     FBILLID, ");
            tempSql.AppendLine(@"     FBillNo, ");
            tempSql.AppendLine(@"     FSettleTypeID, ");
            tempSql.AppendLine(@"     FSettleTypeName, ");
            tempSql.AppendLine(@"     FBillAmount, ");
            tempSql.AppendLine(@"     FReceivedAmt, ");
            tempSql.AppendLine(@"     FReceivableAmt, ");
            tempSql.AppendLine(@"     FCREDITID, ");
            tempSql.AppendLine(@"     FRECEIVEDID, ");

            tempSql.AppendLine(@"     FISWRITEOFF, ");
            tempSql.AppendLine("     FPriceDecimal,--单价精度控制字段 ");
            tempSql.AppendLine("     FAmountDecimal,--金额精度控制字段 ");
            tempSql.AppendLine("     FQtyDecimal, --数量精度控制字段");
            tempSql.AppendLine("     FORDER, --排序");
            tempSql.AppendLine("     FSUMSORT --0：明细行，100:小计 101：合计，");
            tempSql.AppendLine(@" )");
            // Starts from receivable note entries, so each entry becomes one row; the entry's
            // source bill id links it to its credit bill, which supplies FDate, the credit
            // organization and the guest, while agreement, bill type and settlement type come from
            // the note and entry. FShowDate is the note's date, FCREDITID the credit bill id and
            // FRECEIVEDID the note id. Bill and receivable amounts are 0, write-off 0 becomes '2'
            // and 1 becomes '3', and FORDER is 0.
            string receivedSelectSql = @"
            SELECT E.* FROM (
                SELECT  
                    TCC.FDate AS FDate,						            --挂账业务日期 
                    TCR.FDate AS FShowDate,						        --回款业务日期 
                    TCC.FSTOREORGID AS FCreditOrgID,					--挂账组织 
                    TCORGL.FNAME AS FCreditOrgName,						--挂账组织名称
                    TCA.FUSEORGID AS FAgreeOrgID,						--协议组织ID
                    TAORGL.FNAME AS FAgreeOrgName,						--协议组织名称  
                    TCA.FID AS FAgreeID,								--协议ID  
                    TCA.FNUMBER AS FAgreeNo,							--协议编码  
                    TCAL.FNAME AS FAgreeName,							--协议名称 
                    TCA.FAGREETYPEID AS FAgreeTypeID,                   --协议类型ID 
                    TBALA.FDATAVALUE AS FAgreeTypeName,                 --协议类型 
                    TCC.FGuestID,										--客户id 
                    TCG.FNUMBER AS FGuestNo,							--客户编码 
                    TCGL.FNAME AS FGuestName,							--客户名称
	                TCG.FLEVELID AS FGuestLevelID,						--客户级别ID
	                TBALG.FDATAVALUE AS FGuestLevelName,                --客户级别名称    
                    'CRM_ReceivableNote' AS FFormID,                    --业务单据 
	                '回款单' AS FFormName,								--单据名称
                    TCR.FBILLTYPEID AS FBillTypeID,						--单据类型 
                    TBTL.FNAME AS FBillTypeName,						--单据类型 
                    TCR.FID AS FBILLID,									--单据id 
                    TCR.FBILLNO AS FBillNo,								--单据编号 
                    TCRE.FSETTLETYPEID AS FSettleTypeID,                --回款方式ID 
                    TSTL.FNAME AS FSettleTyeName,						--回款方式 
                    0 AS FBillAmount,				                    --账单金额 
                    TCRE.FRECEIVEDAMOUNT AS FReceivedAmt,				--回款金额 (实收金额)
                    0 AS FReceivableAmt,	                            --未回款金额        
                    TCRE.FSOURCEBILLID AS FCREDITID,                    --挂账ID
                    TCR.FID AS FRECEIVEDID,                             --回款ID
	                (CASE WHEN TCR.FISWRITEOFF = 0 THEN '2' WHEN TCR.FISWRITEOFF = 1 THEN '3' END ) AS FISWRITEOFF,   --操作类型
                    2 AS FPriceDecimal,									--单价精度控制字段  
                    2 AS FAmountDecimal,								--金额精度控制字段  
                    2 AS FQtyDecimal,									--数量精度控制字段 
                    0 AS FORDER,										--排序 
                    0 AS FSUMSORT										--0：明细行，100:小计 101：合计，               
	                FROM T_CRM_RECEIVABLENOTEENTRY TCRE 
	                LEFT JOIN T_CRM_RECEIVABLENOTE TCR ON TCR.FID = TCRE.FID
                    --挂账
                    LEFT JOIN T_CRM_CreditBill TCC ON TCC.FID = TCRE.FSOURCEBILLID 
	                --协议 
	                LEFT JOIN T_CRM_AGREEMANAGE TCA ON TCA.FID = TCR.FAgreeId 
	                LEFT JOIN T_CRM_AGREEMANAGE_L TCAL ON TCA.FID = TCAL.FID AND TCAL.FLOCALEID = {2} 
	                --协议组织 
	                LEFT JOIN T_ORG_Organizations_L TAORGL ON TCA.FUSEORGID = TAORGL.FORGID AND TAORGL.FLOCALEID = {2} 
	                --挂账组织 
	                LEFT JOIN T_ORG_Organizations_L TCORGL ON TCC.FSTOREORGID = TCORGL.FORGID AND TCORGL.FLOCALEID = {2} 
	                --协议类型 
	                LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L TBALA ON TBALA.FENTRYID = TCA.FAGREETYPEID AND TBALA.FLOCALEID = {2} 
	                --客户(餐饮) 
	                LEFT JOIN T_CRM_GUEST TCG ON TCC.FGuestID = TCG.FID 
	                LEFT JOIN T_CRM_GUEST_L TCGL ON TCG.FID = TCGL.FID AND TCGL.FLOCALEID = {2} 
	                --单据类型 
	                LEFT JOIN T_BAS_BILLTYPE_L TBTL ON TCR.FBILLTYPEID = TBTL.FBILLTYPEID AND TBTL.FLOCALEID = {2} 
	                --结算方式 
	                LEFT JOIN T_BD_SETTLETYPE_L TSTL ON TCRE.FSETTLETYPEID = TSTL.FID AND TSTL.FLOCALEID = {2} 
                    --客户级别
                    LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L TBALG ON TBALG.FENTRYID = TCG.FLEVELID AND TBALG.FLOCALEID = {2}  
                    WHERE TCR.FDOCUMENTSTATUS = 'C' 
            ) E WHERE 1=1 {0} {1} ";
            // Same placeholders as the credit query; because FDate here is the credit bill's date,
            // the date range selects receipts by the date of the bill they pay, not by their own
            // date.
            tempSql.AppendLine(string.Format(receivedSelectSql, GetWhere(filter), getAdvancedWhere(filter), base.Context.UserLocale.LCID.ToString()));

            using (KDTransactionScope transactionScope = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, tempSql.ToString());
                transactionScope.Complete();
            }
        }
        #endregion
        /// <summary>
        /// 获取报表数据SQL
        /// </summary>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            DynamicObject filterCustom = filter.FilterParameter.CustomFilter;
            StringBuilder tempSql = new StringBuilder();

            // Operation type A or B loads only credit rows, C or D only receipt rows, and an empty
            // value loads both; GetWhere then narrows A to D to one write-off value. Any other
            // value loads neither kind.
            if (filterCustom["FOPType"].ToString() == "A" || filterCustom["FOPType"].ToString() == "B" || filterCustom["FOPType"].ToString() == "")
            {
                //挂账
                this.GetCreditDataSql(tableName, filter);//生成挂账单表数据               
            }
            if (filterCustom["FOPType"].ToString() == "C" || filterCustom["FOPType"].ToString() == "D" || filterCustom["FOPType"].ToString() == "")
            {
                //回款
                this.GetReceivedDataSql(tableName, filter);//生成回款单表数据                
            }

            // Applies only when both kinds are loaded and the advanced filter does not mention
            // FSettleTypeID: credit rows' received amount is zeroed here, and under the same
            // condition GetThisRptReceivebleData later writes the sum of their receipt rows into
            // it.
            if (filterCustom["FOPType"].ToString() == "" && filter.FilterParameter.FilterString.Trim().IndexOf("FSettleTypeID") == -1)
            {
                //修改挂账没有回款方式
                tempSql.AppendLine(string.Format(@" UPDATE {0} SET ", tmpRptTbl));
                tempSql.AppendLine(" FReceivedAmt = 0");
                tempSql.AppendLine(" WHERE FFormID = 'DE_CRM_CreditBill'");

            }

            //处理排序
            if (filter.FilterParameter.SortString.Length > 0)
            {
                // The framework's sort string is used unchanged inside ROW_NUMBER.
                sumOrderby = filter.FilterParameter.SortString;
            }
            else
            {
                sumOrderby = "FAgreeOrgID,FCREDITID,FRECEIVEDID";

            }

            // KSQL_SEQ, an inherited field, holds the ROW_NUMBER expression that names the
            // identity column FIDENTITYID in the copied rows.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);
            tempSql.AppendLine(@" SELECT FDate,FShowDate,FCreditOrgID,FCreditOrgName,FAgreeOrgID,FAgreeOrgName,FAgreeID,FAgreeNo,FAgreeName, ");
            tempSql.AppendLine(@" FAgreeTypeID,FAgreeTypeName,FGuestID,FGuestNo,FGuestName,FFormID,FFormName, ");
            tempSql.AppendLine(@" FBillTypeID,FBillTypeName,FBILLID,FBillNo,FSettleTypeID,FSettleTypeName, ");
            tempSql.AppendLine(@" FBillAmount,FReceivedAmt,FReceivableAmt,FCREDITID,FRECEIVEDID, ");
            tempSql.AppendLine(@" FPriceDecimal, FAmountDecimal ,FQtyDecimal, FORDER, FSUMSORT");
            // SELECT ... INTO creates tableName from the work table; the guest level and write-off
            // columns are not copied, so filtering on them happens only inside the insert queries.
            tempSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, tmpRptTbl));
            //排序语句
            tempSql.AppendLine(string.Format(" {0}", this.orderBy));
            // Truncating after the copy leaves the work table empty for the next query of the same
            // instance, so rows never carry over between refreshes.
            tempSql.AppendLine(string.Format(@" TRUNCATE TABLE {0} ", tmpRptTbl));
            return tempSql.ToString();
        }

        /// <summary>
        ///拼接表头过滤条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder sb = new StringBuilder();
            var filterCustom = filter.FilterParameter.CustomFilter;
            var parentReportFilter = filter.GetParentReportFilter();

            // Organization ids pass through ToIdList, so only integers are placed in the IN list.
            if (GetDataByKey(filterCustom, "FCreditOrgId").Length > 0)
            {
                sb.AppendLine(string.Format(" AND FCreditOrgId IN ({0})", ToIdList(filterCustom["FCreditOrgId"].ToString())));
            }
            // A null date or one whose text is "0" counts as not set and adds no bound.
            if (filterCustom["FBeginDate"] != null && filterCustom["FBeginDate"].ToString() != "0")
            {
                sb.AppendLine(string.Format(" AND FDate >= '{0}' ", Convert.ToDateTime(GetDataByKey(filterCustom, "FBeginDate"))));
            }
            if (filterCustom["FEndDate"] != null && filterCustom["FEndDate"].ToString() != "0")
            {
                // One day is added and the bound is strict, so any time on the end day passes: an
                // end date of day D gives FDate < D+1 at midnight.
                sb.AppendLine(string.Format(" AND FDate < '{0}' ", Convert.ToDateTime(GetDataByKey(filterCustom, "FEndDate")).AddDays(1)));
            }
            if (GetDataByKey(filterCustom, "FBeginGuestNo").Length > 0)
            {
                // Single quotes are doubled so the guest number stays one SQL string literal; the
                // bounds compare text, so ordering follows the database collation.
                sb.AppendLine(string.Format(" AND FGuestNo >= '{0}'", ((DynamicObject)filterCustom["FBeginGuestNo"])["GuestNo"].ToString().Replace("'", "''")));
            }
            if (GetDataByKey(filterCustom, "FEndGuestNo").Length > 0)
            {
                sb.AppendLine(string.Format(" AND FGuestNo <= '{0}'", ((DynamicObject)filterCustom["FEndGuestNo"])["GuestNo"].ToString().Replace("'", "''")));
            }
            if (GetDataByKey(filterCustom, "FGuestLevel").Length > 0)
            {
                // Guest level and agreement type filter by the Id of the chosen base-data object.
                sb.AppendLine(string.Format(" AND FGuestLevelID = '{0}'", ((DynamicObject)filterCustom["FGuestLevel"])["Id"].ToString().Replace("'", "''")));
            }
            if (GetDataByKey(filterCustom, "FAgreementType").Length > 0)
            {
                sb.AppendLine(string.Format(" AND FAGREETYPEID = '{0}'", ((DynamicObject)filterCustom["FAgreementType"])["Id"].ToString().Replace("'", "''")));
            }

            if (GetDataByKey(filterCustom, "FOPType").Length > 0)
            {
                // A and B match the credit bill's own write-off values 0 and 1, and C and D match
                // the '2' and '3' the receipt query maps from the note's write-off flag; other
                // values add nothing.
                switch (filterCustom["FOPType"].ToString())
                {
                    case "A":
                        sb.AppendLine(" AND FISWRITEOFF = '0' ");
                        break;
                    case "B":
                        sb.AppendLine(" AND FISWRITEOFF = '1' ");
                        break;
                    case "C":
                        sb.AppendLine(" AND FISWRITEOFF = '2' ");
                        break;
                    case "D":
                        sb.AppendLine(" AND FISWRITEOFF = '3' ");
                        break;
                }
            }
            // The quick filter is appended last, so in a drill-down the parent row's agreement,
            // guest and organization conditions reach both insert queries through this line.
            sb.AppendLine(filter.FilterParameter.QuickFilterString);
            return sb.ToString();
        }

        /// <summary>
        /// 将逗号分隔的组织ID转换为数字列表
        /// </summary>
        private string ToIdList(string value)
        {
            List<string> ids = new List<string>();
            // Example: " 3, 17,,5" gives "3,17,5". Blank parts are skipped, long.Parse throws
            // FormatException on any part that is not an integer, re-formatting drops spaces and
            // leading zeros, and an input of only commas returns "".
            foreach (string part in value.Split(','))
            {
                string item = part.Trim();
                if (item.Length == 0)
                {
                    continue;
                }
                ids.Add(long.Parse(item).ToString());
            }
            return string.Join(",", ids.ToArray());
        }
        /// <summary>
        /// 高级查询中的条件SQL
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string getAdvancedWhere(IRptParams filter)
        {
            var QSqlWhere = "";//其它过滤语句(点击行转过来的条件在临时表中没有的字段, 在高级条件中设置)
            QSqlWhere = filter.FilterParameter.FilterString.Trim();//其它过滤语句(具体看看菜单命令构图)
            QSqlWhere = QSqlWhere.Replace("FCreditOrgName", "FCreditOrgName");//挂账组织
            QSqlWhere = QSqlWhere.Replace("FAgreeOrgName", "FAgreeOrgName");//协议组织
            QSqlWhere = QSqlWhere.Replace("FAgreeNo", "FAgreeNo");//协议编码
            QSqlWhere = QSqlWhere.Replace("FAgreeName", "FAgreeName");//协议名称
            QSqlWhere = QSqlWhere.Replace("FAgreeTypeID", "FAgreeTypeID");//协议类型
            QSqlWhere = QSqlWhere.Replace("FGuestNo", "FGuestNo");//客户编码
            QSqlWhere = QSqlWhere.Replace("FGuestName", "FGuestName");//客户名称
            QSqlWhere = QSqlWhere.Replace("FSettleTypeID", "FSettleTypeID");//回款方式
            QSqlWhere = QSqlWhere.Replace("FBillAmount", "FBillAmount");//账单金额
            QSqlWhere = QSqlWhere.Replace("FReceivedAmt", "FReceivedAmt");//回款金额
            QSqlWhere = QSqlWhere.Replace("FReceivableAmt", "FReceivableAmt");//未回款金额
            // The advanced filter text is used as given and prefixed with " AND " only when
            // non-empty; empty returns "" so the outer WHERE 1=1 stays valid.
            if (QSqlWhere != "")
            {
                QSqlWhere = " AND " + QSqlWhere;
            }
            return QSqlWhere;
        }
        /// <summary>
        /// 设置合计字段的计算策略，如果列表没有设置策略，则合计时，该列的值为0，因此需要指定策略：求和、平均数、最大值等
        /// </summary>
        /// <param name="filter"></param> 
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Receipt rows hold 0 in FBillAmount and FReceivableAmt, so those two totals come only
            // from credit rows.
            List<SummaryField> summaryFields = new List<SummaryField>();
            SummaryField summaryField = new SummaryField("FBillAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FReceivedAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            summaryField = new SummaryField("FReceivableAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFields.Add(summaryField);
            return summaryFields;
        }

        /// <summary>
        /// 挂账回款明细报表数据
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        private DataTable GetThisRptReceivebleData(string tablename, IRptParams filter)
        {
            // withdata is the index of the credit row whose receipts are being summed, -1 before
            // the first one, and orderamout is its running sum.
            int withdata = -1;
            decimal orderamout = 0;

            #region ***读取数据库原始数据
            //读取数据库原始数据
            string sql = string.Format(" SELECT * FROM {0} t0 ORDER BY t0.FCREDITID ASC, t0.FRECEIVEDID ASC, t0.{1} ASC ", tablename, this.ReportProperty.IdentityFieldName);
            // Rows are read ordered by credit id, then receipt id, then identity; a credit row
            // carries receipt id 0, so it sorts ahead of its receipts when their ids are above 0,
            // and the summing loop below depends on that order.
            DataTable originalData = DBUtils.ExecuteDataSet(this.Context, sql).Tables[0];
            DataTable newData = originalData.Clone();//新建一个空表用来存储，需要展示的数据结果。
            // An empty result is returned at once, with no recompute and no paging.
            if (originalData == null || originalData.Rows.Count == 0)
            {
                return originalData;
            }
            #endregion

            var filterCustom = filter.FilterParameter.CustomFilter;

            //回款合计重新计算
            if (filterCustom["FOPType"].ToString() == "" && filter.FilterParameter.FilterString.Trim().IndexOf("FSettleTypeID") == -1)
            {
                // Example: credit 7 (FORDER -100), receipts 300 and 200, credit 8, receipt 50. At
                // credit 7 withdata is set and the sum reset, and the receipts bring it to 500; at
                // credit 8, credit 7 is given 500 and the sum restarts; after the loop credit 8
                // gets 50. Receipt rows met before the first credit row are lost when the sum is
                // reset.
                for (int i = 0; i < originalData.Rows.Count; i++)
                {

                    if (originalData.Rows[i]["FORDER"] != DBNull.Value && Convert.ToInt32(originalData.Rows[i]["FORDER"]) == -100)
                    {
                        if (withdata >= 0)
                        {
                            originalData.Rows[withdata]["FReceivedAmt"] = orderamout;//在明细的时候设置上一行的合计
                        }
                        withdata = i;
                        orderamout = 0;
                        decimal billAmount = Convert.ToDecimal(originalData.Rows[i]["FBillAmount"]);
                    }

                    // Receipt rows add to the running sum and have their name columns blanked only
                    // in this in-memory table, so they show under their credit row without
                    // repeating its header fields while the stored table keeps the names.
                    if (originalData.Rows[i]["FORDER"] != DBNull.Value && Convert.ToInt32(originalData.Rows[i]["FORDER"]) == 0)
                    {
                        decimal receivableAmt = Convert.ToDecimal(originalData.Rows[i]["FReceivableAmt"]);
                        orderamout = orderamout + Convert.ToDecimal(originalData.Rows[i]["FReceivedAmt"]);

                        //明细重复不显示
                        originalData.Rows[i]["FCreditOrgName"] = "";
                        originalData.Rows[i]["FAgreeOrgName"] = "";
                        originalData.Rows[i]["FAgreeNo"] = "";
                        originalData.Rows[i]["FAgreeName"] = "";
                        originalData.Rows[i]["FAgreeTypeName"] = "";
                        originalData.Rows[i]["FGuestNo"] = "";
                        originalData.Rows[i]["FGuestName"] = "";
                    }
                }
                // The last credit row has no later credit row to trigger its write, so it gets its
                // total here.
                if (withdata >= 0)
                {
                    originalData.Rows[withdata]["FReceivedAmt"] = orderamout;//在明细的时候设置上一行的合计
                }
            }
            //开始按照原始数据的编号序列进行取数
            DataRow[] currentPageData = originalData.Select(string.Format(" {0}>={1} AND {0}<={2} ",
                this.ReportProperty.IdentityFieldName,
                filter.StartRow.ToString(),
                filter.EndRow.ToString()), this.ReportProperty.IdentityFieldName + " ASC");
            // Only rows whose identity lies between StartRow and EndRow inclusive are copied into
            // the empty clone: StartRow 1 and EndRow 50 return at most 50 rows. Paging comes after
            // the recompute, so a credit row's total includes receipts that fall on other pages.
            foreach (DataRow tmpRow in currentPageData)
            {
                newData.ImportRow(tmpRow);
            }
            return newData;
        }

    }
}
