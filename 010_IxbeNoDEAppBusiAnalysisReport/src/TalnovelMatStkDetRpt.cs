/*
 * Builds a paged material receipt-and-issue detail report on the server. GetList settles the
 * filter, which can be typed by the user, inherited from a drill-down parent report, or derived
 * from an inventory, stock-account or closing form. BuilderReportSqlAndTempTable then fills the
 * working table tmpRptTbl for the current page's stock organization with detail rows, opening rows
 * (FORDERBY -100), prices and amounts. SetRptDate copies those rows, ordered and optionally
 * pruned, into the page table. GetThisRptPageData reads a slice of that table and recomputes
 * running balances and prices in memory, so the identity values must stay consecutive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.Report.PlugIn.Args;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;

using IxbeNo.SCM.App.Stock.Report;
using Kingdee.BOS.Core.Permission.Objects;
using IxbeNo.SCM.Contracts;
using Kingdee.BOS.App.Data;
using IxbeNo.SCM.App.Core;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.App;
using IxbeNo.SCM.App;
using IxbeNo.BD.Contracts;
using IxbeNo.BD.Contracts.FIN;
using System.Data.Common;
using IxbeNo.FIN.App.Core;
using IxbeNo.FIN.Core;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// Server-side report plugin built on TalnovelMatStkRptCommon. It relies on base-class state
    /// such as tmpRptTbl, pageDt, parentFilter, moreFilterFormat and pagerParm. GetList sets some
    /// of that state and BuilderReportSqlAndTempTable reads it later for the same report instance.
    /// </summary>
    [Description("餐饮物料收发明细表服务端插件")]
    [DisplayName("餐饮物料收发明细表")]
    public class TalnovelMatStkDetRpt : TalnovelMatStkRptCommon
    {
        /// <summary>
        /// Same-date ordering code chosen in GetList and read by SetRptDate. "2" orders by FSORTID
        /// before create date, "9" orders by create then approve date, and any other value,
        /// including the default "1", orders by FSORTID then bill name.
        /// </summary>
        private string _sameDateSortRule = "";
        /// <summary>
        /// Copied from filter.IsRefresh in GetList. When it is true, the drill-down and source-form
        /// code keeps the filter it already applied instead of rebuilding it.
        /// </summary>
        bool _isRefresh;
        /// <summary>
        /// Holds the inventory record loaded by GetInvFilterTable. It is loaded only while still
        /// null, so later calls on the same instance reuse the first record.
        /// </summary>
        DataTable _dtbFilter;
        /// <summary>
        /// Set from the SameDateByGainAndLoss option and read by SetRptDate to pick the FSORTID
        /// scheme. GetList only ever sets it to true, and nothing in this class sets it back to
        /// false.
        /// </summary>
        bool gainAndLossAtLast;

        public override void Initialize()
        {
            // The base initialization runs first, so the report properties assigned below are
            // applied on top of whatever the base sets.
            base.Initialize();
            // Turns on group summaries. GetRowsCount and GetThisRptPageData read
            // GroupSummaryInfoData for the group-level and grouping-status column names, and those
            // names only matter when this is on.
            base.ReportProperty.IsGroupSummary = true;
            base.ReportProperty.ReportType = ReportType.REPORTTYPE_MOVE;
            base.ReportProperty.FormIdFieldName = "FFORMID";   //源单标志列字段名称
            base.ReportProperty.BillKeyFieldName = "FBILLID";   //KEY列字段名，传回单据条码服务插件使用
            base.ReportProperty.BillTypeFieldName = "FBILLTYPE";
            base.ReportProperty.ReportName = new LocaleValue("餐饮物料收发明细表", base.Context.UserLocale.LCID);
            // FBILLNO is the primary key column the framework uses to identify report rows.
            base.ReportProperty.PrimaryKeyFieldName = "FBILLNO";
            base.ReportProperty.IsUIDesignerColumns = true;
            SetDspInsteadColumns();
            SetDecimalControl();
            //注册报表[打印]所需的单据信息
            base.RegisterRptBill("DE_BA_TalnovelDetailRpt");
            // Puts the shared base logic in its VALUEASSET mode for this report.
            _rptType = StockRptCommon.RptType.VALUEASSET;

        }

        /// <summary>
        /// 报表取数逻辑在此方法内部处理
        /// </summary>
        /// <param name="filter"></param>
        public override DataTable GetList(IRptParams filter)
        {
            // Entry point for a query. It fixes the sort and filter state, selects the stock
            // organization, then calls GetPageDt to build pageDt. The per-page tables are built
            // later, one at a time, in BuilderReportSqlAndTempTable.
            WriteDebugInfo("Begin GetList");
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            _isRefresh = filter.IsRefresh;
            // Reset on every call, so a sort option that was switched off does not carry over from
            // an earlier query.
            _sameDateSortRule = "1";
            //如果开启了同日排序规则参数，则采用全局同日排序顺序参数
            if (DynamicObjectUtils.Contains(customFilter, "SameDateByCreateDate") && Convert.ToBoolean(customFilter["SameDateByCreateDate"]))
            {
                _sameDateSortRule = "2";
            }
            else if (DynamicObjectUtils.Contains(customFilter, "ByCreateApproveDate") && Convert.ToBoolean(customFilter["ByCreateApproveDate"]))
            {
                _sameDateSortRule = "9";
            }
            // This option is independent of the same-date rule above and can combine with any of
            // the three sort codes.
            if (DynamicObjectUtils.Contains(customFilter, "SameDateByGainAndLoss") && Convert.ToBoolean(customFilter["SameDateByGainAndLoss"]))
            {
                gainAndLossAtLast = true;
            }

            // Filled by SetParentRptFilter when a drill-down supplies its own stock organization.
            // When it is non-empty it takes the place of the StockOrgId filter value below.
            string curParOrgId = "";
            Dictionary<string, object> opParameter = filter.CustomParams["OpenParameter"] as Dictionary<string, object>;
            // Opening from another form (inventory, inventory summary, stock account or account
            // closing) takes priority over the drill-down and plain-open paths.
            if (opParameter != null && opParameter.ContainsKey("SourceBillFormId"))
            {
                SetSourceFormRptFilter(filter, opParameter);
            }
            else if (!_isRefresh)
            {
                // A drill-down carries the parent report's filter under ParentReportFilter. The
                // Count() > 1 test requires at least one other custom parameter besides it.
                if (filter.CustomParams.Count() > 1 && filter.CustomParams.ContainsKey("ParentReportFilter"))
                {
                    // SetParentRptFilter writes into this object rather than into
                    // filter.FilterParameter.CustomFilter, because it swaps its working filter to
                    // ParentReportCustomerFilter whenever that is non-null.
                    ParentReportCustomerFilter = OrmUtils.Clone(((FilterParameter)filter.CustomParams["ParentReportFilter"]).CustomFilter, false, true) as DynamicObject;
                    ParentReportFilterString = ((FilterParameter)filter.CustomParams["ParentReportFilter"]).FilterString;
                    SetParentRptFilter(filter, ref curParOrgId);
                    _isFromSummary = true;
                }
                else
                {
                    // On a plain first open, all drill-down state is cleared, so conditions from
                    // an earlier drill-down on the same instance do not leak into this query.
                    ParentReportCustomerFilter = null;
                    ParentReportFilterString = "";
                    parentFilter = string.Empty;
                }
            }
            else if (_isRefresh && filter.CustomParams.Count() > 1 && filter.CustomParams.ContainsKey("ParentReportFilter"))
            {
                //本身刷新时，ParentReportFilterString非空，此时要排除掉ParentReportFilterString的干扰
                parentFilter = string.Empty;
            }

            //处理filter.FilterParameter.CustomFilter["StockOrgId"]为空时，body.Html can only exist within a document error
            if (string.IsNullOrWhiteSpace(curParOrgId))
            {
                // With no organization from a drill-down and none in the filter, the method
                // returns pageDt as it is and skips building the full table and the page data.
                if (customFilter["StockOrgId"] == null || string.IsNullOrWhiteSpace(customFilter["StockOrgId"].ToString()))
                {
                    return pageDt;
                }
            }


            // Must run before GetPageDt, which fills pageDt for the organizations held in
            // stkOrgIdCollect.
            CreateFullTbl();
            // Example: a drill-down row that carried FSTOCKORGID 100 gives stkOrgIdCollect "100",
            // whatever the filter's own StockOrgId says.
            stkOrgIdCollect = string.IsNullOrWhiteSpace(curParOrgId) ? customFilter["StockOrgId"].ToString() : curParOrgId;

            // Dates are taken from the parent report's filter when a drill-down is active, so the
            // child report covers the same period as its parent.
            GetOrgDate(ParentReportCustomerFilter == null ? (DynamicObject)filter.FilterParameter.CustomFilter : ParentReportCustomerFilter);
            //获取当前报表的数据
            GetPageDt(filter);
            WriteDebugInfo("End GetList");
            return pageDt;
        }


        /// <summary>
        /// Builds the table for one page, where the page is picked by filter.CurrentPosition in
        /// CacheDataList. The order is: detail rows, precision, stock quantities, opening rows,
        /// index, opening price and amount, receipt and issue prices, JC values, preformatting,
        /// then the final copy into tableName.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            List<BaseDataTempTable> tempTables = filter.BaseDataTempTable;
            // Nothing was paged in GetList, so no table is built and tableName is left untouched.
            if (CacheDataList == null || CacheDataList.Count == 0)
            {
                return;
            }
            using (new SessionScope())
            {
                ReBuildCurPageTable();
                WriteDebugInfo(string.Format("Begin BuilderReportSqlAndTempTable, Page {0}", filter.CurrentPosition));
                SetFilter(filter);

                if (filter.CustomParams.Count() > 1 && filter.CustomParams.ContainsKey("ParentReportFilter"))
                {
                    _secondFilter = true;
                }
                // Each cached condition row describes one page. Its stock organization, plus the
                // owner type and owner when splitting by owner, go into pagerParm, and the SQL
                // built below for this page reads pagerParm.
                DataRow curPageConditionDataRow = CacheDataList[filter.CurrentPosition];
                if (isSplitPageByOwner)
                {
                    pagerParm = new StockRptPager(Convert.ToInt64(curPageConditionDataRow["FSTOCKORGID"]),
                     curPageConditionDataRow["FOWNERTYPEID"].ToString(), Convert.ToInt64(curPageConditionDataRow["FOWNERID"]));
                }
                else
                {
                    pagerParm = new StockRptPager(Convert.ToInt64(curPageConditionDataRow["FSTOCKORGID"]));
                }

                string grpExp = string.Empty;
                string queryModelInv = "";
                // grpExp and queryModelInv are filled through ref here and only passed on to
                // SetRptDate. strInvGroup is the column list that the opening-row inserts group
                // by.
                string strInvGroup = GetInvGroupFieldSql(filter, ref grpExp, ref queryModelInv);
                List<SqlObject> lstSql = new List<SqlObject>();
                //获取IO单价
                List<SqlObject> lstSqlIO = GetUpdateIOPriceSql(filter);
                if (lstSqlIO != null && lstSqlIO.Count > 0)
                {
                    lstSql.AddRange(lstSqlIO);
                }
                //获取明细数据
                GetDetailDataSql(lstSql, tempTables, "DE_BA_TalnovelDetailRpt");

                //处理保留小数
                GetUpdatePricePrecSql(lstSql);

                // This first batch is executed one statement at a time, passing 60 to
                // ExecuteWithTime for each statement.
                foreach (SqlObject c in lstSql)
                {
                    DBUtils.ExecuteWithTime(Context, c.Sql, c.Param, 60);
                }
                lstSql.Clear();

                WriteDebugInfo(string.Format("Begin BuilderReportSqlAndTempTable, mid {0}", filter.CurrentPosition));
                //先设置物料筛选条件过滤器
                SetMoreFilterFormat();

                GetUpdateStkQtySql(lstSql);

                //期初计算
                GetQcDataInsertSql(lstSql, strInvGroup);
                // The opening-row inserts run as one batch, and the index is created only after
                // tmpRptTbl holds both detail and opening rows.
                DBUtils.ExecuteBatch(Context, lstSql);
                lstSql.Clear();
                CreateRptTableIndex();

                //期初单价取值
                lstSqlIO = GetUpdateQcPriceSql(filter);
                if (lstSqlIO != null && lstSqlIO.Count > 0)
                {
                    lstSql.AddRange(lstSqlIO);
                }

                //计算期初金额
                GetUpdteQcAmount(lstSql);

                //设置收/发获取方式汇总
                GetUpdateIoPriceSql(lstSql, filter);

                //计算期末数量、单价、金额等
                GetUpdateSql(lstSql);

                GetPreFormatSql(lstSql);

                // Everything from the opening price step onward is executed here, one statement at
                // a time, before the rows are copied out.
                foreach (SqlObject c in lstSql)
                {
                    DBUtils.ExecuteWithTime(Context, c.Sql, c.Param, 60);
                }
                // grpExp is passed as SetRptDate's strOrderBy argument and queryModelInv as its
                // strGroupExp argument.
                SetRptDate(tableName, strInvGroup, grpExp, queryModelInv);
                // The session temp tables are dropped only after SetRptDate has copied the rows
                // into tableName.
                DropBuilderSessionTempTable();
                WriteDebugInfo(string.Format("End BuilderReportSqlAndTempTable, Page {0}", filter.CurrentPosition));
            }
        }


        /// <summary>
        /// Reads the decimal places of the local currency for the page's stock organization from
        /// the rate-type table returned by the FIN service. It queues an UPDATE that writes those
        /// places into FPRICEPRE and FAMOUNTPRE on every row of tmpRptTbl.
        /// </summary>
        private void GetUpdatePricePrecSql(List<SqlObject> lstSql)
        {
            string strSql = "";
            string strCorPriceTable = IxbeNo.BD.Contracts.ServiceFactory.GetService<IFINServiceForCommon>(Context).GetDefaultRateTypeAndCurrDataBySubOrgIds(Context, pagerParm.StockOrgId.ToString(), 0L);
            int qcAmoutPre = 0;
            int qcPricePre = 0;
            strSql = string.Format(@"SELECT TOP 1 ISNULL(T1.FSETTLEORGID,0) FSETTLEORGID,ISNULL(T2.FPRICEDIGITS,0) FPRICEDIGITS,ISNULL(T2.FAMOUNTDIGITS ,0) FAMOUNTDIGITS
FROM {0} T1 INNER JOIN T_BD_CURRENCY T2 ON T1.FLOCALCURRENCYID= T2.FCURRENCYID", new object[] { strCorPriceTable });
            DataTable dtCor = DBUtils.ExecuteDataSet(Context, strSql).Tables[0];
            if (dtCor.Rows.Count > 0)
            {
                // Only the first row returned by TOP 1 is used. ISNULL turns a missing digits
                // value into 0.
                qcPricePre = Convert.ToInt32(dtCor.Rows[0]["FPRICEDIGITS"]);
                qcAmoutPre = Convert.ToInt32(dtCor.Rows[0]["FAMOUNTDIGITS"]);
            }
            // Example: price digits 6 and amount digits 2 queue an update setting 6 and 2 on every
            // row. If both are 0, or no row came back, nothing is queued and the columns keep
            // their earlier values.
            if (qcPricePre > 0 || qcAmoutPre > 0)
            {
                strSql = string.Format(
                    @"UPDATE {0} SET FPRICEPRE = @PricePre,FAMOUNTPRE = @AmountPre", tmpRptTbl);
                List<SqlParam> lstPrm = new List<SqlParam>();
                lstPrm.Add(new SqlParam("@PricePre", KDDbType.Int32, qcPricePre));
                lstPrm.Add(new SqlParam("@AmountPre", KDDbType.Int32, qcAmoutPre));
                lstSql.Add(new SqlObject(strSql, lstPrm));
            }
        }


        /// <summary>
        /// Hook for receipt and issue price statements. Returning null here means
        /// BuilderReportSqlAndTempTable adds no statements at that step.
        /// </summary>
        public virtual List<SqlObject> GetUpdateIOPriceSql(IRptParams filter)
        {
            return null;
        }

        /// <summary>
        /// Delegates to the base overload with true. Subclasses can override to supply different
        /// opening price statements.
        /// </summary>
        public virtual List<SqlObject> GetUpdateQcPriceSql(IRptParams filter)
        {
            return GetUpdateQcPriceSql(filter, true);
        }


        /// <summary>
        /// 报表表头列定义
        /// </summary>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Takes the titles built by the base and makes sure FQCPriceSource shows the display
            // name of the selected opening price source.
            ReportTitles allTitles = BuildRptTitle(filter);
            DynamicObject customParams = filter.FilterParameter.CustomFilter;

            ReportTitle softTitle = allTitles.Where(p => p.TitleKey == "FQCPriceSource").FirstOrDefault();
            if (softTitle != null)
            {
                // If the base already created an FQCPriceSource title, its value is replaced
                // instead of adding a second title with the same key.
                softTitle.TitleValue = GetEnumName(Context, customParams["QCPriceSource"].ToString());
            }
            else
            {
                allTitles.AddTitle("FQCPriceSource", GetEnumName(Context, customParams["QCPriceSource"].ToString()));
            }

            return allTitles;
        }

        /// <summary>
        /// 获取报表数据
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="filter"></param>
        protected override DataTable GetReportData(string tablename, IRptParams filter)
        {
            // All page reads go through GetThisRptPageData, which recomputes running balances
            // instead of returning stored rows unchanged.
            return GetThisRptPageData(tablename, filter);

        }

        /// <summary>
        /// 设置统计列
        /// </summary> 
        /// <param name="filter">过滤条件</param>
        /// <returns>统计列Key   SummaryField(fieldKey,Enu_SummaryType)</returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Declares 29 SUM columns. These are FIOAMOUNT plus base, stock and secondary quantity
            // and an amount for each of the QC, IN, OUT, JC, YK, PY and PK groups.
            List<SummaryField> summaryCols = new List<SummaryField>();
            SummaryField sfield = new SummaryField("FIOAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);

            sfield = new SummaryField("FBASEQCQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);
            sfield = new SummaryField("FSTOCKQCQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);
            sfield = new SummaryField("FSECQCQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);

            sfield = new SummaryField("FQCAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);

            sfield = new SummaryField("FBASEINQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);
            sfield = new SummaryField("FSTOCKINQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);
            sfield = new SummaryField("FSECINQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);

            sfield = new SummaryField("FINAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);

            sfield = new SummaryField("FBASEOUTQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);
            sfield = new SummaryField("FSTOCKOUTQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);
            sfield = new SummaryField("FSECOUTQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);

            sfield = new SummaryField("FOUTAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);

            sfield = new SummaryField("FBASEJCQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);
            sfield = new SummaryField("FSTOCKJCQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);
            sfield = new SummaryField("FSECJCQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);

            sfield = new SummaryField("FJCAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);

            sfield = new SummaryField("FBASEYKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);
            sfield = new SummaryField("FSTOCKYKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);
            sfield = new SummaryField("FSECYKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);

            sfield = new SummaryField("FYKAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);

            sfield = new SummaryField("FBASEPYQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);
            sfield = new SummaryField("FSTOCKPYQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);
            sfield = new SummaryField("FSECPYQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);

            sfield = new SummaryField("FPYAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);

            sfield = new SummaryField("FBASEPKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);
            sfield = new SummaryField("FSTOCKPKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);
            sfield = new SummaryField("FSECPKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);

            sfield = new SummaryField("FPKAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryCols.Add(sfield);

            return summaryCols;
        }

        /// <summary>
        /// 设置统计列的求值表达式
        /// 范例：Sum(NVL(FLocalAmount,0));MAX(FAMOUNT),MAX(FCOST)
        /// </summary>
        /// <param name="summaryFields">统计列Key  xxf格式为select Sum(NVL(FLocalAmount,0)) as FLocalAmount ,MAX(FAMOUNT) as FAMOUNT,MAX(FCOST) as FCOST from tablename </param>
        protected override string GetSummaryColumsSQL(List<SummaryField> summaryFields)
        {
            // Builds the aggregate list used for summary rows, one expression per field joined by
            // commas. Each field's column text comes from GetColumnSumExpress, so JC fields
            // aggregate a computed expression rather than their stored column.
            StringBuilder sbSumColBuilder = new StringBuilder();
            foreach (SummaryField field in summaryFields)
            {
                var column = GetColumnSumExpress(field);

                switch (field.SummaryType)
                {
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.COUNT:
                        // COUNT ignores the column expression and counts rows.
                        sbSumColBuilder.AppendFormat("Count(*) AS {0}", field.Key);
                        sbSumColBuilder.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM:
                        sbSumColBuilder.AppendFormat("SUM({0}) AS {1}", column, field.Key);
                        sbSumColBuilder.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.MAX:
                        sbSumColBuilder.AppendFormat("MAX({0}) AS {1}", column, field.Key);
                        sbSumColBuilder.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.MIN:
                        sbSumColBuilder.AppendFormat("MIN({0}) AS {1}", column, field.Key);
                        sbSumColBuilder.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.AVG:
                        // AVG results are rounded to 10 decimal places.
                        sbSumColBuilder.AppendFormat("ROUND(AVG({0}),10) AS {1}", column, field.Key);
                        sbSumColBuilder.Append(",");
                        break;
                }
            }
            // Drops the final comma. At least one field with a handled summary type is required,
            // because otherwise the builder is empty and removing a character from it throws.
            sbSumColBuilder.Remove(sbSumColBuilder.Length - 1, 1);

            return sbSumColBuilder.ToString();
        }

        /// <summary>
        /// 获取统计列的求值表达式，期末列按期初+收入-发出计算
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        private string GetColumnSumExpress(SummaryField field)
        {
            // Example: FJCAMOUNT becomes FQCAMOUNT+FINAMOUNT-FOUTAMOUNT, so SUM gives opening plus
            // receipts minus issues for the group, independent of what the stored JC column holds
            // on each row. Matching is case-insensitive, and all other keys pass through
            // unchanged.
            var column = field.Key;
            switch (field.Key.ToUpper())
            {
                case "FBASEJCQTY":
                    column = "FBASEQCQTY+FBASEINQTY-FBASEOUTQTY"; break;
                case "FSTOCKJCQTY":
                    column = "FSTOCKQCQTY+FSTOCKINQTY-FSTOCKOUTQTY"; break;
                case "FSECJCQTY":
                    column = "FSECQCQTY+FSECINQTY-FSECOUTQTY"; break;
                case "FJCAMOUNT":
                    column = "FQCAMOUNT+FINAMOUNT-FOUTAMOUNT"; break;
            }

            return column;
        }

        /// <summary>
        /// 关闭插件不删除会话中的临时表，本插件自行管理
        /// </summary>
        public override void CloseReport()
        {
            // The plugin's own tables are dropped before the base closes the report.
            DropTmpTbl(false);
            base.CloseReport();
        }

        public override void DropTempTable()
        {
            // The order is the reverse of CloseReport: the base temp tables are dropped first,
            // then this plugin's tables.
            base.DropTempTable();
            DropTmpTbl(false);
        }


        public override int GetRowsCount(IRptParams filter)
        {
            string tableName = string.Empty;
            // The table for the current list position comes from the framework's cache. If there
            // is no entry, or the entry is null, the count is 0.
            if (CacheMapTempTableNameList != null && CacheMapTempTableNameList.Count > CurrentListPosition)
            {
                MoveRptCurrentInfo formConditionData = CacheMapTempTableNameList[CurrentListPosition];
                if (formConditionData != null)
                {
                    tableName = formConditionData.TableName;
                }
            }
            if (tableName.Length == 0)
            {
                return 0;
            }
            string grpLvel = base.ReportProperty.GroupSummaryInfoData.GroupLevelFieldName;
            string grpStatus = base.ReportProperty.GroupSummaryInfoData.GroupingFieldName;
            string condSql = "WHERE 1=1";
            // Row conditions apply only when a group-level column is configured and the query is
            // actually grouped.
            if (!string.IsNullOrWhiteSpace(grpLvel) && !string.IsNullOrWhiteSpace(filter.FilterParameter.GroupbyString))
            {
                // An empty table returns 0 at once, before any of the group conditions are added.
                string cntSql = string.Format("SELECT TOP 1 1 FCNT FROM {0} ", tableName);
                int cnt = DBUtils.ExecuteScalar<int>(base.Context, cntSql, 0);
                if (cnt < 1)
                {
                    return 0;
                }
                if (filter.IsOnlyQuerySumData)
                {
                    // When only summary rows are requested, only rows with a positive group level
                    // are counted.
                    condSql += string.Format(" AND {0} > 0 ", grpLvel);
                }
                if (IsNoDspSubtotalRow(filter))
                {
                    // A grouping status of 0 marks subtotal rows, which are excluded when
                    // subtotals are hidden.
                    condSql += string.Format(" AND {0} <> 0 ", grpStatus);
                }
                if (IsNoDspSumtotalRow(filter))
                {
                    // A grouping status of 1 marks grand-total rows, which are excluded when
                    // totals are hidden.
                    condSql += string.Format(" AND {0} <> 1 ", grpStatus);
                }
            }
            // "WHERE 1=1" is 9 characters, so a length under 10 means no condition was added, and
            // the clause is dropped.
            if (condSql.Length < 10)
            {
                condSql = "";
            }
            string rcnt = string.Format(@"SELECT ISNULL(COUNT(1),0) as fcount FROM {0}  {1} ", tableName, condSql);
            return DBUtils.ExecuteScalar<int>(base.Context, rcnt, 0, null);
        }

        /// <summary>
        /// Returns an empty statement, so no identity-column index SQL comes from here. SetRptDate
        /// creates its own FIDENTITYID index on the intermediate table.
        /// </summary>
        protected override string GetIdentityFieldIndexSQL(string tableName)
        {
            return "";
        }



        #region 业务取数公共方法




        /// <summary>
        /// 配置期初的单价区域和数量区域数据，根据基本单位、辅单位、库存单位题头取值方式汇总相关单据数据做期初数量、单价存放到各个区域
        /// </summary>
        private void GetQcDataInsertSql(List<SqlObject> lstSql, string strInvGroup)
        {
            // Adds two INSERTs that create the opening rows for each group of strInvGroup columns.
            // The FORDERBY codes they use are what later steps and SetRptDate filter on.
            StringBuilder sbSql = new StringBuilder();
            //插入期初数-明细取值
            sbSql.AppendLine(string.Format(" INSERT /*+ APPEND */ INTO {0}( ", tmpRptTbl));
            sbSql.AppendLine(" FGUID,FORDERBY, ");
            sbSql.AppendLine(strInvGroup);
            sbSql.AppendLine(" ,FSTOREURNUM,FSTOREURNOM,FBASEUNITPRE,FSTOCKUNITPRE,FSECUNITPRE,FPRICEPRE,FAMOUNTPRE, ");
            sbSql.AppendLine(" FBASEQCQTY,FSTOCKQCQTY,FSECQCQTY");
            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" SELECT ");
            // The first insert adds a -300 row with zero opening quantities for every group
            // present in the filtered table. This way a group that only has movements still gets
            // an opening row from the second insert.
            sbSql.AppendLine(" NEWID() AS FGUID, -300 AS FORDERBY, ");
            sbSql.AppendLine(strInvGroup);
            sbSql.AppendLine(" ,MAX(FSTOREURNUM),MAX(FSTOREURNOM),MAX(FBASEUNITPRE),MAX(FSTOCKUNITPRE),MAX(FSECUNITPRE),MAX(FPRICEPRE),MAX(FAMOUNTPRE), ");
            sbSql.AppendLine(" 0 ,0 ,0 ");
            sbSql.AppendLine(string.Format(" FROM {0} ", tmpRptTbl));
            // moreFilterFormat is a complete WHERE clause, or blank when no material filter
            // applies.
            sbSql.AppendLine(string.Format(" {0} ",string.IsNullOrWhiteSpace(moreFilterFormat) ? " " : moreFilterFormat ));
            sbSql.AppendFormat(" GROUP BY {0} ", strInvGroup);
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            //插入期初数-按库存单位换算-使用分组形式汇总数据
            sbSql.Clear();
            sbSql.AppendLine(string.Format(" INSERT /*+ APPEND */ INTO {0}( ", tmpRptTbl));
            sbSql.AppendLine(" FGUID,FORDERBY, ");
            sbSql.AppendLine(strInvGroup);
            sbSql.AppendLine(" ,FSTOREURNUM,FSTOREURNOM,FBASEUNITPRE,FSTOCKUNITPRE,FSECUNITPRE,FPRICEPRE,FAMOUNTPRE, ");
            sbSql.AppendLine(" FBASEQCQTY,FSTOCKQCQTY,FSECQCQTY,FBASEJCQTY,FSTOCKJCQTY,FSECJCQTY,");
            sbSql.AppendLine(" FBASEACJCQTY,FSTOCKACJCQTY,FSECACJCQTY");
            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" SELECT ");
            // The second insert sums each group's -200 and -300 rows into one -100 opening row.
            // Example: -200 rows of 5 and 3 base units plus a -300 row of 0 give FBASEQCQTY 8.
            sbSql.AppendLine(" NEWID() AS FGUID, -100 AS FORDERBY, ");
            sbSql.AppendLine(strInvGroup);
            sbSql.AppendLine(" ,MAX(FSTOREURNUM),MAX(FSTOREURNOM),MAX(FBASEUNITPRE),MAX(FSTOCKUNITPRE),MAX(FSECUNITPRE),MAX(FPRICEPRE),MAX(FAMOUNTPRE), ");
            sbSql.AppendLine(" SUM(FBASEQCQTY) AS FBASEQCQTY,SUM(FSTOCKQCQTY) AS FSTOCKQCQTY,SUM(FSECQCQTY) AS FSECQCQTY, ");
            // The opening quantity is also copied into the JC and ACJC columns, so a group with no
            // movements shows its opening balance as its JC value.
            sbSql.AppendLine(" SUM(FBASEQCQTY) AS FBASEJCQTY,SUM(FSTOCKQCQTY) AS FSTOCKJCQTY,SUM(FSECQCQTY) AS FSECJCQTY, ");
            sbSql.AppendLine(" SUM(FBASEQCQTY) AS FBASEACJCQTY,SUM(FSTOCKQCQTY) AS FSTOCKACJCQTY,SUM(FSECQCQTY) AS FSECACJCQTY ");
            sbSql.AppendLine(string.Format(" FROM {0} ", tmpRptTbl));
            // This adds WHERE when there is no material filter, or AND after the existing clause,
            // so the FORDERBY condition always attaches correctly.
            sbSql.AppendLine(string.Format(" {0} ", string.IsNullOrWhiteSpace(moreFilterFormat) ? " WHERE " : moreFilterFormat + " AND "));
            sbSql.AppendLine(" FORDERBY IN(-200,-300) ");
            sbSql.AppendFormat(" GROUP BY {0} ", strInvGroup);
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
        }


        /// <summary>
        ///配置业务表中获取计算期初的字段取值语句
        /// </summary>
        /// <param name="strKey"></param>
        /// <returns></returns>
        private void AddBasePropertyKey(StringBuilder sb, string strControlFieldKey, string strKey)
        {
            // Appends strKey to the field list only for the listed control keys. Any other key
            // returns without appending anything.
            switch (strControlFieldKey.ToUpperInvariant())
            {
                case "FSTOCKORGID":
                case "FOWNERTYPEID":
                case "FOWNERNUMBER":
                case "FKEEPERTYPENAME":
                case "FKEEPERNAME":
                case "FBOMID":
                case "FMATERIALTYPEID":
                case "FMATERIALID":
                case "FSTOCKID":
                case "FSTOCKSTATUSID":
                case "FBASEUNITID":
                case "FSTOCKUNITID":
                case "FSECUNITID":
                    break;
                default:
                    return;
            }

            //数据源已存在，不处理此字段
            if ((!string.IsNullOrEmpty(strKey)) && (sb.ToString().ToUpperInvariant().IndexOf(strControlFieldKey.ToUpperInvariant()) < 0))
            {
                // The presence test is a case-insensitive substring match on the whole builder
                // text, so any existing text that contains the control key counts as present. Each
                // appended key ends with a comma that the caller must trim.
                sb.Append(strKey);
                sb.Append(",");
            }
        }

        /// <summary>
        ///配置业务表中获取计算期初的字段取值语句
        /// </summary>
        /// <param name="strKey"></param>
        /// <returns></returns>
        private void AddSelectKey(StringBuilder sb, StringBuilder sbOrder, string strKey)
        {
            // Maps a grouping key to the display columns added to sb and the ordering added to
            // sbOrder. Both get comma-terminated fragments, and unlisted keys add nothing.
            switch (strKey.ToUpperInvariant())
            {
                case "FAUXPROPID":
                case "FLOTNO":
                case "FPRODUCEDATE":
                case "FMTONO":
                case "FAUXPROPIDR":
                case "FSTOCKLOCIDR":
                    // These keys add ordering only, with no display column.
                    sbOrder.Append(strKey);
                    sbOrder.Append(" ASC,");
                    break;
                case "FSTOCKORGID":
                    sb.Append("FSTOCKORGNUMBER,");
                    sb.Append("FSTOCKORGNAME,");
                    sbOrder.Append("FSTOCKORGNUMBER ASC,");
                    break;
                case "FOWNERTYPEID":
                    sb.Append("FOWNERTYPENAME,");
                    sbOrder.Append("FOWNERTYPENAME ASC,");
                    break;
                case "FOWNERID":
                    sb.Append("FOWNERNAME,");
                    sbOrder.Append("FOWNERNAME ASC,");
                    break;
                case "FKEEPERTYPEID":
                    sb.Append("FKEEPERTYPENAME,");
                    sbOrder.Append("FKEEPERTYPENAME ASC,");
                    break;
                case "FKEEPERID":
                    sb.Append("FKEEPERNUMBER,");
                    sb.Append("FKEEPERNAME,");
                    sbOrder.Append("FKEEPERNAME ASC,");
                    break;
                case "FBOMID":
                    sb.Append("FBOMNO,");
                    sbOrder.Append("FBOMNO ASC,");
                    break;
                case "FMATERIALTYPEID":
                    // The material type and the three unit keys add a display name but no
                    // ordering.
                    sb.Append("FMATERIALTYPENAME,");
                    break;
                case "FMATERIALID":
                    sb.Append("FMATERIALNO,");
                    sb.Append("FMATERIALNUMBER,");
                    sb.Append("FMATERIALNAME,");
                    sb.Append("FMATERIALMODEL,");
                    sb.Append("FERPCLSID,");
                    sb.Append("FMATERIALGROUP,");
                    sbOrder.Append("FMATERIALNO ASC,");
                    break;
                case "FSTOCKID":
                    sb.Append("FSTOCKNUMBER,");
                    sb.Append("FSTOCKNAME,");
                    sb.Append("FSTOCKGROUP,");
                    sbOrder.Append("FSTOCKNUMBER ASC,");
                    break;
                case "FSTOCKSTATUSID":
                    sb.Append("FSTOCKSTATUSNUMBER,");
                    sb.Append("FSTOCKSTATUSNAME,");
                    sbOrder.Append("FSTOCKSTATUSNAME ASC,");
                    break;
                case "FSTOCKLOCID":
                    sbOrder.Append("FSTOCKLOCID ASC,");
                    break;
                case "FBASEUNITID":
                    sb.Append("FBASEUNITNAME,");
                    break;
                case "FSTOCKUNITID":
                    sb.Append("FSTOCKUNITNAME,");
                    break;
                case "FSECUNITID":
                    sb.Append("FSECUNITNAME,");
                    break;
                default:
                    break;
            }
        }

        private void SetParentRptFilter(IRptParams filter, ref string curParOrgId)
        {
            // Turns the clicked parent-report row into filter settings. Material and stock ranges
            // are pinned to the row's values, other dimensions are appended to parentFilter, and
            // the drill-down's stock organization is returned through curParOrgId.
            var curRow = ((Dictionary<string, object>)filter.CustomParams["ParentReportCurrentRow"]);
            var columnInfo = ((FilterParameter)filter.CustomParams["ParentReportFilter"]).ColumnInfo;
            var customFilter = filter.FilterParameter.CustomFilter;
            // Changes below land in ParentReportCustomerFilter when it is set. GetList always sets
            // it just before calling this method.
            if (ParentReportCustomerFilter != null)
            {
                customFilter = ParentReportCustomerFilter;
            }
            DynamicObjectType dyObjForStock = new DynamicObjectType("SimpleDyType");
            dyObjForStock.RegisterSimpleProperty("Number", typeof(string));
            dyObjForStock.RegisterSimpleProperty("Name", typeof(string));
            dyObjForStock.RegisterSimpleProperty("Id", typeof(Int64));
            DynamicObject dyParameterForStock = null;
            List<string> columnInfoList = new List<string>();
            foreach (var col in columnInfo)
            {
                columnInfoList.Add(col.Key.ToUpperInvariant());
            }

            // The material range is pinned whenever the row has a material number, even if the
            // parent did not show a material column. Begin and end both use the same id and
            // object.
            if (curRow.ContainsKey("FMATERIALNUMBER") && !string.IsNullOrWhiteSpace(curRow["FMATERIALNUMBER"].ToString()))
            {
                dyParameterForStock = new DynamicObject(dyObjForStock);
                dyParameterForStock["Id"] = Convert.ToInt64(curRow["FMATERIALID"]);
                dyParameterForStock["Number"] = curRow["FMATERIALNUMBER"];
                dyParameterForStock["Name"] = curRow["FMATERIALNAME"];
                customFilter["BeginMaterialId_Id"] = dyParameterForStock["Id"];
                customFilter["BeginMaterialId"] = dyParameterForStock;
                customFilter["EndMaterialId_Id"] = dyParameterForStock["Id"];
                customFilter["EndMaterialId"] = dyParameterForStock;
            }
            // Unlike material, stock is pinned only when the parent report displayed FSTOCKID.
            if (curRow.ContainsKey("FSTOCKNUMBER") && !string.IsNullOrWhiteSpace(curRow["FSTOCKNUMBER"].ToString()) && columnInfoList.Contains("FSTOCKID"))
            {
                dyParameterForStock = new DynamicObject(dyObjForStock);
                dyParameterForStock["Id"] = Convert.ToInt64(curRow["FSTOCKID"]);
                dyParameterForStock["Number"] = curRow["FSTOCKNUMBER"];
                dyParameterForStock["Name"] = curRow["FSTOCKNAME"];
                customFilter["BeginStockId_Id"] = dyParameterForStock["Id"];
                customFilter["BeginStockId"] = dyParameterForStock;
                customFilter["EndStockId_Id"] = dyParameterForStock["Id"];
                customFilter["EndStockId"] = dyParameterForStock;
            }
            var filterRow = (Dictionary<string, object>)filter.CustomParams["CurrentListConditionData"];

            //如果简单报表是从汇总报表下钻过来的，那么简单报表的刷新拉数据不应该带上汇总报表的货主，只有进入下钻汇总报表，再进行分页时才应带上进入分页那一行的货主
            if (curRow.ContainsKey("FOWNERTYPEID") && !string.IsNullOrWhiteSpace(curRow["FOWNERTYPEID"].ToString()) && columnInfoList.Contains("FOWNERTYPEID"))
            {
                // The owner type comes from the clicked row when the parent shows that column.
                // Otherwise, with owner paging on, it comes from the current list condition row.
                // Single quotes are doubled before the value goes into the SQL literal.
                parentFilter = JoinFilterString(parentFilter, string.Format(" FOWNERTYPEID='{0}' ", curRow["FOWNERTYPEID"].ToString().Replace("'", "''")));
            }
            else if (filterRow != null && DynamicObjectUtils.Contains(customFilter, "SplitPageByOwner") && Convert.ToBoolean(customFilter["SplitPageByOwner"]) && filterRow.ContainsKey("FOWNERTYPEID"))
            {
                parentFilter = JoinFilterString(parentFilter, string.Format(" FOWNERTYPEID='{0}' ", Convert.ToString(filterRow["FOWNERTYPEID"]).Replace("'", "''")));
            }

            //如果简单报表是从汇总报表下钻过来的，那么简单报表的刷新拉数据不应该带上汇总报表的货主，只有进入下钻汇总报表，再进行分页时才应带上进入分页那一行的货主
            if (curRow.ContainsKey("FOWNERID") && !string.IsNullOrWhiteSpace(curRow["FOWNERID"].ToString()) && columnInfoList.Contains("FOWNERID"))
            {
                // The owner id follows the same two-source rule as the owner type.
                parentFilter = JoinFilterString(parentFilter, string.Format(" FOWNERID={0} ", Convert.ToInt64(curRow["FOWNERID"])));
            }
            else if (filterRow != null && DynamicObjectUtils.Contains(customFilter, "SplitPageByOwner") && Convert.ToBoolean(customFilter["SplitPageByOwner"]) && filterRow.ContainsKey("FOWNERID"))
            {
                parentFilter = JoinFilterString(parentFilter, string.Format(" FOWNERID='{0}' ", Convert.ToInt64(filterRow["FOWNERID"])));
            }

            if (curRow.ContainsKey("FKEEPERTYPEID") && !string.IsNullOrWhiteSpace(curRow["FKEEPERTYPEID"].ToString()) && columnInfoList.Contains("FKEEPERTYPEID"))
            {
                parentFilter = JoinFilterString(parentFilter, string.Format(" FKEEPERTYPEID='{0}' ", curRow["FKEEPERTYPEID"].ToString().Replace("'", "''")));
            }
            if (curRow.ContainsKey("FKEEPERID") && !string.IsNullOrWhiteSpace(curRow["FKEEPERID"].ToString()) && columnInfoList.Contains("FKEEPERID"))
            {
                parentFilter = JoinFilterString(parentFilter, string.Format(" FKEEPERID={0} ", Convert.ToInt64(curRow["FKEEPERID"])));
            }
            // A positive FAUXPROPID is used when the parent shows that column. Otherwise a
            // positive FAUXPROPIDR value supplies the same FAUXPROPID condition.
            if (curRow.ContainsKey("FAUXPROPID") && !string.IsNullOrWhiteSpace(curRow["FAUXPROPID"].ToString()) && columnInfoList.Contains("FAUXPROPID") && Convert.ToInt64(curRow["FAUXPROPID"]) > 0)
            {
                parentFilter = JoinFilterString(parentFilter, string.Format(" FAUXPROPID={0} ", Convert.ToInt64(curRow["FAUXPROPID"])));
            }
            else if (curRow.ContainsKey("FAUXPROPIDR") && Convert.ToInt64(curRow["FAUXPROPIDR"]) > 0)
            {
                parentFilter = JoinFilterString(parentFilter, string.Format(" FAUXPROPID={0} ", Convert.ToInt64(curRow["FAUXPROPIDR"])));
            }
            // The stock location id counts as shown if any of FSTOCKLOCID, FSTOCKLOC or
            // FSTOCKPOSNUMBER is a parent column. FSTOCKLOCIDR is the fallback, with the same
            // positive-value test.
            if (curRow.ContainsKey("FSTOCKLOCID") && !string.IsNullOrWhiteSpace(curRow["FSTOCKLOCID"].ToString())
                && (columnInfoList.Contains("FSTOCKLOCID") || columnInfoList.Contains("FSTOCKLOC") || columnInfoList.Contains("FSTOCKPOSNUMBER"))
                && Convert.ToInt64(curRow["FSTOCKLOCID"]) > 0)
            {
                parentFilter = JoinFilterString(parentFilter, string.Format(" FSTOCKLOCID={0} ", Convert.ToInt64(curRow["FSTOCKLOCID"])));
            }
            else if (curRow.ContainsKey("FSTOCKLOCIDR") && Convert.ToInt64(curRow["FSTOCKLOCIDR"]) > 0)
            {
                parentFilter = JoinFilterString(parentFilter, string.Format(" FSTOCKLOCID={0} ", Convert.ToInt64(curRow["FSTOCKLOCIDR"])));
            }
            if (curRow.ContainsKey("FSTOCKSTATUSID") && !string.IsNullOrWhiteSpace(curRow["FSTOCKSTATUSID"].ToString()) && columnInfoList.Contains("FSTOCKSTATUSID"))
            {
                parentFilter = JoinFilterString(parentFilter, string.Format(" FSTOCKSTATUSID={0} ", Convert.ToInt64(curRow["FSTOCKSTATUSID"])));
            }
            if (curRow.ContainsKey("FBOMID") && !string.IsNullOrWhiteSpace(curRow["FBOMID"].ToString()) && columnInfoList.Contains("FBOMID"))
            {
                parentFilter = JoinFilterString(parentFilter, string.Format(" FBOMID={0} ", Convert.ToInt64(curRow["FBOMID"])));
            }

            #region 增加生产日期、有效期至和MTONO

            if (curRow.ContainsKey("FPRODUCEDATE") && !string.IsNullOrWhiteSpace(curRow["FPRODUCEDATE"].ToString()) && columnInfoList.Contains("FPRODUCEDATE"))
            {
                // Dates are turned into SQL through GetKsqlDatetime, so the condition is an exact
                // date match.
                parentFilter = JoinFilterString(parentFilter, string.Format(" FPRODUCEDATE= {0}  ", GetKsqlDatetime(Convert.ToDateTime(curRow["FPRODUCEDATE"]))));
            }
            if (curRow.ContainsKey("FEXPIRYDATE") && !string.IsNullOrWhiteSpace(curRow["FEXPIRYDATE"].ToString()) && columnInfoList.Contains("FEXPIRYDATE"))
            {
                parentFilter = JoinFilterString(parentFilter, string.Format(" FEXPIRYDATE= {0} ", GetKsqlDatetime(Convert.ToDateTime(curRow["FEXPIRYDATE"]))));
            }
            if (curRow.ContainsKey("FMTONO") && !string.IsNullOrWhiteSpace(curRow["FMTONO"].ToString()) && columnInfoList.Contains("FMTONO"))
            {
                // The MTO and lot numbers are compared as Unicode literals with their quotes
                // doubled.
                parentFilter = JoinFilterString(parentFilter, string.Format(" FMTONO=N'{0}' ", curRow["FMTONO"].ToString().Replace("'", "\'\'")));
            }

            #region 增加物料类别过滤
            if (curRow.ContainsKey("FMATERIALTYPEID") && !string.IsNullOrWhiteSpace(curRow["FMATERIALTYPEID"].ToString()) && columnInfoList.Contains("FMATERIALTYPEID"))
            {
                parentFilter = JoinFilterString(parentFilter, string.Format(" FMATERIALTYPEID={0} ", Convert.ToInt64(curRow["FMATERIALTYPEID"])));
            }
            #endregion

            if (curRow.ContainsKey("FLOTNO") && !string.IsNullOrWhiteSpace(curRow["FLOTNO"].ToString()) && columnInfoList.Contains("FLOTNO"))
            {
                parentFilter = JoinFilterString(parentFilter, string.Format(" FLOTNO=N'{0}' ", curRow["FLOTNO"].ToString().Replace("'", "\'\'")));
            }
            #endregion
            // The organization of the current list condition row overrides the filter's StockOrgId
            // in GetList.
            if (filter.CustomParams.Count() > 1 && filter.CustomParams.ContainsKey("ParentReportFilter") && filter.CustomParams.ContainsKey("CurrentListConditionData"))
            {
                var condData = filter.CustomParams["CurrentListConditionData"] as Dictionary<string, object>;
                if (condData.ContainsKey("FSTOCKORGID"))
                {
                    curParOrgId = condData["FSTOCKORGID"].ToString();
                }
            }
        }


        /// <summary>
        /// Converts the parameters of the opening form into filter values. Stock-account and
        /// account-closing sources reset the filter to broad defaults and return. Inventory sources
        /// pin the report to the single record read by GetInvFilterTable.
        /// </summary>
        private void SetSourceFormRptFilter(IRptParams filter, Dictionary<string, object> opParameter)
        {
            var customFilter = filter.FilterParameter.CustomFilter;
            if (ParentReportCustomerFilter != null)
            {
                customFilter = ParentReportCustomerFilter;
            }
            string sourceBillFormId = opParameter["SourceBillFormId"].ToString();
            string sourceBillId = opParameter["SourceBillId"].ToString();
            string selectedFields = "";
            // Only the inventory summary source sends ShowFields. Later it decides whether a blank
            // MTO condition is needed.
            if (sourceBillFormId == "STK_InvSumQuery")
            {
                selectedFields = opParameter["ShowFields"].ToString();
            }
            // The record is read only the first time. A refresh on the same instance reuses it,
            // even though the later parentFilter additions are skipped on refresh.
            if (_dtbFilter == null)
            {

                if (sourceBillFormId == "STK_Inventory" || sourceBillFormId == "STK_InvSumQuery")
                {
                    _dtbFilter = GetInvFilterTable(sourceBillFormId, opParameter["SourceBillId"].ToString());
                }
            }
            //下游我的库存-从库存期初打开
            if (!_isRefresh && sourceBillFormId.EqualsIgnoreCase("STK_Account"))
            {
                // Opening from the stock account on a first load sets the organization and dates,
                // clears every material, stock and lot bound, and returns before the
                // inventory-based code below.
                customFilter["StockOrgId"] = opParameter["SourceOrgIds"];
                //单据状态查询参数
                string bStatus = "2";
                ICommonService service = IxbeNo.SCM.Contracts.ServiceFactory.GetCommonService(Context);
                // The UpdateStockPoint setting defaults to "2". A stored value of "1" widens
                // BillStatus to A,B,C,D, and any other value keeps only C.
                object _Obj = service.GetSystemProfile(Context, Convert.ToInt64(opParameter["SourceOrgIds"]), "STK_StockParameter", "UpdateStockPoint", "2");
                if (_Obj != null && !string.IsNullOrWhiteSpace(_Obj.ToString()))
                {

                    bStatus = _Obj.ToString();
                }

                //获取最小的关账日期
                DateTime acctDate = GetStockOrgAcctLastCloseDate(Context, new List<long> { Convert.ToInt64(opParameter["SourceOrgIds"]) });
                // The begin date is replaced only when a close date or start date was found.
                // Otherwise the user's begin date stays.
                if (acctDate != DateTime.MinValue)
                {
                    customFilter["BeginDate"] = acctDate;
                }

                customFilter["EndDate"] = DateTime.Parse(opParameter["SourceEndDate"].ToString());
                customFilter["BillStatus"] = bStatus == "1" ? "A,B,C,D" : "C";
                customFilter["IncludReceive"] = true;
                customFilter["QCPriceSource"] = "3";
                customFilter["IOPriceSource"] = "1";
                customFilter["ShowForbidMaterial"] = true;
                customFilter["SplitPageByOwner"] = false;
                // Both the id and the object of each range bound are cleared, so no material,
                // stock or lot restriction is left over from an earlier filter.
                customFilter["BeginMaterialId_Id"] = 0;
                customFilter["BeginMaterialId"] = null;
                customFilter["EndMaterialId_Id"] = 0;
                customFilter["EndMaterialId"] = null;
                customFilter["BeginStockId_Id"] = 0;
                customFilter["BeginStockId"] = null;
                customFilter["EndStockId_Id"] = 0;
                customFilter["EndStockId"] = null;
                customFilter["BeginLotNo_Id"] = 0;
                customFilter["BeginLotNo"] = null;
                customFilter["BeginLotNo_Text"] = null;
                customFilter["EndLotNo_Text"] = "";
                customFilter["EndLotNo_Id"] = 0;
                customFilter["EndLotNo"] = null;
                // Clearing the free filter string means only the fields set here restrict the
                // query.
                filter.FilterParameter.FilterString = "";
                return;
            }
            //下游我的库存-从核算账簿打开,与我的库存从库存期初打开 唯一差别是parentFilter包含货主内容,以及省略了物料这条parentFilter
            else if (!_isRefresh && sourceBillFormId.EqualsIgnoreCase("HS_AccountOpenClose"))
            {
                // Differs from the stock-account case in three ways: several organizations may be
                // passed, the owner goes into parentFilter, and owner paging ends up on.
                if (opParameter.Keys.Contains("SourceOrgIds"))
                    customFilter["StockOrgId"] = opParameter["SourceOrgIds"];
                if (opParameter.Keys.Contains("SourceOwnerId"))
                {
                    // SplitPageByOwner set here is overwritten by the unconditional true further
                    // down.
                    parentFilter = JoinFilterString(parentFilter, string.Format(" FOWNERID={0} ", Convert.ToInt64(opParameter["SourceOwnerId"])));
                    customFilter["SplitPageByOwner"] = true;
                }
                //单据状态查询参数
                string bStatus = "2";
                // Takes a comma-separated organization list. The stock update setting is read for
                // the first organization only.
                string[] orgIds = opParameter["SourceOrgIds"].ToString().Split(',');
                if (orgIds != null && orgIds.Length >= 1)
                {
                    ICommonService service = IxbeNo.SCM.Contracts.ServiceFactory.GetCommonService(Context);
                    object _Obj = service.GetSystemProfile(Context, Convert.ToInt64(orgIds[0]), "STK_StockParameter", "UpdateStockPoint", "2");
                    if (_Obj != null && !string.IsNullOrWhiteSpace(_Obj.ToString()))
                    {

                        bStatus = _Obj.ToString();
                    }

                    //获取最小的关账日期
                    List<long> listOrgId = new List<long>();
                    // Duplicate ids are skipped. The earliest close date across the remaining
                    // organizations becomes the begin date.
                    foreach (var tmpOrgId in orgIds)
                    {
                        if (!listOrgId.Contains(Convert.ToInt64(tmpOrgId)))
                        {
                            listOrgId.Add(Convert.ToInt64(tmpOrgId));
                        }
                    }
                    DateTime acctDate = GetStockOrgAcctLastCloseDate(Context, listOrgId);
                    if (acctDate != DateTime.MinValue)
                    {
                        customFilter["BeginDate"] = acctDate;
                    }
                }

                customFilter["EndDate"] = DateTime.Parse(opParameter["SourceEndDate"].ToString());
                customFilter["BillStatus"] = bStatus == "1" ? "A,B,C,D" : "C";
                customFilter["IncludReceive"] = true;
                customFilter["QCPriceSource"] = "3";
                customFilter["IOPriceSource"] = "1";
                customFilter["ShowForbidMaterial"] = true;
                customFilter["SplitPageByOwner"] = true;
                customFilter["BeginMaterialId_Id"] = 0;
                customFilter["BeginMaterialId"] = null;
                customFilter["EndMaterialId_Id"] = 0;
                customFilter["EndMaterialId"] = null;
                customFilter["BeginStockId_Id"] = 0;
                customFilter["BeginStockId"] = null;
                customFilter["EndStockId_Id"] = 0;
                customFilter["EndStockId"] = null;
                customFilter["BeginLotNo_Id"] = 0;
                customFilter["BeginLotNo"] = null;
                customFilter["BeginLotNo_Text"] = null;
                customFilter["EndLotNo_Text"] = "";
                customFilter["EndLotNo_Id"] = 0;
                customFilter["EndLotNo"] = null;
                filter.FilterParameter.FilterString = "";
                return;
            }
            // Without an inventory record, for example when the source form is neither inventory
            // form, the filter is left as it is.
            if (_dtbFilter == null || _dtbFilter.Rows.Count < 1)
            {
                return;
            }
            // Inventory sources send SourceOrgId, singular, unlike the SourceOrgIds used by the
            // account branches.
            long stkOrgId = Convert.ToInt64(opParameter["SourceOrgId"]);
            customFilter["StockOrgId"] = opParameter["SourceOrgId"];

            DynamicObjectType dyObj = new DynamicObjectType("SimpleDyType");
            dyObj.RegisterSimpleProperty("Number", typeof(string));
            dyObj.RegisterSimpleProperty("Name", typeof(string));
            dyObj.RegisterSimpleProperty("Id", typeof(Int64));
            DynamicObject dyParameter = null;
            // Only the first row is used. GetInvFilterTable selects by a single FID.
            DataRow dateFilterRow = _dtbFilter.Rows[0];
            if (!(dateFilterRow["FMATERIALNUMBER"] is DBNull) && !string.IsNullOrWhiteSpace(dateFilterRow["FMATERIALNUMBER"].ToString()))
            {
                dyParameter = new DynamicObject(dyObj);
                dyParameter["Id"] = Convert.ToInt64(dateFilterRow["FMATERIALID"]);
                dyParameter["Number"] = dateFilterRow["FMATERIALNUMBER"];
                dyParameter["Name"] = dateFilterRow["FMATERIALNAME"];
                customFilter["BeginMaterialId_Id"] = dyParameter["Id"];
                customFilter["BeginMaterialId"] = dyParameter;
                customFilter["EndMaterialId_Id"] = dyParameter["Id"];
                customFilter["EndMaterialId"] = dyParameter;
            }
            if (!(dateFilterRow["FSTOCKNUMBER"] is DBNull) && !string.IsNullOrWhiteSpace(dateFilterRow["FSTOCKNUMBER"].ToString()))
            {
                dyParameter = new DynamicObject(dyObj);
                dyParameter["Id"] = Convert.ToInt64(dateFilterRow["FSTOCKID"]);
                dyParameter["Number"] = dateFilterRow["FSTOCKNUMBER"];
                dyParameter["Name"] = dateFilterRow["FSTOCKNAME"];
                customFilter["BeginStockId_Id"] = dyParameter["Id"];
                customFilter["BeginStockId"] = dyParameter;
                customFilter["EndStockId_Id"] = dyParameter["Id"];
                customFilter["EndStockId"] = dyParameter;
            }
            // A lot pins both the text bounds and the object bounds, with the lot number used as
            // both number and name.
            if (!(dateFilterRow["FLOTNUMBER"] is DBNull) && !string.IsNullOrWhiteSpace(dateFilterRow["FLOTNUMBER"].ToString()))
            {
                customFilter["BeginLotNo_Text"] = dateFilterRow["FLOTNUMBER"];
                customFilter["EndLotNo_Text"] = dateFilterRow["FLOTNUMBER"];
                dyParameter = new DynamicObject(dyObj);
                dyParameter["Id"] = Convert.ToInt64(dateFilterRow["FLOTID"]);
                dyParameter["Number"] = dateFilterRow["FLOTNUMBER"];
                dyParameter["Name"] = dateFilterRow["FLOTNUMBER"];
                customFilter["BeginLotNo_Id"] = dyParameter["Id"];
                customFilter["BeginLotNo"] = dyParameter;
                customFilter["EndLotNo_Id"] = dyParameter["Id"];
                customFilter["EndLotNo"] = dyParameter;
            }

            #region 增加生产日期、有效期至和MTONO
            // Dimension conditions are appended on the first load only. On refresh, parentFilter
            // already holds them.
            if (!_isRefresh)
            {
                if (!(dateFilterRow["FKEEPERTYPEID"] is DBNull) && !string.IsNullOrWhiteSpace(dateFilterRow["FKEEPERTYPEID"].ToString()))
                {
                    parentFilter = JoinFilterString(parentFilter, string.Format(" FKEEPERTYPEID='{0}' ", dateFilterRow["FKEEPERTYPEID"]));
                }
                if (!(dateFilterRow["FKEEPERID"] is DBNull) && Convert.ToInt64(dateFilterRow["FKEEPERID"]) > 0)
                {
                    parentFilter = JoinFilterString(parentFilter, string.Format(" FKEEPERID={0} ", dateFilterRow["FKEEPERID"]));
                }
                if (!(dateFilterRow["FOWNERTYPEID"] is DBNull) && !string.IsNullOrWhiteSpace(dateFilterRow["FOWNERTYPEID"].ToString()))
                {
                    parentFilter = JoinFilterString(parentFilter, string.Format(" FOWNERTYPEID='{0}' ", dateFilterRow["FOWNERTYPEID"]));
                }
                // Owner paging is switched on only when the record has a positive owner id, and
                // switched off otherwise.
                if (!(dateFilterRow["FOWNERID"] is DBNull) && Convert.ToInt64(dateFilterRow["FOWNERID"]) > 0)
                {
                    parentFilter = JoinFilterString(parentFilter, string.Format(" FOWNERID={0} ", dateFilterRow["FOWNERID"]));
                    customFilter["SplitPageByOwner"] = true;
                }
                else
                {
                    customFilter["SplitPageByOwner"] = false;
                }
                if (!(dateFilterRow["FAUXPROPID"] is DBNull) && Convert.ToInt64(dateFilterRow["FAUXPROPID"]) > 0)
                {
                    parentFilter = JoinFilterString(parentFilter, string.Format(" FAUXPROPID={0} ", dateFilterRow["FAUXPROPID"]));
                }
                if (!(dateFilterRow["FSTOCKLOCID"] is DBNull) && Convert.ToInt64(dateFilterRow["FSTOCKLOCID"]) > 0)
                {
                    parentFilter = JoinFilterString(parentFilter, string.Format(" FSTOCKLOCID={0} ", dateFilterRow["FSTOCKLOCID"]));
                }
                if (!(dateFilterRow["FSTOCKSTATUSID"] is DBNull) && Convert.ToInt64(dateFilterRow["FSTOCKSTATUSID"]) > 0)
                {
                    parentFilter = JoinFilterString(parentFilter, string.Format(" FSTOCKSTATUSID={0} ", dateFilterRow["FSTOCKSTATUSID"]));
                }
                if (!(dateFilterRow["FBOMID"] is DBNull) && Convert.ToInt64(dateFilterRow["FBOMID"]) > 0)
                {
                    parentFilter = JoinFilterString(parentFilter, string.Format(" FBOMID={0} ", dateFilterRow["FBOMID"]));
                }
                if (!(dateFilterRow["FPRODUCEDATE"] is DBNull))
                {
                    parentFilter = JoinFilterString(parentFilter, string.Format(" FPRODUCEDATE= {0}  ", GetKsqlDatetime(Convert.ToDateTime(dateFilterRow["FPRODUCEDATE"]))));
                }
                if (!(dateFilterRow["FEXPIRYDATE"] is DBNull))
                {
                    parentFilter = JoinFilterString(parentFilter, string.Format(" FEXPIRYDATE= {0} ", GetKsqlDatetime(Convert.ToDateTime(dateFilterRow["FEXPIRYDATE"]))));
                }
                if (!(dateFilterRow["FMTONO"] is DBNull) && !string.IsNullOrWhiteSpace(dateFilterRow["FMTONO"].ToString()))
                {
                    parentFilter = JoinFilterString(parentFilter, string.Format(" FMTONO=N'{0}' ", dateFilterRow["FMTONO"].ToString().Replace("'", "''")));
                }
                //取消MTO,否则会出问题
                else if (sourceBillFormId == "STK_Inventory" || (sourceBillFormId == "STK_InvSumQuery" && !string.IsNullOrWhiteSpace(selectedFields) && selectedFields.Contains("FMTONO")))
                {
                    // Without an MTO on the record, and when the source exposes MTO, only rows
                    // with a blank or null MTO are kept so that MTO stock is not mixed in.
                    parentFilter = JoinFilterString(parentFilter, string.Format(" (FMTONO=N' ' OR FMTONO IS NULL) ", dateFilterRow["FMTONO"].ToString()));
                }
                //查询库存更新点参数
                string bStatus = "2";

                ICommonService service = IxbeNo.SCM.Contracts.ServiceFactory.GetCommonService(Context);
                object _Obj = service.GetSystemProfile(Context, stkOrgId, "STK_StockParameter", "UpdateStockPoint", "2");
                if (_Obj != null && !string.IsNullOrWhiteSpace(_Obj.ToString()))
                {
                    bStatus = _Obj.ToString();
                }
                // Only the begin date comes from the source here, and the end date stays as the
                // filter had it. The status and price-source settings follow the same rules as the
                // account branches.
                customFilter["BeginDate"] = DateTime.Parse(opParameter["SourceBeginDate"].ToString());
                customFilter["BillStatus"] = bStatus == "1" ? "A,B,C,D" : "C";
                customFilter["IncludReceive"] = true;
                customFilter["QCPriceSource"] = "3";
                customFilter["IOPriceSource"] = "1";
            }
            #endregion
        }

        /// <summary>
        /// Reads one stock record, by FID, from the inventory table or the inventory summary table.
        /// It resolves the keeper and owner ids, organization, material, stock, lot and BOM numbers
        /// and names in the user's locale.
        /// </summary>
        private DataTable GetInvFilterTable(string sourceFormId, string sourceBillId)
        {
            StringBuilder sbFilterField = new StringBuilder();
            sbFilterField.AppendLine(@"SELECT T1.FID, T1.FSTOCKORGID, TOG.FNUMBER AS FORGNUMBER,
T1.FKEEPERTYPEID, TKP.FITEMID AS FKEEPERID, 
T1.FOWNERTYPEID, TON.FITEMID AS FOWNERID, 
T1.FSTOCKID, TSK.FNUMBER AS FSTOCKNUMBER, TSKL.FNAME AS FSTOCKNAME,
TM.FMATERIALID AS FMATERIALID, TM.FNUMBER AS FMATERIALNUMBER, TML.FNAME AS FMATERIALNAME,
T1.FSTOCKLOCID, T1.FAUXPROPID, T1.FSTOCKSTATUSID, 
T1.FLOT, TL.FLOTID AS FLOTID, TL.FNUMBER AS FLOTNUMBER, TL.FNUMBER AS FLOTNAME,
T1.FMTONO, TB.FID AS FBOMID, T1.FPROJECTNO,");
            // When the material treats expiry as part of the lot (FISEXPPARTOFLOT '1'), production
            // and expiry dates come from the lot master. Otherwise they come from the stock
            // record.
            sbFilterField.AppendLine(@" CASE WHEN TMS.FISEXPPARTOFLOT = '1' THEN TL.FPRODUCEDATE ELSE T1.FPRODUCEDATE END AS FPRODUCEDATE,");
            sbFilterField.AppendLine(@" CASE WHEN TMS.FISEXPPARTOFLOT = '1' THEN TL.FEXPIRYDATE ELSE T1.FEXPIRYDATE END AS FEXPIRYDATE");
            if (sourceFormId.EqualsIgnoreCase("STK_InvSumQuery"))
            {
                sbFilterField.AppendFormat(" FROM {0} T1 \n", "T_STK_INVSUMQUERY");
            }
            else
            {
                sbFilterField.AppendFormat(" FROM {0} T1 \n", "T_STK_INVENTORY");
            }

            sbFilterField.AppendLine(CommonService.GetMultiItemJoinSql(Context, "T1", "V_ITEMCLASS_KEEPER", "TKP", "FKEEPERTYPEID", "FKEEPERID", "FSTOCKORGID", "LEFT", false));
            sbFilterField.AppendLine(CommonService.GetMultiItemJoinSql(Context, "T1", "V_ITEMCLASS_OWNER", "TON", "FOWNERTYPEID", "FOWNERID", "FSTOCKORGID", "LEFT", false));
            sbFilterField.AppendFormat(" INNER JOIN {0} TOG ON TOG.FORGID = T1.FSTOCKORGID\n", "T_ORG_ORGANIZATIONS");
            sbFilterField.AppendLine(CommonService.GetItemJoinSql(Context, "T1", "T_BD_MATERIAL", "TM", "BD_MATERIAL", "FMATERIALID", "FSTOCKORGID", "LEFT"));
            // This join is inner, so a record whose material has no row in T_BD_MATERIALSTOCK is
            // not returned, and the caller then leaves its filter unchanged.
            sbFilterField.AppendFormat(" INNER JOIN {0} TMS ON TM.FMATERIALID = TMS.FMATERIALID \n", "T_BD_MATERIALSTOCK");
            sbFilterField.AppendFormat(" LEFT JOIN {0} TML ON TM.FMATERIALID = TML.FMATERIALID AND TML.FLOCALEID = @FLocalId \n", "T_BD_MATERIAL_L");
            sbFilterField.AppendFormat(" LEFT JOIN {0} TL ON T1.FLOT = TL.FMASTERID AND T1.FMATERIALID = TL.FMATERIALID AND T1.FSTOCKORGID = TL.FUSEORGID \n", "T_BD_LOTMASTER");
            sbFilterField.AppendLine(CommonService.GetItemJoinSql(Context, "T1", "T_BD_STOCK", "TSK", "BD_STOCK", "FSTOCKID", "FSTOCKORGID", "LEFT"));
            sbFilterField.AppendFormat(" LEFT JOIN {0} TSKL ON TSK.FSTOCKID = TSKL.FSTOCKID AND TSKL.FLOCALEID = @FLocalId \n", "T_BD_STOCK_L");
            sbFilterField.AppendLine(CommonService.GetItemJoinSql(Context, "T1", "T_ENG_BOM", "TB", "ENG_BOM", "FBOMID", "FSTOCKORGID", "LEFT"));
            List<SqlParam> ps = new List<SqlParam>();
            ps.Add(new SqlParam("@FLocalId", KDDbType.Int32, Context.UserLocale.LCID));
            // The inventory summary binds FID as Int64, while the inventory table binds it as a
            // string.
            if (sourceFormId.EqualsIgnoreCase("STK_InvSumQuery"))
            {
                sbFilterField.Append(" WHERE T1.FID = @FID ");
                ps.Add(new SqlParam("@FID", KDDbType.Int64, Convert.ToInt64(sourceBillId)));
            }
            else
            {
                sbFilterField.Append(" WHERE T1.FID = @FID ");
                ps.Add(new SqlParam("@FID", KDDbType.String, sourceBillId));
            }
            return DBUtils.ExecuteDataSet(Context, sbFilterField.ToString(), ps).Tables[0];
        }

        /// <summary>
        /// Copies the rows of tmpRptTbl into tableName in report order with a row sequence. When
        /// any hide option is on, it first goes through an intermediate table so rows can be
        /// deleted and then renumbered without gaps.
        /// </summary>
        private void SetRptDate(string tableName, string strInvGroup, string strOrderBy, string strGroupExp)
        {
            List<SqlObject> lstSql = new List<SqlObject>();
            StringBuilder sb = new StringBuilder();
            StringBuilder sbSel = new StringBuilder();
            // With the option on, zero-quantity rows sort last. Example on one date: receipt +10
            // gives 1, issue +5 gives 3, a receipt with no quantity gives 5, and an issue with
            // zero quantity gives 6.
            if (gainAndLossAtLast)
            {
                sbSel.AppendLine(" ,(CASE WHEN (FSTOCKIO = 'I' AND FSTOCKINQTY > 0 ) THEN 1 ");
                sbSel.AppendLine("        WHEN (FSTOCKIO = 'O' AND FSTOCKOUTQTY < 0) THEN 2 ");
                sbSel.AppendLine("        WHEN (FSTOCKIO = 'O' AND FSTOCKOUTQTY > 0 ) THEN 3 ");
                sbSel.AppendLine("        WHEN (FSTOCKIO = 'I' AND FSTOCKINQTY < 0) THEN 4 ");
                sbSel.AppendLine("        WHEN (FSTOCKIO = 'I' AND FSTOCKOUTQTY = 0 ) THEN 5 ");
                sbSel.AppendLine("        WHEN (FSTOCKIO = 'O' AND FSTOCKOUTQTY = 0 ) THEN 6 ");
                sbSel.AppendLine("        ELSE 0  END) AS FSORTID ");
            }
            else
            {
                // Default scheme: receipts of zero or more come first (1), then negative issues
                // (2), issues of zero or more (3), and negative receipts (4). Rows outside these
                // cases get 0 and sort first.
                sbSel.AppendLine(" ,(CASE WHEN (FSTOCKIO = 'I' AND FSTOCKINQTY >= 0 ) THEN 1 ");
                sbSel.AppendLine("        WHEN (FSTOCKIO = 'O' AND FSTOCKOUTQTY < 0) THEN 2 ");
                sbSel.AppendLine("        WHEN (FSTOCKIO = 'O' AND FSTOCKOUTQTY >= 0) THEN 3 ");
                sbSel.AppendLine("        WHEN (FSTOCKIO = 'I' AND FSTOCKINQTY < 0) THEN 4 ");
                sbSel.AppendLine("        ELSE 0  END) AS FSORTID ");
            }

            //同日排序规则
            if (_sameDateSortRule == "2")
            {
                // strOrderBy arrives holding the caller's grouping expression, and the sort keys
                // are appended to it with no separator added here.
                strOrderBy += "FORDERBY ASC,FDATE ASC,FSORTID ASC,FCREATEDATE ASC,FBILLNAME ASC,FGUID ASC ";
            }
            else if (_sameDateSortRule == "9")
            {
                // Rule 9 leaves out FSORTID and bill name, so rows on the same date follow
                // creation and then approval time.
                strOrderBy += "FORDERBY ASC,FDATE ASC,FCREATEDATE ASC,FAPPROVEDATE ASC,FGUID ASC ";
            }
            else
            {
                strOrderBy += "FORDERBY ASC,FDATE ASC,FSORTID ASC,FBILLNAME ASC,FCREATEDATE ASC,FGUID ASC ";
            }

            // The row-sequence expression KSQL_SEQ is formatted with the full ordering, so the
            // sequence numbers follow report order.
            string seqSql = string.Format(KSQL_SEQ, strOrderBy);

            string cond = "";
            //1、无发生额不显示
            if (isNoHappenNoShow)
            {
                // Keeps FORDERBY 0 rows only if they have a base receipt or issue. Rows with other
                // FORDERBY values always pass.
                cond = " (FBASEINQTY <> 0 OR FBASEOUTQTY <> 0 OR FORDERBY NOT IN (-200,0)) AND ";
            }
            string tsource = "";
            // The intermediate table is needed only when one of the hide options will delete rows.
            if (isNoHappenNoShow || isNoBalanceNoShow || isNoQtyNoShow || isNoHappenNoQCNoShow)
            {
                var dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
                tsource = dbService.CreateTemporaryTableName(Context);
            }

            //分组基本为物料库存单位
            string joinSql = "FMATERIALID, FSTOCKUNITID";
            // Groups default to material plus stock unit when no group expression is given.
            string joinTsqSql = "t1.FMATERIALID = t3.FMATERIALID and t1.FSTOCKUNITID = t3.FSTOCKUNITID";
            StringBuilder sbGrp = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(strGroupExp))
            {
                string[] fields = strGroupExp.Split(',');
                foreach (var item in fields)
                {
                    sbGrp.AppendFormat("AND  t1.{0} = t3.{0} ", item);
                }
                joinSql = strGroupExp;
                // Drops the leading four characters "AND ". Example: "FMATERIALID,FSTOCKID" gives
                // "t1.FMATERIALID = t3.FMATERIALID AND  t1.FSTOCKID = t3.FSTOCKID".
                joinTsqSql = sbGrp.ToString(4, sbGrp.Length - 4);
            }

            if (isNoHappenNoShow)
            {
                cond = " (FBASEINQTY <> 0 OR FBASEOUTQTY <> 0 OR FORDERBY NOT IN (-200,0)) AND ";
            }

            // The target is the intermediate table when one was created, and tableName directly
            // otherwise.
            sb.AppendFormat("SELECT {0}.*,{1} INTO {2}  ", tmpRptTbl, seqSql, string.IsNullOrWhiteSpace(tsource) ? tableName : tsource);
            sb.AppendFormat(" FROM (SELECT FGUID,{0},", base.GetListPageFieldSql());
            sb.AppendLine(GetRptFieldSql(true));
            sb.AppendLine(sbSel.ToString());
            sb.AppendFormat("FROM {0} ) {0} ", tmpRptTbl);
            sb.AppendLine(string.IsNullOrWhiteSpace(moreFilterFormat) ? " WHERE " : moreFilterFormat + " AND ");
            // Only -100, 0, 100 and 200 rows are copied. The working -200 and -300 rows stay
            // behind in tmpRptTbl.
            sb.AppendFormat(" {0} FORDERBY IN (-100,0,100,200)", cond);

            sb.AppendFormat(" ORDER BY {0} ", strOrderBy);
            lstSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));

            if (!string.IsNullOrWhiteSpace(tsource))
            {
                // The index name is derived from the table name by upper-casing it and replacing
                // TMP with IU. It is created only if KSQL_INDEXES does not already list it.
                string tsql = string.Format(@" IF NOT EXISTS (SELECT 1 FROM KSQL_INDEXES WHERE KSQL_INDNAME = '{0}') CREATE INDEX {0} ON {1} (FIDENTITYID)", tsource.ToUpper().Replace("TMP", "IU"), tsource);
                lstSql.Add(new SqlObject(tsql, new List<SqlParam>()));
            }
            if (isNoHappenNoShow)
            {
                sb.Clear();
                // Deletes a -100 row when the next FIDENTITYID is also a -100 row, or when it is
                // the last row, meaning the group has no movement rows. Example: ids 1(-100),
                // 2(-100), 3(0), 4(-100) delete 1 and 4. This depends on each opening row directly
                // preceding its own group's rows.
                sb.AppendFormat(@"DELETE {0}
WHERE FIDENTITYID IN 
   (SELECT T3.FIDENTITYID FROM 
      (SELECT T1.FIDENTITYID FROM 
         (SELECT FIDENTITYID AS FIDENTITYID FROM {0} WHERE FORDERBY = -100) T1 
         INNER JOIN
         (SELECT FIDENTITYID - 1 AS FIDENTITYID FROM {0} WHERE FORDERBY = -100) T2 
         ON T2.FIDENTITYID = T1.FIDENTITYID) T3
      UNION All SELECT MAX(FIDENTITYID) FROM {0}) AND {0}.FORDERBY=-100
                                ", tsource);
                lstSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
            }
            else if (isNoHappenNoQCNoShow)
            {
                sb.Clear();
                // Same adjacency rule, restricted to opening rows with zero base opening quantity.
                // Because of the else, it applies only when the no-movement option is off.
                sb.AppendFormat(@"DELETE {0}
WHERE FIDENTITYID IN (SELECT T3.FIDENTITYID 
   FROM (SELECT T1.FIDENTITYID FROM 
        (SELECT FIDENTITYID    AS FIDENTITYID FROM {0} WHERE FORDERBY = -100) T1 
   INNER JOIN
        (SELECT FIDENTITYID - 1 AS FIDENTITYID FROM {0} WHERE FORDERBY = -100) T2 
   ON T2.FIDENTITYID = T1.FIDENTITYID) T3
      UNION All SELECT MAX(FIDENTITYID) FROM {0}) AND {0}.FORDERBY=-100  AND {0}.FBASEQCQTY = 0
                            ", tsource);
                lstSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
            }

            if (isNoBalanceNoShow)//无余额不显示
            {
                sb.Clear();
                // Per group, sums opening plus receipts minus issues in amount over the group's
                // rows. Groups totalling zero lose every row between their lowest and highest
                // FIDENTITYID. Example: 100 + 50 - 150 = 0 removes the whole group.
                sb.AppendLine(string.Format(
                    " DELETE FROM {0} WHERE FIDENTITYID IN (\r\n" +
"SELECT T1.FIDENTITYID FROM {0} T1 INNER JOIN (\r\n" +
"            SELECT t2.* FROM (SELECT ISNULL(MAX(FIDENTITYID), 0) FMAXID, ISNULL(MIN(FIDENTITYID), 0) FMINID, \r\n" +
"                                 ISNULL(SUM((FQCAMOUNT + FINAMOUNT) - FOUTAMOUNT), 0) FJCAMOUNT, {1}\r\n" +
"                            FROM {0} GROUP BY {1}) T2\r\n" +
"            WHERE T2.FJCAMOUNT = 0) T3\r\n" +
"    ON ({2}  \r\n" +
"    AND T1.FIDENTITYID BETWEEN T3.FMINID AND T3.FMAXID))", tsource, joinSql, joinTsqSql));
                lstSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
            }
            if (isNoQtyNoShow)
            {
                sb.Clear();
                // Same group deletion, judged on base quantity instead of amount.
                sb.AppendLine(string.Format(
                    " DELETE FROM {0} WHERE FIDENTITYID IN (\r\n" +
"SELECT T1.FIDENTITYID FROM {0} T1 INNER JOIN (\r\n" +
"            SELECT t2.* FROM (SELECT ISNULL(MAX(FIDENTITYID), 0) FMAXID, ISNULL(MIN(FIDENTITYID), 0) FMINID, \r\n" +
"                                 ISNULL(SUM(FBASEQCQTY+FBASEINQTY-FBASEOUTQTY),0) AS FJCQTY, {1}\r\n" +
"                            FROM {0}  GROUP BY {1}) T2\r\n" +
"            WHERE T2.FJCQTY = 0) T3\r\n" +
"    ON ({2}  \r\n" +
"    AND T1.FIDENTITYID BETWEEN T3.FMINID AND T3.FMAXID)) ", tsource, joinSql, joinTsqSql));
                lstSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
            }

            if (!string.IsNullOrWhiteSpace(tsource))
            {
                //重新生成连续的FIDENTITYID
                sb.Clear();
                sb.AppendFormat(" SELECT {0},", base.GetListPageFieldSql());
                sb.AppendLine(base.GetRptFieldSql(true));
                sb.AppendLine(sbSel.ToString());
                // Copies the surviving rows into tableName, renumbering FIDENTITYID as 1, 2, 3 and
                // so on in the old order. Paging and ConvertStartEndRow depend on these numbers
                // having no gaps.
                sb.AppendFormat(" , ROW_NUMBER() OVER(ORDER BY FIDENTITYID) FIDENTITYID INTO {0} FROM {1} ", tableName, tsource);
                sb.AppendFormat(" ORDER BY FIDENTITYID ", strOrderBy);
                lstSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
            }
            sb.Clear();
            DBUtils.ExecuteBatch(Context, lstSql);
            if (!string.IsNullOrWhiteSpace(tsource))
            {
                var service = IxbeNo.SCM.App.ServiceHelper.GetService<ITemporaryTableService>();
                // The intermediate table is dropped after the batch, and only if one was created.
                service.DropTable(Context, new HashSet<string> { tsource });
            }
        }


        /// <summary>
        /// Returns the rows for filter.StartRow..EndRow. It first recomputes the running JC
        /// quantities, amounts and prices from the nearest opening row, then renumbers the result
        /// from StartRow.
        /// </summary>
        private DataTable GetThisRptPageData(string tablename, IRptParams filter)
        {
            string topRowSql = string.Format(@" SELECT TOP 1 * FROM {0} ", tablename);
            DataTable dtEmpty = DBUtils.ExecuteDataSet(Context, topRowSql).Tables[0];
            // An empty table is returned as read, with its columns, so the grid still gets a
            // schema.
            if (dtEmpty.Rows == null || dtEmpty.Rows.Count < 1)
            {
                return dtEmpty;
            }
            //当报表设置是否按照物料 是否显示合计行时，需要根据物料分组取数据
            string grpLvel = base.ReportProperty.GroupSummaryInfoData.GroupLevelFieldName;
            string grpStatus = base.ReportProperty.GroupSummaryInfoData.GroupingFieldName;

            long startRow = filter.StartRow;
            long endRow = filter.EndRow;
            string sql = "";
            
            
            // An endRow of -1 asks for the whole table.
            if (endRow == -1)
            {
                sql = string.Format(@" SELECT * FROM {0} ", tablename, base.ReportProperty.IdentityFieldName);
            }
            else 
            {
                // When only summary rows or hidden subtotal or total rows are involved, the
                // requested positions count summary rows and are turned into identity values
                // first.
                if (filter.IsOnlyQuerySumData || IsNoDspSubtotalRow(filter) || IsNoDspSumtotalRow(filter))
                {
                    if (!string.IsNullOrWhiteSpace(filter.FilterParameter.GroupbyString))
                    {
                        ConvertStartEndRow(tablename, grpLvel, ref startRow, ref endRow);
                    }
                }
                if (startRow < 0 && endRow < 0)
                {
                    // A query that can match no row yields an empty table with the right columns.
                    sql = string.Format(@"SELECT * FROM {0} WHERE 1 <> 1", tablename);
                }
                else
                {

                    // Reads back to the nearest opening row at or before startRow, or to startRow
                    // itself if there is none. Example: startRow 51 with the group's opening row
                    // at 40 reads from 40 so rows 40..50 feed the running balance.
                    sql = string.Format(
                        @" SELECT * FROM {0} t0 WHERE {1} BETWEEN 
                (SELECT ISNULL(MAX({1}),{2}) FROM {0} WHERE FORDERBY = -100  AND {1} <= {2} ) AND {3} ",
                        tablename, base.ReportProperty.IdentityFieldName, startRow.ToString(), endRow.ToString());

                }
            }
            
            var tmp = DBUtils.ExecuteDataSet(Context, sql).Tables[0];
            var rslDt = tmp.Clone();
            rslDt.TableName = "tmp_" + rslDt.TableName;
            if (tmp == null || tmp.Rows.Count == 0)
            {
                return tmp;
            }
            decimal vBaseQty = new decimal(0);
            decimal vStockQty = new decimal(0);
            decimal vSecQty = new decimal(0);
            decimal vAmount = new decimal(0);
            decimal vBaseInQty = new decimal(0);
            decimal vStockInQty = new decimal(0);
            decimal vSecInQty = new decimal(0);
            decimal vBaseOutQty = new decimal(0);
            decimal vStockOutQty = new decimal(0);
            decimal vSecOutQty = new decimal(0);
            decimal vInAmount = new decimal(0);
            decimal vOutAmount = new decimal(0);
            decimal vUYBase = new decimal(0);
            decimal vUYStock = new decimal(0);
            decimal vUYSec = new decimal(0);
            decimal vUYAmount = new decimal(0);

            string fCmd = "";
            // Rows are processed in identity order, because the running balances depend on it.
            DataRow[] rs = tmp.Select("", base.ReportProperty.IdentityFieldName);
            // Without the group-level column, grouping logic is skipped and every row counts as a
            // detail row.
            if (!tmp.Columns.Contains(grpLvel))
            {
                grpLvel = "";
            }
            bool hasSub = false;
            for (int i = 0; i < rs.Length; i++)
            {
                // An opening row, or the row after a group summary row, restarts the running
                // totals from its own QC values and zeroes the YK, PY and PK accumulators.
                if ((rs[i]["FORDERBY"] != DBNull.Value && Convert.ToInt32(rs[i]["FORDERBY"]) == -100) || hasSub)
                {
                    //期初是发生比较点的尺子
                    vBaseQty = Convert.ToDecimal(rs[i]["FBASEQCQTY"]);
                    vStockQty = Convert.ToDecimal(rs[i]["FSTOCKQCQTY"]);
                    vSecQty = Convert.ToDecimal(rs[i]["FSECQCQTY"]);
                    vAmount = Convert.ToDecimal(rs[i]["FQCAMOUNT"]);

                    vBaseInQty = 0;
                    vStockInQty = 0;
                    vSecInQty = 0;
                    vBaseOutQty = 0;
                    vStockOutQty = 0;
                    vSecOutQty = 0;
                    vInAmount = 0;
                    vOutAmount = 0;

                    vUYBase = 0;
                    vUYStock = 0;
                    vUYSec = 0;
                    vUYAmount = 0;
                }

                //进销存计算金额+发生金额
                vAmount = vAmount + Convert.ToDecimal(rs[i]["FINAMOUNT"]) - Convert.ToDecimal(rs[i]["FOUTAMOUNT"]);
                vBaseQty = vBaseQty + Convert.ToDecimal(rs[i]["FBASEINQTY"]) - Convert.ToDecimal(rs[i]["FBASEOUTQTY"]);
                vStockQty = vStockQty + Convert.ToDecimal(rs[i]["FSTOCKINQTY"]) - Convert.ToDecimal(rs[i]["FSTOCKOUTQTY"]);
                vSecQty = vSecQty + Convert.ToDecimal(rs[i]["FSECINQTY"]) - Convert.ToDecimal(rs[i]["FSECOUTQTY"]);

                // YK values build up in the v...InQty variables and the YK amount in vInAmount.
                // These feed the ACJC columns below.
                vBaseInQty += Convert.ToDecimal(rs[i]["FBASEYKQTY"]);
                vStockInQty += Convert.ToDecimal(rs[i]["FSTOCKYKQTY"]);
                vSecInQty += Convert.ToDecimal(rs[i]["FSECYKQTY"]);
                vInAmount += Convert.ToDecimal(rs[i]["FYKAMOUNT"]);

                vBaseOutQty += Convert.ToDecimal(rs[i]["FBASEPYQTY"]);
                vStockOutQty += Convert.ToDecimal(rs[i]["FSTOCKPYQTY"]);
                vSecOutQty += Convert.ToDecimal(rs[i]["FSECPYQTY"]);
                vOutAmount += Convert.ToDecimal(rs[i]["FPYAMOUNT"]);

                vUYBase += Convert.ToDecimal(rs[i]["FBASEPKQTY"]);
                vUYStock += Convert.ToDecimal(rs[i]["FSTOCKPKQTY"]);
                vUYSec += Convert.ToDecimal(rs[i]["FSECPKQTY"]);
                vUYAmount += Convert.ToDecimal(rs[i]["FPKAMOUNT"]);

                // With the no-remaining-amount option on, a zero running base quantity forces
                // FJCAMOUNT to 0. Such a row skips the rest of the computation, including the
                // display text.
                if (isNoRemainAmout && vBaseQty == 0)
                {
                    rs[i]["FJCAMOUNT"] = 0;
                }
                else if (Convert.ToInt32(rs[i][base.ReportProperty.IdentityFieldName]) >= startRow)
                {
                    // Auxiliary property and stock location display texts are filled only for rows
                    // that will be returned.
                    if (rs[i]["FAUXPROPID"] != DBNull.Value && Convert.ToInt64(rs[i]["FAUXPROPID"]) > 0)
                    {
                        rs[i]["FAUXPROP"] = base.GetAuxPropExtValues(Context, Convert.ToInt64(rs[i]["FAUXPROPID"]));
                    }
                    if (rs[i]["FSTOCKLOCID"] != DBNull.Value && Convert.ToInt64(rs[i]["FSTOCKLOCID"]) > 0)
                    {
                        rs[i]["FSTOCKLOC"] = base.GetStockLocExtValues(Context, Convert.ToInt64(rs[i]["FSTOCKLOCID"]));
                    }

                    // Group summary rows use their own summed QC, IN and OUT values rather than
                    // the running values, and set hasSub so the next row starts fresh.
                    if (!string.IsNullOrWhiteSpace(grpLvel) && Convert.ToInt32(rs[i][grpLvel]) > 0)
                    {
                        //处理分组汇总行
                        hasSub = true;
                        rs[i]["FBASEJCQTY"] = Convert.ToDecimal(rs[i]["FBASEQCQTY"]) + Convert.ToDecimal(rs[i]["FBASEINQTY"]) - Convert.ToDecimal(rs[i]["FBASEOUTQTY"]);
                        rs[i]["FSTOCKJCQTY"] = Convert.ToDecimal(rs[i]["FSTOCKQCQTY"]) + Convert.ToDecimal(rs[i]["FSTOCKINQTY"]) - Convert.ToDecimal(rs[i]["FSTOCKOUTQTY"]);
                        rs[i]["FSECJCQTY"] = Convert.ToDecimal(rs[i]["FSECQCQTY"]) + Convert.ToDecimal(rs[i]["FSECINQTY"]) - Convert.ToDecimal(rs[i]["FSECOUTQTY"]);
                        if (canViewAmount)
                        {
                            rs[i]["FJCAMOUNT"] = Convert.ToDecimal(rs[i]["FQCAMOUNT"]) + Convert.ToDecimal(rs[i]["FINAMOUNT"]) - Convert.ToDecimal(rs[i]["FOUTAMOUNT"]);
                        }

                        // ACJC equals JC plus the YK accumulated since the last restart.
                        rs[i]["FBASEACJCQTY"] = Convert.ToDecimal(rs[i]["FBASEJCQTY"]) + vBaseInQty;
                        rs[i]["FSTOCKACJCQTY"] = Convert.ToDecimal(rs[i]["FSTOCKJCQTY"]) + vStockInQty;
                        rs[i]["FSECACJCQTY"] = Convert.ToDecimal(rs[i]["FSECJCQTY"]) + vSecInQty;
                        if (canViewAmount)
                        {
                            rs[i]["FACJCAMOUNT"] = Convert.ToDecimal(rs[i]["FJCAMOUNT"]) + vInAmount;
                        }
                    }
                    else
                    {
                        hasSub = false;
                        // Only detail rows with FORDERBY 0 or null get running values written.
                        // Opening rows and rows with FORDERBY 100 or 200 keep what the SQL
                        // computed.
                        if (rs[i]["FORDERBY"] == DBNull.Value || Convert.ToInt32(rs[i]["FORDERBY"]) == 0)
                        {
                            rs[i]["FBASEJCQTY"] = vBaseQty;
                            rs[i]["FSTOCKJCQTY"] = vStockQty;
                            rs[i]["FSECJCQTY"] = vSecQty;
                            rs[i]["FBASEACJCQTY"] = Convert.ToDecimal(rs[i]["FBASEJCQTY"]) + vBaseInQty;
                            rs[i]["FSTOCKACJCQTY"] = Convert.ToDecimal(rs[i]["FSTOCKJCQTY"]) + vStockInQty;
                            rs[i]["FSECACJCQTY"] = Convert.ToDecimal(rs[i]["FSECJCQTY"]) + vSecInQty;
                            if (canViewAmount)
                            {
                                // Builds a format such as "{0:N2}" from the row's FPRICEPRE, so
                                // the price columns receive formatted text, including group
                                // separators.
                                fCmd = "{0:N" + rs[i]["FPRICEPRE"].ToString() + "}";
                                rs[i]["FJCAMOUNT"] = vAmount;
                                // Example: opening 10 units worth 100, then a receipt of 5 worth
                                // 60, gives JC 15 worth 160 and base price "10.67" at FPRICEPRE 2.
                                // A zero quantity gives price 0 instead of dividing.
                                rs[i]["FBASEJCPRICE"] = vBaseQty == 0 ? string.Format(fCmd, 0) : string.Format(fCmd, vAmount / vBaseQty);
                                rs[i]["FSTOCKJCPRICE"] = vStockQty == 0 ? string.Format(fCmd, 0) : string.Format(fCmd, vAmount / vStockQty);
                                rs[i]["FSECJCPRICE"] = vSecQty == 0 ? string.Format(fCmd, 0) : string.Format(fCmd, vAmount / vSecQty);
                                rs[i]["FACJCAMOUNT"] = Convert.ToDecimal(rs[i]["FJCAMOUNT"]) + vInAmount;
                                rs[i]["FBASEACJCPRICE"] = Convert.ToDecimal(rs[i]["FBASEACJCQTY"]) == 0 ? string.Format(fCmd, 0) : string.Format(fCmd, Convert.ToDecimal(rs[i]["FACJCAMOUNT"]) / Convert.ToDecimal(rs[i]["FBASEACJCQTY"]));
                                rs[i]["FSTOCKACJCPRICE"] = Convert.ToDecimal(rs[i]["FSTOCKACJCQTY"]) == 0 ? string.Format(fCmd, 0) : string.Format(fCmd, Convert.ToDecimal(rs[i]["FACJCAMOUNT"]) / Convert.ToDecimal(rs[i]["FSTOCKACJCQTY"]));
                                rs[i]["FSECACJCPRICE"] = Convert.ToDecimal(rs[i]["FSECACJCQTY"]) == 0 ? string.Format(fCmd, 0) : string.Format(fCmd, Convert.ToDecimal(rs[i]["FACJCAMOUNT"]) / Convert.ToDecimal(rs[i]["FSECACJCQTY"]));
                            }
                        }
                    }
                }

            }

            // Rows read only to rebuild the running balance, those before startRow, are dropped
            // here.
            DataRow[] lstDr = rs.Where(w => Convert.ToInt32(w[base.ReportProperty.IdentityFieldName]) >= startRow).ToArray();
            List<DataRow> lstNewDr = new List<DataRow>();
            //处理精度和分组行
            if (!string.IsNullOrWhiteSpace(grpLvel) && !string.IsNullOrWhiteSpace(filter.FilterParameter.GroupbyString))
            {
                // When grouped, rows are filtered by the display options: non-summary rows when
                // only sums are shown, status 0 rows when subtotals are hidden, status 1 rows when
                // totals are hidden.
                bool isNoDspSubtotalRow = IsNoDspSubtotalRow(filter);
                bool isNoDspSumtotalRow = IsNoDspSumtotalRow(filter);

                foreach (var item in lstDr)
                {
                    if (filter.IsOnlyQuerySumData && Convert.ToInt32(item[grpLvel]) <= 0)
                    {
                        continue;
                    }
                    if (isNoDspSubtotalRow)
                    {
                        if (Convert.ToInt32(item[grpStatus]) == 0)
                        {
                            continue;
                        }
                    }
                    if (isNoDspSumtotalRow)
                    {
                        if (Convert.ToInt32(item[grpStatus]) == 1)
                        {
                            continue;
                        }
                    }
                    lstNewDr.Add(item);
                }
            }
            else
            {
                lstNewDr = null;
            }
            // If filtering leaves no rows, the unfiltered rows before the grouping filter are
            // returned instead.
            if (lstNewDr != null && lstNewDr.Count() > 0)
            {
                lstDr = lstNewDr.ToArray();
            }


            #region 基本处理逻辑

            // Identity values restart at filter.StartRow, so they match the positions the grid
            // asked for rather than table identities.
            long idVal = filter.StartRow;
            foreach (DataRow item in lstDr)
            {
                item[base.ReportProperty.IdentityFieldName] = idVal;
                rslDt.ImportRow(item);
                idVal++;
            }
            return rslDt;

            #endregion


        }




        /// <summary>
        /// 传入的startRow, endRow只按汇总行（sumGroupKey > 0）计数，
        /// 此方法将其转换为对应汇总行的标识列值；起始行超出汇总行数时返回-1。
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="sumGroupKey"></param>
        /// <param name="startRow"></param>
        /// <param name="endRow"></param>
        private void ConvertStartEndRow(string tablename, string sumGroupKey, ref long startRow, ref long endRow)
        {
            // Example: summary rows at identities 5, 12 and 20 with startRow 2 and endRow 3 give
            // 12 and 20. A startRow of 1 is left as 1, so the page begins at the table start.
            string sumRowSql = string.Format("SELECT ISNULL(COUNT(1), 0) FCNT FROM {0} WHERE {1} > 0", tablename, sumGroupKey);
            int iSumCount = DBUtils.ExecuteScalar<int>(base.Context, sumRowSql, 0);
            if (startRow > iSumCount)
            {
                startRow = -1;
                endRow = -1;
                return;
            }
            // TOP n ordered by identity, then MAX, gives the identity of the n-th summary row. If
            // the scalar query returns nothing, the value passed as its default is used instead.
            sumRowSql = " SELECT MAX({0}) FROM (SELECT TOP {1} {0} FROM {2} WHERE {3} > 0  ORDER BY {0} ) T1 ";
            if (startRow > 1)
            {
                startRow = DBUtils.ExecuteScalar<long>(base.Context, string.Format(sumRowSql, base.ReportProperty.IdentityFieldName, startRow.ToString(), tablename, sumGroupKey), startRow);
            }
            if (endRow != -1)
            {
                endRow = DBUtils.ExecuteScalar<long>(base.Context, string.Format(sumRowSql, base.ReportProperty.IdentityFieldName, endRow.ToString(), tablename, sumGroupKey), endRow);
            }
        }


        /// <summary>
        /// Queues a delete on tmpRptTbl of -200 and 0 rows without any base receipt or issue, but
        /// only when the no-movement option is on. Otherwise it adds nothing.
        /// </summary>
        protected void GetDeleteSql(List<SqlObject> lstSql)
        {
            StringBuilder sb = new StringBuilder();
            //1、删除FBASEINQTY=0 AND FBASEOUTQTY=0的数据
            if (isNoHappenNoShow)
            {
                sb.AppendLine(string.Format(" DELETE FROM {0} WHERE FBASEINQTY=0 AND FBASEOUTQTY=0 AND FORDERBY IN (-200,0) ", tmpRptTbl));
                lstSql.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
            }
        }


        #endregion

        protected override string GetRptFieldSql(bool regexNull = false)
        {
            // Appends the entry table, bill entry id and document status to the base field list.
            // GetRptValueSql adds the same three columns in the same order.
            string sql = base.GetRptFieldSql(regexNull);
            sql += ",FENTRYTABLE,FBILLENTRYID,FDOCUMENTSTATUS";
            return sql;
        }

        protected override string GetRptValueSql()
        {
            string sql = base.GetRptValueSql();
            // A null document status is stored as a single space.
            sql += ",FENTRYTABLE,FBILLENTRYID,ISNULL(T1.FDOCUMENTSTATUS, ' ')";
            return sql;
        }
        /// <summary>
        /// Returns the earliest stock close date across the given organizations, or
        /// DateTime.MinValue for a null or empty list or when nothing is found. The account
        /// branches of SetSourceFormRptFilter use it as the report's begin date.
        /// </summary>
        public DateTime GetStockOrgAcctLastCloseDate(Context ctx, List<long> orgIds)
        {
            if (orgIds == null || orgIds.Count() < 1)
            {
                return DateTime.MinValue;
            }
            Dictionary<long, DateTime> orgToCloseDate = new Dictionary<long, DateTime>();
            // Takes each organization's latest STK close date. The ids are passed as one
            // integer-table parameter split by fn_StrSplit, with the cardinality hint set to the
            // distinct count.
            string sql = string.Format(@" SELECT FORGID ,MAX(FCLOSEDATE) AS FCLOSEDATE FROM T_STK_CLOSEPROFILE T1
                            INNER JOIN (select /*+ cardinality(b {0})*/ fid from table(fn_StrSplit(@FID,',',1)) b) T2
                                         ON T1.FORGID = T2.FID 
                            WHERE T1.FCATEGORY = @Categary GROUP BY FORGID ", orgIds.Distinct().Count());
            
            List<SqlParam> ps = new List<SqlParam>();
            ps.Add(new SqlParam("@Categary", KDDbType.String, "STK"));
            ps.Add(new SqlParam("@FID", KDDbType.udt_inttable, orgIds.Distinct().ToArray()));
            using (IDataReader rd = DBUtils.ExecuteReader(ctx, sql, ps))
            {
                while (rd.Read())
                {
                    if (!orgToCloseDate.Keys.Contains(Convert.ToInt64(rd["FORGID"])))
                    {
                        orgToCloseDate.Add(Convert.ToInt64(rd["FORGID"]), Convert.ToDateTime(rd["FCLOSEDATE"]));
                    }
                }
            }
            //如果不在关账记录中的话,且存在产品系统参数
            List<long> hhas = orgIds.Where(p => !orgToCloseDate.Keys.Contains(p)).ToList();
            // Organizations without a close record fall back to their STARTSTOCKDATE system
            // profile value in the same STK category.
            if (hhas != null && hhas.Count()>0)
            {
                sql = string.Format(@" SELECT FORGID ,FVALUE AS FCLOSEDATE FROM T_BAS_SYSTEMPROFILE T1
                            INNER JOIN (select /*+ cardinality(b {0})*/ fid from table(fn_StrSplit(@FID,',',1)) b) T2
                                         ON T1.FORGID = T2.FID 
                            WHERE T1.FCATEGORY = @Categary  AND  FKEY=@Key  ", orgIds.Distinct().Count());
                // @Key is added to the same parameter list, so the second query reuses @Categary
                // and @FID. That means it queries every given organization and relies on the
                // dictionary check to keep earlier dates.
                ps.Add(new SqlParam("@Key", KDDbType.String, "STARTSTOCKDATE"));
                using (IDataReader rd = DBUtils.ExecuteReader(ctx, sql, ps))
                {
                    while (rd.Read())
                    {
                        if (!orgToCloseDate.Keys.Contains(Convert.ToInt64(rd["FORGID"])))
                        {
                            orgToCloseDate.Add(Convert.ToInt64(rd["FORGID"]), Convert.ToDateTime(rd["FCLOSEDATE"]));
                        }
                    }
                }
            }
            // With several organizations, the earliest of their dates is returned.
            return orgToCloseDate.Count > 0 ? orgToCloseDate.Values.Min() : DateTime.MinValue;

        }
    }
}
