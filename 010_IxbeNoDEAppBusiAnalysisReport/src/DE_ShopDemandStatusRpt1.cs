/*
 * Builds a report that follows approved store demand application lines through their linked
 * downstream documents and reports demanded, approved, received, remaining, exception and returned
 * quantities and amounts. Initialize creates two temporary tables, a detail table and an aggregate
 * table, and their names must exist before the platform calls BuilderReportSqlAndTempTable. That
 * call runs one SQL batch from GetRptDataSql: it fills the detail table from the joins, groups it
 * into the aggregate table, copies the result with a row number into the platform's target table,
 * and then empties both temporary tables. Column keys in the SQL, in BuildRptHeader and in
 * GetSummaryColumnInfo must match. CloseReportInstance drops the temporary tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Util;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.App;
using Kingdee.BOS.Core.Enums;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    [System.ComponentModel.Description("门店要货执行情况表服务器端插件")]
    public class DE_ShopDemandStatusRpt1 : DE_ShopDemandStatusRptCommon
    {
        /// <summary>
        /// Holds the ORDER BY list used for the row number column. GetRptDataSql resets it to
        /// FSUMSORT on every run, so a user sort string is appended only once.
        /// </summary>
        private string sumOrderby = string.Empty;

        private string orderBy = string.Empty;

        /// <summary>
        /// The order matters here. Decimal control is set first, then both temporary tables are
        /// created and their names stored, and only then does base initialization run.
        /// GetRptDataSql and DropTmpTbl both depend on the table names assigned here.
        /// </summary>
        public override void Initialize()
        {
            // Works together with GetSummaryColumnInfo, which names the columns the platform
            // totals.
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;//  初始化报表类型(普通报表(不能分组和返回汇总行))
            // The caption comes from a resource key and is tagged with the current user's locale
            // LCID.
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("门店要货执行情况表", "016003000000139", SubSystemType.SCM, "门店要货执行情况表"), base.Context.UserLocale.LCID);
            //设置小数位数
            this.SetDecimalControl();
            // 创建数据表
            this.CreateDataTable();
            //创建要货用到的表
            this.CreateFullDataTable();
            // Runs after the temporary tables exist, so any base logic that needs them can see
            // them.
            base.Initialize();

        }

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Delegates to BuildRptTitle with the same filter.
            return this.BuildRptTitle(filter);
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // Delegates to BuildRptHeader, which defines the visible columns and their grouping.
            return this.BuildRptHeader(filter);
        }

        /// <summary>
        /// tableName is the table the platform reads the report rows from. It is created by the
        /// SELECT ... INTO at the end of the generated batch, so it must not already exist when
        /// this runs.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            this.SetRptData(tableName, filter);
        }

        /// <summary>
        /// Lists thirteen quantity and amount columns for SUM totals. The three unit price columns
        /// and the approved quantity FYHPZQTY are left out. Each key must match a column produced
        /// by GetRptDataSql.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // The list is rebuilt on every call, so repeated calls never add the same field twice.
            List<SummaryField> summaryFieldList = new List<SummaryField>();
            SummaryField item = new SummaryField("FYHQTY", BOSEnums.Enu_SummaryType.SUM);
            summaryFieldList.Add(item);
            item = new SummaryField("FYHAUXQTY", BOSEnums.Enu_SummaryType.SUM);
            summaryFieldList.Add(item);
            item = new SummaryField("FSHQTY", BOSEnums.Enu_SummaryType.SUM);
            summaryFieldList.Add(item);
            item = new SummaryField("FSHAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            summaryFieldList.Add(item);
            item = new SummaryField("FSHAUXQTY", BOSEnums.Enu_SummaryType.SUM);
            summaryFieldList.Add(item);
            item = new SummaryField("FSHSYQTY", BOSEnums.Enu_SummaryType.SUM);
            summaryFieldList.Add(item);
            item = new SummaryField("FSHSYAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            summaryFieldList.Add(item);
            item = new SummaryField("FYCQTY", BOSEnums.Enu_SummaryType.SUM);
            summaryFieldList.Add(item);
            item = new SummaryField("FYCAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            summaryFieldList.Add(item);
            item = new SummaryField("FYCAUXQTY", BOSEnums.Enu_SummaryType.SUM);
            summaryFieldList.Add(item);
            item = new SummaryField("FTHQTY", BOSEnums.Enu_SummaryType.SUM);
            summaryFieldList.Add(item);
            item = new SummaryField("FTHAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            summaryFieldList.Add(item);
            item = new SummaryField("FTHAUXQTY", BOSEnums.Enu_SummaryType.SUM);
            summaryFieldList.Add(item);

            return summaryFieldList;
        }

        /// <summary>
        /// 在关闭报表时执行相关操作
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// 释放报表实例时删除相关的临时表
        /// </summary>
        public override void CloseReportInstance()
        {
            // The temporary tables are dropped before the base instance is released.
            DropTmpTbl();
            base.CloseReportInstance();
        }

        public override DataTable GetList(IRptParams filter)
        {
            // Passes straight to the base implementation, which reads the filled target table.
            return base.GetList(filter);
        }

        protected override DataTable GetReportData(string tablename, IRptParams filter)
        {
            return base.GetReportData(tablename, filter);
        }

        /// <summary>
        /// Returns one multi-statement batch and runs nothing itself; SetRptData executes it. The
        /// batch does four things in order: insert detail rows into the detail table, group them
        /// into the aggregate table, copy the result with a row number into tableName, and truncate
        /// both temporary tables. The statements share the temporary table names set in Initialize.
        /// </summary>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            StringBuilder sb = new StringBuilder();

            #region 要货相关数据
            // Each demand entry is left-joined through link tables to summary, outbound, store
            // receipt, purchase in-stock, exception and return entries. An entry can therefore
            // produce one row for each matched chain of linked entries, and a missing link leaves
            // NULLs that the ISNULL wrappers turn into 0.
            sb.AppendLine(string.Format(" INSERT INTO {0}", tmpFullRptTbl));
            sb.AppendLine(" (");
            sb.AppendLine("  FGUID,");
            sb.AppendLine("  FID, ");
            sb.AppendLine("  FENTRYID, ");
            sb.AppendLine("  FYHORGID, ");
            sb.AppendLine("  FYHORGNAME, ");
            sb.AppendLine("  FYHDEPTID,");
            sb.AppendLine("  FYHDEPTNAME,");
            sb.AppendLine("  FMATERIALID, ");
            sb.AppendLine("  FMATERIALNO, ");
            sb.AppendLine("  FMATERIALNAME, ");
            sb.AppendLine("  FMATERIALMODEL, ");
            sb.AppendLine("  FMATERIALTYPEID, ");
            sb.AppendLine("  FMATERIALTYPENAME, ");
            sb.AppendLine("  FISDIRECTCD, ");
            sb.AppendLine("  FISUNIFICATIONCD, ");
            sb.AppendLine("  FWORKSHOPID, ");
            sb.AppendLine("  FWORKSHOPNAME, ");
            sb.AppendLine("  FDISPATCHORGID, ");
            sb.AppendLine("  FDISPATCHORGNAME, ");
            sb.AppendLine("  FDISPATCHDEPTID, ");
            sb.AppendLine("  FDISPATCHDEPTNAME, ");
            sb.AppendLine("  FUNITID, ");
            sb.AppendLine("  FUNITNAME, ");
            sb.AppendLine("  FYHQTY,");
            sb.AppendLine("  FYHPZQTY,");
            sb.AppendLine("  FAUXUNITID, ");
            sb.AppendLine("  FAUXUNITNAME, ");
            sb.AppendLine("  FYHAUXQTY,");
            sb.AppendLine("  FSHQTY,");
            sb.AppendLine("  FSHAUXQTY,");
            sb.AppendLine("  FSHPRICE,");
            sb.AppendLine("  FSHAMOUNT,");
            sb.AppendLine("  FSHSYQTY,");
            sb.AppendLine("  FSHSYAMOUNT,");
            sb.AppendLine("  FYCQTY,");
            sb.AppendLine("  FYCAUXQTY,");
            sb.AppendLine("  FYCPRICE,");
            sb.AppendLine("  FYCAMOUNT,");
            sb.AppendLine("  FTHQTY,");
            sb.AppendLine("  FTHAUXQTY,");
            sb.AppendLine("  FTHPRICE,");
            sb.AppendLine("  FTHAMOUNT,");
            sb.AppendLine("  FQtyDecimal,");
            sb.AppendLine("  FPriceDecimal,");
            sb.AppendLine("  FAmountDecimal,");
            sb.AppendLine("  FSUMSORT   --0：明细行，100:小计 101：合计，");
            sb.AppendLine(" )");
            sb.AppendLine("SELECT\t");
            // FGUID gets a fresh value for each detail row.
            sb.AppendLine("\tNEWID(),");
            sb.AppendLine("\tAG.FID,");
            sb.AppendLine("\tAGE.FENTRYID,\t");
            sb.AppendLine("\tAG.FApplicationOrgId FYHORGID,\t\t--要货组织ID");
            sb.AppendLine("\tOrg_L2.FNAME FYHORGNAME,\t\t    --要货组织名称");
            sb.AppendLine("  AG.FAPPLICATIONDEPTID FYHDEPTID,\t--要货部门ID");
            sb.AppendLine("  DL2.FNAME FYHDEPTNAME,              --要货部门名称");
            sb.AppendLine("\tAGE.FMATERIALID,\t\t\t\t\t--物料ID");
            sb.AppendLine("\tT20.FNUMBER FMATERIALNO,\t\t\t--物料编码");
            sb.AppendLine("\tT21.FNAME FMATERIALNAME,\t\t\t--物料名称");
            sb.AppendLine("\tT21.FSPECIFICATION FMATERIALMODEL,  --规格型号");
            sb.AppendLine("\tT22.FCATEGORYID AS FMATERIALTYPEID,\t--物料类别ID");
            sb.AppendLine("\tTMCL.FName AS FMATERIALTYPENAME,\t--物料类别名称");
            // '1' gives the localized yes text; any other value, including NULL, gives the no
            // text. The next line applies the same rule to the unified-distribution flag.
            sb.AppendLine(string.Format("case T22.FISDIRECTCD when '1' then '{0}' else '{1}' end  FISDIRECTCD,   --是否直拨", ResManager.LoadKDString("是", "016003000000397", SubSystemType.SCM), ResManager.LoadKDString("否", "016003000000398", SubSystemType.SCM)));
            sb.AppendLine(string.Format("case T22.FISUNIFICATIONCD when '1' then '{0}' else '{1}' end FISUNIFICATIONCD,  --是否统配", ResManager.LoadKDString("是", "016003000000397", SubSystemType.SCM), ResManager.LoadKDString("否", "016003000000398", SubSystemType.SCM)));
            sb.AppendLine("\tT23.FWORKSHOPID,\t\t\t\t\t--加工车间ID");
            // ISNULL keeps the name empty rather than NULL when the material has no workshop row.
            sb.AppendLine("\tISNULL(DL.FNAME,'') FWORKSHOPNAME,\t\t\t\t--加工车间名称");
            // A demand entry with no dispatch organisation is stored as 0.
            sb.AppendLine("\tISNULL(AGE.FDispatchOrgIdDetail,0) FDISPATCHORGID,\t--配送组织ID");
            sb.AppendLine("\tOrg_L.FNAME FDISPATCHORGNAME,\t\t\t\t\t\t--配送组织名称");
            sb.AppendLine("\tAGE.FDISPATCHDEPTIDDETAIL FDISPATCHDEPTID,\t\t\t--配送部门ID");
            sb.AppendLine("\tDL1.FNAME\t FDISPATCHDEPTNAME,\t\t\t\t\t\t--配送部门名称\t");
            sb.AppendLine("\tAGE.FUNITID,\t\t\t\t\t\t\t\t\t\t--单位ID \t");
            sb.AppendLine("\tT28.FNAME FUNITNAME ,\t\t\t\t\t\t\t\t--单位名称");
            sb.AppendLine("\tAGE.FREQQTY FYHQTY,\t\t\t\t\t\t\t\t\t--要货数量");
            // Converts the summary entry's base unit quantity back into the summary entry's unit
            // by multiplying by the rate denominator and dividing by the numerator. With a rate
            // numerator of 12 and denominator of 1, a base quantity of 24 gives 24*1/12 = 2. With
            // no linked summary entry the result is 0.
            sb.AppendLine("\tISNULL(AGSE.FBASEUNITQTY*UC1.FCONVERTDENOMINATOR / UC1.FCONVERTNUMERATOR,0) FYHPZQTY,\t--批准数量 ");
            sb.AppendLine("\tAGE.FAUXUNITID  ,\t\t\t\t\t\t\t\t\t--辅助单位ID");
            sb.AppendLine("\tISNULL(T27.FNAME,'') FAUXUNITNAME,\t\t\t\t\t\t        --辅助单位名称");
            sb.AppendLine("\tAGE.FAUXQTY FYHAUXQTY,\t\t\t\t\t\t\t    --辅助单位数量(要货)");
            // Received quantity adds two sources: store receipt entries, converted with UC2, and
            // purchase in-stock entries from subquery A, converted with A's own rate. Each source
            // counts as 0 when absent, so either path alone gives the total.
            sb.AppendLine("\tISNULL(ARE.FBASEUNITQTY*UC2.FCONVERTDENOMINATOR / UC2.FCONVERTNUMERATOR,0) ");
            sb.AppendLine("\t+ ISNULL(A.FBASEUNITQTY*A.FCONVERTDENOMINATOR / A.FCONVERTNUMERATOR,0) FSHQTY,\t\t--收货数量");
            // Auxiliary quantities are added without any conversion.
            sb.AppendLine("\tISNULL(ARE.FAUXUNITQTY,0)+ ISNULL(A.FAUXUNITQTY,0)\t  FSHAUXQTY,\t\t\t\t--辅助单位数量(收货)");
            // Moves a price from the receipt unit to the demand unit through the base unit by
            // multiplying by UC numerator and UC2 denominator and dividing by UC denominator and
            // UC2 numerator. If the demand unit holds 12 base units (UC 12/1) and the receipt unit
            // equals the base unit (UC2 1/1), a price of 2 becomes 2*12/1 = 24. The A path that
            // follows is converted the same way.
            sb.AppendLine("\tISNULL(AREF.FPRICE*UC.FCONVERTNUMERATOR*UC2.FCONVERTDENOMINATOR/(UC.FCONVERTDENOMINATOR*UC2.FCONVERTNUMERATOR),0) ");
            sb.AppendLine("\t+ISNULL(A.FPRICE*UC.FCONVERTNUMERATOR*A.FCONVERTDENOMINATOR/(UC.FCONVERTDENOMINATOR*A.FCONVERTNUMERATOR),0) FSHPRICE,\t\t--收货价");
            // Amounts are money, so they are added without any unit conversion.
            sb.AppendLine("\tISNULL(ARE.FREALAMOUNT,0)+ ISNULL(A.FAMOUNT,0) FSHAMOUNT,\t\t\t\t--收货金额");
            sb.AppendLine("\t");
            // Remaining quantity is the approved base quantity minus the received base quantity,
            // both converted with the receipt rate, plus the same difference for path A. Because
            // ISNULL wraps the whole difference, a missing receipt makes that part 0. With an
            // approved base of 30, a received base of 18 and UC2 at 6/1, the result is 30/6 - 18/6
            // = 2.
            sb.AppendLine("\tISNULL(AGSE.FBASEUNITQTY*UC2.FCONVERTDENOMINATOR / UC2.FCONVERTNUMERATOR ");
            sb.AppendLine("\t- ARE.FBASEUNITQTY*UC2.FCONVERTDENOMINATOR / UC2.FCONVERTNUMERATOR,0) ");
            sb.AppendLine("\t+ (ISNULL(AGSE.FBASEUNITQTY*A.FCONVERTDENOMINATOR / A.FCONVERTNUMERATOR");
            sb.AppendLine("\t- A.FBASEUNITQTY*A.FCONVERTDENOMINATOR / A.FCONVERTNUMERATOR ,0) )");
            sb.AppendLine("\tFSHSYQTY ,\t--剩余收货数量");
            // SQL cannot reuse a column alias from the same SELECT list, so the remaining quantity
            // and the receipt price are written out again here and multiplied to give the
            // remaining amount.
            sb.AppendLine("\t(ISNULL(AGSE.FBASEUNITQTY*UC2.FCONVERTDENOMINATOR / UC2.FCONVERTNUMERATOR ");
            sb.AppendLine("\t- ARE.FBASEUNITQTY*UC2.FCONVERTDENOMINATOR / UC2.FCONVERTNUMERATOR,0) ");
            sb.AppendLine("\t+ (ISNULL(AGSE.FBASEUNITQTY*A.FCONVERTDENOMINATOR / A.FCONVERTNUMERATOR");
            sb.AppendLine("\t- A.FBASEUNITQTY*A.FCONVERTDENOMINATOR / A.FCONVERTNUMERATOR ,0)) )* \t");
            sb.AppendLine("\t(ISNULL(AREF.FPRICE*UC.FCONVERTNUMERATOR*UC2.FCONVERTDENOMINATOR/(UC.FCONVERTDENOMINATOR*UC2.FCONVERTNUMERATOR),0) ");
            sb.AppendLine("\t+ ISNULL(A.FPRICE*UC.FCONVERTNUMERATOR*A.FCONVERTDENOMINATOR/(UC.FCONVERTDENOMINATOR*A.FCONVERTNUMERATOR),0) ) FSHSYAMOUNT ,\t\t--剩余收货金额");
            // Exception quantities come from exception notice entries linked to the receipt entry
            // and are converted with UC3, that entry's own unit-to-base rate.
            sb.AppendLine("\tISNULL(DUNE.FBUNITEXCEPTIONQTY*UC3.FCONVERTDENOMINATOR / UC3.FCONVERTNUMERATOR,0) FYCQTY,\t--异常数量\t");
            sb.AppendLine("\tISNULL(DUNE.FAUXEXCEPTIONQTY,0) FYCAUXQTY,\t\t\t--辅助单位数量(异常)");
            // Same price conversion as FSHPRICE, with UC3 taking the place of UC2.
            sb.AppendLine("\tISNULL(DUNE.FPRICE*UC.FCONVERTNUMERATOR*UC3.FCONVERTDENOMINATOR/(UC.FCONVERTDENOMINATOR*UC3.FCONVERTNUMERATOR),0) FYCPRICE,\t\t--异常单价");
            sb.AppendLine("\tISNULL(DUNE.FEXCEPTIONAMOUNT,0) FYCAMOUNT,\t\t\t--异常金额");
            // Return quantities come from return entries linked to the receipt entry and are
            // converted with UC4.
            sb.AppendLine("\tISNULL(DRBE.FBASEUNITQTY*UC4.FCONVERTDENOMINATOR / UC4.FCONVERTNUMERATOR,0) FTHQTY,\t--退货数量");
            sb.AppendLine("\tISNULL(DRBE.FAUXUNITQTY,0) FTHAUXQTY,\t\t\t\t--辅助单位数量(退货)");
            sb.AppendLine("\tISNULL(DRBEF.FUPRICE*UC.FCONVERTNUMERATOR*UC4.FCONVERTDENOMINATOR/(UC.FCONVERTDENOMINATOR*UC4.FCONVERTNUMERATOR),0) FTHPRICE,\t--退货价");
            sb.AppendLine("\tISNULL(DRBE.FRTAMOUNT,0) FTHAMOUNT,\t\t\t\t\t--退货金额");
            // Quantity precision comes from the demand entry's unit. Price and amount precision
            // come from the demand header's currency.
            sb.AppendLine("\tTU.FPRECISION FQtyDecimal,CU.FPRICEDIGITS FPriceDecimal,CU.FAMOUNTDIGITS FAmountDecimal,--精度");
            // Every row from this query is a detail row, marked with 0.
            sb.AppendLine("  0 AS FSUMSORT");
            sb.AppendLine("FROM T_SCMS_ApplyGools AG ");
            sb.AppendLine("INNER JOIN T_SCMS_ApplyGoolsEntry AGE ON AG.FID=AGE.FID ");
            sb.AppendLine("INNER JOIN T_BD_MATERIAL TBM1 ON TBM1.FMATERIALID=AGE.FMATERIALID");
            // This is an INNER JOIN, so a demand entry with no rate from its unit to its base unit
            // drops out of the report. A rate row for the material's master id is used when one
            // exists. The generic row with FMATERIALID 0 is used only when no material-specific
            // row exists. UC1 to UC4 and UC10 repeat this rule for their own documents.
            sb.AppendLine("INNER JOIN T_BD_UNITCONVERTRATE UC ON UC.FCurrentUnitId = AGE.FUNITID and UC.FDestUnitId = AGE.fbaseunitid AND (UC.FMATERIALID=TBM1.FMASTERID OR (UC.FMATERIALID=0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE RUC WHERE RUC.FCurrentUnitId = UC.FCurrentUnitId AND RUC.FDestUnitId = UC.FDestUnitId AND RUC.FMATERIALID=TBM1.FMASTERID))) ");
            sb.AppendLine("LEFT JOIN T_ORG_ORGANIZATIONS ORG1 ON ORG1.FORGID = AG.FAPPLICATIONORGID ");
            sb.AppendLine("LEFT JOIN T_ORG_ORGANIZATIONS ORG11 ON ORG11.FORGID = AGE.FDISPATCHORGIDDETAIL  ");
            sb.AppendLine("LEFT JOIN T_BD_DEPARTMENT_L DL2 ON DL2.FDEPTID = AG.FAPPLICATIONDEPTID ");
            sb.AppendLine("--要货申请汇总");
            // In each link table, FSID holds the source entry id and FENTRYID the target entry id.
            // The chain runs demand entry to summary entry to outbound entry to receipt entry.
            sb.AppendLine("LEFT JOIN T_SCMH_APPLYGOOLSSUMENTRY_LK AGSELK ON AGE.FENTRYID = AGSELK.FSID ");
            sb.AppendLine("LEFT JOIN T_SCMH_APPLYGOOLSSUMENTRY AGSE ON AGSELK.FENTRYID = AGSE.FENTRYID");
            sb.AppendLine("LEFT JOIN T_SCMH_APPLYGOOLSSUM AGS ON AGSE.FID = AGS.FID");
            sb.AppendLine("LEFT JOIN T_BD_MATERIAL TBM2 ON TBM2.FMATERIALID=AGSE.FMATERIALID");
            sb.AppendLine("LEFT JOIN T_BD_UNITCONVERTRATE UC1 ON UC1.FCurrentUnitId = AGSE.FUNITID and UC1.FDestUnitId = AGSE.fbaseunitid AND (UC1.FMATERIALID=TBM2.FMASTERID OR (UC1.FMATERIALID=0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE RUC1 WHERE RUC1.FCurrentUnitId = UC1.FCurrentUnitId AND RUC1.FDestUnitId = UC1.FDestUnitId AND RUC1.FMATERIALID=TBM2.FMASTERID)))");
            sb.AppendLine("LEFT JOIN T_ORG_ORGANIZATIONS ORG2 ON ORG2.FORGID = AGS.FDISTRIBUTIONORGID  ");
            sb.AppendLine("--配送出库单  ");
            sb.AppendLine("LEFT JOIN T_SAL_OUTSTOCKENTRY_LK OSELK ON OSELK.FSID = AGSE.FENTRYID  ");
            sb.AppendLine("LEFT JOIN T_SAL_OUTSTOCKENTRY OSE ON OSE.FENTRYID = OSELK.FENTRYID ");
            sb.AppendLine("--门店收货单");
            sb.AppendLine("LEFT JOIN T_SCMS_ALLOTRECEIPTENTRY_LK  ARELK ON ARELK.FSID = OSE.FENTRYID ");
            sb.AppendLine("LEFT JOIN T_SCMS_ALLOTRECEIPTENTRY ARE ON ARE.FENTRYID = ARELK.FENTRYID ");
            sb.AppendLine("LEFT JOIN T_SCMS_ALLOTRECEIPTENTRY_F AREF ON AREF.FENTRYID = ARE.FENTRYID ");
            sb.AppendLine("LEFT JOIN T_BD_MATERIAL TBM3 ON TBM3.FMATERIALID=ARE.FMATERIALID");
            sb.AppendLine("LEFT JOIN T_BD_UNITCONVERTRATE UC2 ON UC2.FCurrentUnitId = ARE.FUNITID and UC2.FDestUnitId = ARE.fbaseunitid AND (UC2.FMATERIALID=TBM3.FMASTERID OR (UC2.FMATERIALID=0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE RUC2 WHERE RUC2.FCurrentUnitId = UC2.FCurrentUnitId AND RUC2.FDestUnitId = UC2.FDestUnitId AND RUC2.FMATERIALID=TBM3.FMASTERID)))");
            sb.AppendLine("LEFT JOIN (");
            sb.AppendLine("--采购订单");
            // Subquery A keeps only purchase order lines that reached an in-stock entry of the one
            // bill type named in its WHERE clause, because every join inside it is INNER. A joins
            // on the summary entry, alongside the outbound path.
            sb.AppendLine("SELECT POELK.FSID,UC10.FCONVERTDENOMINATOR,UC10.FCONVERTNUMERATOR,INSE.FBASEUNITQTY,INSEF.FPRICE,INSE.FAUXUNITQTY,INSEF.FAMOUNT ");
            sb.AppendLine("FROM  T_PUR_POORDERENTRY_LK POELK ");
            sb.AppendLine("INNER JOIN T_PUR_POORDERENTRY POE ON POE.FENTRYID = POELK.FENTRYID ");
            sb.AppendLine("--外购直拨单");
            sb.AppendLine("INNER JOIN T_STK_INSTOCKENTRY_LK INSELK ON INSELK.FSID = POE.FENTRYID ");
            sb.AppendLine("INNER JOIN T_STK_INSTOCKENTRY INSE ON INSE.FENTRYID = INSELK.FENTRYID ");
            sb.AppendLine("INNER JOIN T_STK_INSTOCKENTRY_F INSEF ON INSEF.FENTRYID = INSE.FENTRYID ");
            sb.AppendLine("INNER JOIN T_STK_INSTOCK INS ON INS.FID = INSE.FID");
            sb.AppendLine("INNER JOIN T_BD_MATERIAL TBM4 ON TBM4.FMATERIALID=INSE.FMATERIALID");
            sb.AppendLine("INNER JOIN T_BD_UNITCONVERTRATE UC10 ON UC10.FCurrentUnitId = INSE.FUNITID and UC10.FDestUnitId = INSE.fbaseunitid AND (UC10.FMATERIALID=TBM4.FMASTERID OR (UC10.FMATERIALID=0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE RUC10 WHERE RUC10.FCurrentUnitId = UC10.FCurrentUnitId AND RUC10.FDestUnitId = UC10.FDestUnitId AND RUC10.FMATERIALID=TBM4.FMASTERID)))");
            sb.AppendLine("WHERE FBILLTYPEID = '5fb172652c004717bb08bfa85972982b') A ON A.FSID =  AGSELK.FENTRYID");
            sb.AppendLine("--配送异常通知单");
            // Exception notices and returns are linked from the receipt entry, so they appear only
            // on rows where a store receipt exists.
            sb.AppendLine("LEFT JOIN T_SCMS_CNUNOTICEENTRY_LK  DUNELK ON DUNELK.FSID = ARE.FENTRYID ");
            sb.AppendLine("LEFT JOIN T_SCMS_DISTUNUSUALNOTICEENTRY DUNE ON DUNE.FENTRYID = DUNELK.FENTRYID\t");
            sb.AppendLine("LEFT JOIN T_BD_MATERIAL TBM5 ON TBM5.FMATERIALID=DUNE.FMATERIALID");
            sb.AppendLine("LEFT JOIN T_BD_UNITCONVERTRATE UC3 ON UC3.FCurrentUnitId = DUNE.FUNITID and UC3.FDestUnitId = DUNE.fbaseunitid AND (UC3.FMATERIALID=TBM5.FMASTERID OR (UC3.FMATERIALID=0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE RUC3 WHERE RUC3.FCurrentUnitId = UC3.FCurrentUnitId AND RUC3.FDestUnitId = UC3.FDestUnitId AND RUC3.FMATERIALID=TBM5.FMASTERID)))");
            sb.AppendLine("--门店退货单");
            sb.AppendLine("LEFT JOIN T_SCMS_DRBETY_LK DRBELK ON DRBELK.FSID = ARE.FENTRYID ");
            sb.AppendLine("LEFT JOIN T_SCMS_DRBETY DRBE ON DRBE.FENTRYID = DRBELK.FENTRYID");
            sb.AppendLine("LEFT JOIN T_SCMS_DRBETY_F DRBEF ON DRBEF.FENTRYID = DRBE.FENTRYID ");
            sb.AppendLine("LEFT JOIN T_BD_MATERIAL TBM6 ON TBM6.FMATERIALID=DRBE.FMATERIALID");
            sb.AppendLine("LEFT JOIN T_BD_UNITCONVERTRATE UC4 ON UC4.FCurrentUnitId = DRBE.FUNITID and UC4.FDestUnitId = DRBE.fbaseunitid AND (UC4.FMATERIALID=TBM6.FMASTERID OR (UC4.FMATERIALID=0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE RUC4 WHERE RUC4.FCurrentUnitId = UC4.FCurrentUnitId AND RUC4.FDestUnitId = UC4.FDestUnitId AND RUC4.FMATERIALID=TBM6.FMASTERID))) ");
            // Each localized name table is filtered to the user's LCID, so only names in the
            // user's language are matched.
            sb.AppendLine(string.Format("LEFT JOIN T_BD_DEPARTMENT_L DL1 ON DL1.FDEPTID = AGE.FDISPATCHDEPTIDDETAIL AND DL1.FLOCALEID ={0} --关联配送部门", base.Context.UserLocale.LCID.ToString()));
            sb.AppendLine("LEFT JOIN T_BD_MATERIAL T20 ON AGE.FMATERIALID = T20.FMATERIALID");
            sb.AppendLine(string.Format("LEFT JOIN T_BD_MATERIAL_L T21 ON T20.FMATERIALID = T21.FMATERIALID AND T21.FLOCALEID ={0}", base.Context.UserLocale.LCID.ToString()));
            sb.AppendLine("LEFT JOIN T_BD_MATERIALBASE T22 ON T20.FMATERIALID=T22.FMATERIALID");
            sb.AppendLine(string.Format("LEFT JOIN T_BD_UNIT_L T28 ON T28.FUNITID = AGE.FUNITID AND T28.FLOCALEID = {0}", base.Context.UserLocale.LCID.ToString()));
            sb.AppendLine("LEFT JOIN T_BD_MATERIALPRODUCE T23 ON T23.FMATERIALID = T22.FMATERIALID\t\t\t\t--物料加工子表");
            sb.AppendLine(string.Format("LEFT JOIN T_BD_DEPARTMENT_L DL ON DL.FDEPTID = T23.FWORKSHOPID AND DL.FLOCALEID = {0}", base.Context.UserLocale.LCID.ToString()));
            sb.AppendLine("LEFT JOIN T_BD_MATERIALCATEGORY TMC ON T22.FCATEGORYID = TMC.FCATEGORYID         --物料类别");
            sb.AppendLine(string.Format("LEFT JOIN T_BD_MATERIALCATEGORY_L TMCL ON T22.FCATEGORYID = TMCL.FCATEGORYID AND TMCL.FLOCALEID = {0}", base.Context.UserLocale.LCID.ToString()));
            sb.AppendLine(string.Format("LEFT JOIN T_ORG_ORGANIZATIONS_L Org_L ON AGE.FDISPATCHORGIDDETAIL=Org_L.FORGID AND Org_L.FLOCALEID = {0}", base.Context.UserLocale.LCID.ToString()));
            sb.AppendLine(string.Format("LEFT JOIN T_ORG_ORGANIZATIONS_L Org_L2 ON AG.FAPPLICATIONORGID = Org_L2.FORGID AND Org_L2.FLOCALEID ={0}", base.Context.UserLocale.LCID.ToString()));
            sb.AppendLine("LEFT JOIN T_BD_UNIT TU ON TU.FUNITID=AGE.FUNITID  --单位表 获取精度 ");
            sb.AppendLine("LEFT JOIN T_BD_CURRENCY CU ON CU.FCURRENCYID=AG.FCURRENCYID    --获取单价,金额的精度");
            sb.AppendLine(string.Format("LEFT JOIN T_BD_UNIT_L T26 ON T22.FBASEUNITID=T26.FUNITID AND T26.FLOCALEID = {0}", base.Context.UserLocale.LCID.ToString()));
            sb.AppendLine(string.Format("LEFT JOIN T_BD_UNIT_L T27 ON T27.FUNITID = AGE.FAUXUNITID AND T27.FLOCALEID = {0}", base.Context.UserLocale.LCID.ToString()));
            // Only demand headers with FDOCUMENTSTATUS 'C' are read. Both helper fragments start
            // with AND or are empty, so they can be appended directly after this condition.
            sb.AppendLine(string.Format(" WHERE AG.FDOCUMENTSTATUS ='C' {0}", this.GetWhere(filter) + this.getAdvancedWhere(filter)));
            #endregion

            #region 插入数据
            // Groups the detail rows by every descriptive column, the three unit prices and the
            // precision columns. Lines with the same organisation and material but different
            // prices therefore stay separate. FID, FENTRYID and FGUID are not copied and take
            // their column defaults.
            sb.AppendLine($@"INSERT INTO {tmpRptTbl} ( ");
            sb.AppendLine("  FYHORGID, ");
            sb.AppendLine("  FYHORGNAME, ");
            sb.AppendLine("  FYHDEPTID,");
            sb.AppendLine("  FYHDEPTNAME,");
            sb.AppendLine("  FMATERIALID, ");
            sb.AppendLine("  FMATERIALNO, ");
            sb.AppendLine("  FMATERIALNAME, ");
            sb.AppendLine("  FMATERIALMODEL, ");
            sb.AppendLine("  FMATERIALTYPEID, ");
            sb.AppendLine("  FMATERIALTYPENAME, ");
            sb.AppendLine("  FISDIRECTCD, ");
            sb.AppendLine("  FISUNIFICATIONCD, ");
            sb.AppendLine("  FWORKSHOPID, ");
            sb.AppendLine("  FWORKSHOPNAME, ");
            sb.AppendLine("  FDISPATCHORGID, ");
            sb.AppendLine("  FDISPATCHORGNAME, ");
            sb.AppendLine("  FDISPATCHDEPTID, ");
            sb.AppendLine("  FDISPATCHDEPTNAME, ");
            sb.AppendLine("  FUNITID, ");
            sb.AppendLine("  FUNITNAME, ");
            sb.AppendLine("  FYHQTY,");
            sb.AppendLine("  FYHPZQTY,");
            sb.AppendLine("  FAUXUNITID, ");
            sb.AppendLine("  FAUXUNITNAME, ");
            sb.AppendLine("  FYHAUXQTY,");
            sb.AppendLine("  FSHQTY,");
            sb.AppendLine("  FSHAUXQTY,");
            sb.AppendLine("  FSHPRICE,");
            sb.AppendLine("  FSHAMOUNT,");
            sb.AppendLine("  FSHSYQTY,");
            sb.AppendLine("  FSHSYAMOUNT,");
            sb.AppendLine("  FYCQTY,");
            sb.AppendLine("  FYCAUXQTY,");
            sb.AppendLine("  FYCPRICE,");
            sb.AppendLine("  FYCAMOUNT,");
            sb.AppendLine("  FTHQTY,");
            sb.AppendLine("  FTHAUXQTY,");
            sb.AppendLine("  FTHPRICE,");
            sb.AppendLine("  FTHAMOUNT,");
            sb.AppendLine("  FQtyDecimal,");
            sb.AppendLine("  FPriceDecimal,");
            sb.AppendLine("  FAmountDecimal,");
            sb.AppendLine("  FSUMSORT");
            sb.AppendLine("  ) ");
            sb.AppendLine("  SELECT FYHORGID,FYHORGNAME,FYHDEPTID,FYHDEPTNAME,FMATERIALID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPEID,");
            sb.AppendLine("  FMATERIALTYPENAME,FISDIRECTCD,FISUNIFICATIONCD,FWORKSHOPID,FWORKSHOPNAME,FDISPATCHORGID,FDISPATCHORGNAME,");
            sb.AppendLine("  FDISPATCHDEPTID,FDISPATCHDEPTNAME,FUNITID,FUNITNAME,sum(FYHQTY),sum(FYHPZQTY),FAUXUNITID,FAUXUNITNAME,");
            sb.AppendLine("  sum(FYHAUXQTY),sum(FSHQTY),sum(FSHAUXQTY),FSHPRICE,sum(FSHAMOUNT),sum(FSHSYQTY),sum(FSHSYAMOUNT),");
            sb.AppendLine("  sum(FYCQTY),sum(FYCAUXQTY),FYCPRICE,sum(FYCAMOUNT),sum(FTHQTY),sum(FTHAUXQTY),FTHPRICE,sum(FTHAMOUNT),FQtyDecimal,FPriceDecimal,FAmountDecimal,0");
            sb.AppendLine($@"  FROM {tmpFullRptTbl}");
            sb.AppendLine("  GROUP BY FYHORGID,FYHORGNAME,FYHDEPTID,FYHDEPTNAME,FMATERIALID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPEID,");
            sb.AppendLine("  FMATERIALTYPENAME,FISDIRECTCD,FISUNIFICATIONCD,FWORKSHOPID,FWORKSHOPNAME,FDISPATCHORGID,FDISPATCHORGNAME,");
            sb.AppendLine("  FDISPATCHDEPTID,FDISPATCHDEPTNAME,FUNITID,FUNITNAME,FAUXUNITID,FAUXUNITNAME,FSHPRICE,FYCPRICE,FTHPRICE,FQtyDecimal,FPriceDecimal,FAmountDecimal ");

            //根据过滤条件的排序字段进行排序
            this.sumOrderby = "  FSUMSORT";
            if (filter.FilterParameter.SortString.Length > 0)
            {
                this.sumOrderby = this.sumOrderby + "," + filter.FilterParameter.SortString;
            }

            // FIDENTITYID numbers the target rows in the sort order. With no user sort, every row
            // ties on FSUMSORT, and SQL leaves their order undefined.
            this.KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", this.sumOrderby);
            sb.AppendLine(" SELECT FYHORGID,FYHORGNAME,FYHDEPTID,FYHDEPTNAME,FMATERIALID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPEID, ");
            sb.AppendLine(" FMATERIALTYPENAME,FISDIRECTCD,FISUNIFICATIONCD,FWORKSHOPID,FWORKSHOPNAME,FDISPATCHORGID,FDISPATCHORGNAME,");
            sb.AppendLine(" FDISPATCHDEPTID,FDISPATCHDEPTNAME,FUNITID,FUNITNAME,FYHQTY,FYHPZQTY,FAUXUNITID,FAUXUNITNAME,");
            sb.AppendLine(" FYHAUXQTY,FSHQTY,FSHAUXQTY,FSHPRICE,FSHAMOUNT,FSHSYQTY,FSHSYAMOUNT,FYCQTY,FYCAUXQTY,FYCPRICE,FYCAMOUNT,");
            sb.AppendLine(" FTHQTY,FTHAUXQTY,FTHPRICE,FTHAMOUNT,FQtyDecimal,FPriceDecimal, FAmountDecimal");
            // SELECT ... INTO creates tableName with the columns listed above plus FIDENTITYID.
            sb.AppendLine($@" , {this.KSQL_SEQ} INTO {tableName} FROM {tmpRptTbl}");
            // Both temporary tables are emptied but kept, so the next refresh on the same report
            // instance starts clean. They are dropped only in CloseReportInstance.
            sb.AppendLine($@" TRUNCATE TABLE {tmpFullRptTbl} ");
            sb.AppendLine($@" TRUNCATE TABLE {tmpRptTbl} ");
            #endregion
            return sb.ToString();
        }

        /// <summary>
        /// Builds AND fragments from the custom filter object. Each fragment refers to aliases from
        /// the detail query (AG, AGE, T20), so it is valid only inside that statement.
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder sb = new StringBuilder();

            DynamicObject dyFilter = filter.FilterParameter.CustomFilter;
            //门店组织
            if (this.GetDataByKey(dyFilter, "ShopOrgId").Length > 0)
            {
                // Store organisation ids go through ToIdList, which parses each one as a number
                // before it is put into the IN list.
                sb.Append($@" AND AG.FApplicationOrgId IN ({ToIdList(dyFilter["ShopOrgId"].ToString())})");
            }
            else
            {
                // With no store selected, this always-false condition makes the report return no
                // rows at all, rather than every store.
                sb.Append($@"  AND 1<>1");
            }
            //配送中心
            if (this.GetDataByKey(dyFilter, "CDOrgId").Length > 0)
            {
                // The dispatch organisation filter is optional; when it is empty, no condition is
                // added.
                sb.Append($@" AND AGE.FDispatchOrgIdDetail IN ({ToIdList(dyFilter["CDOrgId"].ToString())})");
            }

            //要货日期
            if (dyFilter["BeginDate"] != null)
            {
                // The begin date is inclusive.
                sb.AppendLine(string.Format(" AND AG.FAPPLICATIONDATE >= '{0}'", Convert.ToDateTime(this.GetDataByKey(dyFilter, "BeginDate"))));
            }
            if (dyFilter["EndDate"] != null)
            {
                // The end date is compared with "less than the next day", so rows with a time late
                // on the end date still match.
                sb.AppendLine(string.Format(" AND AG.FAPPLICATIONDATE < DATEADD(dd, 1, '{0}')", Convert.ToDateTime(this.GetDataByKey(dyFilter, "EndDate"))));
            }
            //审核日期
            if (dyFilter["FApproveBeginDate"] != null)
            {
                // Approval dates go through ToShortDateString, which drops the time part before
                // the same inclusive and next-day comparisons.
                sb.AppendLine(string.Format(" AND AG.FApproveDate >= '{0}'", Convert.ToDateTime(this.GetDataByKey(dyFilter, "FApproveBeginDate")).ToShortDateString()));
            }
            if (dyFilter["FApproveEndDate"] != null)
            {
                sb.AppendLine(string.Format(" AND AG.FApproveDate < DATEADD(dd, 1, '{0}')", Convert.ToDateTime(this.GetDataByKey(dyFilter, "FApproveEndDate")).ToShortDateString()));
            }

            //物料
            if (dyFilter["BeginMaterialId_id"].ToString() != "0")
            {
                sb.AppendLine(string.Format(" AND T20.FNumber >= '{0}'",  ((DynamicObject)dyFilter["BeginMaterialId"])["Number"].ToString().Replace("'", "''")));
            }
            if (dyFilter["EndMaterialId_id"].ToString() != "0")
            {
                sb.AppendLine(string.Format(" AND T20.FNumber <= '{0}'",  ((DynamicObject)dyFilter["EndMaterialId"])["Number"].ToString().Replace("'", "''")));
            }
            // A status of "2" keeps close status 'A', "3" keeps 'B', and any other value adds no
            // condition.
            switch (dyFilter["FRowStatus"].ToString().ToUpper())
            {
                //行关闭
                case "2":
                    sb.AppendLine(string.Format(" AND AGE.FMRPCLOSESTATUS = 'A'"));
                    break;
                case "3":
                    sb.AppendLine(string.Format(" AND AGE.FMRPCLOSESTATUS = 'B'"));
                    break;
                default:
                    break;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Splits on commas, drops empty parts, trims each part and parses it as a long. For
        /// example, "101, 102,,103" gives "101,102,103". A part that is not a number throws
        /// FormatException.
        /// </summary>
        private static string ToIdList(string value)
        {
            return string.Join(",", value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => long.Parse(s.Trim()).ToString()));
        }

        /// <summary>
        /// The whole batch becomes a single SqlObject with no parameters and is run through
        /// ExecuteBatch in the report's context, so the four statement groups run together.
        /// </summary>
        private void SetRptData(string tableName, IRptParams filter)
        {
            List<SqlObject> sqlList = new List<SqlObject>();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(GetRptDataSql(tableName, filter));
            sqlList.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));

            DBUtils.ExecuteBatch(this.Context, sqlList);
        }

        /// <summary>
        /// Builds the flat leading columns first, then three captioned groups for receipt,
        /// exception and return. Each key must match a column in the target table. Before that, it
        /// stores the result of IsCanViewAmount for the given form key in canViewAmount.
        /// </summary>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            this.canViewAmount = this.IsCanViewAmount("PUR_PurchaseOrderDetailRpt");
            header.AddChild("FYHORGNAME", new LocaleValue(ResManager.LoadKDString("要货组织", "016003000000140", SubSystemType.SCM, "要货组织"), base.Context.UserLocale.LCID));
            header.AddChild("FYHDEPTNAME", new LocaleValue(ResManager.LoadKDString("要货部门", "016003000000158", SubSystemType.SCM, "要货部门"), base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALNO", new LocaleValue(ResManager.LoadKDString("物料编码", "016053000000034", SubSystemType.SCM, "物料编码"), base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALNAME", new LocaleValue(ResManager.LoadKDString("物料名称", "016053000000035", SubSystemType.SCM, "物料名称"), base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALMODEL", new LocaleValue(ResManager.LoadKDString("规格型号", "016003000000046", SubSystemType.SCM, "规格型号"), base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALTYPENAME", new LocaleValue(ResManager.LoadKDString("物料类别", "016003000000141", SubSystemType.SCM, "物料类别"), base.Context.UserLocale.LCID));
            header.AddChild("FISDIRECTCD", new LocaleValue(ResManager.LoadKDString("是否直拨", "016003000000159", SubSystemType.SCM, "是否直拨"), base.Context.UserLocale.LCID));
            header.AddChild("FISUNIFICATIONCD", new LocaleValue(ResManager.LoadKDString("是否统配", "016003000000160", SubSystemType.SCM, "是否统配"), base.Context.UserLocale.LCID));
            header.AddChild("FWORKSHOPNAME", new LocaleValue(ResManager.LoadKDString("加工车间", "016003000000161", SubSystemType.SCM, "加工车间"), base.Context.UserLocale.LCID));
            header.AddChild("FDISPATCHORGNAME", new LocaleValue(ResManager.LoadKDString("配送组织", "016003000000043", SubSystemType.SCM, "配送组织"), base.Context.UserLocale.LCID));
            header.AddChild("FDISPATCHDEPTNAME", new LocaleValue(ResManager.LoadKDString("配送部门", "016003000000162", SubSystemType.SCM, "配送部门"), base.Context.UserLocale.LCID));
            header.AddChild("FUNITNAME", new LocaleValue(ResManager.LoadKDString("单位", "016003000000119", SubSystemType.SCM, "单位"), base.Context.UserLocale.LCID));
            // Numeric columns are declared as Sqldecimal and passed true; text columns use the
            // shorter overload.
            header.AddChild("FYHQTY", new LocaleValue(ResManager.LoadKDString("要货数量", "016003000000146", SubSystemType.SCM, "要货数量"), base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FYHPZQTY", new LocaleValue(ResManager.LoadKDString("批准数量", "016003000000163", SubSystemType.SCM, "批准数量"), base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            header.AddChild("FAUXUNITNAME", new LocaleValue(ResManager.LoadKDString("辅助单位", "016053000000037", SubSystemType.SCM, "辅助单位"), base.Context.UserLocale.LCID));
            header.AddChild("FYHAUXQTY", new LocaleValue(ResManager.LoadKDString("辅助单位数量", "016003000000164", SubSystemType.SCM, "辅助单位数量"), base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);
            // AddChild with no key creates a grouping header. Its caption spans the child columns
            // added under it.
            ListHeader receiveHeader = header.AddChild();
            receiveHeader.Caption = new LocaleValue(ResManager.LoadKDString("收货", "016003000000148", SubSystemType.SCM, "收货"));
            receiveHeader.AddChild("FSHQTY", new LocaleValue(ResManager.LoadKDString("收货数量", "016003000000149", SubSystemType.SCM, "收货数量")), SqlStorageType.Sqldecimal, true);
            receiveHeader.AddChild("FSHAUXQTY", new LocaleValue(ResManager.LoadKDString("辅助单位数量", "016003000000164", SubSystemType.SCM, "辅助单位数量")), SqlStorageType.Sqldecimal, true);
            receiveHeader.AddChild("FSHPRICE", new LocaleValue(ResManager.LoadKDString("收货价", "016003000000165", SubSystemType.SCM, "收货价")), SqlStorageType.Sqldecimal, true);
            receiveHeader.AddChild("FSHAMOUNT", new LocaleValue(ResManager.LoadKDString("收货金额", "016003000000150", SubSystemType.SCM, "收货金额")), SqlStorageType.Sqldecimal, true);
            receiveHeader.AddChild("FSHSYQTY", new LocaleValue(ResManager.LoadKDString("剩余收货数量", "016003000000151", SubSystemType.SCM, "剩余收货数量")), SqlStorageType.Sqldecimal, true);
            receiveHeader.AddChild("FSHSYAMOUNT", new LocaleValue(ResManager.LoadKDString("剩余收货金额", "016003000000152", SubSystemType.SCM, "剩余收货金额")), SqlStorageType.Sqldecimal, true);
            ListHeader exceptionHeader = header.AddChild();
            exceptionHeader.Caption = new LocaleValue(ResManager.LoadKDString("配送异常", "016003000000166", SubSystemType.SCM, "配送异常"));
            exceptionHeader.AddChild("FYCQTY", new LocaleValue(ResManager.LoadKDString("异常数量", "016003000000167", SubSystemType.SCM, "异常数量")), SqlStorageType.Sqldecimal, true);
            exceptionHeader.AddChild("FYCAUXQTY", new LocaleValue(ResManager.LoadKDString("辅助单位数量", "016003000000164", SubSystemType.SCM, "辅助单位数量")), SqlStorageType.Sqldecimal, true);
            exceptionHeader.AddChild("FYCPRICE", new LocaleValue(ResManager.LoadKDString("单价", "016003000000168", SubSystemType.SCM, "单价")), SqlStorageType.Sqldecimal, true);
            exceptionHeader.AddChild("FYCAMOUNT", new LocaleValue(ResManager.LoadKDString("异常金额", "016003000000169", SubSystemType.SCM, "异常金额")), SqlStorageType.Sqldecimal, true);
            ListHeader returnHeader = header.AddChild();
            returnHeader.Caption = new LocaleValue(ResManager.LoadKDString("退货", "016003000000153", SubSystemType.SCM, "退货"));
            returnHeader.AddChild("FTHQTY", new LocaleValue(ResManager.LoadKDString("退货数量", "016003000000154", SubSystemType.SCM, "退货数量")), SqlStorageType.Sqldecimal, true);
            returnHeader.AddChild("FTHAUXQTY", new LocaleValue(ResManager.LoadKDString("辅助单位数量", "016003000000164", SubSystemType.SCM, "辅助单位数量")), SqlStorageType.Sqldecimal, true);
            returnHeader.AddChild("FTHPRICE", new LocaleValue(ResManager.LoadKDString("单价", "016003000000168", SubSystemType.SCM, "单价")), SqlStorageType.Sqldecimal, true);
            returnHeader.AddChild("FTHAMOUNT", new LocaleValue(ResManager.LoadKDString("退货金额", "016003000000155", SubSystemType.SCM, "退货金额")), SqlStorageType.Sqldecimal, true);
            return header;
        }


        /// <summary>
        /// Gets a temporary table name from the platform's database service and creates the detail
        /// table. The CREATE runs in its own RequiresNew transaction and is committed at once, so
        /// the table exists whether or not any surrounding transaction commits.
        /// </summary>
        protected void CreateFullDataTable()
        {
            IDBService service = ServiceHelper.GetService<IDBService>();
            tmpFullRptTbl = service.CreateTemporaryTableName(base.Context);
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine($@" CREATE TABLE {tmpFullRptTbl} ( ");
            strSql.AppendLine(" FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()), ");
            strSql.AppendLine(" FID INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FENTRYID INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FYHORGID INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FYHORGNAME NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FYHDEPTID INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FYHDEPTNAME NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FMATERIALID INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FMATERIALNO NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FMATERIALNAME NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FMATERIALMODEL NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FMATERIALTYPEID INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FMATERIALTYPENAME NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FISDIRECTCD NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FISUNIFICATIONCD NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FWORKSHOPID INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FWORKSHOPNAME NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FDISPATCHORGID INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FDISPATCHORGNAME NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FDISPATCHDEPTID INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FDISPATCHDEPTNAME NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FUNITID INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FUNITNAME NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FYHQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FYHPZQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FAUXUNITID INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FAUXUNITNAME NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FYHAUXQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FSHQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FSHAUXQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FSHPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FSHAMOUNT DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FSHSYQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FSHSYAMOUNT DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FYCQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FYCAUXQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FYCPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FYCAMOUNT DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FTHQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FTHAUXQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FTHPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FTHAMOUNT DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FQtyDecimal int  null default (0), ");
            strSql.AppendLine(" FPriceDecimal int  null default (0), ");
            strSql.AppendLine(" FAmountDecimal int  null default (0), ");
            strSql.AppendLine(" FSUMSORT  INT  default(0) ");
            strSql.AppendLine(" ) ");
            using (KDTransactionScope tran = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                Kingdee.BOS.App.Data.DBUtils.Execute(base.Context, strSql.ToString());
                tran.Complete();
            }
            //创建索引
            List<SqlObject> sqlList = new List<SqlObject>();
            // The index name is built from the table name, so each report instance gets a distinct
            // index name.
            string Index = string.Format("CREATE INDEX IX_{0} ON {1} (FMATERIALID,FDISPATCHORGID,FYHORGID);", tmpFullRptTbl, tmpFullRptTbl);
            sqlList.Add(new SqlObject(Index, new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, sqlList);
            sqlList.Clear();
        }


        /// <summary>
        /// Creates the aggregate table with the same columns as the detail table. GetRptDataSql
        /// copies columns between them by name, so a column added to one usually has to be added to
        /// the other.
        /// </summary>
        protected void CreateDataTable()
        {
            IDBService service = ServiceHelper.GetService<IDBService>();
            tmpRptTbl = service.CreateTemporaryTableName(base.Context);
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine($@" CREATE TABLE {tmpRptTbl} ( ");
            strSql.AppendLine(" FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()), ");
            strSql.AppendLine(" FID INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FENTRYID INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FYHORGID INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FYHORGNAME NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FYHDEPTID INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FYHDEPTNAME NVARCHAR(100) DEFAULT(''), ");
            strSql.AppendLine(" FMATERIALID INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FMATERIALNO NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FMATERIALNAME NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FMATERIALMODEL NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FMATERIALTYPEID INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FMATERIALTYPENAME NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FISDIRECTCD NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FISUNIFICATIONCD NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FWORKSHOPID INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FWORKSHOPNAME NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FDISPATCHORGID INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FDISPATCHORGNAME NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FDISPATCHDEPTID INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FDISPATCHDEPTNAME NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FUNITID INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FUNITNAME NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FYHQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FYHPZQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FAUXUNITID INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FAUXUNITNAME NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FYHAUXQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FSHQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FSHAUXQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FSHPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FSHAMOUNT DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FSHSYQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FSHSYAMOUNT DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FYCQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FYCAUXQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FYCPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FYCAMOUNT DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FTHQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FTHAUXQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FTHPRICE DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FTHAMOUNT DECIMAL(23,10) NULL DEFAULT(0), ");
            strSql.AppendLine(" FQtyDecimal int  null default (0), ");
            strSql.AppendLine(" FPriceDecimal int  null default (0), ");
            strSql.AppendLine(" FAmountDecimal int  null default (0), ");
            strSql.AppendLine(" FSUMSORT  INT  default(0) ");
            strSql.AppendLine(" ) ");
            // Same separate committed transaction as for the detail table.
            using (KDTransactionScope tran = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                Kingdee.BOS.App.Data.DBUtils.Execute(base.Context, strSql.ToString());
                tran.Complete();
            }
            //创建索引
            List<SqlObject> sqlList = new List<SqlObject>();
            // Indexed on material, dispatch organisation and demand organisation, like the detail
            // table.
            string Index = string.Format("CREATE INDEX IX_{0} ON {1} (FMATERIALID,FDISPATCHORGID,FYHORGID);", tmpRptTbl, tmpRptTbl);
            sqlList.Add(new SqlObject(Index, new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, sqlList);
            sqlList.Clear();
        }

        /// <summary>
        /// Turns the filter's FilterString into SQL by replacing field keys with the
        /// table-qualified columns of the detail query. For example, "FMatNumber = 'X'" becomes "
        /// AND T20.FNUMBER = 'X'". An empty filter returns an empty string. The aliases must stay
        /// in step with those in GetRptDataSql.
        /// </summary>
        private string getAdvancedWhere(IRptParams filter)
        {
            string strFilter = "";
            //根据过滤条件的过滤字段进行过滤
            strFilter = filter.FilterParameter.FilterString.Trim();
            // Replace is an ordinal, case-sensitive substring swap applied in this order, so each
            // key is replaced wherever it appears in the text.
            strFilter = strFilter.Replace("FMatNumber", "T20.FNUMBER");
            strFilter = strFilter.Replace("FMatName", "T21.FNAME");
            strFilter = strFilter.Replace("FMatModel", "T21.FSPECIFICATION");
            strFilter = strFilter.Replace("FYHOrgNumber", "ORG1.FNUMBER");
            strFilter = strFilter.Replace("FYHOrgName", "Org_L2.FNAME");
            strFilter = strFilter.Replace("FXQOrgNumber", "ORG11.FNUMBER");
            strFilter = strFilter.Replace("FXQOrgName", "Org_L.FNAME");
            strFilter = strFilter.Replace("FMATERIALTYPENAME", "TMCL.FName");
            strFilter = strFilter.Replace("FYhDate", "AG.FAPPLICATIONDATE");
            // AND is added only when some filter text remains, so an empty filter adds nothing to
            // the WHERE clause.
            if (strFilter != "")
            {
                strFilter = " AND " + strFilter;
            }
            return strFilter;
        }
    }
}
