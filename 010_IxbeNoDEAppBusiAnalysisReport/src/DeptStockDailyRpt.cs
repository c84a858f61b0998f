/*
 * Serves a paged daily report of material receipts and issues, where each page stands for one
 * stock-organization and owner row held in CacheDataList. Initialize sets the report properties
 * and calls the inherited table-setup helpers, and GetReportHeaders builds a column tree of twelve
 * descriptive columns plus thirty column groups. GetList checks the StockOrgId filter and calls
 * the loaders only while the cache is empty. For each page, BuilderReportSqlAndTempTable reads the
 * cached row at CurrentPosition, runs two SQL batches, then copies tmpRptTbl into the platform's
 * table with row numbers and empties tmpRptTbl. GetReportData then rewrites auxiliary-property
 * text on the loaded rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Data;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.App.Data;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.Core.BD;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 门店物料收发日报
    /// </summary>
    [Description("餐饮物料收发日报表服务端插件"), DisplayName("餐饮物料收发日报表")]
    public class DeptStockDailyRpt : IxbeNo.DE.App.BusiAnalysis.Report.DeptStockDailyRptCommon
    {
        /// <summary>
        /// 只显示汇总行
        /// </summary>
        bool onlyShowSummary = false;

        private string sumOrderby = String.Empty;

        /// <summary>
        /// 单据汇总依据
        /// </summary>
        protected DeptStockRptEnums.Enu_SummaryBasis summaryBasis;

        /// <summary>
        /// Runs before any header or data call on this instance. base.Initialize comes first, so
        /// every ReportProperty assignment below replaces whatever the base class set. The
        /// table-creation helpers run only after the properties are configured, and RegisterRptBill
        /// comes last. The bill key string passed to RegisterRptBill is the same one BuildRptHeader
        /// later passes to IsCanViewAmount, so the two literals have to be changed together.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            //是否汇总打开报表
            base.ReportProperty.IsGroupSummary = true;
            // The report type is assigned after base.Initialize, so this value wins over any type
            // the base class chose.
            base.ReportProperty.ReportType = Kingdee.BOS.Core.Report.ReportType.REPORTTYPE_MOVE;
            // FormIdFieldName and BillKeyFieldName refer to result columns only by their text,
            // FFORMID and FBILLID. The table that SetRptDate builds from GetRptFieldSql therefore
            // has to contain columns with exactly these names.
            base.ReportProperty.FormIdFieldName = "FFORMID";
            base.ReportProperty.BillKeyFieldName = "FBILLID";
            //报表标题
            base.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("餐饮物料收发日报表", "016003000000170", SubSystemType.SCM), this.Context.UserLocale.LCID);
            //设置主键 
            base.ReportProperty.PrimaryKeyFieldName = "FBILLNO";
            //替换字段信息
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns = new Dictionary<string, string>();
            // Each pair links an ID column to a name column carrying its display text; for example
            // the header column FMATERIALID, captioned as material name, is paired with
            // FMATERIALNAME. Both columns of a pair have to be present in the result table.
            // Dictionary.Add throws on a repeated key, so each ID column can be registered once;
            // the dictionary is recreated just above, so a repeated Initialize starts from an
            // empty one.
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FMATERIALID", "FMATERIALNAME");
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FMATERIALTYPEID", "FMATERIALTYPENAME");
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FMATERIALGROUPID", "FMATERIALGROUPNAME");
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FSTOCKID", "FSTOCKNAME");
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FSTOCKERID", "FSTOCKERNAME");
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FSTOCKERGROUPID", "FSTOCKERGROUPNAME");
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FDEPTID", "FDEPTNAME");
            //设置小数位参数,必须要设
            SetDecimalControl();
            //数据表创建工作
            CreateDataTbl();
            //全量表
            CreateFullTbl();
            //创建报表结果表
            CreateListTbl();
            //注册业务单据
            RegisterRptBill("STK_StockDailyRpt");
        }

        /// <summary>
        /// 报表标题
        /// </summary>
        /// <param name="filter"></param>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // The title comes entirely from the inherited BuildRptTitle with the same filter;
            // nothing page-specific is added here.
            return base.BuildRptTitle(filter);
        }

        /// <summary>
        /// 报表表头
        /// </summary>
        /// <param name="filter"></param>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            SetSumFilter(filter);
            // BuildRptHeader recomputes canViewAmount every time headers are requested, so the set
            // of amount columns follows the user's permission at that call and not the value at
            // Initialize.
            return this.BuildRptHeader(filter);
        }

        /// <summary>
        /// 得到所有数据
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override DataTable GetList(IRptParams filter)
        {
            //获取自定义过滤条件
            DynamicObject objFilter = filter.FilterParameter.CustomFilter;
            // A refresh request calls TrunCateFullData before any other check, so it runs even
            // when the organization filter below turns out to be blank.
            if (filter.IsRefresh)
            {
                //清空全量表
                TrunCateFullData();
            }

            // A missing value and a value whose string form is only whitespace both count as no
            // organization; for example a StockOrgId of "  " takes the early return. On that path
            // neither stkOrgIdCollect nor the cache is touched, and whatever pageDt already holds
            // is returned unchanged.
            if (objFilter["StockOrgId"] == null || string.IsNullOrWhiteSpace(objFilter["StockOrgId"].ToString()))
            {
                return pageDt;
            }
            // The organization filter is stored as text in the inherited stkOrgIdCollect field,
            // and it is set before GetOrgDate and GetPageDt are called on this instance.
            stkOrgIdCollect = objFilter["StockOrgId"].ToString();

            // Loading happens only while CacheDataList is null or empty; once it has rows, later
            // GetList calls skip both loaders and hand back the existing pageDt with no database
            // work in this method.
            if (this.CacheDataList == null || this.CacheDataList.Count == 0)
            {
                // GetOrgDate and GetPageDt run in this fixed order with the same filter.
                // BuilderReportSqlAndTempTable later reads FSTOCKORGID, FOWNERTYPEID and FOWNERID
                // from CacheDataList rows, so whatever these calls store there must carry those
                // three columns.
                GetOrgDate(filter);
                this.GetPageDt(filter);
            }

            // The same pageDt field is returned on every path, so the caller gets either the table
            // just loaded or the one left by an earlier call.
            return pageDt;
        }

        /// <summary>
        /// 翻页后的表格生产方法，会根据指定的(当前页的)结存量生产
        /// </summary>
        /// <param name="filter"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // With no cached rows there is no organization and owner to page over, so the method
            // returns before SetFilter and writes nothing into tableName.
            if (this.CacheDataList == null || this.CacheDataList.Count == 0)
            {
                return;
            }
            // SetFilter is applied first in each page call, before pagerParm is replaced and
            // before any statement list is built.
            SetFilter(filter);
            // CurrentPosition indexes CacheDataList directly, so it has to lie between 0 and Count
            // - 1; with three cached rows, positions 0, 1 and 2 select the first, second and third
            // organization-owner row.
            DataRow drPage = this.CacheDataList[filter.CurrentPosition];
            // The organization and owner ids are converted to 64-bit integers and the owner type
            // is kept as text. Convert.ToInt64 throws on DBNull, so every cached row needs both
            // ids filled. pagerParm is replaced on each page before GetSumDataSql and the later
            // builders are called in this method.
            pagerParm = new DeptStockRptPager(Convert.ToInt64(drPage["FSTOCKORGID"]), drPage["FOWNERTYPEID"].ToString(), Convert.ToInt64(drPage["FOWNERID"]));
            // A fresh list per page call keeps statements from an earlier page out of this page's
            // batches.
            List<SqlObject> sqlList = new List<SqlObject>();
            // GetSumDataSql appends its statements to sqlList rather than returning them; they go
            // to the database together as the first batch on the next line.
            GetSumDataSql(sqlList);
            // The batch runs with this report's Context, so it uses the same database connection
            // settings as the rest of the report's calls.
            DBUtils.ExecuteBatch(this.Context, sqlList);

            // Clearing the list keeps the statements already executed from being sent a second
            // time with the next batch.
            sqlList.Clear();
            // The delete and stock-quantity statements are built only after the first batch has
            // finished. GetMoreDeleteSql appends before GetUpdateStkQtySql, so within the second
            // batch the deletes are queued ahead of the updates.
            this.GetMoreDeleteSql(sqlList);
            this.GetUpdateStkQtySql(sqlList);
            DBUtils.ExecuteBatch(this.Context, sqlList);
            // Runs last, after both batches, because it copies whatever tmpRptTbl holds at this
            // point into tableName and then empties tmpRptTbl.
            SetRptDate(tableName);
        }

        /// <summary>
        /// The inherited GetReportData loads rows from tablename, the table SetRptDate filled for
        /// the current page; the result then passes through GetThisRptPageData, which changes only
        /// FAUXPROP values in place and returns the same DataTable instance.
        /// </summary>
        protected override System.Data.DataTable GetReportData(string tablename, IRptParams filter)
        {
            //取得结果数据
            var dt = base.GetReportData(tablename, filter);

            //扫尾工作、处理数据
            return GetThisRptPageData(dt);

        }

        /// <summary>
        /// 返回明细列表需要进行汇总的字段和汇总类型，客户端使用
        /// 
        /// 例子：如果需要对gridView中FQty和FBASEQTY进行汇总，其余列分组显示
        /// List[0]表示FQty列进行汇总，List[1]表示FBASEQTY列进行汇总
        /// 
        ///  List<SummaryField> list = new List<SummaryField>();
        ///  SummaryField summaryField = new SummaryField("FQty",Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
        ///  list.Add(summaryField);
        ///  summaryField = new SummaryField("FBASEQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
        ///  list.Add(summaryField);
        ///  return list;
        /// </summary>
        /// <param name="filter"></param>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {

            // Lists 120 fields, thirty groups of four, each summed with Enu_SummaryType.SUM. Every
            // group follows one naming pattern, FBASE<code>QTY, FSTOCK<code>QTY, FSEC<code>QTY and
            // F<code>AMOUNT; for the code ZBRK that gives FBASEZBRKQTY, FSTOCKZBRKQTY, FSECZBRKQTY
            // and FZBRKAMOUNT. The groups appear in the same order as the column groups in
            // BuildRptHeader, and the filter argument is not read.
            List<SummaryField> lstField = new List<SummaryField>();
            // Summary fields name columns only by their text, so a column renamed in
            // BuildRptHeader or in the result table has to be renamed here as well.
            SummaryField summaryField = new SummaryField("FBASEZBRKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKZBRKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECZBRKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FZBRKAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            // Each SummaryField is created fresh and added before the variable is reassigned, so
            // reusing summaryField never changes an entry already in the list.
            summaryField = new SummaryField("FBASEMDSHQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKMDSHQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECMDSHQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FMDSHAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASEQTRKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKQTRKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECQTRKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FQTRKAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASEPYRKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKPYRKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECPYRKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FPYRKAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            // The ZZCXIN fields belong to the first of two groups that BuildRptHeader gives the
            // same caption; the second group uses ZZCXOUT names further down, and these names are
            // the only thing telling them apart.
            summaryField = new SummaryField("FBASEZZCXINQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKZZCXINQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECZZCXINQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FZZCXINAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);


            summaryField = new SummaryField("FBASEDBRKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKDBRKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECDBRKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FDBRKAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);


            summaryField = new SummaryField("FBASEZBTHQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKZBTHQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECZBTHQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FZBTHAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASEMDTHQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKMDTHQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECMDTHQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FMDTHAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASEQTCKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKQTCKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECQTCKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FQTCKAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASEPKSHQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKPKSHQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECPKSHQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FPKSHAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            // Second group sharing the ZZCXIN group's header caption; keep the OUT suffix
            // consistent with BuildRptHeader so the sums land on the right columns.
            summaryField = new SummaryField("FBASEZZCXOUTQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKZZCXOUTQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECZZCXOUTQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FZZCXOUTAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASEDBCKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKDBCKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECDBCKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FDBCKAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASEBSCKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKBSCKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECBSCKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FBSCKAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASECLHYQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKCLHYQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECCLHYQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FCLHYAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASEJDSCRKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKJDSCRKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECJDSCRKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FJDSCRKAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASEJDSCTLQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKJDSCTLQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECJDSCTLQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FJDSCTLAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASEZJDBQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKZJDBQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECZJDBQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FZJDBAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASESCBLQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKSCBLQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECSCBLQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSCBLAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASESCRKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKSCRKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECSCRKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSCRKAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASESCLLQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKSCLLQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECSCLLQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSCLLAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASESCTLQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKSCTLQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECSCTLQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSCTLAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASESLDQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKSLDQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECSLDQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSLDAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASEXSCKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKXSCKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECXSCKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FXSCKAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASEXSTKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKXSTKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECXSTKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FXSTKAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASEPHTZQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKPHTZQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECPHTZQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FPHTZAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASESTJGQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKSTJGQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECSTJGQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTJGAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASEWWBLQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKWWBLQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECWWBLQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FWWBLAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASEWWLLQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKWWLLQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECWWLLQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FWWLLAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            summaryField = new SummaryField("FBASEWWTLQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKWWTLQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECWWTLQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FWWTLAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            // The HJ group closes the list, matching the last header group, which carries the
            // total caption; its four fields are summed exactly like every other group.
            summaryField = new SummaryField("FBASEHJQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSTOCKHJQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FSECHJQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);
            summaryField = new SummaryField("FHJAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstField.Add(summaryField);

            // A new list is built on every call, so a caller that changes the returned list does
            // not affect later calls.
            return lstField;
        }

        /// <summary>
        /// 关闭报表，该方法每次查询后均会被调用
        /// </summary>
        public override void CloseReport()
        {
            // 请在该事件中加入在每次查询完报表数据之后需要清理的逻辑代码

            // 请勿去除该事件中的基类代码
            base.CloseReport();
        }

        /// <summary>
        /// 关闭报表界面实例，该方法在报表界面关闭的时候被调用
        /// </summary>
        public override void CloseReportInstance()
        {
            //释放临时表
            this.DropTmpTbl();
            // 请在该事件中加入报表界面实例关闭的时候需要清理的逻辑代码

            // 请勿去除该事件中的基类代码
            base.CloseReportInstance();
        }

        #region 公共方法
        /// <summary>
        /// 设置过滤条件中的汇总依据
        /// </summary>
        /// <param name="filter"></param>
        private void SetSumFilter(IRptParams filter)
        {
        }
        #endregion

        #region 生成报表表头
        /// <summary>
        /// 生成报表表头
        /// </summary>
        /// <returns></returns>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            // canViewAmount is refreshed with the same bill key registered in Initialize before
            // any column is added, then checked once per group. When it is false each of the
            // thirty groups gets only its three quantity columns; when true each gets four.
            canViewAmount = IsCanViewAmount("STK_StockDailyRpt");
            // Fixed descriptive columns come first, then one child header per group. The names
            // given to AddChild have to match columns in the table SetRptDate builds.
            ReportHeader header = new ReportHeader();
            // FDATE is the only descriptive column given a storage type, SqlSmalldatetime; the
            // other eleven pass none. It is also the first ordering key of the row numbering in
            // SetRptDate.
            header.AddChild("FDATE", new LocaleValue(ResManager.LoadKDString("日期", "016053000000030", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlSmalldatetime);
            // FMATERIALID is captioned as material name because Initialize pairs it with
            // FMATERIALNAME for display; FMATERIALNO carries the material code separately and is
            // the second ordering key in SetRptDate.
            header.AddChild("FMATERIALID", new LocaleValue(ResManager.LoadKDString("物料名称", "016053000000035", SubSystemType.SCM), this.Context.UserLocale.LCID));
            header.AddChild("FMATERIALNO", new LocaleValue(ResManager.LoadKDString("物料编码", "016053000000034", SubSystemType.SCM), this.Context.UserLocale.LCID));
            header.AddChild("FMATERIALMODEL", new LocaleValue(ResManager.LoadKDString("规格型号", "016003000000046", SubSystemType.SCM), this.Context.UserLocale.LCID));
            header.AddChild("FMATERIALTYPEID", new LocaleValue(ResManager.LoadKDString("物料类别", "016003000000141", SubSystemType.SCM), this.Context.UserLocale.LCID));
            // Unlike its neighbours, this caption is a literal LocaleValue rather than a
            // LoadKDString lookup, so it shows the same text in every user locale.
            header.AddChild("FMATERIALGROUPID", new LocaleValue("物料分组", this.Context.UserLocale.LCID));
            // FAUXPROP is the column GetThisRptPageData overwrites with text from dctMtrlAuxVal
            // after the page rows have been loaded.
            header.AddChild("FAUXPROP", new LocaleValue(ResManager.LoadKDString("辅助属性", "016003000000171", SubSystemType.SCM), this.Context.UserLocale.LCID));
            header.AddChild("FSTOCKNO", new LocaleValue(ResManager.LoadKDString("仓库编码", "016003000000172", SubSystemType.SCM), this.Context.UserLocale.LCID));
            // FSTOCKID is paired with FSTOCKNAME in Initialize, while FSTOCKNO next to it shows
            // the warehouse code directly.
            header.AddChild("FSTOCKID", new LocaleValue(ResManager.LoadKDString("仓库名称", "016003000000173", SubSystemType.SCM), this.Context.UserLocale.LCID));
            // The three unit-name columns carry the same base, stock and secondary unit captions
            // that label the three quantity columns of every group.
            header.AddChild("FBASEUNITNAME", new LocaleValue(ResManager.LoadKDString("基本单位", "016003000000174", SubSystemType.SCM), this.Context.UserLocale.LCID));
            header.AddChild("FSTOCKUNITNAME", new LocaleValue(ResManager.LoadKDString("库存单位", "016003000000175", SubSystemType.SCM), this.Context.UserLocale.LCID));
            header.AddChild("FSECUNITNAME", new LocaleValue(ResManager.LoadKDString("辅助单位", "016053000000037", SubSystemType.SCM), this.Context.UserLocale.LCID));

            //----直拨入库
            ListHeader childHeader = header.AddChild();
            // Each group is an unnamed child ListHeader whose Caption is set after creation. The
            // single childHeader variable is reassigned for every group, so a group's columns must
            // all be added before the next header.AddChild() call.
            childHeader.Caption = new LocaleValue(ResManager.LoadKDString("直拨入库单", "016003000000181", SubSystemType.SCM), this.Context.UserLocale.LCID);
            // Quantity columns use SqlDecimal, and their localized captions are shared by all
            // thirty groups; only the column names differ from group to group.
            childHeader.AddChild("FBASEZBRKQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKZBRKQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECZBRKQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);

            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                // Amount columns use SqlMoney and are not added at all when canViewAmount is
                // false, so the header then has no amount column for that group.
                childHeader.AddChild("FZBRKAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----门店收货
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue(ResManager.LoadKDString("门店收货", "016003000000182", SubSystemType.SCM), this.Context.UserLocale.LCID);
            // The same shape repeats for every group below, with only caption and code changing;
            // here MDSH gives FBASEMDSHQTY, FSTOCKMDSHQTY, FSECMDSHQTY and, with amount
            // permission, FMDSHAMOUNT.
            childHeader.AddChild("FBASEMDSHQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKMDSHQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECMDSHQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FMDSHAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----其他入库
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue(ResManager.LoadKDString("其他入库", "016003000000183", SubSystemType.SCM), this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASEQTRKQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKQTRKQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECQTRKQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FQTRKAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----盘盈入库
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue(ResManager.LoadKDString("盘盈入库", "016003000000184", SubSystemType.SCM), this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASEPYRKQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKPYRKQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECPYRKQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FPYRKAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----组装拆卸
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue(ResManager.LoadKDString("组装拆卸", "016003000000185", SubSystemType.SCM), this.Context.UserLocale.LCID);
            // First of two groups with this caption; its columns use ZZCXIN, while the later group
            // with the same caption uses ZZCXOUT.
            childHeader.AddChild("FBASEZZCXINQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKZZCXINQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECZZCXINQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FZZCXINAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----调拨入库
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue(ResManager.LoadKDString("调拨入库", "016003000000186", SubSystemType.SCM), this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASEDBRKQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKDBRKQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECDBRKQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FDBRKAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----门店采购退货单
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue(ResManager.LoadKDString("门店采购退货单", "016003000000188", SubSystemType.SCM), this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASEZBTHQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKZBTHQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECZBTHQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FZBTHAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----门店退货
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue(ResManager.LoadKDString("门店退货", "016003000000189", SubSystemType.SCM), this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASEMDTHQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKMDTHQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECMDTHQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FMDTHAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----其他出库
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue(ResManager.LoadKDString("其他出库", "016003000000190", SubSystemType.SCM), this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASEQTCKQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKQTCKQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECQTCKQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FQTCKAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }
            //----盘亏损毁
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue(ResManager.LoadKDString("盘亏损毁", "016003000000191", SubSystemType.SCM), this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASEPKSHQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKPKSHQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECPKSHQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FPKSHAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----组装拆卸
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue(ResManager.LoadKDString("组装拆卸", "016003000000185", SubSystemType.SCM), this.Context.UserLocale.LCID);
            // Same caption as the ZZCXIN group above; only the ZZCXOUT column names distinguish
            // the two, and they must match the names in GetSummaryColumnInfo.
            childHeader.AddChild("FBASEZZCXOUTQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKZZCXOUTQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECZZCXOUTQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FZZCXOUTAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----调拨出库
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue(ResManager.LoadKDString("调拨出库", "016003000000192", SubSystemType.SCM), this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASEDBCKQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKDBCKQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECDBCKQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FDBCKAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----报损出库
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue(ResManager.LoadKDString("报损出库", "016003000000193", SubSystemType.SCM), this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASEBSCKQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKBSCKQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECBSCKQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FBSCKAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }
            //----简单加工领料单
            childHeader = header.AddChild();
            // This is the last group whose caption comes from a LoadKDString lookup.
            childHeader.Caption = new LocaleValue(ResManager.LoadKDString("简单加工领料单", "016003000000194", SubSystemType.SCM), this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASECLHYQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKCLHYQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECCLHYQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FCLHYAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----简单加工生产入库单
            childHeader = header.AddChild();
            // From this group through the last one, captions are literal LocaleValue strings
            // instead of LoadKDString lookups, so they are not read from the resource table and
            // show the same text in every locale.
            childHeader.Caption = new LocaleValue("简单生产入库单", this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASEJDSCRKQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKJDSCRKQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECJDSCRKQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FJDSCRKAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----简单生产退料单
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue("简单生产退料单", this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASEJDSCTLQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKJDSCTLQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECJDSCTLQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FJDSCTLAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----直接调拔单
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue("直接调拔单", this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASEZJDBQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKZJDBQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECZJDBQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FZJDBAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----生产补料单
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue("生产补料单", this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASESCBLQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKSCBLQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECSCBLQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FSCBLAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----生产入库单
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue("生产入库单", this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASESCRKQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKSCRKQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECSCRKQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FSCRKAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----生产领料单
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue("生产领料单", this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASESCLLQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKSCLLQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECSCLLQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FSCLLAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----生产退料单
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue("生产退料单", this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASESCTLQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKSCTLQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECSCTLQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FSCTLAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----收料单
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue("收料单", this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASESLDQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKSLDQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECSLDQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FSLDAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----销售出库单
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue("销售出库单", this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASEXSCKQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKXSCKQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECXSCKQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FXSCKAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----销售退库单
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue("销售退库单", this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASEXSTKQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKXSTKQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECXSTKQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FXSTKAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----批号调整单
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue("批号调整单", this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASEPHTZQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKPHTZQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECPHTZQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FPHTZAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----受托加工材料入库单
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue("受托加工材料入库单", this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASESTJGQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKSTJGQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECSTJGQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FSTJGAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----委外补料单
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue("委外补料单", this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASEWWBLQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKWWBLQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECWWBLQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FWWBLAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----委外领料单
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue("委外领料单", this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASEWWLLQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKWWLLQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECWWLLQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FWWLLAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----委外退料单
            childHeader = header.AddChild();
            childHeader.Caption = new LocaleValue("委外退料单", this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASEWWTLQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKWWTLQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECWWTLQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FWWTLAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            //----合计
            childHeader = header.AddChild();
            // The final group carries a literal total caption and the HJ column names; it is built
            // exactly like the others, including the amount-permission check.
            childHeader.Caption = new LocaleValue("合计", this.Context.UserLocale.LCID);
            childHeader.AddChild("FBASEHJQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000177", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSTOCKHJQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000178", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            childHeader.AddChild("FSECHJQTY", new LocaleValue(ResManager.LoadKDString("数量(辅助)", "016003000000179", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            //具有金额查看权限时才生成这些字段
            if (canViewAmount)
            {
                childHeader.AddChild("FHJAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM), this.Context.UserLocale.LCID), SqlStorageType.SqlMoney);
            }

            // The finished header holds 12 descriptive columns plus thirty groups: with amount
            // permission that is 12 + 30 × 4 = 132 leaf columns, without it 12 + 30 × 3 = 102.
            return header;
        }

        #endregion



        /// <summary>
        /// 赋值报表数据
        /// </summary>
        /// <param name="tableName"></param>
        private void SetRptDate(string tableName)
        {
            // Both statements carry empty parameter lists; the table names are placed into the SQL
            // text with string.Format.
            List<SqlObject> sqlList = new List<SqlObject>();
            StringBuilder sqlBuilder = new StringBuilder();
            // With the fixed order text the expression becomes ROW_NUMBER() OVER(ORDER BY
            // FDATE,FMATERIALNO ASC,FORDERBY ASC  ) FIDENTITYID, and it is also stored in the
            // inherited KSQL_SEQ. Rows are numbered by date, then material code, then FORDERBY;
            // FDATE has no direction, which in SQL means ascending. Two rows on the same date with
            // codes A01 and A02 get FIDENTITYID 1 and 2.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", " FDATE,FMATERIALNO ASC,FORDERBY ASC ");
            // The three key columns open the select list and the line ends with a comma, so the
            // text from GetRptFieldSql must begin with a column expression and must not end with a
            // comma, because the next line starts with ", " before the row number.
            sqlBuilder.AppendLine(" SELECT FSTOCKORGID,FOWNERTYPEID,FOWNERID,");
            sqlBuilder.AppendLine(GetRptFieldSql());
            // SELECT ... INTO creates tableName from the select list, so tableName must not exist
            // yet. Its columns are FSTOCKORGID, FOWNERTYPEID, FOWNERID, the GetRptFieldSql columns
            // and FIDENTITYID, read from tmpRptTbl.
            sqlBuilder.AppendLine(string.Format(" , {0} INTO {1} FROM {2} ", this.KSQL_SEQ, tableName, tmpRptTbl));
            sqlList.Add(new SqlObject(sqlBuilder.ToString(), new List<SqlParam>()));
            sqlBuilder.Clear();

            //清空全量表
            sqlBuilder.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));
            // The truncate is queued after the copy in the same list, so tmpRptTbl is emptied only
            // once its rows are in tableName; reversing the two would leave tableName empty. The
            // next page call therefore starts with tmpRptTbl empty.
            sqlList.Add(new SqlObject(sqlBuilder.ToString(), new List<SqlParam>()));

            //执行表头插入语句
            DBUtils.ExecuteBatch(this.Context, sqlList);
        }

        /// <summary>
        /// 整理基础资料
        /// </summary>
        /// <param name="dtPageData"></param>
        /// <returns></returns>
        private System.Data.DataTable GetThisRptPageData(DataTable dtPageData)
        {
            // Walks every row of the page once; a row that fails any test keeps the FAUXPROP value
            // it was loaded with.
            for (int i = 0; i < dtPageData.Rows.Count; i++)
            {
                // The tests run left to right with short-circuit &&, so Convert.ToInt64 is reached
                // only after both DBNull checks, and an auxiliary id of 0 or less is rejected
                // before the dictionary lookup.
                if (dtPageData.Rows[i]["FAUXPROPID"] != DBNull.Value
                    && dtPageData.Rows[i]["FMATERIALID"] != DBNull.Value
                    && Convert.ToInt64(dtPageData.Rows[i]["FAUXPROPID"]) > 0
                    && this.dctMtrlAuxVal.ContainsKey(dtPageData.Rows[i]["FMATERIALID"].ToString() + dtPageData.Rows[i]["FAUXPROPID"].ToString()))
                {
                    // The key is the material id text followed directly by the auxiliary id text;
                    // material 100125 with auxiliary id 7 gives "1001257". It is rebuilt here the
                    // same way as in the ContainsKey test above, and the two expressions must stay
                    // identical.
                    dtPageData.Rows[i]["FAUXPROP"] = dctMtrlAuxVal[dtPageData.Rows[i]["FMATERIALID"].ToString() + dtPageData.Rows[i]["FAUXPROPID"].ToString()];
                }
            }
            // Returns the same DataTable it received, changed in place.
            return dtPageData;
        }
    }
}
