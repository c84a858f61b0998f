/*
 * Builds an agreement summary report for the Kingdee BOS report framework, with one detail row per
 * agreement. Initialize names and creates a temporary table, BuilderReportSqlAndTempTable fills
 * the framework's result table through one SQL batch, and CloseReportInstance drops the temporary
 * table. GetRptDataSql inserts the agreement rows into the temporary table, joined to localized
 * names, guest, guest level, card and a count of credit bills, and limited by GetWhere and
 * getAdvancedWhere. It then copies those rows with a ROW_NUMBER sequence into the result table and
 * empties the temporary table. Initialize must run first, because tmpRptTbl is only assigned
 * there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Transactions;
using State = Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType;

using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.App.CRM.Report
{
    [Description("签单协议汇总报表")]
    public class AgreementSummaryRpt : AgreementSummaryRptCommon
    {
        bool onlyShowSummary = false;//只显示合计行

        /// <summary>
        /// Set on every GetRptDataSql call, either from the user's sort string or to FAgreeOrgID,
        /// and used as the ORDER BY of the ROW_NUMBER that numbers the result rows.
        /// </summary>
        string sumOrderby = string.Empty;//合计排序
        /// <summary>
        /// Appended after the copying SELECT ... INTO in GetRptDataSql; nothing shown assigns it,
        /// so it adds only a blank line to the batch.
        /// </summary>
        string orderBy = string.Empty;//排序
        private string tempStatusTable = string.Empty; //约定交货单状态表
        private string tOrderTable = string.Empty;//销售订单表
        private string tReciveTable = string.Empty;//回款单
        private string tInStockTable = string.Empty;//退货入库单
        private string tReturnTable = string.Empty;//退货通知单
        private string tFilterOrderTable = string.Empty;
        private string tSummaryTable = string.Empty;//存放销售汇总表数据

        List<SqlObject> lstSql2 = new List<SqlObject>();
        /// <summary>
        /// Shared batch list that SetRptData clears and refills, so each build executes only the
        /// current statement.
        /// </summary>
        List<SqlObject> lstSql = new List<SqlObject>();
        StringBuilder tempSql = new StringBuilder();
        /// <summary>
        /// Shared text buffer used by both CreateDataTable and SetRptData; each clears it before
        /// appending, so leftover SQL is never carried over.
        /// </summary>
        StringBuilder sbSql = new StringBuilder();
        IDBService service = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();

        int flag = 0;

        /// <summary>
        /// 报表初始化
        /// </summary>
        public override void Initialize()
        {
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.ReportType = Kingdee.BOS.Core.Report.ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.SimpleAllCols = true;
            this.ReportProperty.IsGroupSummary = true;
            // The report name is loaded from the resource table by its key and tagged with the
            // current user's locale ID.
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("签单协议汇总报表", "016024000000531", Kingdee.BOS.Resource.SubSystemType.REPORT, new object[0]), base.Context.UserLocale.LCID);
             //设置精度字段
            SetDecimalControl();
            //创建临时表
            CreateDataTable();
            // The temporary table is created before base.Initialize and lives for the whole report
            // instance, until CloseReportInstance drops it.
            base.Initialize();
        }

         /// <summary>
        /// 构建报表数据
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(Kingdee.BOS.Core.Report.IRptParams filter, string tableName)
        {
            // tableName is the framework's result table; every row in it comes from the single
            // batch that SetRptData runs.
            SetRptData(tableName,filter);//插入初始数据到目标表
        }

        /// <summary>
        /// 关闭报表
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public override void CloseReportInstance()
        {
            // Dropping the temporary table before the base call releases the per-instance table
            // created in Initialize.
            DropTmpTbl(); //释放临时表
            base.CloseReportInstance();
        }

        /// <summary>
        /// 获取报表标题
        /// </summary>
        /// <returns></returns>
        public override Kingdee.BOS.Core.Report.ReportTitles GetReportTitles(Kingdee.BOS.Core.Report.IRptParams filter)
        {
            // The title is built entirely by the inherited BuildRptTitle from the same filter
            // parameters.
            return BuildRptTitle(filter);
        }

        /// <summary>
        /// 返回报表列定义
        /// </summary>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(Kingdee.BOS.Core.Report.IRptParams filter)
        {
            // Each header key must match a column name produced by the SELECT ... INTO in
            // GetRptDataSql; the ID, precision and FSUMSORT columns get no header here.
            ReportHeader header = new ReportHeader();
            //至少包括以下列
            header.AddChild("FAgreeOrgName", new LocaleValue(ResManager.LoadKDString("协议组织", "", SubSystemType.REPORT),base.Context.UserLocale.LCID));
            header.AddChild("FGuestNo", new LocaleValue(ResManager.LoadKDString("客户编码", "", SubSystemType.REPORT), base.Context.UserLocale.LCID));
            header.AddChild("FGuestName", new LocaleValue(ResManager.LoadKDString("客户名称", "", SubSystemType.REPORT), base.Context.UserLocale.LCID));
            header.AddChild("FGuestLevelNAME", new LocaleValue(ResManager.LoadKDString("客户级别", "", SubSystemType.REPORT), base.Context.UserLocale.LCID));
            header.AddChild("FGuestCardNo", new LocaleValue(ResManager.LoadKDString("会员卡号", "", SubSystemType.REPORT), base.Context.UserLocale.LCID));
            header.AddChild("FAgreeTypeName", new LocaleValue(ResManager.LoadKDString("协议类型", "", SubSystemType.REPORT), base.Context.UserLocale.LCID));
            header.AddChild("FAgreeName", new LocaleValue(ResManager.LoadKDString("协议名称", "", SubSystemType.REPORT), base.Context.UserLocale.LCID));
            header.AddChild("FCreditAmount", new LocaleValue(ResManager.LoadKDString("信用额度", "", SubSystemType.REPORT), base.Context.UserLocale.LCID));

            // Dates are declared as SQL datetime, and the remaining numeric columns as decimal,
            // matching the DECIMAL(23,10) columns of the temporary table.
            header.AddChild("FAgreeBeginDate", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("协议起始日期", "", Kingdee.BOS.Resource.SubSystemType.REPORT), base.Context.UserLocale.LCID), SqlStorageType.Sqldatetime, true);
            header.AddChild("FAgreeEndDate", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("协议结束日期", "", Kingdee.BOS.Resource.SubSystemType.REPORT), base.Context.UserLocale.LCID), SqlStorageType.Sqldatetime, true);
            // The bill count is a decimal column because the temporary table stores it as
            // DECIMAL(23,10).
            header.AddChild("FBillCount", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("账单数", "", Kingdee.BOS.Resource.SubSystemType.REPORT), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FAOnAccountAmt", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("挂账总额", "", Kingdee.BOS.Resource.SubSystemType.REPORT), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCReceivedAmt", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("回款总额", "", Kingdee.BOS.Resource.SubSystemType.REPORT), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCReceivableAmt", new LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("未回款总额", "", Kingdee.BOS.Resource.SubSystemType.REPORT), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return header;
        }

        /// <summary>
        /// 逻辑处理
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        void SetRptData(string tableName, Kingdee.BOS.Core.Report.IRptParams filter)
        {
            // Both shared buffers are cleared so that a repeated build, for example a refresh,
            // does not execute the previous statement again.
            lstSql.Clear();
            sbSql.Clear();
            sbSql.AppendLine(this.GetRptDataSql(tableName, filter));//拼输出的表
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            // The batch carries no parameters; every filter value has already been written into
            // the SQL text by GetWhere and getAdvancedWhere.
            DBUtils.ExecuteBatch(base.Context, lstSql);
        }

        /// <summary>
        /// 创建临时表
        /// </summary>
        protected void CreateDataTable()
        {
            IDBService s = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            // The generated name is stored in the inherited tmpRptTbl field, which GetRptDataSql
            // writes into and CloseReportInstance's cleanup relies on.
            tmpRptTbl = s.CreateTemporaryTableName(base.Context);
            sbSql.Clear();
            sbSql.AppendLine(string.Format("CREATE TABLE {0} ( ", tmpRptTbl));
            sbSql.AppendLine("     FAgreeOrgID  INT  NULL, ");
            sbSql.AppendLine("     FAgreeOrgName  NVARCHAR(100) NULL, ");
            sbSql.AppendLine("     FAgreeID  INT  NULL, ");
            sbSql.AppendLine("     FAgreeName NVARCHAR(100) NULL, ");
            sbSql.AppendLine("     FAgreeTypeID  NVARCHAR(36)  NULL, ");
            sbSql.AppendLine("     FAgreeTypeName  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FGuestID  INT  NULL, ");
            sbSql.AppendLine("     FGuestNo  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FGuestName  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FGuestLevelID  NVARCHAR(36)  NULL, ");
            sbSql.AppendLine("     FGuestLevelNAME  NVARCHAR(100)  NULL, ");
            sbSql.AppendLine("     FGuestCardID  INT  NULL, ");
            sbSql.AppendLine("     FGuestCardNo  NVARCHAR(100)  NULL, ");
            // Amount and count columns default to 0, so a row that supplies no value reads as zero
            // rather than NULL.
            sbSql.AppendLine("     FCreditAmount  DECIMAL(23,10) DEFAULT(0), ");
            sbSql.AppendLine("     FAgreeBeginDate  DATETIME, ");
            sbSql.AppendLine("     FAgreeEndDate  DATETIME, ");
            sbSql.AppendLine("     FBillCount  DECIMAL(23,10) DEFAULT(0), ");
            sbSql.AppendLine("     FAOnAccountAmt DECIMAL(23,10) DEFAULT(0), ");
            sbSql.AppendLine("     FCReceivedAmt DECIMAL(23,10) DEFAULT(0), ");// --回款总额
            sbSql.AppendLine("     FCReceivableAmt DECIMAL(23,10) DEFAULT(0), ");
            // Precision columns tell the grid how many decimals to show per row; GetRptDataSql
            // fills all three with 2.
            sbSql.AppendLine("     FPriceDecimal int  null default (0),--单价精度控制字段 ");
            sbSql.AppendLine("     FAmountDecimal int  null default (0),--金额精度控制字段 ");
            sbSql.AppendLine("     FQtyDecimal int  null default (0), --数量精度控制字段");
            sbSql.AppendLine("     FORDER  VARCHAR(10) not null default(''), --排序");
            // Sort-level code per row: 0 marks a detail row, 100 a subtotal and 101 a grand total;
            // this report only inserts 0.
            sbSql.AppendLine("     FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
            sbSql.AppendLine(" ) ");
            // RequiresNew runs the CREATE TABLE in its own transaction, apart from any ambient
            // one; Complete commits it, and without that call the scope would roll the table
            // creation back.
            using (KDTransactionScope transactionScope = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(base.Context, sbSql.ToString());
                transactionScope.Complete();
            }
        }

        /// <summary>
        /// 报表数据
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected string GetRptDataSql(string tableName, Kingdee.BOS.Core.Report.IRptParams filter)
        {

            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            StringBuilder sbRptDataSql = new StringBuilder();
            // Rows go first into the temporary table, not into tableName; the copy into tableName
            // follows later in the same batch.
            sbRptDataSql.AppendLine(string.Format(" INSERT INTO {0}", tmpRptTbl));
            sbRptDataSql.AppendLine(" (");
            sbRptDataSql.AppendLine("     FAgreeOrgID, ");
            sbRptDataSql.AppendLine("     FAgreeOrgName, ");
            sbRptDataSql.AppendLine("     FAgreeID, ");
            sbRptDataSql.AppendLine("     FAgreeName, ");
            sbRptDataSql.AppendLine("     FAgreeTypeID, ");
            sbRptDataSql.AppendLine("     FAgreeTypeName, ");
            sbRptDataSql.AppendLine("     FGuestID, ");
            sbRptDataSql.AppendLine("     FGuestNo, ");
            sbRptDataSql.AppendLine("     FGuestName, ");
            sbRptDataSql.AppendLine("     FGuestLevelID, ");
            sbRptDataSql.AppendLine("     FGuestLevelNAME, ");
            sbRptDataSql.AppendLine("     FGuestCardID, ");
            sbRptDataSql.AppendLine("     FGuestCardNo, ");
            sbRptDataSql.AppendLine("     FCreditAmount, ");
            sbRptDataSql.AppendLine("     FAgreeBeginDate, ");
            sbRptDataSql.AppendLine("     FAgreeEndDate, ");
            sbRptDataSql.AppendLine("     FBillCount, ");
            sbRptDataSql.AppendLine("     FAOnAccountAmt, ");
            sbRptDataSql.AppendLine("     FCReceivedAmt, ");
            sbRptDataSql.AppendLine("     FCReceivableAmt, ");
            sbRptDataSql.AppendLine("     FPriceDecimal,--单价精度控制字段 ");
            sbRptDataSql.AppendLine("     FAmountDecimal,--金额精度控制字段 ");
            sbRptDataSql.AppendLine("     FQtyDecimal, --数量精度控制字段");
            sbRptDataSql.AppendLine("     FORDER, --排序");
            sbRptDataSql.AppendLine("     FSUMSORT --0：明细行，100:小计 101：合计，");
            sbRptDataSql.AppendLine(" )");
            sbRptDataSql.AppendLine(" SELECT ");
            // The INSERT lists its target columns, so values are matched by position; the SELECT
            // order must follow the column list above.
            sbRptDataSql.AppendLine(" TCA.FUSEORGID AS FAgreeOrgID,");
            sbRptDataSql.AppendLine(" TORGL.FNAME AS FAgreeOrgName,                    --协议组织名称");
            sbRptDataSql.AppendLine(" TCA.FID AS FAgreeID,                         --协议ID ");
            sbRptDataSql.AppendLine(" TCAL.FNAME AS FAgreeName,                       --协议名称");
            sbRptDataSql.AppendLine(" TCA.FAGREETYPEID AS FAgreeTypeID,                     --协议类型ID");
            sbRptDataSql.AppendLine(" TBALA.FDATAVALUE AS FAgreeTypeName,                   --协议类型");
            sbRptDataSql.AppendLine(" TCA.FGuestID,                         --客户id");
            sbRptDataSql.AppendLine(" TCG.FNUMBER AS FGuestNo,                         --客户编码");
            sbRptDataSql.AppendLine(" TCGL.FNAME AS FGuestName,                       --客户名称 ");
            sbRptDataSql.AppendLine(" TCG.FLEVELID AS FGuestLevelID,                    --客户级别ID");
            sbRptDataSql.AppendLine(" TBALG.FDATAVALUE AS FGuestLevelNAME,                  --客户级别");
            sbRptDataSql.AppendLine(" TCA.FCARDID AS FGuestCardID,            --会员卡号");
            sbRptDataSql.AppendLine(" TCC.FNUMBER AS FGuestCardNo,                     --会员卡号");
            sbRptDataSql.AppendLine(" TCA.FCREDITAMOUNT AS FCreditAmount,                    --信用额度");
            sbRptDataSql.AppendLine(" TCA.FAGREEEFFECTIVEDATE AS FAgreeBeginDate,                  --协议起始日期");
            // Because the INSERT matches by position, this value lands in FAgreeEndDate whatever
            // alias it carries.
            sbRptDataSql.AppendLine(" TCA.FAGREEEXPIRYDATE AS FAgreeEndDateE,                   --协议结束日期");
            // The left join yields NULL for an agreement with no counted bills, and ISNULL turns
            // that into 0.
            sbRptDataSql.AppendLine(" ISNULL(TCB.FBillCount,0) AS FBillCount,                      --账单数");
            sbRptDataSql.AppendLine(" TCA.FAONACCOUNTAMT AS FAOnAccountAmt,                   --挂账总额");
            sbRptDataSql.AppendLine(" TCA.FCRECEIVEDAMT AS FCReceivedAmt,                    --回款总额");
            sbRptDataSql.AppendLine(" TCA.FCRECEIVABLEAMT AS FCReceivableAmt,                 --未回款总额");
            // All three precision values are fixed at 2 decimals for every row.
            sbRptDataSql.AppendLine(" 2 AS FPriceDecimal,--单价精度控制字段 ");
            sbRptDataSql.AppendLine(" 2 AS FAmountDecimal,--金额精度控制字段 ");
            sbRptDataSql.AppendLine(" 2 AS FQtyDecimal, --数量精度控制字段");
            sbRptDataSql.AppendLine(" 0 AS FORDER, --排序");
            // Every inserted row is a detail row; the totals come from the framework using
            // GetSummaryColumnInfo.
            sbRptDataSql.AppendLine(" 0 AS FSUMSORT --0：明细行，100:小计 101：合计，");
            sbRptDataSql.AppendLine(" FROM T_CRM_AGREEMANAGE TCA");
            // The locale ID is an integer written straight into the text, so each localized join
            // returns names in the user's language only.
            sbRptDataSql.AppendLine(" LEFT JOIN T_CRM_AGREEMANAGE_L TCAL ON TCA.FID = TCAL.FID AND TCAL.FLOCALEID = " + base.Context.UserLocale.LCID.ToString() + "");
            sbRptDataSql.AppendLine(@" --组织");
            sbRptDataSql.AppendLine(@" LEFT JOIN T_ORG_Organizations_L TORGL ON TCA.FUSEORGID = TORGL.FORGID AND TORGL.FLOCALEID = " + base.Context.UserLocale.LCID.ToString() + "");
            sbRptDataSql.AppendLine(@" --协议类型");
            sbRptDataSql.AppendLine(@" LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L TBALA ON TBALA.FENTRYID = TCA.FAGREETYPEID AND TBALA.FLOCALEID = " + base.Context.UserLocale.LCID.ToString() + "");
            sbRptDataSql.AppendLine(@" --客户(餐饮)");
            sbRptDataSql.AppendLine(@" LEFT JOIN T_CRM_GUEST TCG ON TCA.FGuestID = TCG.FID");
            sbRptDataSql.AppendLine(@" LEFT JOIN T_CRM_GUEST_L TCGL ON TCG.FID = TCGL.FID AND TCGL.FLOCALEID = " + base.Context.UserLocale.LCID.ToString() + "");
            sbRptDataSql.AppendLine(@" --客户级别");
            sbRptDataSql.AppendLine(@" LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L TBALG ON TBALG.FENTRYID = TCG.FLEVELID AND TBALG.FLOCALEID = " + base.Context.UserLocale.LCID.ToString() + "");
            sbRptDataSql.AppendLine(@" --会员卡");
            sbRptDataSql.AppendLine(@" LEFT JOIN T_CRM_GuestCard TCC ON TCA.FCARDID = TCC.FID");
            sbRptDataSql.AppendLine(@" --挂账账单数");
            // Only credit bills with FDOCUMENTSTATUS 'C' are counted, grouped per agreement so the
            // join adds at most one row per agreement; for example, 3 bills in status C and 1 in
            // another status give a count of 3.
            sbRptDataSql.AppendLine(@" LEFT JOIN (SELECT COUNT(1) AS FBillCount, FAGREEMENTID FROM T_CRM_CreditBill WHERE FDOCUMENTSTATUS = 'C' GROUP BY FAGREEMENTID) TCB ON TCA.FID = TCB.FAGREEMENTID");
            // The 1=1 lets both fragments start with AND; GetWhere always adds at least the
            // organization condition.
            sbRptDataSql.AppendLine(string.Format(" WHERE 1=1 {0} {1}", GetWhere(filter), getAdvancedWhere(filter)));

            // The user's sort string is used as written; when it is empty, rows are numbered by
            // organization ID.
            if (filter.FilterParameter.SortString.Length > 0)
            {
                this.sumOrderby = filter.FilterParameter.SortString;
            }
            else
            {

                this.sumOrderby = "FAgreeOrgID";

            }

            // KSQL_SEQ is an inherited field; the ROW_NUMBER expression numbers the rows 1, 2, 3 …
            // in sort order as FIDENTITYID.
            this.KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);
            sbRptDataSql.AppendLine(@" SELECT FAgreeOrgID, FAgreeOrgName, FAgreeID, FAgreeName, FAgreeTypeID, FAgreeTypeName, FGuestID, FGuestNo, ");
            sbRptDataSql.AppendLine(@" FGuestName, FGuestLevelID, FGuestLevelNAME, FGuestCardID, FGuestCardNo, FCreditAmount, FAgreeBeginDate, ");
            sbRptDataSql.AppendLine(@" FAgreeEndDate, FBillCount, FAOnAccountAmt, FCReceivedAmt, FCReceivableAmt, ");
            sbRptDataSql.AppendLine(@" FPriceDecimal, FAmountDecimal ,FQtyDecimal,FSUMSORT");
            // SELECT ... INTO creates tableName from the listed columns plus FIDENTITYID; FORDER
            // is not copied.
            sbRptDataSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", this.KSQL_SEQ, tableName, tmpRptTbl));
            sbRptDataSql.AppendLine(String.Format(" {0}", orderBy));
            // Truncating empties the temporary table at the end of the batch, so the next build
            // starts with no old rows; the table itself stays until it is dropped.
            sbRptDataSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));

            return sbRptDataSql.ToString();
        }


        /// <summary>
        /// 拼WHERE条件
        /// </summary>
        /// <param name="filter"></param>
        private string GetWhere(Kingdee.BOS.Core.Report.IRptParams filter)
        {
            StringBuilder mysql = new StringBuilder();
            DynamicObject objCustomFilter = filter.FilterParameter.CustomFilter;
            var parentFilter = filter.GetParentReportFilter();

            //协议组织
            if (GetDataByKey(objCustomFilter, "FOrgId").Length > 0)
            {
                // Only digits and commas of the selected organization list are kept, so "100001,
                // 100002" becomes "100001,100002" inside IN (...).
                mysql.AppendLine(@" AND TCA.FUSEORGID IN (" + KeepIdList(((objCustomFilter["FOrgId"]) as object).ToString()) + ")");
            }
            else
            {
                // With no organization chosen, the always-false condition makes the report return
                // no rows.
                mysql.AppendLine(@" AND 1<>1");
            }
            //开始日期 结束日期

            if (objCustomFilter["FBeginDate"] != null && objCustomFilter["FEndDate"] != null)
            {
                // An agreement is kept when its term overlaps the filter period: it started on or
                // before the filter end ({1}) and expires on or after the filter begin ({0}). For
                // example, an agreement running from day 5 to day 20 overlaps a filter from day 10
                // to day 30. The dates are written with the default DateTime text format.
                mysql.AppendLine(string.Format(@" AND (TCA.FAGREEEFFECTIVEDATE <= '{1}' AND TCA.FAGREEEXPIRYDATE >= '{0}' )",
                    (Convert.ToDateTime(GetDataByKey(objCustomFilter, "FBeginDate"))), (Convert.ToDateTime(GetDataByKey(objCustomFilter, "FEndDate")))));
            }
            else if (objCustomFilter["FBeginDate"] != null && objCustomFilter["FEndDate"] == null)
            {
                // With only a begin date, agreements that expire on or after it are kept.
                mysql.AppendLine(string.Format(@" AND TCA.FAGREEEXPIRYDATE >= '{0}'", (Convert.ToDateTime(GetDataByKey(objCustomFilter, "FBeginDate")))));
            }
            else if (objCustomFilter["FBeginDate"] == null && objCustomFilter["FEndDate"] != null)
            {
                // With only an end date, agreements that took effect on or before it are kept.
                mysql.AppendLine(string.Format(@" AND TCA.FAGREEEFFECTIVEDATE <= '{0}'", (Convert.ToDateTime(GetDataByKey(objCustomFilter, "FEndDate")))));
            }

            //开始客户编码 结束客户编码
            if (GetDataByKey(objCustomFilter, "FBeginGuestNo").Length > 0)
            {
                // The range bounds come from the GuestNo of the selected guests and are compared
                // as text, inclusive at both ends.
                mysql.AppendLine(@" AND TCG.FNUMBER >= '" + EscapeSqlText((((objCustomFilter["FBeginGuestNo"] as DynamicObject)["GuestNo"]) as object).ToString()) + "'");
            }

            if (GetDataByKey(objCustomFilter, "FEndGuestNo").Length > 0)
            {
                mysql.AppendLine(@" AND TCG.FNUMBER <= '" + EscapeSqlText((((objCustomFilter["FEndGuestNo"] as DynamicObject)["GuestNo"]) as object).ToString()) + "'");
            }

            //客户级别
            if (GetDataByKey(objCustomFilter, "FGuestLevel").Length > 0)
            {
                // The guest level and the agreement type (below) are matched by the Id of the
                // selected record.
                mysql.AppendLine(@" AND TCG.FLEVELID = '" + EscapeSqlText((((objCustomFilter["FGuestLevel"] as DynamicObject)["Id"]) as object).ToString()) + "'");
            }

            //协议类型
            if (GetDataByKey(objCustomFilter, "FAgreementType").Length > 0)
            {
                mysql.AppendLine(@" AND TCA.FAGREETYPEID = '" + EscapeSqlText((((objCustomFilter["FAgreementType"] as DynamicObject)["Id"]) as object).ToString()) + "'");
            }

            //回款状态
            if (GetDataByKey(objCustomFilter, "FReceivedStatus").Length > 0)
            {
                // Value A adds the condition FCLOSESTATUS = 'B' on the guest card, and value B
                // adds FCLOSESTATUS = 'A'; any other value adds no condition.
                switch ((((objCustomFilter["FReceivedStatus"]) as object).ToString()))
                {
                    case "A":
                        mysql.AppendLine(" AND TCC.FCLOSESTATUS = 'B' ");
                        break;
                    case "B":
                        mysql.AppendLine(" AND TCC.FCLOSESTATUS = 'A' ");
                        break;
                }
            }

            // As a side effect, the filter object passed in leaves this method with an empty quick
            // filter string.
            filter.FilterParameter.QuickFilterString = "";
            return mysql.ToString();

        }

        /// <summary>
        /// 文本值转义单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlText(string value)
        {
            // Doubling each single quote keeps the value inside its SQL string literal: a'b
            // becomes a''b, and null becomes an empty string.
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// 只保留ID列表中的数字和逗号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string KeepIdList(string value)
        {
            // Every character other than 0–9 and the comma is dropped, so "12, 34" becomes
            // "12,34"; null gives an empty string.
            StringBuilder ids = new StringBuilder();
            foreach (char c in value ?? string.Empty)
            {
                if ((c >= '0' && c <= '9') || c == ',')
                {
                    ids.Append(c);
                }
            }
            return ids.ToString();
        }


        /// <summary>
        /// 高级过滤栏处理
        /// </summary>
        /// <returns></returns>
        private string getAdvancedWhere(Kingdee.BOS.Core.Report.IRptParams filter)
        {
            string str = "";

            // The advanced filter text is written with report column names; each is replaced below
            // by the table-qualified column of the FROM clause in GetRptDataSql, so the text is
            // valid there.
            str = filter.FilterParameter.FilterString.Trim();

            // Replace swaps plain substrings; none of the keys in this list is part of another
            // key, so each replacement touches only its own name.
            str = str.Replace("FAgreeOrgName", "TORGL.FNAME");
            str = str.Replace("FGuestNo", "TCG.FNUMBER");
            str = str.Replace("FGuestName", "TCGL.FNAME");
            // A condition on FGuestLevelID is compared against the level's localized text in
            // TBALG.FDATAVALUE, not against the ID column.
            str = str.Replace("FGuestLevelID", "TBALG.FDATAVALUE");
            str = str.Replace("FGuestCardNo", "TCC.FNUMBER");
            str = str.Replace("FAgreeTypeID", "TCA.FAGREETYPEID");
            str = str.Replace("FAgreeName", "TCAL.FNAME");
            str = str.Replace("FCreditAmount", "TCA.FCREDITAMOUNT");
            str = str.Replace("FBillCount", "TCB.FBillCount");
            str = str.Replace("FAOnAccountAmt", "TCA.FAONACCOUNTAMT");
            str = str.Replace("FCReceivedAmt", "TCA.FCRECEIVEDAMT");
            str = str.Replace("FCReceivableAmt", "TCA.FCRECEIVABLEAMT");

            // An empty filter returns an empty string, so nothing is appended after the basic
            // conditions.
            if (str != "")
            {
                str = " AND " + str ;
            }

            return str;
        }


        /// <summary>
        /// 要合计的字段
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<Kingdee.BOS.Core.Report.SummaryField> GetSummaryColumnInfo(Kingdee.BOS.Core.Report.IRptParams filter)
        {
            // The framework totals these five columns by SUM; each key must match a column in the
            // result table and a key in GetReportHeaders.
            List<Kingdee.BOS.Core.Report.SummaryField> list = new List<Kingdee.BOS.Core.Report.SummaryField>();
            Kingdee.BOS.Core.Report.SummaryField field= new Kingdee.BOS.Core.Report.SummaryField("FCreditAmount", State.SUM);
            list.Add(field);
            field= new Kingdee.BOS.Core.Report.SummaryField("FBillCount", State.SUM);
            list.Add(field);
            field= new Kingdee.BOS.Core.Report.SummaryField("FAOnAccountAmt", State.SUM);
            list.Add(field);
            field= new Kingdee.BOS.Core.Report.SummaryField("FCReceivedAmt", State.SUM);
            list.Add(field);
            field= new Kingdee.BOS.Core.Report.SummaryField("FCReceivableAmt", State.SUM);
            list.Add(field);
            return list;
        }
    }
}
