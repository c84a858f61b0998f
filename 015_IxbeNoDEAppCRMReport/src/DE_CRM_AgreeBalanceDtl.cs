/*
 * Builds a drill-down report of signed-agreement arrears: each agreement gets one summary row,
 * followed by its charge bills and payment-note entries in the chosen date range, each with a
 * running balance. Initialize sets report properties and creates two work tables for this report
 * instance, and BuilderReportSqlAndTempTable stores the date range. Reading ViewTable then fills
 * the summary table from the base class's query and the detail table from the bill tables. It
 * computes running balances in memory and bulk-inserts the detail rows back into the summary
 * table, which the report reads. FixFilter narrows the rows to the parent report's selected row or
 * to the ranges on the filter form, and CloseReportInstance hands both work tables back.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Transactions;

namespace IxbeNo.DE.App.CRM.Report
{
    /// <summary>
    /// Report plugin whose displayed rows all come from the summary work table: FType 1 rows, one
    /// per agreement, and FType 2 detail rows beside them. The four private fields carry state from
    /// CreateDataTable and BuilderReportSqlAndTempTable into GetTmpDataSql.
    /// </summary>
    [Description("签单协议欠费余额明细报表")]
    public class DE_CRM_AgreeBalanceDtl : DE_CRM_AgreeBalanceComm
    {
        /// <summary>
        /// Report date range, DateTime.MinValue until BuilderReportSqlAndTempTable sets it. endDate
        /// is inclusive; the queries add one day to it to form an exclusive upper bound.
        /// </summary>
        private DateTime beginDate = new DateTime();
        private DateTime endDate = new DateTime();
        /// <summary>
        /// Work table names, empty until CreateDataTable assigns them. Both tables get the same
        /// columns, so rows read from the detail table can be bulk-inserted into the summary table.
        /// </summary>
        private string summaryTempTable = string.Empty;
        private string detailTempTable = string.Empty;

        public DE_CRM_AgreeBalanceDtl() {
            // Orders by organisation and agreement code first, so each agreement's rows stay
            // together, then by date and bill number, the same key used when running balances are
            // computed.
            DefaultOrder = "FOrgId,FAgreeID,FDate,FBillNo";
        }

        public override void Initialize()
        {
            base.ReportProperty.IsGroupSummary = true;
            base.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            base.ReportProperty.SimpleAllCols = true;
            base.ReportProperty.IsGroupSummary = true;
            base.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("签单协议欠费余额明细报表", "016024000000531", (SubSystemType)13, new object[0]), this.Context.UserLocale.LCID);
            // Decimal controls are registered before base.Initialize. CreateDataTable runs last
            // and assigns the table names that GetTmpDataSql and CloseReportInstance use.
            SetDecimalControl();
            base.Initialize();
            CreateDataTable();
        }

        protected override string Caption
        {
            get { return "签单协议欠费余额明细报表"; }
        }

        protected override string BillKeyFieldName
        {
            get { return "FAgreeID"; }
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // Header keys match the QryString column names. FOrgId, FAgreeTypeID and
            // FAmountDecimal are selected but get no header here, so they are not shown as
            // columns.
            ReportHeader header = new ReportHeader();
            header.AddChild("FAgreeOrgName", new LocaleValue(ResManager.LoadKDString("协议组织", "", (SubSystemType)11, new object[0]), this.Context.UserLocale.LCID));
            header.AddChild("FAgreeID", new LocaleValue(ResManager.LoadKDString("协议编码", "", (SubSystemType)11, new object[0]), this.Context.UserLocale.LCID));
            header.AddChild("FAgreeName", new LocaleValue(ResManager.LoadKDString("协议名称", "", (SubSystemType)11, new object[0]), this.Context.UserLocale.LCID));
            header.AddChild("FAgreeTypeName", new LocaleValue(ResManager.LoadKDString("协议类型", "", (SubSystemType)11, new object[0]), this.Context.UserLocale.LCID));
            header.AddChild("FGuestNo", new LocaleValue(ResManager.LoadKDString("客户编码", "", (SubSystemType)11, new object[0]), this.Context.UserLocale.LCID));
            header.AddChild("FGuestName", new LocaleValue(ResManager.LoadKDString("客户名称", "", (SubSystemType)11, new object[0]), this.Context.UserLocale.LCID));
            // FSTOREORGID holds an organisation name that only charge-bill rows fill. FSettleOrgId
            // likewise holds a name that only payment rows fill.
            header.AddChild("FSTOREORGID", new LocaleValue(ResManager.LoadKDString("挂账组织", "", (SubSystemType)11, new object[0]), this.Context.UserLocale.LCID));
            header.AddChild("FSettleOrgId", new LocaleValue(ResManager.LoadKDString("回款组织", "", (SubSystemType)11, new object[0]), this.Context.UserLocale.LCID));
            header.AddChild("FDate", new LocaleValue(ResManager.LoadKDString("业务日期", "", (SubSystemType)11, new object[0]), this.Context.UserLocale.LCID),SqlStorageType.SqlDatetime,true);
            header.AddChild("FBillTypeName", new LocaleValue(ResManager.LoadKDString("单据类型", "", (SubSystemType)11, new object[0]), this.Context.UserLocale.LCID));
            header.AddChild("FPOSBILLNO", new LocaleValue(ResManager.LoadKDString("账单编号", "", (SubSystemType)11, new object[0]), this.Context.UserLocale.LCID),SqlStorageType.SqlVarchar,true);
            header.AddChild("FBillNo", new LocaleValue(ResManager.LoadKDString("单据编码", "", (SubSystemType)11, new object[0]), this.Context.UserLocale.LCID));
            header.AddChild("FBeginBalanceAmt", new LocaleValue(ResManager.LoadKDString("期初欠费余额", "", (SubSystemType)11, new object[0]), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FAOnAccountAmt", new LocaleValue(ResManager.LoadKDString("本期挂账总额", "", (SubSystemType)11, new object[0]), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCReceivedAmt", new LocaleValue(ResManager.LoadKDString("本期回款总额", "", (SubSystemType)11, new object[0]), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FEndBalanceAmt", new LocaleValue(ResManager.LoadKDString("本期欠费余额", "", (SubSystemType)11, new object[0]), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return header;
        }

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject filterParameter = filter.FilterParameter.CustomFilter;
            ReportTitles titles = new ReportTitles();
            // A date title is added only when the filter holds a non-blank value, while both range
            // titles are always added.
            if (!string.IsNullOrWhiteSpace(GetDataByKey(filterParameter, "FBeginDate")))
            {
                titles.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(filterParameter, "FBeginDate")).ToShortDateString());
            }
            if (!string.IsNullOrWhiteSpace(GetDataByKey(filterParameter, "FEndDate")))
            {
                titles.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(filterParameter, "FEndDate")).ToShortDateString());
            }
            titles.AddTitle("FGuestRange", this.GetObjRange(filterParameter, "FBeginGuestNo", "FEndGuestNo", "Number", "Name"));
            titles.AddTitle("FAgreeRange", this.GetObjRange(filterParameter, "FBeginAgreeId", "FEndAgreeId", "Number", "Name"));
            return titles;
        }

        protected override string ViewTable
        {
            // Every read of this property runs GetTmpDataSql, which truncates and rebuilds both
            // work tables. The select it returns is wrapped here as a derived table named tmp.
            get { return string.Format("({0}) tmp ", GetTmpDataSql()); }
        }

        private string GetTmpDataSql()
        {
            StringBuilder sb = new StringBuilder();
            // RequiresNew runs the truncates and fills in their own transaction, so the tables are
            // complete before the outer query selects from them. Both tables are this report
            // instance's own, named in CreateDataTable.
            using (var tx = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                // Truncating first keeps rows from an earlier run of the same instance out of the
                // new result.
                DBUtils.Execute(this.Context, string.Format("TRUNCATE TABLE {0}", summaryTempTable));
                DBUtils.Execute(this.Context, string.Format("TRUNCATE TABLE {0}", detailTempTable));
                //期初余额插入按协议维度的临时表
                sb.Remove(0, sb.Length);
                sb.AppendFormat(" INSERT INTO {0} (", summaryTempTable);
                sb.AppendLine(" FType");
                sb.AppendLine(" ,FOrgId");
                sb.AppendLine(" ,FAgreeOrgName");
                sb.AppendLine(" ,FAgree");
                sb.AppendLine(" ,FAgreeID");
                sb.AppendLine(" ,FAgreeName");
                sb.AppendLine(" ,FAgreeTypeID");
                sb.AppendLine(" ,FAgreeTypeName");
                sb.AppendLine(" ,FGuestNo");
                sb.AppendLine(" ,FGuestName");
                sb.AppendLine(" ,FSTOREORGID");
                sb.AppendLine(" ,FSettleOrgId");
                sb.AppendLine(" ,FDate");
                sb.AppendLine(" ,FBillTypeName");
                sb.AppendLine(" ,FPOSBILLNO");
                sb.AppendLine(" ,FBillNo");
                sb.AppendLine(" ,FBeginBalanceAmt");
                sb.AppendLine(" ,FAOnAccountAmt");
                sb.AppendLine(" ,FCReceivedAmt");
                sb.AppendLine(" ,FEndBalanceAmt");
                sb.AppendLine(" ,FAmountDecimal");
                sb.AppendLine(" )");
                // FType 1 marks the per-agreement summary row. Its bill-level columns are blank
                // and FDate is NULL because the row stands for the agreement as a whole.
                sb.AppendLine(" SELECT 1 FType");
                sb.AppendLine(" ,FOrgId");
                sb.AppendLine(" ,FAgreeOrgName");
                sb.AppendLine(" ,FAgree");
                sb.AppendLine(" ,FAgreeID");
                sb.AppendLine(" ,FAgreeName");
                sb.AppendLine(" ,FAgreeTypeID");
                sb.AppendLine(" ,FAgreeTypeName");
                sb.AppendLine(" ,FGuestNo");
                sb.AppendLine(" ,FGuestName");
                sb.AppendLine(" ,'' FSTOREORGID");
                sb.AppendLine(" ,'' FSettleOrgId");
                sb.AppendLine(" ,NULL FDate");
                sb.AppendLine(" ,'' FBillTypeName");
                sb.AppendLine(" ,'' FPOSBILLNO");
                sb.AppendLine(" ,'' FBillNo");
                sb.AppendLine(" ,FBeginBalanceAmt");
                sb.AppendLine(" ,FAOnAccountAmt");
                sb.AppendLine(" ,FCReceivedAmt");
                sb.AppendLine(" ,FEndBalanceAmt");
                // 2 is the precision that SetDecimalControl applies to every amount column through
                // FAmountDecimal.
                sb.AppendLine(" ,2 FAmountDecimal");
                // The base query receives the day after endDate, the same bound the detail queries
                // below use with a strict '<'.
                sb.AppendFormat(" FROM ({0}) T", GetRptDataSQL(beginDate,endDate.AddDays(1), this.Context.UserLocale.LCID));
                DBUtils.Execute(this.Context, sb.ToString());
               
                //挂账单插入明细临时表
                sb.Remove(0, sb.Length);
                sb.AppendFormat(" INSERT INTO {0} (", detailTempTable);
                sb.AppendLine(" FType");
                sb.AppendLine(" ,FOrgId");
                sb.AppendLine(" ,FAgreeOrgName");
                sb.AppendLine(" ,FAgree");
                sb.AppendLine(" ,FAgreeID");
                sb.AppendLine(" ,FAgreeName");
                sb.AppendLine(" ,FAgreeTypeID");
                sb.AppendLine(" ,FAgreeTypeName");
                sb.AppendLine(" ,FGuestNo");
                sb.AppendLine(" ,FGuestName");
                sb.AppendLine(" ,FSTOREORGID");
                sb.AppendLine(" ,FSettleOrgId");
                sb.AppendLine(" ,FDate");
                sb.AppendLine(" ,FBillTypeName");
                sb.AppendLine(" ,FPOSBILLNO");
                sb.AppendLine(" ,FBillNo");
                sb.AppendLine(" ,FBeginBalanceAmt");
                sb.AppendLine(" ,FAOnAccountAmt");
                sb.AppendLine(" ,FCReceivedAmt");
                sb.AppendLine(" ,FEndBalanceAmt");
                sb.AppendLine(" ,FAmountDecimal");
                sb.AppendLine(" )");
                // FType 2 marks detail rows. A charge-bill row carries the bill's credit amount as
                // the charged amount and zero received. Its opening and closing balances start at
                // zero and are filled in by the loop further down.
                sb.AppendLine(" SELECT 2 FType");
                sb.AppendLine(" ,TMP.FOrgId");
                sb.AppendLine(" ,TMP.FAgreeOrgName");
                sb.AppendLine(" ,TMP.FAgree");
                sb.AppendLine(" ,TMP.FAgreeID");
                sb.AppendLine(" ,TMP.FAgreeName");
                sb.AppendLine(" ,TMP.FAgreeTypeID");
                sb.AppendLine(" ,TMP.FAgreeTypeName");
                sb.AppendLine(" ,TMP.FGuestNo");
                sb.AppendLine(" ,TMP.FGuestName");
                sb.AppendLine(" ,TCORGL.FNAME FSTOREORGID");
                sb.AppendLine(" ,'' FSettleOrgId");
                sb.AppendLine(" ,TCC.FDATE FDate");
                sb.AppendLine(" ,'挂账单' FBillTypeName");
                sb.AppendLine(" ,TCC.FPOSBILLNO FPOSBILLNO");
                sb.AppendLine(" ,TCC.FBILLNO FBillNo");
                sb.AppendLine(" ,0 FBeginBalanceAmt");
                sb.AppendLine(" ,TCC.FCREDITAMOUNT FAOnAccountAmt");
                sb.AppendLine(" ,0 FCReceivedAmt");
                sb.AppendLine(" ,0 FEndBalanceAmt");
                sb.AppendLine(" ,2 FAmountDecimal");
                sb.AppendLine(" FROM T_CRM_CREDITBILL TCC");
                // Joining the summary table limits detail rows to agreements the base query
                // returned. The placeholders {0} to {3} are filled by the string.Format call that
                // executes this whole batch.
                sb.AppendLine(" INNER JOIN {3} TMP ON TCC.FAGREEMENTID=TMP.FAgree");
                // This join only requires a matching agreement record; none of its columns are
                // selected.
                sb.AppendLine(" INNER JOIN T_CRM_AGREEMANAGE TCA ON TCC.FAGREEMENTID=TCA.FID");
                // Because this is an inner join, a charge bill whose storing organisation has no
                // name row in the user's locale yields no detail row.
                sb.AppendLine(" INNER JOIN T_ORG_Organizations_L TCORGL ON TCC.FSTOREORGID = TCORGL.FORGID AND TCORGL.FLOCALEID = {2}");
                // The bounds are half-open. With an end date of the 31st, '{1}' is midnight on the
                // 1st of the next month, so bills from any time on the 31st are included.
                sb.AppendLine(" WHERE TCC.FDOCUMENTSTATUS = 'C' AND TCC.FDATE >= '{0}' AND TCC.FDATE < '{1}'");
                // A charge bill is left out when its number appears as the source bill number of
                // any change bill with document status 'C'.
                sb.AppendLine(" AND TCC.FBILLNO NOT IN (SELECT DISTINCT FSOURCEBILLNO FROM T_CRM_CreditBillChangeBill WHERE FDOCUMENTSTATUS='C')");
                // UNION ALL keeps two detail rows with identical values in every column, such as
                // one payment note settling two equal charge bills of the same POS bill.
                sb.AppendLine(" UNION ALL");
                //回款单插入明细临时表
                sb.AppendLine(" SELECT 2 FType");
                // Payment rows repeat the agreement columns from the summary table, so they group
                // under the same agreement as the charge rows.
                sb.AppendLine(" ,TMP.FOrgId");
                sb.AppendLine(" ,TMP.FAgreeOrgName");
                sb.AppendLine(" ,TMP.FAgree");
                sb.AppendLine(" ,TMP.FAgreeID");
                sb.AppendLine(" ,TMP.FAgreeName");
                sb.AppendLine(" ,TMP.FAgreeTypeID");
                sb.AppendLine(" ,TMP.FAgreeTypeName");
                sb.AppendLine(" ,TMP.FGuestNo");
                sb.AppendLine(" ,TMP.FGuestName");
                sb.AppendLine(" ,'' FSTOREORGID");
                sb.AppendLine(" ,TCORGL.FNAME FSettleOrgId");
                // A payment row's date comes from the note entry, not from the note header, and it
                // is also the date the range filter tests.
                sb.AppendLine(" ,TCRE.FRECEIVABLEDATE FDate");
                sb.AppendLine(" ,'回款单' FBillTypeName");
                // The POS bill number comes from the charge bill that the entry points to through
                // FSOURCEBILLID.
                sb.AppendLine(" ,TCC.FPOSBILLNO FPOSBILLNO");
                sb.AppendLine(" ,TCR.FBILLNO FBillNo");
                sb.AppendLine(" ,0 FBeginBalanceAmt");
                sb.AppendLine(" ,0 FAOnAccountAmt");
                // The entry's received amount goes into FCReceivedAmt, which the loop subtracts
                // from the running balance.
                sb.AppendLine(" ,TCRE.FRECEIVEDAMOUNT FCReceivedAmt");
                sb.AppendLine(" ,0 FEndBalanceAmt");
                sb.AppendLine(" ,2 FAmountDecimal");
                sb.AppendLine(" FROM T_CRM_RECEIVABLENOTEENTRY TCRE");
                sb.AppendLine(" INNER JOIN T_CRM_RECEIVABLENOTE TCR ON TCRE.FID=TCR.FID");
                sb.AppendLine(" INNER JOIN {3} TMP ON TCR.FAGREEID=TMP.FAgree");
                // An entry whose source charge bill is not found drops out. The charge bill's own
                // status and date are not checked in this branch.
                sb.AppendLine(" INNER JOIN T_CRM_CREDITBILL TCC ON TCC.FID=TCRE.FSOURCEBILLID");
                // The settlement organisation's name is taken in the user's locale, and this inner
                // join drops rows the same way as the storing organisation join above.
                sb.AppendLine(" INNER JOIN T_ORG_Organizations_L TCORGL ON TCR.FSETTLEORGID = TCORGL.FORGID AND TCORGL.FLOCALEID = {2}");
                sb.AppendLine(" WHERE TCR.FDOCUMENTSTATUS='C' AND TCRE.FRECEIVABLEDATE >= '{0}' AND TCRE.FRECEIVABLEDATE < '{1}'");
                // Arguments follow the placeholders: {0} is the begin date, {1} the day after the
                // end date, {2} the locale id and {3} the summary table name. string.Format turns
                // the dates into text, since this batch takes no parameters.
                DBUtils.Execute(this.Context, string.Format(sb.ToString(),beginDate, endDate.AddDays(1), this.Context.UserLocale.LCID,summaryTempTable));
                //插入挂账，回款明细临时表完毕

                DataTable dtTemp = DBUtils.ExecuteDataSet(this.Context, string.Format("SELECT * FROM {0} ORDER BY FOrgId,FAgreeID", summaryTempTable)).Tables[0];
                // When the summary table is empty, the report has no rows, because detail rows
                // only exist for agreements that were summarised.
                if (dtTemp.Rows.Count > 0)
                {
                    DataTable dtDetail = new DataTable();
                    foreach (DataRow row in dtTemp.Rows)
                    {
                        // The summary row's internal agreement id drives the detail lookup, and it
                        // is passed as an Int32 parameter.
                        List<SqlParam> agreeParams = new List<SqlParam> { new SqlParam("@FAgree", KDDbType.Int32, Convert.ToInt32(row["FAgree"])) };
                        // The detail rows are matched by the agreement's id, so another
                        // organisation's agreement with the same code keeps its own running
                        // balance.
                        dtDetail = DBUtils.ExecuteDataSet(this.Context, string.Format("SELECT * FROM {0} WHERE FAgree=@FAgree ORDER BY FDate,FBillNo", detailTempTable), agreeParams).Tables[0];
                        // An agreement with no bills in the range keeps only its summary row.
                        if (dtDetail.Rows.Count > 0)
                        {
                            // Rows arrive ordered by FDate, so each row's opening balance is the
                            // previous row's closing balance. Example: opening 100, a charge of
                            // 50, then a payment of 30 gives closing balances of 150 and then 120.
                            // Rows that share a date are ordered by bill number, the same order in
                            // which the report displays them.
                            for (int i = 0; i < dtDetail.Rows.Count; i++)
                            {
                                //第一行
                                if (i == 0)
                                {
                                    // The first detail row opens at the summary row's opening
                                    // balance, which came from the base query.
                                    dtDetail.Rows[i]["FBeginBalanceAmt"] = Convert.ToDecimal(row["FBeginBalanceAmt"]);
                                    dtDetail.Rows[i]["FEndBalanceAmt"] = Convert.ToDecimal(dtDetail.Rows[i]["FBeginBalanceAmt"]) + Convert.ToDecimal(dtDetail.Rows[i]["FAOnAccountAmt"]) - Convert.ToDecimal(dtDetail.Rows[i]["FCReceivedAmt"]);
                                }
                                else
                                {
                                    // Every later row opens at the previous row's closing balance.
                                    // Each row then closes at its opening plus the charged amount
                                    // minus the received amount.
                                    dtDetail.Rows[i]["FBeginBalanceAmt"] = Convert.ToDecimal(dtDetail.Rows[i - 1]["FEndBalanceAmt"]);
                                    dtDetail.Rows[i]["FEndBalanceAmt"] = Convert.ToDecimal(dtDetail.Rows[i]["FBeginBalanceAmt"]) + Convert.ToDecimal(dtDetail.Rows[i]["FAOnAccountAmt"]) - Convert.ToDecimal(dtDetail.Rows[i]["FCReceivedAmt"]);
                                }
                            }
                            // BulkInserts writes to the table named by TableName, so the detail
                            // rows, still FType 2, land in the summary table beside their FType 1
                            // row. dtTemp was loaded into memory beforehand, so these inserts do
                            // not add iterations to the outer loop.
                            dtDetail.TableName = summaryTempTable;
                            DBUtils.BulkInserts(this.Context, dtDetail);
                        }
                    }
                }
                //循环计算插入报表

                tx.Complete();
            }
            // Summary and detail rows are returned together, and the report's order key places
            // each agreement's rows side by side.
            return string.Format("SELECT * FROM {0}", summaryTempTable);
        }

        /// <summary>
        /// Takes platform temp-table names for both work tables every time the report initializes,
        /// so each report instance works in its own tables, then creates them. CloseReportInstance
        /// releases them.
        /// </summary>
        protected void CreateDataTable()
        {
            // Both names come from the platform's temporary-table service, and CloseReportInstance
            // returns them to it.
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            summaryTempTable = dbService.CreateTemporaryTableName(this.Context);
            detailTempTable = dbService.CreateTemporaryTableName(this.Context);
            StringBuilder sb = new StringBuilder();
            using (var tx = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                sb.Remove(0, sb.Length);
                // An existing table with the same name is dropped first, so the CREATE TABLE below
                // does not fail on a name already in use.
                sb.AppendFormat(" IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '{0}') ", summaryTempTable);
                sb.AppendFormat(" DROP TABLE {0}", summaryTempTable);
                DBUtils.Execute(this.Context, sb.ToString());

                sb.Remove(0, sb.Length);
                sb.AppendFormat(" IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '{0}') ", detailTempTable);
                sb.AppendFormat(" DROP TABLE {0}", detailTempTable);
                DBUtils.Execute(this.Context, sb.ToString());

                sb.Remove(0, sb.Length);
                // Amounts are DECIMAL(23,10) and default to 0. FDate is nullable because summary
                // rows store NULL there.
                sb.AppendFormat(" CREATE TABLE {0} ( ", summaryTempTable);
                sb.AppendLine("     FType INT NULL ");
                sb.AppendLine("     ,FOrgId INT NULL");
                sb.AppendLine("     ,FAgreeOrgName NVARCHAR(100) NULL");
                sb.AppendLine("     ,FAgree INT NULL");
                sb.AppendLine("     ,FAgreeID NVARCHAR(40) NULL");
                sb.AppendLine("     ,FAgreeName NVARCHAR(100) NULL");
                sb.AppendLine("     ,FAgreeTypeID NVARCHAR(40) NULL");
                sb.AppendLine("     ,FAgreeTypeName NVARCHAR(100) NULL");
                sb.AppendLine("     ,FGuestNo NVARCHAR(40) NULL");
                sb.AppendLine("     ,FGuestName NVARCHAR(100) NULL");
                sb.AppendLine("     ,FSTOREORGID NVARCHAR(40) NULL");
                sb.AppendLine("     ,FSettleOrgId NVARCHAR(40) NULL");
                sb.AppendLine("     ,FDate DATETIME NULL");
                sb.AppendLine("     ,FBillTypeName NVARCHAR(100) NULL");
                sb.AppendLine("     ,FPOSBILLNO NVARCHAR(40) NULL");
                sb.AppendLine("     ,FBillNo NVARCHAR(40) NULL");
                sb.AppendLine("     ,FBeginBalanceAmt DECIMAL(23,10) DEFAULT(0)");
                sb.AppendLine("     ,FAOnAccountAmt DECIMAL(23,10) DEFAULT(0)");
                sb.AppendLine("     ,FCReceivedAmt DECIMAL(23,10) DEFAULT(0)");
                sb.AppendLine("     ,FEndBalanceAmt DECIMAL(23,10) DEFAULT(0)");
                sb.AppendLine("     ,FAmountDecimal INT DEFAULT(0)");
                sb.AppendLine(" ) ");
                DBUtils.Execute(this.Context, sb.ToString());

                sb.Remove(0, sb.Length);
                // Same columns as the summary table, because rows read from this table are
                // bulk-inserted into that one.
                sb.AppendFormat(" CREATE TABLE {0} ( ", detailTempTable);
                sb.AppendLine("     FType INT NULL ");
                sb.AppendLine("     ,FOrgId INT NULL");
                sb.AppendLine("     ,FAgreeOrgName NVARCHAR(100) NULL");
                sb.AppendLine("     ,FAgree INT NULL");
                sb.AppendLine("     ,FAgreeID NVARCHAR(40) NULL");
                sb.AppendLine("     ,FAgreeName NVARCHAR(100) NULL");
                sb.AppendLine("     ,FAgreeTypeID NVARCHAR(40) NULL");
                sb.AppendLine("     ,FAgreeTypeName NVARCHAR(100) NULL");
                sb.AppendLine("     ,FGuestNo NVARCHAR(40) NULL");
                sb.AppendLine("     ,FGuestName NVARCHAR(100) NULL");
                sb.AppendLine("     ,FSTOREORGID NVARCHAR(40) NULL");
                sb.AppendLine("     ,FSettleOrgId NVARCHAR(40) NULL");
                sb.AppendLine("     ,FDate DATETIME NULL");
                sb.AppendLine("     ,FBillTypeName NVARCHAR(100) NULL");
                sb.AppendLine("     ,FPOSBILLNO NVARCHAR(40) NULL");
                sb.AppendLine("     ,FBillNo NVARCHAR(40) NULL");
                sb.AppendLine("     ,FBeginBalanceAmt DECIMAL(23,10) DEFAULT(0)");
                sb.AppendLine("     ,FAOnAccountAmt DECIMAL(23,10) DEFAULT(0)");
                sb.AppendLine("     ,FCReceivedAmt DECIMAL(23,10) DEFAULT(0)");
                sb.AppendLine("     ,FEndBalanceAmt DECIMAL(23,10) DEFAULT(0)");
                sb.AppendLine("     ,FAmountDecimal INT DEFAULT(0)");
                sb.AppendLine(" ) ");
                DBUtils.Execute(this.Context, sb.ToString());

                // Completing the scope commits the drops and creates in their own transaction,
                // apart from any outer one.
                tx.Complete();
            }
        }

        public override void CloseReportInstance()
        {
            // Both work table names are handed back to the platform service before the base
            // cleanup runs.
            Kingdee.BOS.App.ServiceHelper.GetService<IDBService>().DeleteTemporaryTableName(this.Context, new string[] { summaryTempTable, detailTempTable });
            base.CloseReportInstance();
        }

        protected override string QryString
        {
            // Columns selected from the view. FType is not among them, so it never reaches the
            // grid.
            get {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" FOrgId");
                sb.AppendLine(" ,FAgreeOrgName");
                sb.AppendLine(" ,FAgreeID");
                sb.AppendLine(" ,FAgreeName");
                sb.AppendLine(" ,FAgreeTypeID");
                sb.AppendLine(" ,FAgreeTypeName");
                sb.AppendLine(" ,FGuestNo");
                sb.AppendLine(" ,FGuestName");
                sb.AppendLine(" ,FSTOREORGID");
                sb.AppendLine(" ,FSettleOrgId");
                sb.AppendLine(" ,FDate");
                sb.AppendLine(" ,FBillTypeName");
                sb.AppendLine(" ,FPOSBILLNO");
                sb.AppendLine(" ,FBillNo");
                sb.AppendLine(" ,FBeginBalanceAmt");
                sb.AppendLine(" ,FAOnAccountAmt");
                sb.AppendLine(" ,FCReceivedAmt");
                sb.AppendLine(" ,FEndBalanceAmt");
                sb.AppendLine(" ,FAmountDecimal");
                return sb.ToString();
            }
        }

       

        protected override string GetFilterString(IRptParams filter)
        {
            // Delegates to FixFilter, which picks between the drill-down filter and the
            // filter-form ranges.
            return FixFilter(filter);
        }

        private string FixFilter(IRptParams filter)
        {
            // When the report is opened from a parent report that has a quick filter, the parent's
            // filter and its selected row decide which rows are shown.
            var currentFilterParameter = filter.GetParentReportFilter();
            //报表列表上定义的过滤及排序条件.
            if (currentFilterParameter != null && !string.IsNullOrWhiteSpace(currentFilterParameter.QuickFilterString))
            {
                Dictionary<string, object> parentRow = filter.GetParentReportCurrentRow();
                // Joins the parent's quick filter with the conditions GetSingleByKey builds from
                // the parent row's ForgID and FAgreeID values.
                string fastFilter = string.Format("{0} And {1} and {2}",
                    currentFilterParameter.QuickFilterString,
                    this.GetSingleByKey(parentRow, "ForgID"),
                    this.GetSingleByKey(parentRow, "FAgreeID"));
                // Custom parameters are cleared in this branch before the combined string is
                // returned.
                filter.CustomParams.Clear();
                return fastFilter;
            }
            // The three lists are matched by position. For example, entry two pairs filter key
            // FBeginAgreeId with column FAgreeID as the start of a text range, and entry three
            // pairs FEndAgreeId with the same column as its end. A new condition needs an entry at
            // the same index in all three lists.
            var x = new List<string> { "FOrgId", "FBeginAgreeId,Number", "FEndAgreeId,Number", "FBeginGuestNo,GuestNo", "FEndGuestNo,GuestNo", "FAgreeTypeID,FNumber" };
            var y = new List<string> { "FOrgId", "FAgreeID", "FAgreeID", "FGuestNo", "FGuestNo", "FAgreeTypeID" };
            var type = new List<FieldType> { FieldType.BaseDataRef, FieldType.TextRangeBegin, FieldType.TextRangeEnd, FieldType.TextRangeBegin, FieldType.TextRangeEnd, FieldType.BaseDataRef };
            return this.GetFilterString(filter, x, y, type, true);
        }

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            var currentFilterParameter = filter.GetParentReportFilter();
            //报表列表上定义的过滤及排序条件.
            if (currentFilterParameter != null && !string.IsNullOrWhiteSpace(currentFilterParameter.QuickFilterString))
            {
                // On the drill-down path the date range is read from the parent report's custom
                // filter, using the same parent test as FixFilter.
                beginDate = Convert.ToDateTime(currentFilterParameter.CustomFilter["FBeginDate"]);
                endDate = Convert.ToDateTime(currentFilterParameter.CustomFilter["FEndDate"]);
            }
            else
            {
                DynamicObject filterParameter = filter.FilterParameter.CustomFilter;
                // Otherwise the range comes from this report's own filter form.
                beginDate = Convert.ToDateTime(GetDataByKey(filterParameter, "FBeginDate"));
                endDate = Convert.ToDateTime(GetDataByKey(filterParameter, "FEndDate"));
            }
            // The dates are stored before the base build runs, because GetTmpDataSql reads them
            // when ViewTable is evaluated.
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }

        protected void SetDecimalControl()
        {
            // Each entry makes one amount column display with the precision held in the same row's
            // FAmountDecimal column, which every inserted row sets to 2.
            List<DecimalControlField> list = new List<DecimalControlField>();
            var df = new DecimalControlField();
            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FBeginBalanceAmt";
            df.DecimalControlFieldName = "FAmountDecimal";
            list.Add(df);
            list.Add(df);

            // The charged amount column uses the same precision column as the other amounts.
            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FAOnAccountAmt";
            df.DecimalControlFieldName = "FAmountDecimal";
            list.Add(df);

            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FCReceivedAmt";
            df.DecimalControlFieldName = "FAmountDecimal";
            list.Add(df);

            // The closing balance, which the loop in GetTmpDataSql computes, is formatted the same
            // way.
            df = new DecimalControlField();
            df.ByDecimalControlFieldName = "FEndBalanceAmt";
            df.DecimalControlFieldName = "FAmountDecimal";
            list.Add(df);
            base.ReportProperty.DecimalControlFieldList = list;
        }
    }
}
