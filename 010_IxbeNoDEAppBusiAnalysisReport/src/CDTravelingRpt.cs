/*
 * Produces the distribution in-transit difference report. For each distribution outstock entry it
 * pulls in the linked store receipt entries (with their abnormal quantities), store return entries
 * and distribution return entries, and converts their quantities into the outstock entry's unit.
 * It then zeroes figures from documents whose status is not 'C', collapses join duplicates in four
 * grouping stages, and writes the in-transit differences into the table the platform names. The
 * platform calls Initialize, the title, header and summary methods, and
 * BuilderReportSqlAndTempTable, which runs the script from GetRptDataSql; that script takes its
 * filter text from GetWhere, ToIdList and getAdvancedWhere. Column names in the header, the
 * display-instead map and the summary list must match the columns of the final SELECT, and each
 * build also sets sumOrderby and the inherited KSQL_SEQ.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Kingdee.BOS.Core.List;
using IxbeNo.DE.App.BusiAnalysis.Report;
using System.Security.Cryptography;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 配送在途差异表服务端插件
    /// </summary>
    [System.ComponentModel.Description("配送在途差异表服务端插件"), System.ComponentModel.DisplayName("配送在途差异表")]
    public class CDTravelingRpt : CDTravelingRptCommon
    {
        /// <summary>
        /// 是否只显示汇总数据
        /// </summary>
        private bool onlyShowSummary;
        /// <summary>
        /// 毛利表的汇总依据（商品或商品组）
        /// </summary>
        protected RptEnums.Enu_SummaryBasis_GrossProfit summaryBasis;

        /// <summary>
        /// Sort list for the row-number column; GetRptDataSql resets it to the bill number on every
        /// build, so user sort keys from an earlier query never pile up.
        /// </summary>
        private string sumOrderby = string.Empty;

        private string tempStatusTable = string.Empty;

        private string tOrderTable = string.Empty;

        private string tReciveTable = string.Empty;

        private string tInStockTable = string.Empty;

        private string tReturnTable = string.Empty;

        private string tFilterOrderTable = string.Empty;

        private string tSummaryTable = string.Empty;

        private DynamicObject custFilter;

        private List<SqlObject> lstSql2 = new List<SqlObject>();

        private List<SqlObject> lstSql = new List<SqlObject>();

        private StringBuilder tempSql = new StringBuilder();

        private StringBuilder sbSql = new StringBuilder();

        private IDBService service = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
        /// <summary>
        /// 定义排序
        /// </summary>
        private string orderBy;

        private DataTable dtTemp = new DataTable();

        private string tmpRptDetailTbl = "#TEMPDetailTbl";

        /// <summary>
        /// 初始化方法
        /// </summary>
        public override void Initialize()
        {
            // FFORMID, FID and FCDOUTSTOCKBILLNO named below are columns written by the final
            // SELECT in GetRptDataSql; FFORMID is always the constant 'SAL_OUTSTOCK' and FID is
            // the outstock header id.
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.FormIdFieldName = "FFORMID";
            this.ReportProperty.BillKeyFieldName = "FID";
            this.ReportProperty.PrimaryKeyFieldName = "FCDOUTSTOCKBILLNO";
            this.ReportProperty.ReportName = new LocaleValue("配送在途差异表", base.Context.UserLocale.LCID);
            // Each id column is paired with a name column shown in its place; every name column
            // listed here is selected next to its id in the final SELECT, so renaming either side
            // in the SQL breaks the pairing.
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns = new Dictionary<string, string>();
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FCDOUTORGID", "FCDORGNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FRECORGID", "FRECORGNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FCDUORGID", "FCDUORGNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FSRORGID", "FSRORGNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FCDRORGID", "FCDRORGNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FMATERIALID", "FMATERIALNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FRECDEPTID", "FRECDEPTNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FCDOUNITID", "FCDOUNITNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FCDOAUXUNITID", "FCDOAUXUNITNAME");
            this.ReportProperty.SimpleAllCols = false;
            SetDecimalControl();
            base.Initialize();
        }

        /// <summary>
        /// 获取报表首行标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Title construction is delegated to the inherited BuildRptTitle.
            return BuildRptTitle(filter);
        }

        /// <summary>
        /// 获取报表列标题信息
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // The column layout comes from BuildRptHeader below and is rebuilt on every call in
            // the user's locale.
            return BuildRptHeader(filter);
        }

        /// <summary>
        /// 获取数据库数据，并设置到报表数据集合中
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected override DataTable GetReportData(IRptParams filter)
        {
            return base.GetReportData(filter);
        }

        /// <summary>
        /// 构建临时表SQL
        /// 注意：此方法分页、查询、打印均会调，主要用来创建临时表，各次含义必须一致
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // Everything, including the intermediate temp tables, is produced by one batch from
            // SetRptData, so each call rebuilds tableName from the filter alone.
            SetRptData(tableName, filter);
        }

        /// <summary>
        /// 关闭报表
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// 关闭报表实例时回调，用于清理临时表
        /// </summary>
        public override void CloseReportInstance()
        {
            // The inherited DropTmpTbl runs first, then the platform's own instance cleanup.
            this.DropTmpTbl();
            base.CloseReportInstance();
        }



        /// <summary>
        /// 在此构建报表列
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            // Each key must equal a column name produced by the final SELECT in GetRptDataSql;
            // these ungrouped columns describe the outstock entry itself.
            header.AddChild("FCDOUTSTOCKBILLNO", new LocaleValue("配送出库编号", base.Context.UserLocale.LCID));
            header.AddChild("FCDOUTORGID", new LocaleValue("配送组织", base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALNO", new LocaleValue("物料编码", base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALID", new LocaleValue("物料名称", base.Context.UserLocale.LCID));
            header.AddChild("FCDOUNITID", new LocaleValue("计量单位", base.Context.UserLocale.LCID));
            // Numeric columns use the overload taking SqlDecimal; each of them also appears in
            // GetSummaryColumnInfo, except the price columns and the cost amount.
            header.AddChild("FCDOQTY", new LocaleValue("数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCDOAUXUNITID", new LocaleValue("辅助单位", base.Context.UserLocale.LCID));
            header.AddChild("FCDOAUXQTY", new LocaleValue("辅助数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCDOPRICE", new LocaleValue("配送价", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCDOAMOUNT", new LocaleValue("配送金额", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCDOCOSTPRICE", new LocaleValue("成本价", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCDOCOSTAMOUNT", new LocaleValue("成本金额", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            // AddChild with no key creates a caption-only group, and the columns added to it
            // appear beneath that caption; this one holds the store receipt figures.
            ListHeader storeReceiveHeader = header.AddChild();
            storeReceiveHeader.Caption = new LocaleValue("门店收货", base.Context.UserLocale.LCID);
            storeReceiveHeader.AddChild("FRECORGID", new LocaleValue("收货组织", base.Context.UserLocale.LCID));
            storeReceiveHeader.AddChild("FRECDEPTID", new LocaleValue("收货部门", base.Context.UserLocale.LCID));
            storeReceiveHeader.AddChild("FRECQTY", new LocaleValue("数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            storeReceiveHeader.AddChild("FRECAUXQTY", new LocaleValue("辅助数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            storeReceiveHeader.AddChild("FRECPRICE", new LocaleValue("单价", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            storeReceiveHeader.AddChild("FRECAMOUNT", new LocaleValue("金额", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            // The exception group reads the FCDU columns, which GetRptDataSql derives from the
            // receipt entry's abnormal quantity, since no exception notice table is joined.
            ListHeader dispatchExceptionHeader = header.AddChild();
            dispatchExceptionHeader.Caption = new LocaleValue("配送异常", base.Context.UserLocale.LCID);
            dispatchExceptionHeader.AddChild("FCDUORGID", new LocaleValue("收货组织", base.Context.UserLocale.LCID));
            dispatchExceptionHeader.AddChild("FCDUQTY", new LocaleValue("数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            dispatchExceptionHeader.AddChild("FCDUAUXQTY", new LocaleValue("辅助数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            dispatchExceptionHeader.AddChild("FCDUPRICE", new LocaleValue("单价", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            dispatchExceptionHeader.AddChild("FCDUAMOUNT", new LocaleValue("金额", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            ListHeader storeReturnHeader = header.AddChild();
            storeReturnHeader.Caption = new LocaleValue("门店退货", base.Context.UserLocale.LCID);
            storeReturnHeader.AddChild("FSRORGID", new LocaleValue("收货组织", base.Context.UserLocale.LCID));
            storeReturnHeader.AddChild("FSRQTY", new LocaleValue("数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            storeReturnHeader.AddChild("FSRAUXQTY", new LocaleValue("辅助数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            storeReturnHeader.AddChild("FSRPRICE", new LocaleValue("单价", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            storeReturnHeader.AddChild("FSRAMOUNT", new LocaleValue("金额", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            ListHeader dispatchReturnHeader = header.AddChild();
            dispatchReturnHeader.Caption = new LocaleValue("配送退货", base.Context.UserLocale.LCID);
            dispatchReturnHeader.AddChild("FCDRORGID", new LocaleValue("配送组织", base.Context.UserLocale.LCID));
            dispatchReturnHeader.AddChild("FCDRQTY", new LocaleValue("数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            dispatchReturnHeader.AddChild("FCDRAUXQTY", new LocaleValue("辅助数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            dispatchReturnHeader.AddChild("FCDRPRICE", new LocaleValue("单价", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            dispatchReturnHeader.AddChild("FCDRAMOUNT", new LocaleValue("金额", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            // The two in-transit groups have no org column; their values are differences computed
            // in the final SELECT, not fields of any source document.
            ListHeader receiveInTransitHeader = header.AddChild();
            receiveInTransitHeader.Caption = new LocaleValue("收货在途", base.Context.UserLocale.LCID);
            receiveInTransitHeader.AddChild("FRECUQTY", new LocaleValue("数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            receiveInTransitHeader.AddChild("FRECUAUXQTY", new LocaleValue("辅助数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            receiveInTransitHeader.AddChild("FRECUPRICE", new LocaleValue("单价", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            receiveInTransitHeader.AddChild("FRECUAMOUNT", new LocaleValue("金额", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            ListHeader returnInTransitHeader = header.AddChild();
            returnInTransitHeader.Caption = new LocaleValue("退货在途", base.Context.UserLocale.LCID);
            returnInTransitHeader.AddChild("FRETUQTY", new LocaleValue("数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            returnInTransitHeader.AddChild("FRETUAUXQTY", new LocaleValue("辅助数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            returnInTransitHeader.AddChild("FRETUPRICE", new LocaleValue("单价", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            returnInTransitHeader.AddChild("FRETUAMOUNT", new LocaleValue("金额", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return header;
        }

        /// <summary>
        /// 设置报表的临时表及数据
        /// </summary>
        private void SetRptData(string tableName, IRptParams filter)
        {
            // The whole script goes as one SqlObject with no parameters, so the temp tables it
            // creates with SELECT INTO still exist for the statements that read them later in the
            // same batch.
            List<SqlObject> list = new List<SqlObject>();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(GetRptDataSql(tableName, filter));
            list.Add(new SqlObject(sql.ToString(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(base.Context, list);
        }

        /// <summary>
        /// Returns one T-SQL script and runs nothing. The script fills #TMPFULLDETAIL with one row
        /// per combination of joined entries and clears figures of documents not in status 'C'. It
        /// then sums the document kinds away in turn through #TMPSUM1 to #TMPSUM4, writes the
        /// differences into tableName and drops its temp tables. Filter values are pasted into the
        /// text, so the script is rebuilt on every call.
        /// </summary>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            StringBuilder sbr = new StringBuilder();

            //配送出库单数据
            sbr.AppendLine(" SELECT TS.FID, TS.FBILLNO AS FCDOUTSTOCKBILLNO, TSE.FENTRYID AS FCDOENTRYID, ");
            // Each linked document's status is kept so that the UPDATEs after the main SELECT can
            // blank its figures. FTSDUSTATUS also reads TSA, because the exception quantities live
            // on the receipt entry, so receipt and exception figures are always cleared together.
            sbr.AppendLine(" TSA.FDOCUMENTSTATUS AS FTSASTATUS, TSA.FDOCUMENTSTATUS AS FTSDUSTATUS, ");
            sbr.AppendLine(" TSDR.FDOCUMENTSTATUS AS FTSDRSTATUS, TSR.FDOCUMENTSTATUS AS FTSRSTATUS, ");
            sbr.AppendLine(" TS.FCDORGID AS FCDOUTORGID, TORGL.FNAME AS FCDORGNAME, ");
            sbr.AppendLine(" TSE.FMATERIALID, TM.FNUMBER AS FMATERIALNO, TML.FNAME AS FMATERIALNAME,");
            sbr.AppendLine(" TSE.FUNITID AS FCDOUNITID, TUL.FNAME AS FCDOUNITNAME, TSE.FREALQTY AS FCDOQTY, ");
            sbr.AppendLine(" TSE.FAUXUNITID AS FCDOAUXUNITID, TAUL.FNAME AS FCDOAUXUNITNAME, TSE.FAUXUNITQTY AS FCDOAUXQTY,");
            sbr.AppendLine(" TSEF.FTAXNETPRICE AS FCDOPRICE, TSEF.FAMOUNT AS FCDOAMOUNT, TSEF.FALLAMOUNT AS FCDOALLAMOUNT, ");
            sbr.AppendLine(" TSEF.FCOSTPRICE AS FCDOCOSTPRICE, TSEF.FCOSTAMOUNT AS FCDOCOSTAMOUNT,");

            //门店收货单数据
            sbr.AppendLine(" --门店收货单");
            sbr.AppendLine(" TSA.FBILLNO AS FRECBILLNO, TSAE.FENTRYID AS FRECENTRYID,");
            sbr.AppendLine(" TSA.FSTOCKORGID AS FRECORGID, TORGL2.FNAME AS FRECORGNAME,");
            sbr.AppendLine(" TSA.FSTOCKDEPTID AS FRECDEPTID, TDEPTL2.FNAME AS FRECDEPTNAME,");
            // Receipt quantity starts from the base-unit quantity and is brought into the outstock
            // entry's unit in two steps: multiply by DENOMINATOR/NUMERATOR of the first rate
            // (entry base unit to group base unit), then of the second (group base unit to entry
            // unit). With 24 base units, a first rate of 1/1 and a second with numerator 12 and
            // denominator 1, the result is 24 * 1/1 * 1/12 = 2. A missing second rate row leaves
            // the value NULL, since only the first product is wrapped in ISNULL.
            sbr.AppendLine(" ISNULL(ISNULL(TSAE.FBASEUNITQTY,0) * uc_mbu2mgbu.FCONVERTDENOMINATOR / uc_mbu2mgbu.FCONVERTNUMERATOR,0) * uc_mbgu2mu.FCONVERTDENOMINATOR / uc_mbgu2mu.FCONVERTNUMERATOR AS FRECQTY,");
            // Auxiliary quantity is used as stored, with no unit conversion.
            sbr.AppendLine(" ISNULL(TSAE.FAUXUNITQTY,0) AS FRECAUXQTY,");
            sbr.AppendLine(" ISNULL(TSAEF.FPRICE,0) AS FRECPRICE, ISNULL(TSAE.FREALAMOUNT,0) AS FRECAMOUNT,");

            //配送异常单数据
            sbr.AppendLine(" TSA.FBILLNO AS FCDUBILLNO,  TSAE.FENTRYID AS FCDUENTRYID, ");
            sbr.AppendLine(" TSA.FSTOCKORGID AS FCDUORGID, TORGL2.FNAME AS FCDUORGNAME, ");
            // Abnormal quantity goes through the same two-rate conversion as FRECQTY. FCDUAMOUNT
            // is the receipt price times that converted quantity, not a stored amount; for
            // example, price 5 on 3 converted units gives 15.
            sbr.AppendLine(" ISNULL(ISNULL(TSAE.FBASEABNORMALQTY,0) * uc_mbu2mgbu.FCONVERTDENOMINATOR / uc_mbu2mgbu.FCONVERTNUMERATOR,0) * uc_mbgu2mu.FCONVERTDENOMINATOR / uc_mbgu2mu.FCONVERTNUMERATOR AS FCDUQTY ,");
            sbr.AppendLine(" ISNULL(TSAE.FAUXABNORMALQTY,0) AS FCDUAUXQTY, ");
            sbr.AppendLine(" ISNULL(TSAEF.FPRICE,0) AS FCDUPRICE, ISNULL(TSAEF.FPRICE * (ISNULL(ISNULL(TSAE.FBASEABNORMALQTY,0) * uc_mbu2mgbu.FCONVERTDENOMINATOR / uc_mbu2mgbu.FCONVERTNUMERATOR,0) * uc_mbgu2mu.FCONVERTDENOMINATOR / uc_mbgu2mu.FCONVERTNUMERATOR),0) AS FCDUAMOUNT,");

            //门店退货单数据
            sbr.AppendLine(" --门店退货单");
            sbr.AppendLine(" TSDR.FBILLNO AS FSRBILLNO, TSDRE.FENTRYID AS FSRENTRYID,");
            sbr.AppendLine(" TSDR.FSTOCKORGID AS FSRORGID, TORGL4.FNAME AS FSRORGNAME,");
            // Store return quantity starts from the return entry's base-unit quantity but reuses
            // the rates chosen for the outstock entry's units.
            sbr.AppendLine(" ISNULL(ISNULL(TSDRE.FBASEUNITQTY,0) * uc_mbu2mgbu.FCONVERTDENOMINATOR / uc_mbu2mgbu.FCONVERTNUMERATOR,0) * uc_mbgu2mu.FCONVERTDENOMINATOR / uc_mbgu2mu.FCONVERTNUMERATOR AS FSRQTY,");
            sbr.AppendLine(" ISNULL(TSDRE.FAUXUNITQTY,0) AS FSRAUXQTY,  ");
            sbr.AppendLine(" ISNULL(TSDRE.FUPRICE,0) AS FSRPRICE, ISNULL(TSDRE.FRTAMOUNT,0) AS FSRAMOUNT, ");

            //配送退货单数据
            sbr.AppendLine(" --配送退货单");
            // A distribution return row may come from either branch of the link join further down,
            // so its figures are summed per outstock entry in the grouping stages.
            sbr.AppendLine(" TSR.FBILLNO AS FCDRBILLNO, TSRE.FENTRYID AS FCDRENTRYID, ");
            sbr.AppendLine(" TSR.FCDORGID AS FCDRORGID, TORGL5.FNAME AS FCDRORGNAME, ");
            sbr.AppendLine(" ISNULL(ISNULL(TSRE.FBASEUNITQTY,0) * uc_mbu2mgbu.FCONVERTDENOMINATOR / uc_mbu2mgbu.FCONVERTNUMERATOR,0) * uc_mbgu2mu.FCONVERTDENOMINATOR / uc_mbgu2mu.FCONVERTNUMERATOR AS FCDRQTY,");
            sbr.AppendLine(" ISNULL(TSRE.FAUXUNITQTY,0) AS FCDRAUXQTY,");
            sbr.AppendLine(" ISNULL(TSREF.FTAXNETPRICE,0) AS FCDRPRICE, ISNULL(TSREF.FAMOUNT,0) AS FCDRAMOUNT, ISNULL(TSREF.FALLAMOUNT,0) AS FCDRALLAMOUNT, ");
            sbr.AppendLine(" ISNULL(TSREF.FCOSTPRICE,0) AS FCDRCOSTPRICE, ISNULL(TSREF.FCOSTAMOUNT,0) AS FCDRCOSTAMOUNT");

            // SELECT INTO creates #TMPFULLDETAIL and fails if that name already exists in the
            // session, so the script ends by dropping every temp table it made.
            sbr.AppendLine(" INTO #TMPFULLDETAIL");
            // The outstock header drives the query and the other documents attach with LEFT JOIN
            // (only the two unit lookups below are inner joins), so outstock entries with no
            // downstream documents still appear, with zeros.
            sbr.AppendLine(" FROM T_SAL_OUTSTOCK TS");
            sbr.AppendLine(" LEFT JOIN T_SAL_OUTSTOCKENTRY TSE ON TS.FID = TSE.FID");
            sbr.AppendLine(" LEFT JOIN T_SAL_OUTSTOCKENTRY_F TSEF ON TSEF.FENTRYID = TSE.FENTRYID");

            //门店收货
            sbr.AppendLine(" --门店收货");
            // Store receipt entries are found through the receipt link table, whose source bill id
            // and source entry id equal the outstock header id and entry id; an outstock entry
            // with several receipt entries yields several rows here.
            sbr.AppendLine(" LEFT JOIN T_SCMS_ALLOTRECEIPTENTRY_LK TSAELK ON TSAELK.FSBILLID = TSE.FID AND TSAELK.FSID = TSE.FENTRYID");
            sbr.AppendLine(" LEFT JOIN T_SCMS_ALLOTRECEIPTENTRY TSAE ON TSAE.FENTRYID = TSAELK.FENTRYID");
            // The status condition sits inside an SQL comment, so receipts of any status join; the
            // later UPDATE on FTSASTATUS clears them.
            sbr.AppendLine(" LEFT JOIN T_SCMS_ALLOTRECEIPT TSA ON TSA.FID = TSAE.FID --AND TSA.FDOCUMENTSTATUS = 'C'");
            sbr.AppendLine(" LEFT JOIN T_SCMS_ALLOTRECEIPTENTRY_F TSAEF ON TSAE.FENTRYID = TSAEF.FENTRYID");

            //配送异常
            sbr.AppendLine(" --------配送异常通知单");
            // These joins are emitted as SQL comments and do nothing, so no exception notice table
            // takes part in the query.
            sbr.AppendLine(" ------LEFT JOIN T_SCMS_CNUNoticeEntry_LK TSDUELK ON TSDUELK.FSBILLID = TSAE.FID AND TSDUELK.FSID = TSAE.FENTRYID");
            sbr.AppendLine(" ------LEFT JOIN T_SCMS_DistUnusualNoticeEntry TSDUE ON TSDUE.FENTRYID = TSDUELK.FENTRYID");
            sbr.AppendLine(" ------LEFT JOIN T_SCMS_DistUnusualNotice TSDU ON TSDU.FID = TSDUE.FID --AND TSDU.FDOCUMENTSTATUS = 'C'");

            //门店退货
            sbr.AppendLine(" --门店退货单");
            // Store returns are linked from the receipt entry, not from the outstock entry, so a
            // store return appears only when its receipt entry has joined.
            sbr.AppendLine(" LEFT JOIN T_SCMS_DRBETY_LK TSDRELK ON TSDRELK.FSBILLID = TSAE.FID AND TSDRELK.FSID = TSAE.FENTRYID");
            sbr.AppendLine(" LEFT JOIN T_SCMS_DRBETY TSDRE ON TSDRE.FENTRYID = TSDRELK.FENTRYID");
            sbr.AppendLine(" LEFT JOIN T_SCMS_DRB TSDR ON TSDR.FID = TSDRE.FID --AND TSDR.FDOCUMENTSTATUS = 'C' ");

            //配送退货
            sbr.AppendLine(" --配送退货单");
            // A distribution return entry qualifies if its link row points at the outstock entry
            // or at the joined store return entry. FSTABLENAME tells the two source kinds apart,
            // since ids alone could match across tables.
            sbr.AppendLine(" LEFT JOIN T_SAL_RETURNSTOCKENTRY_LK TSRELK ");
            sbr.AppendLine(" ON (TSRELK.FSBILLID = TSE.FID AND TSRELK.FSID = TSE.FENTRYID AND TSRELK.FSTABLENAME = 'T_SAL_OUTSTOCKENTRY') ");
            sbr.AppendLine(" OR (TSRELK.FSBILLID = TSDRE.FID AND TSRELK.FSID = TSDRE.FENTRYID AND TSRELK.FSTABLENAME = 'T_SCMS_DRBETY')");
            sbr.AppendLine(" LEFT JOIN T_SAL_RETURNSTOCKENTRY TSRE ON TSRE.FENTRYID = TSRELK.FENTRYID");
            // The return status check is inside an SQL comment; returns not in status 'C' are
            // zeroed by the later UPDATE on FTSRSTATUS.
            sbr.AppendLine(" LEFT JOIN T_SAL_RETURNSTOCK TSR ON TSRE.FID = TSR.FID --AND TSR.FDOCUMENTSTATUS = 'C' ");
            sbr.AppendLine(" LEFT JOIN T_SAL_RETURNSTOCKENTRY_F TSREF ON TSREF.FENTRYID = TSRE.FENTRYID");

            //联查物料编码名称
            sbr.AppendLine(" --物料");
            // Material number and name follow the outstock entry's material; TM.FNUMBER is also
            // what GetWhere and the advanced filter compare.
            sbr.AppendLine(" LEFT JOIN T_BD_MATERIAL TM ON TM.FMATERIALID = TSE.FMATERIALID");
            // The user's locale id is pasted in as an integer to pick the name row in that
            // language; every _L table below uses the same pattern.
            sbr.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIAL_L TML ON TM.FMATERIALID = TML.FMATERIALID AND TML.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));

            //联查配送组织名称
            sbr.AppendLine(" --配送组织");
            sbr.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations_L TORGL ON TS.FCDORGID = TORGL.FORGID AND TORGL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));

            //联查门店收货组织名称
            sbr.AppendLine(" --门店收货收货组织");
            // The receipt org name is looked up from the outstock header's receiving org
            // TS.FRECORGID, while the FRECORGID id column itself comes from TSA.FSTOCKORGID;
            // FCDUORGNAME reads this alias too.
            sbr.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations_L TORGL2 ON TS.FRECORGID = TORGL2.FORGID AND TORGL2.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));

            //联查门店退货组织名称
            sbr.AppendLine(" --门店退货收货组织");
            // Store return and distribution return org names come from their own headers, so when
            // that document is missing the name is NULL.
            sbr.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations_L TORGL4 ON TSDR.FSTOCKORGID = TORGL4.FORGID AND TORGL4.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));

            //联查配送退货组织名称
            sbr.AppendLine(" --配送退货配送组织");
            sbr.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations_L TORGL5 ON TSR.FCDORGID = TORGL5.FORGID AND TORGL5.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));

            //联查单位
            sbr.AppendLine(" --单位");
            sbr.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L TUL ON TUL.FUNITID=TSE.FUNITID AND TUL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            // bu is the outstock entry's unit and bgu is the base unit of that unit's group. Both
            // are inner joins, so an entry whose unit has no T_BD_UNIT row, or whose group has no
            // unit flagged FISBASEUNIT=1, drops out of the report. Each rate join accepts a
            // material-specific row or one with FMASTERID 0 and allows either direction between
            // the two units. It takes the identity row (current equals destination) when both
            // units are the same, and otherwise a row between two different units.
            sbr.AppendLine(@"  --物料单位组基本单位 
                                     inner JOIN T_BD_UNIT bu ON bu.FUNITID = TSE.FUNITID  --物料单位
                                     inner JOIN T_BD_UNIT bgu ON bgu.FUNITGROUPID = bu.FUNITGROUPID and bgu.FISBASEUNIT=1 --物料单位组基本单位
                                     --物料基本单位转物料单位组基本单位
                                     LEFT JOIN T_BD_UNITCONVERTRATE uc_mbu2mgbu ON
                                     (uc_mbu2mgbu.FMASTERID=TM.FMASTERID or uc_mbu2mgbu.FMASTERID=0) AND
                                        uc_mbu2mgbu.FCURRENTUNITID in (TSE.FBASEUNITID, bgu.FUNITID) and uc_mbu2mgbu.FDESTUNITID in (TSE.FBASEUNITID, bgu.FUNITID)
	                                    AND (	(TSE.FBASEUNITID=bgu.FUNITID AND uc_mbu2mgbu.FCURRENTUNITID=uc_mbu2mgbu.FDESTUNITID)
		                                      or (TSE.FBASEUNITID!=bgu.FUNITID AND uc_mbu2mgbu.FCURRENTUNITID!=uc_mbu2mgbu.FDESTUNITID))  
                                     --物料单位组基本单位转物料单位
                                    LEFT JOIN T_BD_UNITCONVERTRATE uc_mbgu2mu ON 
                                     (uc_mbgu2mu.FMASTERID=TM.FMASTERID or uc_mbgu2mu.FMASTERID=0) AND
                                     uc_mbgu2mu.FCURRENTUNITID in (TSE.FUNITID, bgu.FUNITID) and uc_mbgu2mu.FDESTUNITID in(TSE.FUNITID, bgu.FUNITID) 
                                     AND (  (TSE.FUNITID=bgu.FUNITID AND uc_mbgu2mu.FCURRENTUNITID=uc_mbgu2mu.FDESTUNITID)
	                                      or (TSE.FUNITID!=bgu.FUNITID AND uc_mbgu2mu.FCURRENTUNITID!=uc_mbgu2mu.FDESTUNITID))");

            //联查单位
            sbr.AppendLine(" --辅助单位");
            sbr.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L TAUL ON TAUL.FUNITID=TSE.FAUXUNITID AND TAUL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sbr.AppendLine(" --配送部门");
            sbr.AppendLine(string.Format(" LEFT JOIN T_BD_DEPARTMENT_L TDEPTL ON TS.FRECDEPTID = TDEPTL.FDEPTID AND TDEPTL.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sbr.AppendLine(" --收货部门");
            // Receipt department name follows the receipt header's stock department, matching the
            // FRECDEPTID column.
            sbr.AppendLine(string.Format(" LEFT JOIN T_BD_DEPARTMENT_L TDEPTL2 ON TSA.FSTOCKDEPTID = TDEPTL2.FDEPTID AND TDEPTL2.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));

            // 1=1 lets GetWhere and getAdvancedWhere each begin with AND; both are inserted as
            // plain text.
            sbr.AppendLine(string.Format("WHERE 1=1 {0} {1}", GetWhere(filter), getAdvancedWhere(filter)));

            //未审核：清空相关数据
            sbr.AppendLine(" UPDATE #TMPFULLDETAIL SET FRECENTRYID = NULL, FRECBILLNO = NULL, FRECQTY = 0, FRECAUXQTY = 0, FRECPRICE = 0, FRECAMOUNT = 0 ");
            sbr.AppendLine(" WHERE FTSASTATUS <> 'C'");
            sbr.AppendLine(" ");
            // FTSDUSTATUS holds the same receipt status, so this runs on exactly the rows the
            // previous UPDATE touched.
            sbr.AppendLine(" UPDATE #TMPFULLDETAIL SET FCDUENTRYID = NULL, FCDUBILLNO = NULL, FCDUQTY = 0, FCDUAUXQTY = 0, FCDUPRICE = 0, FCDUAMOUNT = 0 ");
            sbr.AppendLine(" WHERE FTSDUSTATUS <> 'C'");
            sbr.AppendLine(" ");
            sbr.AppendLine(" UPDATE #TMPFULLDETAIL SET FSRENTRYID = NULL, FSRBILLNO = NULL, FSRQTY = 0, FSRAUXQTY = 0, FSRPRICE = 0, FSRAMOUNT = 0 ");
            sbr.AppendLine(" WHERE FTSDRSTATUS <> 'C'");
            sbr.AppendLine(" ");
            // A distribution return counts only once its status is 'C'; otherwise its quantity,
            // auxiliary quantity, price and amount drop to 0 before the sums.
            sbr.AppendLine(" UPDATE #TMPFULLDETAIL SET FCDRENTRYID = NULL, FCDRBILLNO = NULL, FCDRQTY = 0, FCDRAUXQTY = 0, FCDRPRICE = 0, FCDRAMOUNT = 0 ");
            sbr.AppendLine(" WHERE FTSRSTATUS <> 'C'");

            #region 把重复的都合计
            // The joins fan out: one outstock entry can pair with several receipts, each receipt
            // with several store returns, and each of those with several distribution returns.
            // Four stages undo this from the innermost document outward. Each stage sums one
            // document's columns while grouping by the columns of the documents still kept, so a
            // figure is added once per distinct combination. #TMPSUM1 sums the distribution return
            // columns across return entries for each receipt and store return entry.
            sbr.AppendLine("SELECT ");
            sbr.AppendLine("FID, FCDOUTSTOCKBILLNO, FCDOENTRYID, ");
            sbr.AppendLine("FCDOUTORGID, FCDORGNAME, FRECORGID, FRECORGNAME, FRECDEPTID, FRECDEPTNAME, FCDUORGID, FCDUORGNAME, FSRORGID, FSRORGNAME, FCDRORGID, FCDRORGNAME,");
            sbr.AppendLine("FMATERIALID, FMATERIALNO, FMATERIALNAME, FCDOUNITID, FCDOUNITNAME, FCDOQTY, FCDOAUXUNITID, FCDOAUXUNITNAME, FCDOAUXQTY, ");
            sbr.AppendLine("FCDOPRICE, FCDOAMOUNT, FCDOALLAMOUNT, FCDOCOSTPRICE, FCDOCOSTAMOUNT,");
            sbr.AppendLine("FRECENTRYID, FRECBILLNO, FRECQTY, FRECAUXQTY, FRECPRICE, FRECAMOUNT,");
            sbr.AppendLine("FCDUENTRYID, FCDUBILLNO, FCDUQTY, FCDUAUXQTY, FCDUPRICE, FCDUAMOUNT,");
            sbr.AppendLine("FSRENTRYID, FSRBILLNO, FSRQTY, FSRAUXQTY, FSRPRICE, FSRAMOUNT,");
            // Prices are recomputed from the sums rather than averaged. Returns of 3 at amount 30
            // and 2 at amount 25 give quantity 5, amount 55 and price 11. A zero total quantity
            // gives price 0 instead of a division error.
            sbr.AppendLine("SUM(FCDRQTY) AS FCDRQTY, SUM(FCDRAUXQTY) AS FCDRAUXQTY, ");
            sbr.AppendLine("CASE SUM(FCDRQTY) WHEN 0 THEN 0 ELSE SUM(FCDRAMOUNT) / SUM(FCDRQTY) END AS FCDRPRICE,  ");
            sbr.AppendLine("SUM(FCDRAMOUNT) AS FCDRAMOUNT,  ");
            sbr.AppendLine("CASE SUM(FCDRQTY) WHEN 0 THEN 0 ELSE SUM(FCDRCOSTAMOUNT) / SUM(FCDRQTY) END AS FCDRCOSTPRICE,  ");
            sbr.AppendLine("SUM(FCDRCOSTAMOUNT) AS FCDRCOSTAMOUNT ");
            sbr.AppendLine("INTO #TMPSUM1");
            sbr.AppendLine("FROM #TMPFULLDETAIL");
            // FCDRORGID stays in the key, so returns from different distribution orgs remain
            // separate rows here and through every later stage.
            sbr.AppendLine("GROUP BY FID, FCDOUTSTOCKBILLNO, FCDOENTRYID, ");
            sbr.AppendLine("FCDOUTORGID, FCDORGNAME, FRECORGID, FRECORGNAME, FRECDEPTID, FRECDEPTNAME, FCDUORGID, FCDUORGNAME, FSRORGID, FSRORGNAME, FCDRORGID, FCDRORGNAME,");
            sbr.AppendLine("FMATERIALID, FMATERIALNO, FMATERIALNAME, FCDOUNITID, FCDOUNITNAME, FCDOQTY, FCDOAUXUNITID, FCDOAUXUNITNAME, FCDOAUXQTY, ");
            sbr.AppendLine("FCDOPRICE, FCDOAMOUNT, FCDOALLAMOUNT, FCDOCOSTPRICE, FCDOCOSTAMOUNT,");
            sbr.AppendLine("FRECENTRYID, FRECBILLNO, FRECQTY, FRECAUXQTY, FRECPRICE, FRECAMOUNT,");
            sbr.AppendLine("FCDUENTRYID, FCDUBILLNO, FCDUQTY, FCDUAUXQTY, FCDUPRICE, FCDUAMOUNT,");
            sbr.AppendLine("FSRENTRYID, FSRBILLNO, FSRQTY, FSRAUXQTY, FSRPRICE, FSRAMOUNT");
            sbr.AppendLine("");
            // #TMPSUM2 drops the store return entry from the key and sums its columns; the
            // distribution return columns are summed again to merge rows that differed only by
            // store return entry.
            sbr.AppendLine("SELECT ");
            sbr.AppendLine("FID, FCDOUTSTOCKBILLNO, FCDOENTRYID, ");
            sbr.AppendLine("FCDOUTORGID, FCDORGNAME, FRECORGID, FRECORGNAME, FRECDEPTID, FRECDEPTNAME, FCDUORGID, FCDUORGNAME, FSRORGID, FSRORGNAME, FCDRORGID, FCDRORGNAME,");
            sbr.AppendLine("FMATERIALID, FMATERIALNO, FMATERIALNAME, FCDOUNITID, FCDOUNITNAME, FCDOQTY, FCDOAUXUNITID, FCDOAUXUNITNAME, FCDOAUXQTY, ");
            sbr.AppendLine("FCDOPRICE, FCDOAMOUNT, FCDOALLAMOUNT, FCDOCOSTPRICE, FCDOCOSTAMOUNT,");
            sbr.AppendLine("FRECENTRYID, FRECBILLNO, FRECQTY, FRECAUXQTY, FRECPRICE, FRECAMOUNT,");
            sbr.AppendLine("FCDUENTRYID, FCDUBILLNO, FCDUQTY, FCDUAUXQTY, FCDUPRICE, FCDUAMOUNT,");
            sbr.AppendLine("SUM(FSRQTY) AS FSRQTY, SUM(FSRAUXQTY) AS FSRAUXQTY,  ");
            sbr.AppendLine("CASE SUM(FSRQTY) WHEN 0 THEN 0 ELSE SUM(FSRAMOUNT) / SUM(FSRQTY) END AS FSRPRICE,  ");
            sbr.AppendLine("SUM(FSRAMOUNT) AS FSRAMOUNT, ");
            sbr.AppendLine("SUM(FCDRQTY) AS FCDRQTY, SUM(FCDRAUXQTY) AS FCDRAUXQTY, ");
            sbr.AppendLine("CASE SUM(FCDRQTY) WHEN 0 THEN 0 ELSE SUM(FCDRAMOUNT) / SUM(FCDRQTY) END AS FCDRPRICE,  ");
            sbr.AppendLine("SUM(FCDRAMOUNT) AS FCDRAMOUNT,  ");
            sbr.AppendLine("CASE SUM(FCDRQTY) WHEN 0 THEN 0 ELSE SUM(FCDRCOSTAMOUNT) / SUM(FCDRQTY) END AS FCDRCOSTPRICE,  ");
            sbr.AppendLine("SUM(FCDRCOSTAMOUNT) AS FCDRCOSTAMOUNT ");
            sbr.AppendLine("INTO #TMPSUM2");
            sbr.AppendLine("FROM #TMPSUM1");
            sbr.AppendLine("GROUP BY FID, FCDOUTSTOCKBILLNO, FCDOENTRYID, ");
            sbr.AppendLine("FCDOUTORGID, FCDORGNAME, FRECORGID, FRECORGNAME, FRECDEPTID, FRECDEPTNAME, FCDUORGID, FCDUORGNAME, FSRORGID, FSRORGNAME, FCDRORGID, FCDRORGNAME,");
            sbr.AppendLine("FMATERIALID, FMATERIALNO, FMATERIALNAME, FCDOUNITID, FCDOUNITNAME, FCDOQTY, FCDOAUXUNITID, FCDOAUXUNITNAME, FCDOAUXQTY, ");
            sbr.AppendLine("FCDOPRICE, FCDOAMOUNT, FCDOALLAMOUNT, FCDOCOSTPRICE, FCDOCOSTAMOUNT,");
            sbr.AppendLine("FRECENTRYID, FRECBILLNO, FRECQTY, FRECAUXQTY, FRECPRICE, FRECAMOUNT,");
            sbr.AppendLine("FCDUENTRYID, FCDUBILLNO, FCDUQTY, FCDUAUXQTY, FCDUPRICE, FCDUAMOUNT,");
            sbr.AppendLine("FSRENTRYID, FSRBILLNO, FSRQTY, FSRAUXQTY, FSRPRICE, FSRAMOUNT");
            sbr.AppendLine("");
            // #TMPSUM3 drops the exception entry from the key and sums its columns. FCDUENTRYID
            // always equals FRECENTRYID, both being TSAE.FENTRYID, so rows stay one per receipt
            // entry and the other sums are carried forward.
            sbr.AppendLine("SELECT ");
            sbr.AppendLine("FID, FCDOUTSTOCKBILLNO, FCDOENTRYID, ");
            sbr.AppendLine("FCDOUTORGID, FCDORGNAME, FRECORGID, FRECORGNAME, FRECDEPTID, FRECDEPTNAME, FCDUORGID, FCDUORGNAME, FSRORGID, FSRORGNAME, FCDRORGID, FCDRORGNAME,");
            sbr.AppendLine("FMATERIALID, FMATERIALNO, FMATERIALNAME, FCDOUNITID, FCDOUNITNAME, FCDOQTY, FCDOAUXUNITID, FCDOAUXUNITNAME, FCDOAUXQTY, ");
            sbr.AppendLine("FCDOPRICE, FCDOAMOUNT, FCDOALLAMOUNT, FCDOCOSTPRICE, FCDOCOSTAMOUNT,");
            sbr.AppendLine("FRECENTRYID, FRECBILLNO, FRECQTY, FRECAUXQTY, FRECPRICE, FRECAMOUNT,");
            sbr.AppendLine("SUM(FCDUQTY) AS FCDUQTY, SUM(FCDUAUXQTY) AS FCDUAUXQTY,  ");
            sbr.AppendLine("CASE SUM(FCDUQTY) WHEN 0 THEN 0 ELSE SUM(FCDUAMOUNT) / SUM(FCDUQTY) END AS FCDUPRICE,  ");
            sbr.AppendLine("SUM(FCDUAMOUNT) AS FCDUAMOUNT, ");
            sbr.AppendLine("SUM(FSRQTY) AS FSRQTY, SUM(FSRAUXQTY) AS FSRAUXQTY,  ");
            sbr.AppendLine("CASE SUM(FSRQTY) WHEN 0 THEN 0 ELSE SUM(FSRAMOUNT) / SUM(FSRQTY) END AS FSRPRICE,  ");
            sbr.AppendLine("SUM(FSRAMOUNT) AS FSRAMOUNT, ");
            sbr.AppendLine("SUM(FCDRQTY) AS FCDRQTY, SUM(FCDRAUXQTY) AS FCDRAUXQTY, ");
            sbr.AppendLine("CASE SUM(FCDRQTY) WHEN 0 THEN 0 ELSE SUM(FCDRAMOUNT) / SUM(FCDRQTY) END AS FCDRPRICE,  ");
            sbr.AppendLine("SUM(FCDRAMOUNT) AS FCDRAMOUNT,  ");
            sbr.AppendLine("CASE SUM(FCDRQTY) WHEN 0 THEN 0 ELSE SUM(FCDRCOSTAMOUNT) / SUM(FCDRQTY) END AS FCDRCOSTPRICE,  ");
            sbr.AppendLine("SUM(FCDRCOSTAMOUNT) AS FCDRCOSTAMOUNT ");
            sbr.AppendLine("INTO #TMPSUM3");
            sbr.AppendLine("FROM #TMPSUM2");
            sbr.AppendLine("GROUP BY FID, FCDOUTSTOCKBILLNO, FCDOENTRYID, ");
            sbr.AppendLine("FCDOUTORGID, FCDORGNAME, FRECORGID, FRECORGNAME, FRECDEPTID, FRECDEPTNAME, FCDUORGID, FCDUORGNAME, FSRORGID, FSRORGNAME, FCDRORGID, FCDRORGNAME,");
            sbr.AppendLine("FMATERIALID, FMATERIALNO, FMATERIALNAME, FCDOUNITID, FCDOUNITNAME, FCDOQTY, FCDOAUXUNITID, FCDOAUXUNITNAME, FCDOAUXQTY, ");
            sbr.AppendLine("FCDOPRICE, FCDOAMOUNT, FCDOALLAMOUNT, FCDOCOSTPRICE, FCDOCOSTAMOUNT,");
            sbr.AppendLine("FRECENTRYID, FRECBILLNO, FRECQTY, FRECAUXQTY, FRECPRICE, FRECAMOUNT");
            sbr.AppendLine("");
            // #TMPSUM4 drops the receipt entry, leaving one row per outstock entry for each
            // combination of the org columns still in the key, with every downstream document
            // summed.
            sbr.AppendLine("SELECT ");
            sbr.AppendLine("FID, FCDOUTSTOCKBILLNO, FCDOENTRYID, ");
            sbr.AppendLine("FCDOUTORGID, FCDORGNAME, FRECORGID, FRECORGNAME, FRECDEPTID, FRECDEPTNAME, FCDUORGID, FCDUORGNAME, FSRORGID, FSRORGNAME, FCDRORGID, FCDRORGNAME,");
            sbr.AppendLine("FMATERIALID, FMATERIALNO, FMATERIALNAME, FCDOUNITID, FCDOUNITNAME, FCDOAUXUNITID, FCDOAUXUNITNAME, ");
            sbr.AppendLine("FCDOQTY, FCDOAUXQTY, FCDOPRICE, FCDOAMOUNT, FCDOALLAMOUNT, FCDOCOSTPRICE, FCDOCOSTAMOUNT,");
            sbr.AppendLine("SUM(FRECQTY) AS FRECQTY, SUM(FRECAUXQTY) AS FRECAUXQTY,  ");
            sbr.AppendLine("CASE SUM(FRECQTY) WHEN 0 THEN 0 ELSE SUM(FRECAMOUNT) / SUM(FRECQTY) END AS FRECPRICE,  ");
            sbr.AppendLine("SUM(FRECAMOUNT) AS FRECAMOUNT, ");
            sbr.AppendLine("SUM(FCDUQTY) AS FCDUQTY, SUM(FCDUAUXQTY) AS FCDUAUXQTY,  ");
            sbr.AppendLine("CASE SUM(FCDUQTY) WHEN 0 THEN 0 ELSE SUM(FCDUAMOUNT) / SUM(FCDUQTY) END AS FCDUPRICE,  ");
            sbr.AppendLine("SUM(FCDUAMOUNT) AS FCDUAMOUNT, ");
            sbr.AppendLine("SUM(FSRQTY) AS FSRQTY, SUM(FSRAUXQTY) AS FSRAUXQTY,  ");
            sbr.AppendLine("CASE SUM(FSRQTY) WHEN 0 THEN 0 ELSE SUM(FSRAMOUNT) / SUM(FSRQTY) END AS FSRPRICE,  ");
            sbr.AppendLine("SUM(FSRAMOUNT) AS FSRAMOUNT, ");
            sbr.AppendLine("SUM(FCDRQTY) AS FCDRQTY, SUM(FCDRAUXQTY) AS FCDRAUXQTY, ");
            sbr.AppendLine("CASE SUM(FCDRQTY) WHEN 0 THEN 0 ELSE SUM(FCDRAMOUNT) / SUM(FCDRQTY) END AS FCDRPRICE,  ");
            sbr.AppendLine("SUM(FCDRAMOUNT) AS FCDRAMOUNT,  ");
            sbr.AppendLine("CASE SUM(FCDRQTY) WHEN 0 THEN 0 ELSE SUM(FCDRCOSTAMOUNT) / SUM(FCDRQTY) END AS FCDRCOSTPRICE,  ");
            sbr.AppendLine("SUM(FCDRCOSTAMOUNT) AS FCDRCOSTAMOUNT ");
            sbr.AppendLine("INTO #TMPSUM4");
            sbr.AppendLine("FROM #TMPSUM3");
            sbr.AppendLine("GROUP BY FID, FCDOUTSTOCKBILLNO, FCDOENTRYID, ");
            sbr.AppendLine("FCDOUTORGID, FCDORGNAME, FRECORGID, FRECORGNAME, FRECDEPTID, FRECDEPTNAME, FCDUORGID, FCDUORGNAME, FSRORGID, FSRORGNAME, FCDRORGID, FCDRORGNAME,");
            sbr.AppendLine("FMATERIALID, FMATERIALNO, FMATERIALNAME, FCDOUNITID, FCDOUNITNAME, FCDOQTY, FCDOAUXUNITID, FCDOAUXUNITNAME, FCDOAUXQTY, ");
            sbr.AppendLine("FCDOPRICE, FCDOAMOUNT, FCDOALLAMOUNT, FCDOCOSTPRICE, FCDOCOSTAMOUNT");
            sbr.AppendLine("");
            #endregion

            // The bill number is always the first sort key; any user sort string follows it after
            // a comma.
            sumOrderby = "FCDOUTSTOCKBILLNO";

            if (filter.FilterParameter.SortString.Length > 0)
            {
                sumOrderby = sumOrderby + "," + filter.FilterParameter.SortString;
            }

            // KSQL_SEQ is an inherited member set here; the output SELECT below uses it to add the
            // FIDENTITYID row number, numbered in sumOrderby order.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);

            // FFORMID is a constant, so every row carries the form id 'SAL_OUTSTOCK' in the column
            // Initialize registers as the form id field.
            sbr.AppendLine("SELECT 'SAL_OUTSTOCK' AS FFORMID, FID, FCDOUTSTOCKBILLNO, FCDOENTRYID, ");
            sbr.AppendLine("FCDOUTORGID, FCDORGNAME, FRECORGID, FRECORGNAME, FRECDEPTID, FRECDEPTNAME, FCDUORGID, FCDUORGNAME, FSRORGID, FSRORGNAME, FCDRORGID, FCDRORGNAME,");
            sbr.AppendLine("FMATERIALID, FMATERIALNO, FMATERIALNAME, FCDOUNITID, FCDOUNITNAME, FCDOQTY, FCDOAUXUNITID, FCDOAUXUNITNAME, FCDOAUXQTY, ");
            sbr.AppendLine("FCDOPRICE, FCDOAMOUNT, FCDOALLAMOUNT, FCDOCOSTPRICE, FCDOCOSTAMOUNT,");
            sbr.AppendLine("FRECQTY, FRECAUXQTY, FRECPRICE, FRECAMOUNT,");
            sbr.AppendLine("FCDUQTY, FCDUAUXQTY, FCDUPRICE, FCDUAMOUNT,");
            sbr.AppendLine("FSRQTY, FSRAUXQTY, FSRPRICE, FSRAMOUNT,");
            sbr.AppendLine("FCDRQTY, FCDRAUXQTY, FCDRPRICE, FCDRAMOUNT, FCDRCOSTPRICE, FCDRCOSTAMOUNT,");
            // In-transit receipt is shipped minus received minus abnormal. Shipping 10, receiving
            // 7 and reporting 1 abnormal leaves 2; with amounts 100, 70 and 10 the in-transit
            // amount is 20 and its price 20 / 2 = 10. A zero difference gives price 0.
            sbr.AppendLine("FCDOQTY - FRECQTY - FCDUQTY AS FRECUQTY,");
            sbr.AppendLine("FCDOAUXQTY - FRECAUXQTY - FCDUAUXQTY AS FRECUAUXQTY,");
            sbr.AppendLine("CASE FCDOQTY - FRECQTY - FCDUQTY WHEN 0 THEN 0 ELSE (FCDOAMOUNT - FRECAMOUNT - FCDUAMOUNT)/(FCDOQTY - FRECQTY - FCDUQTY) END AS FRECUPRICE,");
            sbr.AppendLine("FCDOAMOUNT - FRECAMOUNT - FCDUAMOUNT AS FRECUAMOUNT,");
            // In-transit return is abnormal plus store-returned minus distribution-returned: 1
            // abnormal and 2 store-returned against 2 returned to distribution leaves 1 still on
            // its way back.
            sbr.AppendLine("FCDUQTY + FSRQTY - FCDRQTY AS FRETUQTY,");
            sbr.AppendLine("FCDUAUXQTY + FSRAUXQTY - FCDRAUXQTY AS FRETUAUXQTY,");
            sbr.AppendLine("CASE FCDUQTY + FSRQTY - FCDRQTY WHEN 0 THEN 0 ELSE (FCDUAMOUNT + FSRAMOUNT - FCDRAMOUNT) / (FCDUQTY + FSRQTY - FCDRQTY) END AS FRETUPRICE,");
            sbr.AppendLine("FCDUAMOUNT + FSRAMOUNT - FCDRAMOUNT AS FRETUAMOUNT,");
            // Every row carries 2 as its quantity, price and amount decimal places.
            sbr.AppendLine("2 AS FQtyDecimal,2 AS FPriceDecimal, 2 AS FAmountDecimal");
            // tableName is created here by SELECT INTO with the row number added; after the drops
            // below it is the only table the script leaves.
            sbr.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, "#TMPSUM4"));
            sbr.AppendLine("WHERE 1=1");
            // IsDisplay0 is compared with the text True, the ToString of a true boolean. When it
            // matches, rows where both in-transit quantities are 0 are left out.
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            if (customFilter["IsDisplay0"].ToString() == "True")
            {
                sbr.AppendLine("AND (FCDOQTY - FRECQTY - FCDUQTY <> 0 OR FCDUQTY + FSRQTY - FCDRQTY <> 0)");
            }

            // The intermediate tables are dropped inside the same batch, so the next build can
            // create them again under the same names.
            sbr.AppendLine("DROP TABLE #TMPFULLDETAIL");
            sbr.AppendLine("DROP TABLE #TMPSUM1");
            sbr.AppendLine("DROP TABLE #TMPSUM2");
            sbr.AppendLine("DROP TABLE #TMPSUM3");
            sbr.AppendLine("DROP TABLE #TMPSUM4");
            return sbr.ToString();
        }

        /// <summary>
        /// 过滤条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetWhere(IRptParams filter)
        {
            // Builds the base filter as text appended after WHERE 1=1; each fragment starts with
            // AND and refers to the aliases TS and TM of the detail query.
            var sbr = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;

            // 组织过滤
            if (GetDataByKey(customFilter, "CDOrgId").Length > 0)
            {
                // Without a distribution org the query returns nothing, because the else branch
                // appends 1<>1; the date range is applied only inside this branch.
                sbr.AppendLine(string.Format(" AND TS.FCDORGID IN ({0})", ToIdList(customFilter["CDOrgId"].ToString())));
                //销售出库的时间
                sbr.AppendLine(string.Format(" AND TS.FDATE >= '{0}' AND TS.FDATE < DATEADD(DD, 1, '{1}') ", Convert.ToDateTime(GetDataByKey(customFilter, "BeginDate")).ToShortDateString(), Convert.ToDateTime(GetDataByKey(customFilter, "EndDate")).ToShortDateString()));
            }
            else
            {
                sbr.AppendLine(" AND 1<>1");
            }

            // 门店过滤
            if (GetDataByKey(customFilter, "ShopOrgId").Length > 0)
            {
                // The store filter limits the outstock's receiving org and uses the same id list
                // conversion.
                sbr.AppendLine(string.Format(" AND TS.FRECORGID IN ({0})", ToIdList(customFilter["ShopOrgId"].ToString())));
            }

            // 物料范围过滤
            if (customFilter["BeginMaterialId_id"].ToString() != "0")
            {
                // An _id of 0 means no material was chosen. Otherwise the chosen material's number
                // becomes a bound compared as text, with single quotes doubled.
                sbr.AppendLine(string.Format(" AND TM.FNUMBER >= '{0}'", ((DynamicObject)customFilter["BeginMaterialId"])["Number"].ToString().Replace("'", "''")));
            }
            if (customFilter["EndMaterialId_id"].ToString() != "0")
            {
                sbr.AppendLine(string.Format(" AND TM.FNUMBER <= '{0}'", ((DynamicObject)customFilter["EndMaterialId"])["Number"].ToString().Replace("'", "''")));
            }

            // 单号过滤
            if (customFilter["BeginBillNo"] != null)
            {
                // Bill number bounds are checked only for null, so a non-null empty value still
                // adds the condition FBILLNO >= ''.
                sbr.AppendLine(" AND TS.FBILLNO >= '" + customFilter["BeginBillNo"].ToString().Replace("'", "''") + "'");
            }
            if (customFilter["EndBillNo"] != null)
            {
                sbr.AppendLine(" AND TS.FBILLNO <= '" + customFilter["EndBillNo"].ToString().Replace("'", "''") + "'");
            }

            // 单据过滤
            if (customFilter["BillStatus"].ToString().ToUpper() != "ALL")
            {
                // Any value other than ALL, in any letter case, is compared with the outstock
                // header's document status.
                sbr.AppendLine(" AND TS.FDOCUMENTSTATUS = '" + customFilter["BillStatus"].ToString().Replace("'", "''") + "'");
            }

            return sbr.ToString();
        }

        /// <summary>
        /// 将逗号分隔的内码串转换为整数内码列表
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string ToIdList(string value)
        {
            // Each part must parse as a whole number, or long.Parse throws; empty parts are
            // skipped. ' 101, 102,' gives 101,102, and text with no ids gives 0, so IN (0) stays
            // valid SQL.
            List<string> ids = new List<string>();
            foreach (string part in value.Split(','))
            {
                string item = part.Trim();
                if (item.Length == 0)
                {
                    continue;
                }
                // Parsing and reprinting with the invariant culture means only the digits of a
                // number reach the SQL text.
                ids.Add(long.Parse(item, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (ids.Count == 0)
            {
                ids.Add("0");
            }
            return string.Join(",", ids.ToArray());
        }

        /// <summary>
        /// 获取高级查询过滤条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string getAdvancedWhere(IRptParams filter)
        {
            string advFilterStr = "";

            // Takes the platform's advanced filter string and renames report column names to the
            // detail query's source expressions, so it can run in that WHERE clause; the org and
            // material name columns become name comparisons.
            advFilterStr = filter.FilterParameter.FilterString.Trim();
            // The replacements are plain text substitutions, applied in this order.
            advFilterStr = advFilterStr.Replace("FCDOBILLNO", "TS.FBILLNO");
            advFilterStr = advFilterStr.Replace("FCDOORGID ", "TORGL.FNAME");
            advFilterStr = advFilterStr.Replace("FRECORGID", "TORGL2.FNAME");
            advFilterStr = advFilterStr.Replace("FMATERIALNO", "TM.FNUMBER");
            advFilterStr = advFilterStr.Replace("FMATERIALNAME", "TML.FNAME");

            // An empty filter stays empty, so nothing is added after GetWhere.
            if (advFilterStr != "")
            {
                advFilterStr = " AND " + advFilterStr;
            }

            return advFilterStr;
        }
        /// <summary>
        /// 获取SUM列集合
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Lists the columns the grid totals: quantity, auxiliary quantity and amount of each
            // section, including the two in-transit differences. Prices are not listed, as a total
            // of unit prices would not be a price.
            List<SummaryField> list = new List<SummaryField>();
            SummaryField item = new SummaryField("FCDOQTY", BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FCDOAUXQTY", BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FCDOAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FRECQTY", BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FRECAUXQTY", BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FRECAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FCDUQTY", BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FCDUAUXQTY", BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FCDUAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FSRQTY", BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FSRAUXQTY", BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FSRAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FCDRQTY", BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FCDRAUXQTY", BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FCDRAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FRECUQTY", BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FRECUAUXQTY", BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FRECUAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FRETUQTY", BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FRETUAUXQTY", BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FRETUAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            return list;
        }
    }
}
