/*
 * Serves a stock receive-and-issue detail report as a server-side report plugin. GetList first
 * settles the filters and the stock organisation. Then, for each page of the cached page list,
 * BuilderReportSqlAndTempTable fills tableName, GetRowsCount counts it and GetReportData reads it.
 * Filters can come from a source inventory form (OpenParameter), from a row of a parent report, or
 * from the report's own filter. The first two write into a custom filter object and append SQL
 * conditions to the shared parentFilter string. Page building runs ordered SQL batches against the
 * working table tmpRptTbl: detail data, cleanup, opening rows marked FORDERBY -200 and -100, then
 * price and amount updates. SetRptDate copies the result into the page table in sort order, and
 * GetThisRptPageData walks it in identity order, restarting its running balances at each -100
 * opening row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Permission.Objects;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.Contracts;
using IxbeNo.DE.Core;
using IxbeNo.SCM.App.Stock.Report;
using IxbeNo.SCM.App.Core;


namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 餐饮物料收发明细表-服务端插件
    /// </summary>
    [Description("餐饮物料收发明细表服务端插件"), DisplayName("餐饮物料收发明细表")]
    public partial class TalnovelStockDetailRpt : TalnovelStockRptCommon
    {
        /// <summary>
        /// Set from filter.IsRefresh at the start of each GetList. When true, GetList clears
        /// parentFilter instead of rebuilding it from the parent row, and SetSourceFormRptFilter
        /// skips its keeper, owner and date conditions and its forced filter values.
        /// </summary>
        private bool _isRefresh; //判断是否为列表刷新或重新分页
        //必须带有默认的构造函数
        private string sameDateSortRule = ""; //同一日期排序规则
        /// <summary>
        /// Filled by GetInvFilterTable only while it is still null. Later source-form calls on the
        /// same instance reuse the stored rows and do not query again.
        /// </summary>
        private DataTable _dtbFilter;//源单FilterTable

        /// <summary>
        /// 初始化报表插件
        /// </summary>
        public override void Initialize()
        {
            // Base initialization runs first, and the property settings below then apply on top of
            // it.
            base.Initialize();
            // Group summaries supply GroupSummaryInfoData, whose level and grouping field names
            // GetRowsCount and GetThisRptPageData use to filter subtotal and total rows.
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_MOVE;
            // These three field names let the framework find each row's form, bill and bill type;
            // FBILLNO serves as the primary key field.
            this.ReportProperty.FormIdFieldName = "FFORMID";
            this.ReportProperty.BillKeyFieldName = "FBILLID";
            this.ReportProperty.BillTypeFieldName = "FBILLTYPE";
            // The report name is a localized resource string shown in the current user's locale.
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("餐饮物料收发明细表", "004021030000820", SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.ReportProperty.PrimaryKeyFieldName = "FBILLNO";
            this.ReportProperty.IsUIDesignerColumns = true;
            SetDspInsteadColumns();
            SetDecimalControl();
            // The same form id is passed to GetDetailDataSql when each page is built.
            RegisterRptBill("DE_BA_TalnovelDetailRpt");
            this._rptType = StockRptCommon.RptType.Detail;
        }

        /// <summary>
        /// Settles the filters for this query and builds the page list. It returns pageDt
        /// unchanged, without creating any tables, when neither the parent row nor the StockOrgId
        /// filter gives an organisation. Otherwise it creates the full and list tables and stores
        /// the organisation in stkOrgIdCollect. It then reads organisation dates from the saved
        /// parent filter when there is one, or from the report's own filter, and fills pageDt
        /// through GetPageDt.
        /// </summary>
        public override DataTable GetList(IRptParams filter)
        {
            this.WriteDebugInfo("Begin GetList");
            DynamicObject reportFilter = filter.FilterParameter.CustomFilter;
            this._isRefresh = filter.IsRefresh; //判断是否为列表刷新或重新分页
            // The property may be absent from the filter object, so Contains is checked before
            // indexing and converting it.
            if (DynamicObjectUtils.Contains(reportFilter, "SameDateByCreateDate") && Convert.ToBoolean(reportFilter["SameDateByCreateDate"]))
            {
                // With "2", SetRptDate orders rows of the same date by FCREATEDATE before
                // FBILLNAME. With "1" it orders by FBILLNAME first.
                this.sameDateSortRule = "2";
            }
            else
            {
                this.sameDateSortRule = "1";
            }

            // Filled only by SetParentRptFilter from CurrentListConditionData. When it is left
            // empty, the StockOrgId filter value supplies the organisation.
            string curParOrgId = "";
            // A source-form opening is recognised by an OpenParameter dictionary that holds
            // SourceBillFormId. It takes precedence over parent-report handling, and in this
            // branch parentFilter is not reset here.
            if (filter.CustomParams["OpenParameter"] is Dictionary<string, object> opParameter && opParameter.ContainsKey("SourceBillFormId"))
            {
                this.SetSourceFormRptFilter(filter, opParameter);
            }
            else
            {
                //处理父报表传参至此报表默认查询条件
                if (!this._isRefresh)
                {
                    // Both conditions are required: more than one custom parameter and a
                    // ParentReportFilter entry. GetList stores the parent's custom filter here
                    // before SetParentRptFilter writes the selected row's material and stock into
                    // that stored object.
                    if (filter.CustomParams.Count() > 1 && filter.CustomParams.ContainsKey("ParentReportFilter"))
                    {
                        // 保存父报表条件
                        this.ParentReportCustomerFilter = OrmUtils.Clone((filter.CustomParams["ParentReportFilter"] as FilterParameter).CustomFilter, false, true);
                        // When the parent passed CurrentListConditionData, this call also fills
                        // curParOrgId.
                        this.SetParentRptFilter(filter, ref curParOrgId);
                    }
                    else
                    {
                        // Not opened from a parent: clears both the stored parent filter and the
                        // extra condition string, so nothing from an earlier drill-down carries
                        // into this query.
                        this.ParentReportCustomerFilter = null;
                        this.parentFilter = string.Empty;
                    }
                }
                else
                {
                    // On refresh or repaging, only the condition string is cleared.
                    // ParentReportCustomerFilter is kept, so GetOrgDate below still reads the
                    // parent's filter.
                    this.parentFilter = string.Empty;
                }
            }

            if (string.IsNullOrWhiteSpace(curParOrgId))
            {

                // With no organisation from the parent row, a missing or blank StockOrgId leaves
                // nothing to query, so the existing pageDt is returned as it stands.
                if (reportFilter["StockOrgId"] == null || string.IsNullOrWhiteSpace(reportFilter["StockOrgId"].ToString()))
                {
                    return this.pageDt;
                }
            }

            this.CreateFullTbl();
            this.CreateListTbl();
            // A parent organisation overrides the filter. For example, curParOrgId "100024" puts
            // "100024" in stkOrgIdCollect whatever StockOrgId holds.
            this.stkOrgIdCollect = string.IsNullOrWhiteSpace(curParOrgId) ? reportFilter["StockOrgId"].ToString() : curParOrgId;
            this.GetOrgDate((this.ParentReportCustomerFilter == null) ? filter.FilterParameter.CustomFilter : this.ParentReportCustomerFilter);
            this.GetPageDt(filter);
            this.WriteDebugInfo("End GetList");
            return this.pageDt;
        }

        /// <summary>
        /// Builds the data for the page at filter.CurrentPosition in CacheDataList. That row
        /// supplies the stock organisation, plus owner type and owner when pages are split by
        /// owner. SQL batches then fill tmpRptTbl, and SetRptDate copies the result into tableName.
        /// When the page cache is null or empty, it returns before any SQL runs.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            List<BaseDataTempTable> basedataTempTables = filter.BaseDataTempTable;
            if (this.CacheDataList == null || this.CacheDataList.Count == 0)
            {
                return;
            }
            this.ReBuildCurPageTable();
            this.WriteDebugInfo(string.Format("Begin BuilderReportSqlAndTempTable, Page {0}", filter.CurrentPosition));
            this.SetFilter(filter);
            // CurrentPosition must be a valid index into CacheDataList; an index past the end
            // throws.
            DataRow cacheRow = this.CacheDataList[filter.CurrentPosition];
            if (this.isSplitPageByOwner)
            {
                // The owner-split pager carries organisation, owner type and owner id from the
                // cached row. Otherwise only the organisation is used.
                this.pagerParm = new StockRptPager(Convert.ToInt64(cacheRow["FSTOCKORGID"]), cacheRow["FOWNERTYPEID"].ToString(), Convert.ToInt64(cacheRow["FOWNERID"]));
            }
            else
            {
                this.pagerParm = new StockRptPager(Convert.ToInt64(cacheRow["FSTOCKORGID"]));
            }
            string invSortSql = string.Empty;
            // The returned column list is used both as insert columns and as the GROUP BY in
            // GetQcDataInsertSql, and is also passed to SetRptDate. invSortSql receives a sort
            // prefix that SetRptDate appends its fixed keys to directly, so it must be empty or
            // end with a comma.
            string invGroup = this.GetInvGroupFieldSql(filter, ref invSortSql); //需汇总字段

            List<SqlObject> listSqlDel = new List<SqlObject>();
            // The opening-balance SQL built below selects from tmpRptTbl, so these detail
            // statements are executed one by one first, before that list is run.
            this.GetDetailDataSql(listSqlDel, basedataTempTables, "DE_BA_TalnovelDetailRpt");
            foreach (SqlObject delSql in listSqlDel)
            {
                DBUtils.ExecuteWithTime(this.Context, delSql.Sql, delSql.Param, 60);
            }
            // The list is reused for the second batch and is cleared so the detail statements do
            // not run a second time.
            listSqlDel.Clear();
            this.WriteDebugInfo(string.Format("Begin BuilderReportSqlAndTempTable, mid {0}", filter.CurrentPosition));
            this.GetMoreDeleteSql(listSqlDel);
            this.GetUpdateStkQtySql(listSqlDel);
            // Opening rows are inserted after the delete and stock-quantity updates. The
            // opening-price and amount updates come after them so they can act on those rows.
            this.GetQcDataInsertSql(listSqlDel, invGroup);
            // The opening-price statements come back as a separate list and are appended, so they
            // run in this position in the sequence.
            List<SqlObject> tmpUpdQcSql = this.GetUpdateQcPriceSql(filter, true);
            foreach (SqlObject item in tmpUpdQcSql)
            {
                listSqlDel.Add(item);
            }
            this.GetUpdteQcAmount(listSqlDel);
            this.GetUpdateIoPriceSql(listSqlDel, filter);
            this.GetUpdateSql(listSqlDel);
            this.GetPreFormatSql(listSqlDel);

            //先执行
            foreach (SqlObject sql in listSqlDel)
            {
                // Statements run separately and strictly in list order, because each step reads
                // rows written by the earlier ones.
                DBUtils.ExecuteWithTime(this.Context, sql.Sql, sql.Param, 60);
            }
            // Runs only after every update above has finished, because it copies the finished
            // tmpRptTbl into tableName.
            this.SetRptDate(tableName, invGroup, invSortSql);
            this.WriteDebugInfo(string.Format("End BuilderReportSqlAndTempTable, Page {0}", filter.CurrentPosition));
        }

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return this.BuildRptTitle(filter);
        }

        protected override DataTable GetReportData(string tablename, IRptParams filter)
        {
            // Paging goes through GetThisRptPageData, which also recomputes the running balance
            // columns for each returned row.
            return this.GetThisRptPageData(tablename, filter); //重写该方法实现分页逻辑
        }

        /// <summary>
        /// Declares 25 columns as SUM summary fields: FIOAMOUNT, plus base, stock and secondary
        /// quantity and amount for each of the opening, in, out, YK, PY and PK groups. The
        /// closing-balance columns (JC and ACJC) are not in the list; GetThisRptPageData computes
        /// them itself for subtotal rows.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> customSummary = new List<SummaryField>();
            SummaryField summaryField = new SummaryField("FIOAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FBASEQCQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FSTOCKQCQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FSECQCQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FQCAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FBASEINQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FSTOCKINQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FSECINQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FINAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FBASEOUTQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FSTOCKOUTQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FSECOUTQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FOUTAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FBASEYKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FSTOCKYKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FSECYKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FYKAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FBASEPYQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FSTOCKPYQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FSECPYQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FPYAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FBASEPKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FSTOCKPKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FSECPKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            summaryField = new SummaryField("FPKAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            customSummary.Add(summaryField);
            return customSummary;
        }

        public override void CloseReport()
        {
            base.CloseReport();
        }

        public override void CloseReportInstance()
        {
            this.DropTmpTbl(false); //如果有不能通过插件基类自动释放的临时表，请在此显示处理，否则这些表无法删除
            base.CloseReportInstance();
        }

        public override void DropTempTable()
        {
            base.DropTempTable();
        }

        /// <summary>
        /// Counts rows in the temp table mapped to the current list position. It applies the same
        /// group-summary exclusions that GetThisRptPageData uses when dropping rows, so the count
        /// matches what the pages return.
        /// </summary>
        public override int GetRowsCount(IRptParams filter)
        {
            string tableName = string.Empty;
            // Guards against a missing map list or a list position beyond its end, either of which
            // leaves tableName empty.
            if (this.CacheMapTempTableNameList != null && this.CacheMapTempTableNameList.Count > this.CurrentListPosition)
            {
                var mapObject = this.CacheMapTempTableNameList[this.CurrentListPosition];
                if (mapObject != null)
                {
                    tableName = mapObject.TableName;
                }
            }
            if (tableName.Length == 0) //说明还没查询数据，返回0
            {
                return 0;
            }
            // The group level field marks subtotal and total rows with a value above zero; the
            // grouping field separates subtotals (0) from the grand total (1).
            string sumGroupKey = this.ReportProperty.GroupSummaryInfoData.GroupLevelFieldName;
            string orderByKey = this.ReportProperty.GroupSummaryInfoData.GroupingFieldName;
            string strWhere = "WHERE 1=1";
            // Conditions are added only when the report has a group level field and the user chose
            // a group-by.
            if (!string.IsNullOrWhiteSpace(sumGroupKey) && !string.IsNullOrWhiteSpace(filter.FilterParameter.GroupbyString))
            {
                if (filter.IsOnlyQuerySumData)
                {
                    // When only summary data is asked for, detail rows are excluded and rows with
                    // a group level above zero are kept.
                    strWhere += string.Format(" AND {0} > 0 ", sumGroupKey);
                }

                if (this.IsNoDspSubtotalRow(filter))
                {
                    // Hiding subtotals removes rows whose grouping value is 0; hiding the grand
                    // total, below, removes value 1.
                    strWhere += string.Format(" AND {0} <> 0 ", orderByKey);
                }

                if (this.IsNoDspSumtotalRow(filter))
                {
                    strWhere += string.Format(" AND {0} <> 1 ", orderByKey);
                }
            }
            // "WHERE 1=1" is 9 characters long, so a length under 10 means no condition was
            // appended and the clause is dropped entirely.
            if (strWhere.Length < 10)
            {
                strWhere = "";
            }
            string sql = string.Format("SELECT ISNULL(COUNT(1),0) as fcount FROM {0}  {1} ", tableName, strWhere);
            // The scalar call falls back to 0, and ISNULL in the SQL also keeps a null count from
            // reaching it.
            return DBUtils.ExecuteScalar(this.Context, sql, 0);
        }

        /// <summary>
        /// 期初 
        /// </summary>
        private void GetQcDataInsertSql(List<SqlObject> lstSql, string strInvGroup)
        {
            // Queues two inserts into tmpRptTbl that run in this order. The first adds, for every
            // inventory group, a -200 row with zero opening quantities and the MAX of its unit and
            // precision columns. The second sums all -200 rows of each group into one -100 opening
            // row. For example, -200 rows holding FBASEQCQTY 5 and 3 plus the new zero row give a
            // -100 row with 8.
            StringBuilder sbSql = new StringBuilder();
            // The APPEND hint applies on Oracle; other databases treat it as a comment.
            sbSql.AppendLine(string.Format(" INSERT /*+ APPEND */ INTO {0}( ", tmpRptTbl));
            sbSql.AppendLine(" FGUID,FORDERBY, ");
            // Literal commas surround strInvGroup in both the column list and the SELECT, so it
            // must be a bare comma-separated column list with no leading or trailing comma.
            sbSql.AppendLine(strInvGroup);
            sbSql.AppendLine(" ,FSTOREURNUM,FSTOREURNOM,FBASEUNITPRE,FSTOCKUNITPRE,FSECUNITPRE,FPRICEPRE,FAMOUNTPRE, ");
            sbSql.AppendLine(" FBASEQCQTY,FSTOCKQCQTY,FSECQCQTY");
            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" SELECT ");
            // -200 marks helper rows only. SetRptDate keeps only FORDERBY -100, 0, 100 and 200, so
            // no -200 row reaches the page table.
            sbSql.AppendLine(" NEWID() AS FGUID, -200 AS FORDERBY, ");
            sbSql.AppendLine(strInvGroup);
            // MAX reduces the unit conversion and precision columns of each group to one value per
            // group.
            sbSql.AppendLine(" ,MAX(FSTOREURNUM),MAX(FSTOREURNOM),MAX(FBASEUNITPRE),MAX(FSTOCKUNITPRE),MAX(FSECUNITPRE),MAX(FPRICEPRE),MAX(FAMOUNTPRE), ");
            // Zero quantities mean the helper row adds nothing to the group's opening sum; it only
            // ensures every group gets a -100 row.
            sbSql.AppendLine(" 0 ,0 ,0 ");
            sbSql.AppendLine(string.Format(" FROM {0} ", tmpRptTbl));
            sbSql.AppendFormat(" GROUP BY {0} ", strInvGroup);
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            #region 期初余额
            sbSql.Clear();
            sbSql.AppendLine(string.Format(" INSERT /*+ APPEND */ INTO {0}( ", tmpRptTbl));
            sbSql.AppendLine(" FGUID,FORDERBY, ");
            sbSql.AppendLine(strInvGroup);
            sbSql.AppendLine(" ,FSTOREURNUM,FSTOREURNOM,FBASEUNITPRE,FSTOCKUNITPRE,FSECUNITPRE,FPRICEPRE,FAMOUNTPRE, ");
            sbSql.AppendLine(" FBASEQCQTY,FSTOCKQCQTY,FSECQCQTY,FBASEJCQTY,FSTOCKJCQTY,FSECJCQTY,");
            sbSql.AppendLine(" FBASEACJCQTY,FSTOCKACJCQTY,FSECACJCQTY");
            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" SELECT ");
            sbSql.AppendLine(" NEWID() AS FGUID, -100 AS FORDERBY, ");
            sbSql.AppendLine(strInvGroup);
            sbSql.AppendLine(" ,MAX(FSTOREURNUM),MAX(FSTOREURNOM),MAX(FBASEUNITPRE),MAX(FSTOCKUNITPRE),MAX(FSECUNITPRE),MAX(FPRICEPRE),MAX(FAMOUNTPRE), ");
            sbSql.AppendLine(" SUM(FBASEQCQTY) AS FBASEQCQTY,SUM(FSTOCKQCQTY) AS FSTOCKQCQTY,SUM(FSECQCQTY) AS FSECQCQTY, ");
            // The summed opening quantity is also written to the closing (JC and ACJC) columns, so
            // the opening row shows a closing balance equal to its opening balance.
            sbSql.AppendLine(" SUM(FBASEQCQTY) AS FBASEJCQTY,SUM(FSTOCKQCQTY) AS FSTOCKJCQTY,SUM(FSECQCQTY) AS FSECJCQTY, ");
            sbSql.AppendLine(" SUM(FBASEQCQTY) AS FBASEACJCQTY,SUM(FSTOCKQCQTY) AS FSTOCKACJCQTY,SUM(FSECQCQTY) AS FSECACJCQTY ");
            sbSql.AppendLine(string.Format(" FROM {0} ", tmpRptTbl));
            // Only the -200 rows are summed; the rows already written for documents do not
            // contribute to the opening quantity.
            sbSql.AppendLine(" WHERE FORDERBY=-200 ");
            sbSql.AppendFormat(" GROUP BY {0} ", strInvGroup);
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            #endregion
        }

        /// <summary>
        /// Appends strKey and a comma to sb when the control field is one of the 13 listed keys and
        /// sb does not already contain that field name. The test is a case-insensitive substring
        /// search for strControlFieldKey, not for strKey. For example, with sb
        /// "FSTOCKORGID,FMATERIALID," and control "FMATERIALID", nothing is added. A blank strKey
        /// adds nothing, and unlisted keys are ignored.
        /// </summary>
        private void AddBasePropertyKey(StringBuilder sb, string strControlFieldKey, string strKey)
        {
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
                    if (!string.IsNullOrEmpty(strKey) && sb.ToString().ToUpperInvariant().IndexOf(strControlFieldKey.ToUpperInvariant()) < 0)
                    {
                        sb.Append(strKey);
                        sb.Append(",");
                    }
                    break;
            }
        }

        /// <summary>
        /// Maps a group key to the display columns it appends to sb and the sort terms it appends
        /// to sbOrder, each ending with a comma. For example, FMATERIALID adds six columns and
        /// "FMATERIALNO ASC,". Aux property, lot, produce date and MTO keys sort by themselves but
        /// add no select column. Material type and the unit keys add a column but no sort term.
        /// Unknown keys add nothing.
        /// </summary>
        private void AddSelectKey(StringBuilder sb, StringBuilder sbOrder, string strKey)
        {
            switch (strKey.ToUpperInvariant())
            {
                case "FAUXPROPID":
                case "FLOTNO":
                case "FPRODUCEDATE":
                case "FMTONO":
                    sbOrder.Append(strKey);
                    sbOrder.Append(" ASC,");
                    break;
                case "FSTOCKORGID":
                    // The organisation shows both number and name, and sorts by number.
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
                    // The keeper shows both number and name, but sorts by name only.
                    sb.Append("FKEEPERNUMBER,");
                    sb.Append("FKEEPERNAME,");
                    sbOrder.Append("FKEEPERNAME ASC,");
                    break;
                case "FBOMID":
                    sb.Append("FBOMNO,");
                    sbOrder.Append("FBOMNO ASC,");
                    break;
                case "FMATERIALTYPEID":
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
                    sbOrder.Append("FSTOCKNUMBER ASC,");
                    break;
                case "FSTOCKSTATUSID":
                    sb.Append("FSTOCKSTATUSNUMBER,");
                    sb.Append("FSTOCKSTATUSNAME,");
                    sbOrder.Append("FSTOCKSTATUSNAME ASC,");
                    break;
                case "FSTOCKLOCID":
                    sb.Append("FSTOCKLOC,");
                    sbOrder.Append("FSTOCKLOC ASC,");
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
            }
        }

        /// <summary>
        /// Narrows this report to the parent report row the user drilled from. Material and stock
        /// become single-value ranges in the filter object. The other dimensions become SQL
        /// conditions on parentFilter, but only those the parent report shows as columns. When
        /// CurrentListConditionData carries FSTOCKORGID, that value comes back through curParOrgId
        /// and later overrides the StockOrgId filter.
        /// </summary>
        private void SetParentRptFilter(IRptParams filter, ref string curParOrgId)
        {
            var curRow = (filter.CustomParams["ParentReportCurrentRow"] as Dictionary<string, Object>);
            var parColumn = (filter.CustomParams["ParentReportFilter"] as FilterParameter).ColumnInfo;
            DynamicObject reportFilter = filter.FilterParameter.CustomFilter;

            // GetList stores the parent's filter just before calling here, so the edits below go
            // to that stored object rather than to filter.FilterParameter.CustomFilter.
            if (this.ParentReportCustomerFilter != null)
            {
                reportFilter = this.ParentReportCustomerFilter;
            }

            // A small dynamic type with Number, Name and Id, used to build the base-data values
            // placed into the range fields.
            var basedata = new DynamicObjectType("SimpleDyType");
            basedata.RegisterSimpleProperty("Number", typeof(string));
            basedata.RegisterSimpleProperty("Name", typeof(string));
            basedata.RegisterSimpleProperty("Id", typeof(Int64));

            DynamicObject basedataNo = null;

            List<string> parColumnList = new List<string>();
            // Column keys are upper-cased so the Contains checks below match the upper-case keys
            // tested against the row.
            foreach (var column in parColumn)
            {
                parColumnList.Add(column.Key.ToUpperInvariant());
            }

            // Unlike the other dimensions, material is applied whenever the row has a non-blank
            // number, even if the parent has no material column.
            if (curRow.ContainsKey("FMATERIALNUMBER") && !string.IsNullOrWhiteSpace(curRow["FMATERIALNUMBER"].ToString()))
            {
                basedataNo = new DynamicObject(basedata);
                basedataNo["Id"] = Convert.ToInt64(curRow["FMATERIALID"]);
                basedataNo["Number"] = curRow["FMATERIALNUMBER"];
                basedataNo["Name"] = curRow["FMATERIALNAME"];

                // Begin and End get the same item, both as an id and as an object, so the range
                // covers exactly one material.
                reportFilter["BeginMaterialId_Id"] = basedataNo["Id"];
                reportFilter["BeginMaterialId"] = basedataNo;
                reportFilter["EndMaterialId_Id"] = basedataNo["Id"];
                reportFilter["EndMaterialId"] = basedataNo;
            }

            if (curRow.ContainsKey("FSTOCKNUMBER") && !string.IsNullOrWhiteSpace(curRow["FSTOCKNUMBER"].ToString()) && parColumnList.Contains("FSTOCKID"))
            {
                basedataNo = new DynamicObject(basedata);
                basedataNo["Id"] = Convert.ToInt64(curRow["FSTOCKID"]);
                basedataNo["Number"] = curRow["FSTOCKNUMBER"];
                basedataNo["Name"] = curRow["FSTOCKNAME"];

                reportFilter["BeginStockId_Id"] = basedataNo["Id"];
                reportFilter["BeginStockId"] = basedataNo;
                reportFilter["EndStockId_Id"] = basedataNo["Id"];
                reportFilter["EndStockId"] = basedataNo;
            }

            if (curRow.ContainsKey("FKEEPERTYPEID") && !string.IsNullOrWhiteSpace(curRow["FKEEPERTYPEID"].ToString()) && parColumnList.Contains("FKEEPERTYPEID"))
            {
                // Text values are wrapped in single quotes with embedded quotes doubled. Numeric
                // ids are inserted as they stand. Each condition is added to parentFilter through
                // JoinFilterString.
                this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FKEEPERTYPEID='{0}' ", curRow["FKEEPERTYPEID"].ToString().Replace("'", "''")));
            }

            if (curRow.ContainsKey("FKEEPERID") && !string.IsNullOrWhiteSpace(curRow["FKEEPERID"].ToString()) && parColumnList.Contains("FKEEPERID"))
            {
                this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FKEEPERID={0} ", curRow["FKEEPERID"]));
            }

            if (curRow.ContainsKey("FOWNERTYPEID") && !string.IsNullOrWhiteSpace(curRow["FOWNERTYPEID"].ToString()) && parColumnList.Contains("FOWNERTYPEID"))
            {
                this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FOWNERTYPEID='{0}' ", curRow["FOWNERTYPEID"].ToString().Replace("'", "''")));
            }

            if (curRow.ContainsKey("FOWNERID") && !string.IsNullOrWhiteSpace(curRow["FOWNERID"].ToString()) && parColumnList.Contains("FOWNERID"))
            {
                this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FOWNERID={0} ", curRow["FOWNERID"]));
            }

            if (curRow.ContainsKey("FAUXPROPID") && !string.IsNullOrWhiteSpace(curRow["FAUXPROPID"].ToString()) && parColumnList.Contains("FAUXPROPID"))
            {
                this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FAUXPROPID={0} ", curRow["FAUXPROPID"]));
            }

            if (curRow.ContainsKey("FSTOCKLOCID") && !string.IsNullOrWhiteSpace(curRow["FSTOCKLOCID"].ToString()) && parColumnList.Contains("FSTOCKLOCID"))
            {
                this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FSTOCKLOCID={0} ", curRow["FSTOCKLOCID"]));
            }

            if (curRow.ContainsKey("FSTOCKSTATUSID") && !string.IsNullOrWhiteSpace(curRow["FSTOCKSTATUSID"].ToString()) && parColumnList.Contains("FSTOCKSTATUSID"))
            {
                this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FSTOCKSTATUSID={0} ", curRow["FSTOCKSTATUSID"]));
            }

            if (curRow.ContainsKey("FBOMID") && !string.IsNullOrWhiteSpace(curRow["FBOMID"].ToString()) && parColumnList.Contains("FBOMID"))
            {
                this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FBOMID={0} ", curRow["FBOMID"]));
            }
            if (curRow.ContainsKey("FPRODUCEDATE") && !string.IsNullOrWhiteSpace(curRow["FPRODUCEDATE"].ToString()) && parColumnList.Contains("FPRODUCEDATE"))
            {
                // Convert.ToDateTime throws if the parent row holds text that is not a date, so a
                // non-blank value must be a date.
                this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FPRODUCEDATE= {0}  ", this.GetKsqlDatetime(Convert.ToDateTime(curRow["FPRODUCEDATE"]))));
            }

            if (curRow.ContainsKey("FEXPIRYDATE") && !string.IsNullOrWhiteSpace(curRow["FEXPIRYDATE"].ToString()) && parColumnList.Contains("FEXPIRYDATE"))
            {
                this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FEXPIRYDATE= {0} ", this.GetKsqlDatetime(Convert.ToDateTime(curRow["FEXPIRYDATE"]))));
            }

            if (curRow.ContainsKey("FMTONO") && !string.IsNullOrWhiteSpace(curRow["FMTONO"].ToString()) && parColumnList.Contains("FMTONO"))
            {
                this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FMTONO='{0}' ", curRow["FMTONO"].ToString().Replace("'", "''")));
            }

            if (curRow.ContainsKey("FMATERIALTYPEID") && !string.IsNullOrWhiteSpace(curRow["FMATERIALTYPEID"].ToString()) && parColumnList.Contains("FMATERIALTYPEID"))
            {
                this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FMATERIALTYPEID={0} ", curRow["FMATERIALTYPEID"].ToString()));
            }

            if (curRow.ContainsKey("FLOTNO") && !string.IsNullOrWhiteSpace(curRow["FLOTNO"].ToString()) && parColumnList.Contains("FLOTNO"))
            {
                this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FLOTNO='{0}' ", curRow["FLOTNO"].ToString().Replace("'", "''")));
            }
            // Only this path sets curParOrgId. When CurrentListConditionData is missing, or has no
            // FSTOCKORGID, the organisation still comes from the StockOrgId filter.
            if (filter.CustomParams.Count() > 1 && filter.CustomParams.ContainsKey("CurrentListConditionData"))
            {
                var basicCondition = filter.CustomParams["CurrentListConditionData"] as Dictionary<string, Object>;
                if (basicCondition.ContainsKey("FSTOCKORGID"))
                {
                    curParOrgId = basicCondition["FSTOCKORGID"].ToString();
                }
            }
        }
        /// <summary>
        /// Applies filters from an inventory form opened into this report. It loads the inventory
        /// row once into _dtbFilter, then sets the organisation and single-value ranges for
        /// material, stock and lot. Unless this is a refresh, it also appends keeper, owner, aux
        /// property, location, status, BOM, date and MTO conditions, and forces several filter
        /// values. Only STK_Inventory and STK_InvSumQuery are looked up; any other form id returns
        /// without changing the filter.
        /// </summary>
        private void SetSourceFormRptFilter(IRptParams filter, Dictionary<string, object> opParameter)
        {
            DynamicObject reportFilter = filter.FilterParameter.CustomFilter;

            if (ParentReportCustomerFilter != null)
            {
                reportFilter = ParentReportCustomerFilter;
            }
            string sourceBillFormId = opParameter["SourceBillFormId"].ToString();
            string sourceBillId = opParameter["SourceBillId"].ToString();
            if (this._dtbFilter == null)
            {
                if (sourceBillFormId == "STK_Inventory" || sourceBillFormId == "STK_InvSumQuery")
                {
                    this._dtbFilter = this.GetInvFilterTable(sourceBillFormId, opParameter["SourceBillId"].ToString());
                }
            }
            // With no inventory row, the method returns before touching the organisation or any
            // range.
            if (this._dtbFilter == null || this._dtbFilter.Rows.Count < 1)
            {
                return;
            }
            // The organisation comes from SourceOrgId, not from the inventory row.
            reportFilter["StockOrgId"] = opParameter["SourceOrgId"];
            DynamicObjectType basedata = new DynamicObjectType("SimpleDyType");
            basedata.RegisterSimpleProperty("Number", typeof(string));
            basedata.RegisterSimpleProperty("Name", typeof(string));
            basedata.RegisterSimpleProperty("Id", typeof(Int64));
            DynamicObject basedataNo = null;
            // Only the first row is used, even when the lookup returns more than one.
            DataRow curRow = this._dtbFilter.Rows[0];
            //物料
            if (!(curRow["FMATERIALNUMBER"] is DBNull) && !string.IsNullOrWhiteSpace(curRow["FMATERIALNUMBER"].ToString()))
            {
                basedataNo = new DynamicObject(basedata);
                basedataNo["Id"] = Convert.ToInt64(curRow["FMATERIALID"]);
                basedataNo["Number"] = curRow["FMATERIALNUMBER"];
                basedataNo["Name"] = curRow["FMATERIALNAME"];
                reportFilter["BeginMaterialId_Id"] = basedataNo["Id"];
                reportFilter["BeginMaterialId"] = basedataNo;
                reportFilter["EndMaterialId_Id"] = basedataNo["Id"];
                reportFilter["EndMaterialId"] = basedataNo;
            }
            //仓库
            if (!(curRow["FSTOCKNUMBER"] is DBNull) && !string.IsNullOrWhiteSpace(curRow["FSTOCKNUMBER"].ToString()))
            {
                basedataNo = new DynamicObject(basedata);
                basedataNo["Id"] = Convert.ToInt64(curRow["FSTOCKID"]);
                basedataNo["Number"] = curRow["FSTOCKNUMBER"];
                basedataNo["Name"] = curRow["FSTOCKNAME"];
                reportFilter["BeginStockId_Id"] = basedataNo["Id"];
                reportFilter["BeginStockId"] = basedataNo;
                reportFilter["EndStockId_Id"] = basedataNo["Id"];
                reportFilter["EndStockId"] = basedataNo;
            }
            //批次
            if (!(curRow["FLOTNUMBER"] is DBNull) && !string.IsNullOrWhiteSpace(curRow["FLOTNUMBER"].ToString()))
            {
                // The lot is set both as range text and as a base-data object whose name repeats
                // the lot number.
                reportFilter["BeginLotNo_Text"] = curRow["FLOTNUMBER"];
                reportFilter["EndLotNo_Text"] = curRow["FLOTNUMBER"];
                basedataNo = new DynamicObject(basedata);
                basedataNo["Id"] = Convert.ToInt64(curRow["FLOTID"]);
                basedataNo["Number"] = curRow["FLOTNUMBER"];
                basedataNo["Name"] = curRow["FLOTNUMBER"];
                reportFilter["BeginLotNo_Id"] = basedataNo["Id"];
                reportFilter["BeginLotNo"] = basedataNo;
                reportFilter["EndLotNo_Id"] = basedataNo["Id"];
                reportFilter["EndLotNo"] = basedataNo;
            }
            // On refresh these conditions are not appended again, so the forced filter values are
            // not reapplied either.
            if (!this._isRefresh)
            {
                if (!(curRow["FKEEPERTYPEID"] is DBNull) && !string.IsNullOrWhiteSpace(curRow["FKEEPERTYPEID"].ToString()))
                {
                    this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FKEEPERTYPEID='{0}' ", curRow["FKEEPERTYPEID"].ToString().Replace("'", "''")));
                }
                // For id columns, zero means none, and only a positive id adds a condition.
                if (!(curRow["FKEEPERID"] is DBNull) && Convert.ToInt64(curRow["FKEEPERID"]) > 0)
                {
                    this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FKEEPERID={0} ", curRow["FKEEPERID"]));
                }

                if (!(curRow["FOWNERTYPEID"] is DBNull) && !string.IsNullOrWhiteSpace(curRow["FOWNERTYPEID"].ToString()))
                {
                    this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FOWNERTYPEID='{0}' ", curRow["FOWNERTYPEID"].ToString().Replace("'", "''")));
                }

                // SplitPageByOwner is written on every non-refresh call: true only when the row
                // has a positive owner id, otherwise false.
                if (!(curRow["FOWNERID"] is DBNull) && Convert.ToInt64(curRow["FOWNERID"]) > 0)
                {
                    this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FOWNERID={0} ", curRow["FOWNERID"]));
                    reportFilter["SplitPageByOwner"] = true;
                }
                else
                {
                    reportFilter["SplitPageByOwner"] = false;
                }

                if (!(curRow["FAUXPROPID"] is DBNull) && Convert.ToInt64(curRow["FAUXPROPID"]) > 0)
                {
                    this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FAUXPROPID={0} ", curRow["FAUXPROPID"]));
                }
                if (!(curRow["FSTOCKLOCID"] is DBNull) && Convert.ToInt64(curRow["FSTOCKLOCID"]) > 0)
                {
                    this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FSTOCKLOCID={0} ", curRow["FSTOCKLOCID"]));
                }
                if (!(curRow["FSTOCKSTATUSID"] is DBNull) && Convert.ToInt64(curRow["FSTOCKSTATUSID"]) > 0)
                {
                    this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FSTOCKSTATUSID={0} ", curRow["FSTOCKSTATUSID"]));
                }
                if (!(curRow["FBOMID"] is DBNull) && Convert.ToInt64(curRow["FBOMID"]) > 0)
                {
                    this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FBOMID={0} ", curRow["FBOMID"]));
                }
                // Dates add a condition whenever they are not null; no blank or zero test applies
                // to them.
                if (!(curRow["FPRODUCEDATE"] is DBNull))
                {
                    this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FPRODUCEDATE= {0}  ", this.GetKsqlDatetime(Convert.ToDateTime(curRow["FPRODUCEDATE"]))));
                }
                if (!(curRow["FEXPIRYDATE"] is DBNull))
                {
                    this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FEXPIRYDATE= {0} ", this.GetKsqlDatetime(Convert.ToDateTime(curRow["FEXPIRYDATE"]))));
                }
                if (!(curRow["FMTONO"] is DBNull) && !string.IsNullOrWhiteSpace(curRow["FMTONO"].ToString()))
                {
                    this.parentFilter = this.JoinFilterString(this.parentFilter, string.Format(" FMTONO='{0}' ", curRow["FMTONO"].ToString().Replace("'", "''")));
                }
                // DateTime.Parse uses the current culture, and it throws if SourceBeginDate is
                // missing or not a date.
                reportFilter["BeginDate"] = DateTime.Parse(opParameter["SourceBeginDate"].ToString());
                // These fixed values overwrite whatever the user's filter held for bill status,
                // receive inclusion and both price sources.
                reportFilter["BillStatus"] = "C";
                reportFilter["IncludReceive"] = true;
                reportFilter["QCPriceSource"] = "3";
                reportFilter["IOPriceSource"] = "1";
            }
        }
        /// <summary>
        /// Reads one inventory row by FID. The sum-query form reads from T_STK_INVSUMQUERY and any
        /// other form from T_STK_INVENTORY. Keeper, owner, organisation, material, lot, stock and
        /// BOM are joined in, with names in the user's locale. The first table of the result is
        /// returned and may have no rows, which the caller checks.
        /// </summary>
        private DataTable GetInvFilterTable(string sourceFormId, string sourceBillId)
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"SELECT T1.FID, T1.FSTOCKORGID, TOG.FNUMBER AS FORGNUMBER,
T1.FKEEPERTYPEID, TKP.FITEMID AS FKEEPERID, 
T1.FOWNERTYPEID, TON.FITEMID AS FOWNERID, 
T1.FSTOCKID, TSK.FNUMBER AS FSTOCKNUMBER, TSKL.FNAME AS FSTOCKNAME,
TM.FMATERIALID AS FMATERIALID, TM.FNUMBER AS FMATERIALNUMBER, TML.FNAME AS FMATERIALNAME,
T1.FSTOCKLOCID, T1.FAUXPROPID, T1.FSTOCKSTATUSID, 
T1.FLOT, TL.FLOTID AS FLOTID, TL.FNUMBER AS FLOTNUMBER, TL.FNUMBER AS FLOTNAME,
T1.FMTONO, TB.FID AS FBOMID, T1.FPROJECTNO,");
            // When the material's FISEXPPARTOFLOT is '1', produce and expiry dates come from the
            // lot master; otherwise they come from the inventory row.
            sbSql.AppendLine(" CASE WHEN TMS.FISEXPPARTOFLOT = '1' THEN TL.FPRODUCEDATE ELSE T1.FPRODUCEDATE END AS FPRODUCEDATE,");
            sbSql.AppendLine(" CASE WHEN TMS.FISEXPPARTOFLOT = '1' THEN TL.FEXPIRYDATE ELSE T1.FEXPIRYDATE END AS FEXPIRYDATE");
            if (StringUtils.EqualsIgnoreCase(sourceFormId, "STK_InvSumQuery"))
            {
                sbSql.AppendFormat(" FROM {0} T1 \n", "T_STK_INVSUMQUERY");
            }
            else
            {
                sbSql.AppendFormat(" FROM {0} T1 \n", "T_STK_INVENTORY");
            }
            sbSql.AppendLine(CommonService.GetMultiItemJoinSql(this.Context, "T1", "V_ITEMCLASS_KEEPER", "TKP", "FKEEPERTYPEID", "FKEEPERID", "FSTOCKORGID", "LEFT", false));
            sbSql.AppendLine(CommonService.GetMultiItemJoinSql(this.Context, "T1", "V_ITEMCLASS_OWNER", "TON", "FOWNERTYPEID", "FOWNERID", "FSTOCKORGID", "LEFT", false));
            sbSql.AppendFormat(" INNER JOIN {0} TOG ON TOG.FORGID = T1.FSTOCKORGID\n", "T_ORG_ORGANIZATIONS");
            sbSql.AppendLine(CommonService.GetItemJoinSql(this.Context, "T1", "T_BD_MATERIAL", "TM", "BD_MATERIAL", "FMATERIALID", "FSTOCKORGID", "LEFT"));
            // An inner join: an inventory row whose material has no T_BD_MATERIALSTOCK record
            // drops out, leaving the caller an empty table.
            sbSql.AppendFormat(" INNER JOIN {0} TMS ON TM.FMATERIALID = TMS.FMATERIALID \n", "T_BD_MATERIALSTOCK");
            sbSql.AppendFormat(" LEFT JOIN {0} TML ON TM.FMATERIALID = TML.FMATERIALID AND TML.FLOCALEID = @FLocalId \n", "T_BD_MATERIAL_L");
            // The lot master is matched on lot id, material and using organisation, so a lot of
            // the same id under another organisation is not picked.
            sbSql.AppendFormat(" LEFT JOIN {0} TL ON T1.FLOT = TL.FMASTERID AND T1.FMATERIALID = TL.FMATERIALID AND T1.FSTOCKORGID = TL.FUSEORGID \n", "T_BD_LOTMASTER");
            sbSql.AppendLine(CommonService.GetItemJoinSql(this.Context, "T1", "T_BD_STOCK", "TSK", "BD_STOCK", "FSTOCKID", "FSTOCKORGID", "LEFT"));
            sbSql.AppendFormat(" LEFT JOIN {0} TSKL ON TSK.FSTOCKID = TSKL.FSTOCKID AND TSKL.FLOCALEID = @FLocalId \n", "T_BD_STOCK_L");
            sbSql.AppendLine(CommonService.GetItemJoinSql(this.Context, "T1", "T_ENG_BOM", "TB", "ENG_BOM", "FBOMID", "FSTOCKORGID", "LEFT"));
            List<SqlParam> pars = new List<SqlParam>();
            // One parameter supplies the user's LCID to both name joins.
            pars.Add(new SqlParam("@FLocalId", DbType.Int32, this.Context.UserLocale.LCID));
            // The id is bound as Int64 for the sum query and as a string for the inventory form.
            // Convert.ToInt64 throws if a sum-query id is not numeric.
            if (StringUtils.EqualsIgnoreCase(sourceFormId, "STK_InvSumQuery"))
            {
                sbSql.Append(" WHERE T1.FID = @FID ");
                pars.Add(new SqlParam("@FID", DbType.Int64, Convert.ToInt64(sourceBillId)));
            }
            else
            {
                sbSql.Append(" WHERE T1.FID = @FID ");
                pars.Add(new SqlParam("@FID", DbType.String, sourceBillId));
            }

            return DBUtils.ExecuteDataSet(this.Context, sbSql.ToString(), pars).Tables[0];
        }

        /// <summary>
        /// Copies tmpRptTbl into tableName, adding FSORTID and a sequence column, and keeps only
        /// rows with FORDERBY -100, 0, 100 or 200. When any hide option is on, it writes into a
        /// scratch table instead and deletes the hidden rows there. It then renumbers the remaining
        /// rows into tableName with ROW_NUMBER and releases the scratch table name.
        /// </summary>
        private void SetRptDate(string tableName, string strInvGroup, string strOrderBy)
        {
            StringBuilder strWhere = new StringBuilder();
            // FSORTID ranks rows within a date, and the first matching WHEN wins. An 'O' row with
            // FSTOCKOUTQTY -5 gets 2. An 'I' row with FSTOCKINQTY -3 and FSTOCKPYQTY 5 gets 1, not
            // 4, because -3 + 5 > 0 matches first.
            strWhere.AppendLine(" ,(CASE WHEN (FSTOCKIO = 'I' AND FSTOCKINQTY + FSTOCKPYQTY > 0) THEN 1 ");
            strWhere.AppendLine("        WHEN (FSTOCKIO = 'O' AND FSTOCKOUTQTY < 0) THEN 2 ");
            strWhere.AppendLine("        WHEN (FSTOCKIO = 'O' AND FSTOCKOUTQTY - FSTOCKPKQTY > 0) THEN 3 ");
            strWhere.AppendLine("        WHEN (FSTOCKIO = 'I' AND FSTOCKINQTY < 0) THEN 4 ");
            strWhere.AppendLine("        ELSE 0  END) AS FSORTID ");
            List<SqlObject> listSql = new List<SqlObject>();
            StringBuilder sbSql = new StringBuilder();

            if (this.sameDateSortRule == "2")
            {
                // Appended directly to the group sort prefix from GetInvGroupFieldSql. FORDERBY
                // comes first, so within each group the -100 opening row sorts ahead of the
                // movement rows.
                strOrderBy += "FORDERBY ASC,FDATE ASC,FSORTID ASC,FCREATEDATE ASC,FBILLNAME ASC,FGUID ASC ";
            }
            else
            {
                strOrderBy += "FORDERBY ASC,FDATE ASC,FSORTID ASC,FBILLNAME ASC,FCREATEDATE ASC,FGUID ASC ";
            }
            // The sequence expression gets the same order list as the ORDER BY below and is
            // selected into the target table as an extra column.
            string seqSql = string.Format(KSQL_SEQ, strOrderBy);
            string happenFilter = "";
            if (this.isNoHappenNoShow) //不显示无发生额的单据
            {
                // Removes -200 and 0 rows with no base in or out quantity. Rows with any other
                // FORDERBY pass. For example, a detail row with FBASEINQTY 0 and FBASEOUTQTY 0 is
                // dropped, while its -100 opening row stays.
                happenFilter = " (FBASEINQTY <> 0 OR FBASEOUTQTY <> 0 OR FORDERBY NOT IN (-200,0)) AND ";
            }
            string slectTable = "";
            // A scratch table is used only when a delete below will run, so that the final copy
            // can renumber the remaining rows.
            if (this.isNoHappenNoShow || this.isNoBalanceNoShow || this.isNoQtyNoShow)
            {
                IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
                slectTable = dbService.CreateTemporaryTableName(Context);
            }
            // SELECT INTO creates the target table, either tableName or the scratch table.
            sbSql.AppendFormat("SELECT {0}.*,{1} INTO {2}  ", tmpRptTbl, seqSql, string.IsNullOrWhiteSpace(slectTable) ? tableName : slectTable);
            // The inner select is aliased with the tmpRptTbl name, so the outer {0}.* refers to
            // the derived table that includes FSORTID.
            sbSql.AppendFormat(" FROM (SELECT  FGUID,{0},", this.GetListPageFieldSql());
            sbSql.AppendLine(this.GetRptFieldSql());
            sbSql.AppendLine(strWhere.ToString());
            sbSql.AppendLine(string.Format("  FROM {0} ) {0}", tmpRptTbl));
            sbSql.AppendFormat(" WHERE {0} FORDERBY IN (-100,0,100,200)", happenFilter);
            sbSql.AppendFormat(" ORDER BY {0} ", strOrderBy); //附排序条件。
            listSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            if (!string.IsNullOrWhiteSpace(slectTable))
            {
                // The index name comes from the scratch table name, upper-cased with TMP replaced
                // by IU. The KSQL_INDEXES check keeps the index from being created twice. It
                // supports the FIDENTITYID lookups in the deletes below.
                string createIndex = string.Format(" IF NOT EXISTS (SELECT 1 FROM KSQL_INDEXES WHERE KSQL_INDNAME = '{0}') CREATE INDEX {0} ON {1} (FIDENTITYID)", slectTable.ToUpper().Replace("TMP", "IU"), slectTable);
                listSql.Add(new SqlObject(createIndex, new List<SqlParam>()));
            }
            if (this.isNoHappenNoShow)//不显示无发生的会计期间
            {
                sbSql.Clear();
                // Deletes a -100 row when the very next id is also a -100 row, meaning an opening
                // row with no movements after it. For example, with -100 rows at ids 7 and 8, T2
                // yields 7 (8-1), which matches T1's 7, so row 7 is deleted and row 8 kept. A
                // final -100 row with nothing after it stays.
                sbSql.AppendFormat(@"DELETE {0}
WHERE FIDENTITYID IN (SELECT T3.FIDENTITYID 
    FROM (SELECT T1.FIDENTITYID FROM 
         (SELECT FIDENTITYID    AS FIDENTITYID FROM {0} WHERE FORDERBY = -100) T1 
   INNER JOIN
         (SELECT FIDENTITYID - 1 AS FIDENTITYID FROM {0} WHERE FORDERBY = -100) T2 
   ON T2.FIDENTITYID = T1.FIDENTITYID) T3) AND {0}.FORDERBY=-100
                                ", slectTable);
                listSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            }
            if (this.isNoBalanceNoShow)//不显示无余额
            {
                sbSql.Clear();
                // For each material and stock unit, sums opening plus in minus out amount over all
                // its rows. A sum of zero deletes every row between that pair's lowest and highest
                // id. For example, an opening amount of 100 on id 10, an out amount of 100 on id
                // 12 and ids up to 14 give 0, so ids 10 to 14 are deleted.
                sbSql.AppendLine(string.Format(@" DELETE FROM {0} WHERE FIDENTITYID IN (
SELECT T1.FIDENTITYID FROM {0} T1 INNER JOIN (
            SELECT t2.* FROM (SELECT ISNULL(MAX(FIDENTITYID), 0) FMAXID, ISNULL(MIN(FIDENTITYID), 0) FMINID, 
                                 ISNULL(SUM((FQCAMOUNT + FINAMOUNT) - FOUTAMOUNT), 0) FJCAMOUNT, FMATERIALID, FSTOCKUNITID
                            FROM {0} GROUP BY FMATERIALID, FSTOCKUNITID) T2
            WHERE T2.FJCAMOUNT = 0) T3
    ON (t1.FMATERIALID = t3.FMATERIALID and t1.FSTOCKUNITID = t3.FSTOCKUNITID  
    AND T1.FIDENTITYID BETWEEN T3.FMINID AND T3.FMAXID))
                                             ", slectTable));
                listSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            }
            if (this.isNoQtyNoShow)//不显示无数量
            {
                sbSql.Clear();
                // The same block deletion as above, based on base quantity (opening plus in minus
                // out) instead of amount.
                sbSql.AppendLine(string.Format(@" DELETE FROM {0} WHERE FIDENTITYID IN (
SELECT T1.FIDENTITYID FROM {0} T1 INNER JOIN (
            SELECT t2.* FROM (SELECT ISNULL(MAX(FIDENTITYID), 0) FMAXID, ISNULL(MIN(FIDENTITYID), 0) FMINID, 
                                 ISNULL(SUM(FBASEQCQTY+FBASEINQTY-FBASEOUTQTY),0) AS FJCQTY, FMATERIALID, FSTOCKUNITID
                            FROM {0}  GROUP BY FMATERIALID, FSTOCKUNITID) T2
            WHERE T2.FJCQTY = 0) T3
    ON (t1.FMATERIALID = t3.FMATERIALID and t1.FSTOCKUNITID = t3.FSTOCKUNITID  
    AND T1.FIDENTITYID BETWEEN T3.FMINID AND T3.FMAXID))
                                             ", slectTable));
                listSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            }
            if (!string.IsNullOrWhiteSpace(slectTable))
            {
                sbSql.Clear();
                // Renumbers FIDENTITYID with ROW_NUMBER in the old id order, so the rows left
                // after deletes run 1 to n without gaps. For example, remaining ids 1, 2 and 5
                // become 1, 2 and 3. GetThisRptPageData's BETWEEN ranges rely on this.
                sbSql.AppendFormat(" SELECT {0},", this.GetListPageFieldSql());
                sbSql.AppendLine(this.GetRptFieldSql());
                sbSql.AppendFormat(" , ROW_NUMBER() OVER(ORDER BY FIDENTITYID) FIDENTITYID INTO {0} FROM {1} ", tableName, slectTable);
                sbSql.AppendFormat(" ORDER BY FIDENTITYID ", strOrderBy); //附排序条件。
                listSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            }
            sbSql.Clear();
            // The whole list runs as one batch in insert order: copy, index, deletes, then the
            // final renumbered copy.
            DBUtils.ExecuteBatch(this.Context, listSql);
            if (!string.IsNullOrWhiteSpace(slectTable))
            {
                IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
                // The scratch table name is released only after the batch has run, since the final
                // copy reads from it.
                dbService.DeleteTemporaryTableName(Context, new string[] { slectTable });
            }
        }

        #region 继承实现
        /// <summary>
        /// Reads one page from tablename, recomputes running closing balances row by row, and
        /// renumbers the identity column consecutively from filter.StartRow. A page can start in
        /// the middle of a group. The query therefore begins at the nearest -100 opening row at or
        /// before startRow and accumulates through the earlier rows, but only rows from startRow on
        /// are written and returned.
        /// </summary>
        private DataTable GetThisRptPageData(string tablename, IRptParams filter)
        {
            var strSql = "";
            string sumGroupKey = this.ReportProperty.GroupSummaryInfoData.GroupLevelFieldName;
            string orderByKey = this.ReportProperty.GroupSummaryInfoData.GroupingFieldName;
            long startRow = filter.StartRow;
            long endRow = filter.EndRow;
            // An EndRow of -1 asks for the whole table with no range limit.
            if (endRow == -1)
            {
                strSql = string.Format(" SELECT * FROM {0} ", tablename, this.ReportProperty.IdentityFieldName);
            }
            else
            {
                // When summary rows are filtered and a group-by is active, page positions count
                // only summary rows, so they are first mapped to identity values.
                if (filter.IsOnlyQuerySumData || this.IsNoDspSubtotalRow(filter) || this.IsNoDspSumtotalRow(filter))
                {
                    if (!string.IsNullOrWhiteSpace(filter.FilterParameter.GroupbyString))
                    {
                        this.ConvertStartEndRow(tablename, sumGroupKey, ref startRow, ref endRow);
                    }
                }

                // The lower bound is the highest -100 row id at or below startRow, or startRow
                // itself when there is none. For example, with startRow 51 and opening rows at 1
                // and 40, rows 40 to endRow are read, and rows 40 to 50 only seed the totals.
                strSql = string.Format(@" SELECT * FROM {0} t0 WHERE {1} BETWEEN 
                (SELECT ISNULL(MAX({1}),{2}) FROM {0} WHERE FORDERBY = -100  AND {1} <= {2} ) AND {3} ", tablename, this.ReportProperty.IdentityFieldName, startRow.ToString(), endRow.ToString());
            }
            DataTable dtRpt = DBUtils.ExecuteDataSet(this.Context, strSql).Tables[0];
            DataTable dtTotalReport = dtRpt.Clone();
            // An empty result is returned as it stands, with no balance processing.
            if (dtRpt == null || dtRpt.Rows.Count == 0)
            {
                return dtRpt;
            }

            // qc* hold the running balance. io* sum the YK columns, yk* the PY columns and py* the
            // PK columns. All of them restart at each -100 row.
            decimal qcBaseQty = 0;
            decimal qcStockQty = 0;
            decimal qcSecQty = 0;
            decimal qcAmount = 0;
            string strFormat = "";

            decimal ioBaseQty = 0;
            decimal ioStockQty = 0;
            decimal ioSecQty = 0;
            decimal ioAmount = 0;

            decimal ykBaseQty = 0;
            decimal ykStockQty = 0;
            decimal ykSecQty = 0;
            decimal ykAmount = 0;

            decimal pyBaseQty = 0;
            decimal pyStockQty = 0;
            decimal pySecQty = 0;
            decimal pyAmount = 0;

            // Rows are walked in identity order whatever order the query returned them in, because
            // each balance depends on the rows before it.
            DataRow[] drArr = dtRpt.Select("", this.ReportProperty.IdentityFieldName);
            // If the page table has no group level column, the rows are treated as having no
            // subtotals.
            if (!dtRpt.Columns.Contains(sumGroupKey))
            {
                sumGroupKey = "";
            }
            for (int i = 0; i < drArr.Length; i++)
            {
                //期初重置--若是上一页最后一行为期初，当明细汇总TIG同一物料不同批次不是以期初开始引发的bug。
                if (drArr[i]["FORDERBY"] != DBNull.Value && Convert.ToInt32(drArr[i]["FORDERBY"]) == -100)
                {
                    // The opening row seeds the balance with its opening quantities and amount,
                    // and all three movement accumulators go back to zero.
                    qcBaseQty = Convert.ToDecimal(drArr[i]["FBASEQCQTY"]);
                    qcStockQty = Convert.ToDecimal(drArr[i]["FSTOCKQCQTY"]);
                    qcSecQty = Convert.ToDecimal(drArr[i]["FSECQCQTY"]);
                    qcAmount = Convert.ToDecimal(drArr[i]["FQCAMOUNT"]);
                    ioBaseQty = ioStockQty = ioSecQty = ioAmount = 0;
                    ykBaseQty = ykStockQty = ykSecQty = ykAmount = 0;
                    pyBaseQty = pyStockQty = pySecQty = pyAmount = 0;
                }

                // Each row adds in minus out. For example, an opening of 10 followed by a row with
                // in 5 and out 2 gives a balance of 13.
                qcAmount = qcAmount + Convert.ToDecimal(drArr[i]["FINAMOUNT"]) - Convert.ToDecimal(drArr[i]["FOUTAMOUNT"]); //余额金额
                qcBaseQty = qcBaseQty + Convert.ToDecimal(drArr[i]["FBASEINQTY"]) - Convert.ToDecimal(drArr[i]["FBASEOUTQTY"]);
                qcStockQty = qcStockQty + Convert.ToDecimal(drArr[i]["FSTOCKINQTY"]) - Convert.ToDecimal(drArr[i]["FSTOCKOUTQTY"]);
                qcSecQty = qcSecQty + Convert.ToDecimal(drArr[i]["FSECINQTY"]) - Convert.ToDecimal(drArr[i]["FSECOUTQTY"]);
                // The io sums take the YK columns and feed the ACJC columns, which add them on top
                // of the closing balance.
                ioBaseQty += Convert.ToDecimal(drArr[i]["FBASEYKQTY"]);
                ioStockQty += Convert.ToDecimal(drArr[i]["FSTOCKYKQTY"]);
                ioSecQty += Convert.ToDecimal(drArr[i]["FSECYKQTY"]);
                ioAmount += Convert.ToDecimal(drArr[i]["FYKAMOUNT"]);
                ykBaseQty += Convert.ToDecimal(drArr[i]["FBASEPYQTY"]);
                ykStockQty += Convert.ToDecimal(drArr[i]["FSTOCKPYQTY"]);
                ykSecQty += Convert.ToDecimal(drArr[i]["FSECPYQTY"]);
                ykAmount += Convert.ToDecimal(drArr[i]["FPYAMOUNT"]);
                pyBaseQty += Convert.ToDecimal(drArr[i]["FBASEPKQTY"]);
                pyStockQty += Convert.ToDecimal(drArr[i]["FSTOCKPKQTY"]);
                pySecQty += Convert.ToDecimal(drArr[i]["FSECPKQTY"]);
                pyAmount += Convert.ToDecimal(drArr[i]["FPKAMOUNT"]);

                // Rows before startRow were read only to seed the totals and are not written.
                if (Convert.ToInt32(drArr[i][this.ReportProperty.IdentityFieldName]) >= startRow)
                {
                    if (drArr[i]["FAUXPROPID"] != DBNull.Value && Convert.ToInt64(drArr[i]["FAUXPROPID"]) > 0)
                    {
                        // Aux property ids are expanded into their extended values, joined with
                        // ";" for display.
                        drArr[i]["FAUXPROP"] = string.Join(";", GetAuxPropExtValues(this.Context, Convert.ToInt64(drArr[i]["FAUXPROPID"])));
                    }
                    // Subtotal and total rows take their closing values from their own summed
                    // columns, not from the running balance. ACJC then adds the current io sums to
                    // that closing value.
                    if (!string.IsNullOrWhiteSpace(sumGroupKey) && Convert.ToInt32(drArr[i][sumGroupKey]) > 0)//小计与合计
                    {
                        //数量=期初数量+发生数量
                        drArr[i]["FBASEJCQTY"] = Convert.ToDecimal(drArr[i]["FBASEQCQTY"]) + Convert.ToDecimal(drArr[i]["FBASEINQTY"]) - Convert.ToDecimal(drArr[i]["FBASEOUTQTY"]);
                        drArr[i]["FSTOCKJCQTY"] = Convert.ToDecimal(drArr[i]["FSTOCKQCQTY"]) + Convert.ToDecimal(drArr[i]["FSTOCKINQTY"]) - Convert.ToDecimal(drArr[i]["FSTOCKOUTQTY"]);
                        drArr[i]["FSECJCQTY"] = Convert.ToDecimal(drArr[i]["FSECQCQTY"]) + Convert.ToDecimal(drArr[i]["FSECINQTY"]) - Convert.ToDecimal(drArr[i]["FSECOUTQTY"]);
                        if (this.canViewAmount)
                        {
                            drArr[i]["FJCAMOUNT"] = Convert.ToDecimal(drArr[i]["FQCAMOUNT"]) + Convert.ToDecimal(drArr[i]["FINAMOUNT"]) - Convert.ToDecimal(drArr[i]["FOUTAMOUNT"]);
                        }
                        drArr[i]["FBASEACJCQTY"] = Convert.ToDecimal(drArr[i]["FBASEJCQTY"]) + ioBaseQty;
                        drArr[i]["FSTOCKACJCQTY"] = Convert.ToDecimal(drArr[i]["FSTOCKJCQTY"]) + ioStockQty;
                        drArr[i]["FSECACJCQTY"] = Convert.ToDecimal(drArr[i]["FSECJCQTY"]) + ioSecQty;
                        if (this.canViewAmount)
                        {
                            drArr[i]["FACJCAMOUNT"] = Convert.ToDecimal(drArr[i]["FJCAMOUNT"]) + ioAmount;
                        }
                    }
                    else if (drArr[i]["FORDERBY"] == DBNull.Value || Convert.ToInt32(drArr[i]["FORDERBY"]) == 0)
                    {
                        drArr[i]["FBASEJCQTY"] = qcBaseQty;
                        drArr[i]["FSTOCKJCQTY"] = qcStockQty;
                        drArr[i]["FSECJCQTY"] = qcSecQty;
                        drArr[i]["FBASEACJCQTY"] = Convert.ToDecimal(drArr[i]["FBASEJCQTY"]) + ioBaseQty;
                        drArr[i]["FSTOCKACJCQTY"] = Convert.ToDecimal(drArr[i]["FSTOCKJCQTY"]) + ioStockQty;
                        drArr[i]["FSECACJCQTY"] = Convert.ToDecimal(drArr[i]["FSECJCQTY"]) + ioSecQty;
                        if (this.canViewAmount)
                        {
                            // The precision column becomes a numeric format; FPRICEPRE 4 gives
                            // "{0:N4}". An amount of 12.5 over a quantity of 4 then shows as
                            // "3.1250". A zero quantity yields a formatted 0 instead of a
                            // division.
                            strFormat = "{0:N" + drArr[i]["FPRICEPRE"].ToString() + "}";
                            drArr[i]["FJCAMOUNT"] = qcAmount;
                            drArr[i]["FBASEJCPRICE"] = qcBaseQty == 0 ? string.Format(strFormat, 0) : string.Format(strFormat, qcAmount / qcBaseQty);
                            drArr[i]["FSTOCKJCPRICE"] = qcStockQty == 0 ? string.Format(strFormat, 0) : string.Format(strFormat, qcAmount / qcStockQty);
                            drArr[i]["FSECJCPRICE"] = qcSecQty == 0 ? string.Format(strFormat, 0) : string.Format(strFormat, qcAmount / qcSecQty);
                            drArr[i]["FACJCAMOUNT"] = Convert.ToDecimal(drArr[i]["FJCAMOUNT"]) + ioAmount;
                            drArr[i]["FBASEACJCPRICE"] = Convert.ToDecimal(drArr[i]["FBASEACJCQTY"]) == 0 ? string.Format(strFormat, 0) : string.Format(strFormat, Convert.ToDecimal(drArr[i]["FACJCAMOUNT"]) / Convert.ToDecimal(drArr[i]["FBASEACJCQTY"]));
                            drArr[i]["FSTOCKACJCPRICE"] = Convert.ToDecimal(drArr[i]["FSTOCKACJCQTY"]) == 0 ? string.Format(strFormat, 0) : string.Format(strFormat, Convert.ToDecimal(drArr[i]["FACJCAMOUNT"]) / Convert.ToDecimal(drArr[i]["FSTOCKACJCQTY"]));
                            drArr[i]["FSECACJCPRICE"] = Convert.ToDecimal(drArr[i]["FSECACJCQTY"]) == 0 ? string.Format(strFormat, 0) : string.Format(strFormat, Convert.ToDecimal(drArr[i]["FACJCAMOUNT"]) / Convert.ToDecimal(drArr[i]["FSECACJCQTY"]));
                        }
                    }
                }
                // With this option on and a base balance of zero, the amount is forced to 0.
                if (this.isNoRemainAmout && qcBaseQty == 0)//当数量为0时 金额=0
                {
                    // This applies to every row walked, including rows before startRow, and does
                    // not depend on canViewAmount.
                    drArr[i]["FJCAMOUNT"] = 0;
                }
            }
            // Only rows from startRow on are kept for output.
            DataRow[] drArrMax = drArr.Where(w => Convert.ToInt32(w[this.ReportProperty.IdentityFieldName]) >= startRow).ToArray();
            List<DataRow> dtWhere = new List<DataRow>();
            // Applies the same exclusions as GetRowsCount, so the page matches the counted rows.
            if (!string.IsNullOrWhiteSpace(sumGroupKey) && !string.IsNullOrWhiteSpace(filter.FilterParameter.GroupbyString))
            {
                bool isNoDspSubtotalRow = this.IsNoDspSubtotalRow(filter);
                bool isNoDspSumtotalRow = this.IsNoDspSumtotalRow(filter);
                foreach (DataRow row in drArrMax)
                {
                    if (filter.IsOnlyQuerySumData)
                    {
                        if (Convert.ToInt32(row[sumGroupKey]) <= 0)
                        {
                            continue;
                        }
                    }

                    if (isNoDspSubtotalRow && Convert.ToInt32(row[orderByKey]) == 0)
                    {
                        continue;
                    }

                    if (isNoDspSumtotalRow && Convert.ToInt32(row[orderByKey]) == 1)
                    {
                        continue;
                    }
                    dtWhere.Add(row);
                }
            }
            // When the exclusions leave no rows, the unfiltered array is kept.
            if (dtWhere != null && dtWhere.Count() > 0)
            {
                drArrMax = dtWhere.ToArray();
            }

            // Identities are rewritten to run from StartRow. For example, StartRow 51 with three
            // rows gives 51, 52 and 53.
            Int64 startRowNew = filter.StartRow;
            foreach (DataRow dataRow in drArrMax)
            {
                dataRow[this.ReportProperty.IdentityFieldName] = startRowNew;
                // ImportRow copies each row into the cloned table, which has the same schema as
                // the query result.
                dtTotalReport.ImportRow(dataRow);
                startRowNew++;
            }
            return dtTotalReport;
        }

        /// <summary>
        /// Maps a position among summary rows (sumGroupKey &gt; 0) to that row's identity: the n-th
        /// identity is the MAX of the first n. For example, with summary rows at 4, 9 and 15, a
        /// startRow of 2 becomes 9. A startRow of 1 and an endRow of -1 are left unchanged, and
        /// each query passes the incoming value as the scalar default.
        /// </summary>
        private void ConvertStartEndRow(string tablename, string sumGroupKey, ref long startRow, ref long endRow)
        {
            string sqlRow = " SELECT MAX({0}) FROM (SELECT TOP {1} {0} FROM {2} WHERE {3} > 0  ORDER BY {0} ) T1 ";
            if (startRow > 1)
            {
                startRow = DBUtils.ExecuteScalar<long>(this.Context, string.Format(sqlRow, this.ReportProperty.IdentityFieldName, startRow.ToString(), tablename, sumGroupKey), startRow);
            }
            if (endRow != -1)
            {
                endRow = DBUtils.ExecuteScalar<long>(this.Context, string.Format(sqlRow, this.ReportProperty.IdentityFieldName, endRow.ToString(), tablename, sumGroupKey), endRow);
            }
        }

        /// <summary>
        /// Queues a delete of -200 and 0 rows in tmpRptTbl that have no base in or out quantity. It
        /// does this only when rows without movement are hidden; otherwise nothing is added.
        /// </summary>
        protected void GetDeleteSql(List<SqlObject> lstSql)
        {
            StringBuilder sbSql = new StringBuilder();
            if (this.isNoHappenNoShow) //不显示无发生额的单据
            {
                sbSql.AppendLine(string.Format(" DELETE FROM {0} WHERE FBASEINQTY=0 AND FBASEOUTQTY=0 AND FORDERBY IN (-200,0) ", tmpRptTbl));
                lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            }
        }
        #endregion
    }
}
