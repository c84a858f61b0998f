/*
 * Produces a stock receive-and-issue summary report on top of a shared stock report base class,
 * with nearly all work done as SQL on session temp tables. GetList stops unless a stock
 * organization is filtered. Otherwise it creates the full and list tables and recasts stock-count
 * gain and loss rows in tmpFullTbl as gain/loss figures. For each page,
 * BuilderReportSqlAndTempTable groups those rows into tmpRptTbl, either directly or through
 * tmpDetailRptTbl. It then runs ordered updates for opening, movement, gain/loss and closing
 * values and copies the result into the table the platform names. SQL Server and Oracle get
 * separate dialect text wherever syntax differs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Permission.Objects;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.BD.Contracts;
using IxbeNo.SCM.App.Stock.Report;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 餐饮物料收发汇总表 服务端插件
    /// </summary>
    [Description("餐饮物料收发汇总表服务端插件")]
    [DisplayName("餐饮物料收发汇总表")]
    public class TalnovelStockSummaryRpt : TalnovelStockRptCommon
    {
	    bool onlyShowSummary = false;
        /// <summary>
        /// 汇总依据
        /// </summary>
        protected StockRptEnums.Enu_SummaryBasis summaryBasis;
        /// <summary>
        /// 是否显示仓位名称
        /// </summary>
        private bool isShowStockLocName;
        /// <summary>
        /// 是否显示仓位编码
        /// </summary>
        private bool isShowStockLocNumber;
        /// <summary>
        /// 初始化插件
        /// </summary>
        public override void Initialize()
        {
            // Base initialization runs before the property assignments below, so the values set
            // here are the ones in force for this report.
            base.Initialize();
            // The summary and its linked detail report are both plain list reports.
            // DetailReportId, two lines down, names the detail report tied to this one.
            this.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            this.ReportProperty.DetailReportType = ReportType.REPORT_NORMAL;
            this.ReportProperty.DetailReportId = "DE_BA_TalnovelStockDetailRpt";
            // The title is a localized resource string bound to the current user's locale LCID, so
            // each user sees it in their own language when a translation exists.
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("餐饮物料收发汇总表", "004021030000898", SubSystemType.SCM), base.Context.UserLocale.LCID);
            // Group subtotals are switched on. The columns that are subtotalled, and how, come
            // from GetSummaryColumnInfo.
            this.ReportProperty.IsGroupSummary = true;
            // The column layout is taken from the designer rather than built in code, so the
            // column keys read from filter.FilterParameter.ColumnInfo are whatever the layout
            // defines.
            this.ReportProperty.IsUIDesignerColumns = true;
            this.SetDspInsteadColumns();
            //报表默认小数位数
            this.SetDecimalControl();

            // The report registers under its own form id, and then amount-view rights are checked
            // against DE_BA_DeptStockDetailRpt. When canViewAmount comes back false,
            // GetSumRptUpdteQcAmount and GetUpdateIoBaseAmountSql queue nothing, and
            // GetJcQtyPriceAmountSql stops after the quantity update. Amounts then stay as the
            // grouping inserts produced them.
            this.RegisterRptBill("DE_BA_TalnovelStockSummaryRpt");
            //用该值表示这次查询 是否具有 查看金额的权限
            this.canViewAmount = IsCanViewAmount("DE_BA_DeptStockDetailRpt");
        }
        
        /// <summary>
        /// 账表标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            
            // Titles come entirely from the base helper using the same filter. Nothing specific to
            // the summary is added here.
            return this.BuildRptTitle(filter);
            
        }

        /// <summary>
        /// 构建账表数据
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override System.Data.DataTable GetList(IRptParams filter)
        {
            // StockOrgId is read from the custom filter object. A null entry and a blank string
            // are treated alike in the test below.
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // Without a stock organization the method returns pageDt as it is. It creates no temp
            // table and runs no SQL.
            if (customFilter["StockOrgId"] == null || string.IsNullOrWhiteSpace(customFilter["StockOrgId"].ToString()))
            {
                return this.pageDt;
            }

            // tmpFullTbl has to exist before UpdateFullDataSql updates it further down. Both
            // tables are created on every GetList call that passes the organization test.
            this.CreateFullTbl();
            this.CreateListTbl();

            //组织ID集合
            this.stkOrgIdCollect = customFilter["StockOrgId"].ToString();

            //计算组织结账日期
            this.GetOrgDate(customFilter);

            //取得本次页面加载报表数据
            this.GetPageDt(filter);

            // The gain/loss rewrite is collected as one SqlObject holding three statements.
            // Nothing here changes pageDt. The rewritten tmpFullTbl rows are what
            // BuilderReportSqlAndTempTable aggregates later.
            List<SqlObject> lstSql = new List<SqlObject>();
            //按业务操作(盘点单/仓库调拨单/形态转换单/组装拆卸单)汇总插入库存表
            this.UpdateFullDataSql(lstSql);
            // Each queued statement runs on its own with its own parameter list rather than as one
            // batch.
            foreach (var item in lstSql)
            {
                DBUtils.Execute(this.Context, item.Sql, item.Param);
            } 
           

            // The same pageDt object is returned whether or not the update loop ran.
            return this.pageDt;
        }


        /// <summary>
        /// 仅做报表数据初始化 - 查询临时表sql编写
        /// 联查报表将跳过此方法
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName">查询临时表名</param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // The base-data temp tables travel into both insert paths, where they feed the
            // isolation SQL fetched from the common service.
            List<BaseDataTempTable> baseDataTempList = filter.BaseDataTempTable;
            // Paging rows come from CacheDataList. With none cached there is no current position
            // to read, so no report table is built and the platform's table is not filled.
            if (this.CacheDataList == null || this.CacheDataList.Count == 0) return;
            this.ReBuildCurPageTable();
            string strGroupByFieldName = string.Empty;
            base.SetFilter(filter);
            // CurrentPosition selects the cached row for the page being built. Its FSTOCKORGID,
            // plus the owner columns when paging by owner, become pagerParm, which every
            // per-organization WHERE clause below reads.
            DataRow dr = this.CacheDataList[filter.CurrentPosition];
            // When splitting by owner, each page is one organization plus one owner type and owner
            // id, so the SQL later adds an owner test beside the organization test. Otherwise a
            // page is one organization only.
            if (this.isSplitPageByOwner)
            {//按组织&&货主方分页
                this.pagerParm = new StockRptPager(Convert.ToInt64(dr["FSTOCKORGID"]),
                    dr["FOWNERTYPEID"].ToString(), Convert.ToInt64(dr["FOWNERID"]));
            }
            else
            {
                this.pagerParm = new StockRptPager(Convert.ToInt64(dr["FSTOCKORGID"]));
            }

            List<SqlObject> lstSql = new List<SqlObject>();
            bool isExistDepByMat = false;//是否设置了物料相关的物料组或物料类型
            // A material-group key in either the displayed columns or the summary rows sends the
            // build down the detail path. Grouping by group number or name needs those values
            // stored per row, and GetRptFullDataSql writes them into tmpDetailRptTbl before
            // aggregation.
            isExistDepByMat = this.isExistDepenByMat(filter);
            // Fast path, taken only with no advanced filter and no material-group grouping. Rows
            // are summed straight from tmpFullTbl and indexes are created. Names, units and
            // precisions are then filled in afterwards by MERGE statements keyed on FGUID.
            if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(this.moreFilter) && !isExistDepByMat)
            {
                // Returns the comma-separated T0 columns to group by, built from the displayed
                // columns. This call also sets isShowStockLocName and isShowStockLocNumber, which
                // GetUpdateExtDataDataSql reads a few lines later.
                string strAnd = this.GetInvGroupField(filter, ref strGroupByFieldName);
                //将物料交易明细按条件查询到_rptsum临时表里

                this.GetInsertDataSql(lstSql, strAnd, baseDataTempList);//直接插入至内存临时表
                // The insert runs here, before indexing and before the later MERGE statements,
                // because those statements read the rows this INSERT creates.
                DBUtils.ExecuteBatch(this.Context, lstSql);
                // Clearing lets the same list carry the next group of statements without running
                // the insert a second time.
                lstSql.Clear();

                // Indexes on FGUID, FMATERIALID and FSTOCKLOCID are created once the table is
                // filled. This happens ahead of the MERGE statements and updates that join on
                // those columns.
                this.CreateRptTableIndex();//创建表索引

                // This only queues the extended-data MERGE. It runs in the loop below, right after
                // the price-precision MERGE is added to the same list.
                GetUpdateExtDataDataSql(lstSql);
            }
            else
            {
                // Detail path. Here the grouping list carries number and name columns next to the
                // ids, because tmpDetailRptTbl already stores them per row. The same call sets the
                // stock-location display flags.
                string strAndByFull = this.GetInvGroupFullField(filter, ref strGroupByFieldName);
                //先将交易明细插入_rptdetail表
                this.CreateDetialTable();
                // GetRptFullDataSql executes its own INSERT immediately and clears lstSql. The
                // list is therefore empty again when the grouping insert is queued next.
                this.GetRptFullDataSql(lstSql, baseDataTempList);//插入_rptdetail表

                // This must run before the insert below. That insert appends moreFilterFormat as
                // its filter text after replacing the report table name with T0.
                this.SetMoreFilterFormat();//处理辅助属性和仓位字段
                //将现有_rptdetail表数据按分组条件插入_rptsum表
                this.GetInsertDataSql(lstSql, strAndByFull);
                DBUtils.ExecuteBatch(this.Context, lstSql);
                lstSql.Clear();

                // Indexes are created after the grouping insert has run, the same as in the fast
                // path.
                this.CreateRptTableIndex();//创建表索引

                // Names and units already came from the detail rows, so only the stock-location
                // text columns are refreshed. Nothing is queued when no location column is
                // displayed.
                GetUpdateStockLocDataDataSql(lstSql);
            }

            // Both paths finish with the currency-precision MERGE. Everything queued so far runs
            // one statement at a time before the quantity and amount updates are built and run.
            this.GetUpdatePricePrecSql(lstSql);
            foreach (var item in lstSql)
            {
                DBUtils.Execute(this.Context, item.Sql, item.Param);
            }
            // The list is emptied so the calculation chain below starts from a clean list.
            lstSql.Clear();

            //期初数量、金额要与上期结存统一
            this.GetUpdateStkQtySql(lstSql);
            //更新期初
            List<SqlObject> _lstSql = GetUpdateQcPriceSql(filter, false);
            // GetUpdateQcPriceSql may return null. In that case no opening-price statements are
            // added and the chain continues with the opening amount.
            if (_lstSql != null)
            {
                foreach (var item in _lstSql)
                {
                    lstSql.Add(item);
                }
            }
            //再更新期初


            this.GetSumRptUpdteQcAmount(lstSql);

            //更新收发金额

            this.GetUpdateIoBaseAmountSql(lstSql);

            //更新汇总
            this.GetUpdateSql(lstSql);

            //更新结存
            this.GetJcQtyPriceAmountSql(lstSql);



            //无收无发不显示
            this.GetDeleteSql(lstSql);

            //格式化
            this.GetPreFormatSql(lstSql);

            // The list order is the order of calculation: opening quantities and prices, opening
            // amount, movement amounts, summary updates, closing values, row deletion, then
            // formatting. Closing values read the movement amounts, and the zero-row deletions
            // read the closing values, so reordering changes the result.
            foreach (var item in lstSql)
            {
                DBUtils.Execute(this.Context, item.Sql, item.Param);
            }

            // Copies the finished tmpRptTbl into the table name the platform passed in, numbering
            // rows by material number.
            this.SetRptDate(tableName);
        }

        /// <summary>
        /// 取得本次页面加载报表数据
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected override DataTable GetReportData(string tablename, IRptParams filter)
        {
            // The base class loads the page rows. This class only adds the auxiliary property text
            // afterwards.
            DataTable dtPageData = base.GetReportData(tablename, filter);

            return this.GetThisRptPageData(dtPageData);
        }

        #region 收发汇总特有方法


        /// <summary>
        /// 获取需要合计的列名称及合计方式
        /// </summary>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Each of the six column groups (opening, receipt, issue, closing, gain/loss, actual
            // closing) contributes its base, stock and secondary quantity plus its amount. That
            // gives 24 fields, each with SUM, and no price column is listed.
            List<SummaryField> lstSummary = new List<SummaryField>();
            SummaryField sf = new SummaryField("FBASEQCQTY", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);
            sf = new SummaryField("FSTOCKQCQTY", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);
            sf = new SummaryField("FSECQCQTY", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);
            sf = new SummaryField("FQCAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);

            sf = new SummaryField("FBASEINQTY", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);
            sf = new SummaryField("FSTOCKINQTY", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);
            sf = new SummaryField("FSECINQTY", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);
            sf = new SummaryField("FINAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);

            sf = new SummaryField("FBASEOUTQTY", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);
            sf = new SummaryField("FSTOCKOUTQTY", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);
            sf = new SummaryField("FSECOUTQTY", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);
            sf = new SummaryField("FOUTAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);

            sf = new SummaryField("FBASEJCQTY", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);
            sf = new SummaryField("FSTOCKJCQTY", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);
            sf = new SummaryField("FSECJCQTY", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);
            sf = new SummaryField("FJCAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);

            sf = new SummaryField("FBASEYKQTY", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);
            sf = new SummaryField("FSTOCKYKQTY", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);
            sf = new SummaryField("FSECYKQTY", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);
            sf = new SummaryField("FYKAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);

            sf = new SummaryField("FBASEACJCQTY", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);
            sf = new SummaryField("FSTOCKACJCQTY", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);
            sf = new SummaryField("FSECACJCQTY", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);
            sf = new SummaryField("FACJCAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            lstSummary.Add(sf);
            
            return lstSummary;
        }



        /// <summary>
        /// 关闭账表--释放资源
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }
        /// <summary>
        /// 关闭账表接口
        /// </summary>
        public override void CloseReportInstance()
        {
            // Temp tables are dropped before the base instance is closed. The false argument is
            // passed through to the base helper unchanged.
            DropTmpTbl(false);
            base.CloseReportInstance();
        }
        /// <summary>
        /// 第三方回收临时表
        /// </summary>
        public override void DropTempTable()
        {
            base.DropTempTable();
        }
        /// <summary>
        /// 高级过滤删除多余的行
        /// </summary>
        /// <param name="lstSql"></param>
        protected override void GetMoreDeleteSql(List<SqlObject> lstSql)
        {
            // Builds one DELETE that removes each tmpRptTbl row for which no row with the same
            // FGUID passes the advanced filter. Every inserted row gets its own NEWID(), so this
            // keeps exactly the rows that match moreFilter.
            StringBuilder strSql = new StringBuilder();
            
            // With an empty filter no statement is built, and the final length check queues
            // nothing.
            if (this.moreFilter.Length > 0)
            {
                strSql.AppendLine(string.Format(@" delete a from {0} a where not exists (", this.tmpRptTbl));
                strSql.AppendLine(string.Format(@" select * FROM {0} b ", this.tmpRptTbl));
                IBDFlexService service = ServiceFactory.GetService<IBDFlexService>(this.Context);
                //进行辅助属性过滤
                string strSqlAuxPropValue = string.Empty;
                // The auxiliary-property join is added only when the upper-cased filter text
                // mentions FAUXPROPID.
                if (this.moreFilter.ToUpperInvariant().IndexOf("FAUXPROPID") > 0)
                {
                    // Distinct positive auxiliary property ids are read from tmpListTbl and handed
                    // to the flex service. The service returns the name of a table with an
                    // FAUXPROPIDB column, which the subquery left-joins on.
                    strSqlAuxPropValue = string.Format("select distinct FAUXPROPID from {0} where FAUXPROPID > 0 ", tmpListTbl);
                    IList<long> auxPropIds = DBUtils.ExecuteDynamicObject(this.Context, strSqlAuxPropValue).Select(p => Convert.ToInt64(p["FAUXPROPID"])).ToList();
                    this.tempAuxTableName = service.CreateAuxPropData(base.Context, this.auxPropDatas, auxPropIds, "FAUXPROPIDB", 1);

                    // An empty table name means no join is added for auxiliary properties.
                    if (!ObjectUtils.IsNullOrEmpty(tempAuxTableName))
                    {
                        strSql.AppendFormat(@"  LEFT JOIN {0} ON b.FAUXPROPID={0}.FAUXPROPIDB  " ,tempAuxTableName);
                    }
                }
                //进行仓位过滤
                if (this.moreFilter.ToUpperInvariant().IndexOf("FSTOCKLOCID") > 0)
                {
                    // The same steps are repeated for stock locations, with FSTOCKLOCIDB as the
                    // key column and a last argument of 0 instead of 1.
                    strSqlAuxPropValue = string.Format("select distinct FSTOCKLOCID from {0} where FSTOCKLOCID > 0  ", tmpListTbl);
                    IList<long> stockLocIds = DBUtils.ExecuteDynamicObject(this.Context, strSqlAuxPropValue).Select(p => Convert.ToInt64(p["FSTOCKLOCID"])).ToList();
                    this.tempStockLocTableName = service.CreateAuxPropData(base.Context, this.stockLocDatas, stockLocIds, "FSTOCKLOCIDB", 0);
                    if (!ObjectUtils.IsNullOrEmpty(tempStockLocTableName))
                    {
                        strSql.AppendFormat(@"  LEFT JOIN {0} ON b.FSTOCKLOCID={0}.FSTOCKLOCIDB  ", tempStockLocTableName);
                    }
                }

                // Placeholders in the filter text, in upper case or in mixed case, are pointed at
                // the key columns of the joined lookup tables.
                this.moreFilter = this.moreFilter.Replace("$$FAUXPROPID", "FAUXPROPIDB").Replace("$$FAuxPropId", "FAUXPROPIDB");
                this.moreFilter = this.moreFilter.Replace("$$FSTOCKLOCID", "FSTOCKLOCIDB").Replace("$$FStockLocId", "FSTOCKLOCIDB");  

                // Only opening rows (-200) and movement rows (0) can satisfy the subquery. The
                // filter text is wrapped in parentheses so any OR inside it stays grouped.
                strSql.AppendLine(string.Format(@" WHERE (FORDERBY IN(-200,0)) AND ({0}) ", moreFilter));
                // The FGUID correlation ties each outer row to itself, so the DELETE removes
                // exactly the rows the filter rejects.
                strSql.AppendLine(" and a.fguid=b.fguid ) ");
            }

            if (strSql.Length > 0)
            {
                lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            }
        }

        #region 获取汇总数据
        /// <summary>
        /// 按业务操作(盘点单/仓库调拨单/形态转换单/组装拆卸单)汇总插入库存表
        /// </summary>
        /// <param name="lstSql"></param>
        protected void UpdateFullDataSql(List<SqlObject> lstSql)
        {
            // Three statements in one text, separated by semicolons, act only on movement rows
            // (FORDERBY 0) of stock-count documents. A gain row keeps its amount as a positive
            // gain/loss amount, and a loss row's amount is negated. Example: a loss row with in 0,
            // out 5 and amount 50 gets FBASEYKQTY -5, FYKAMOUNT -50 and price (0-50)/(-5) = 10.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(String.Format(" UPDATE {0} SET  ", this.tmpFullTbl));
            strSql.AppendLine(" FBASEYKQTY = FBASEINQTY - FBASEOUTQTY, ");
            // A zero net quantity gives price 0 instead of dividing by zero. Example: a gain of 6
            // with amount 60 gives price 10.
            strSql.AppendLine(" FBASEYKPRICE = CASE (FBASEINQTY - FBASEOUTQTY) WHEN 0 THEN 0 ELSE FIOAMOUNT/(FBASEINQTY - FBASEOUTQTY) END,");
            strSql.AppendLine(" FSECYKQTY = FSECINQTY - FSECOUTQTY, ");
            strSql.AppendLine(" FYKAMOUNT = FIOAMOUNT");
            strSql.AppendLine(" WHERE FORDERBY = 0 ");
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ;", "STK_StockCountGain"
        );

            strSql.AppendLine(String.Format(" UPDATE {0} SET  ", this.tmpFullTbl));
            strSql.AppendLine(" FBASEYKQTY = FBASEINQTY - FBASEOUTQTY, ");
            strSql.AppendLine(" FBASEYKPRICE = CASE (FBASEINQTY - FBASEOUTQTY) WHEN 0 THEN 0 ELSE (0 - FIOAMOUNT)/(FBASEINQTY - FBASEOUTQTY) END,");
            strSql.AppendLine(" FSECYKQTY = FSECINQTY - FSECOUTQTY, ");
            strSql.AppendLine(" FYKAMOUNT = 0 - FIOAMOUNT");
            strSql.AppendLine(" WHERE FORDERBY = 0 ");
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ;", "STK_StockCountLoss"
        );

            // This statement must come last. The first two compute gain/loss from the in and out
            // quantities, which this one then zeroes, so the counts are not also reported as
            // receipts or issues.
            strSql.AppendLine(String.Format(" UPDATE {0} SET  ", this.tmpFullTbl));
            strSql.AppendLine(" FBASEINQTY = 0, ");
            strSql.AppendLine(" FBASEINPRICE = 0, ");
            strSql.AppendLine(" FSECINQTY = 0, ");
            strSql.AppendLine(" FBASEOUTQTY = 0, ");
            strSql.AppendLine(" FBASEOUTPRICE = 0,");
            strSql.AppendLine(" FSECOUTQTY = 0");
            strSql.AppendLine(" WHERE FORDERBY = 0 ");
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') IN ('{0}','{1}') ;", 
                "STK_StockCountGain", "STK_StockCountLoss"
        );
            List<SqlParam> paramList = new List<SqlParam>();
            lstSql.Add(new SqlObject(strSql.ToString(), paramList));
        }
        /// <summary>
        /// 插入报表临时表
        /// </summary>
        protected void GetInsertDataSql(List<SqlObject> lstSql, string strGroupby, List<BaseDataTempTable> listBaseDataTempTable)
        {
            // Aggregates tmpFullTbl rows into tmpRptTbl with one INSERT ... SELECT ... GROUP BY,
            // one row per distinct combination of the grouping columns. Each row gets a fresh
            // FGUID and a default price and amount precision of 2, which GetUpdatePricePrecSql may
            // later overwrite.
            StringBuilder strSql = new StringBuilder();
            StringBuilder strWhere = new StringBuilder();
            // The insert column list is the grouping list without the T0. prefix, so each grouped
            // column lands in the report column of the same name.
            string groupByField = strGroupby.Replace("T0.", "");

            // Across organizations, grouping is fixed to the material master id and the creating
            // organization from T_BD_MATERIAL. These are written into FMATERIALID and FSTOCKORGID,
            // and the displayed columns are not grouped on.
            if (isNotSplitPageByOrg)
            {//跨组织
                strGroupby = "TM.Fmasterid,TM.FCREATEORGID";
                groupByField = "FMATERIALID,FSTOCKORGID";
            }
            strSql.AppendLine(String.Format(" INSERT /*+ APPEND */ INTO {0} ( ", this.tmpRptTbl));
            strSql.AppendFormat(" FGUID, FORDERBY,{0},FAUXPROP,FPRICEPRE,FAMOUNTPRE, ", groupByField);
            strSql.AppendLine(" FBASEQCQTY,FSECQCQTY, ");
            strSql.AppendLine(" FBASEINQTY,FBASEINPRICE,FSECINQTY,FSECINPRICE,FINAMOUNT, ");
            strSql.AppendLine(" FBASEOUTQTY,FBASEOUTPRICE,FSECOUTQTY,FSECOUTPRICE,FOUTAMOUNT, ");
            strSql.AppendLine(" FBASEYKQTY,FBASEYKPRICE,FSECYKQTY,FSECYKPRICE,FYKAMOUNT ");
            strSql.AppendLine(" ) ");
            strSql.AppendLine(" SELECT ");
            // Opening quantities are summed over every selected row, opening rows and movement
            // rows alike.
            strSql.AppendFormat(" NEWID() AS FGUID, 0, {0}, ' ' AS FAUXPROP, 2 AS FPRICEPRE, 2 AS FAMOUNTPRE, ", strGroupby);
            strSql.AppendLine(" SUM(T0.FBASEQCQTY),SUM(T0.FSECQCQTY),");
            // Receive price is receive amount divided by receive quantity, where the amount counts
            // only movement rows flagged 'I'. A zero total quantity yields 0. Example: rows of 3
            // for 30 and 2 for 25 give 55 / 5 = 11.
            strSql.AppendLine(" SUM(T0.FBASEINQTY),CASE WHEN SUM(T0.FBASEINQTY) <>0 THEN TO_DECIMAL(SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'I' THEN T0.FIOAMOUNT ELSE 0 END)/ SUM(T0.FBASEINQTY),23,10) ELSE 0 END AS FBASEINPRICE,");
            strSql.AppendLine(" SUM(T0.FSECINQTY),CASE WHEN SUM(T0.FSECINQTY) <>0 THEN TO_DECIMAL(SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'I' THEN T0.FIOAMOUNT ELSE 0 END)/ SUM(T0.FSECINQTY),23,10) ELSE 0 END AS FSECINPRICE,");
            // In this overload the receive amount also requires a non-zero base receive quantity
            // on the row itself. An 'I' row with an amount but no quantity therefore adds nothing.
            // The second overload has no such test.
            strSql.AppendLine(" SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'I' AND T0.FBASEINQTY <> 0 THEN T0.FIOAMOUNT ELSE 0 END) AS FINAMOUNT, ");
            // Issue price adds the value FIOPRICE * FBASEOUTQTY of receive-bill rows to the 'O'
            // amounts, then divides by the total issue quantity. A zero quantity yields 0.
            strSql.AppendLine(" SUM(T0.FBASEOUTQTY),CASE WHEN SUM(T0.FBASEOUTQTY) <>0 THEN TO_DECIMAL((SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'O' THEN T0.FIOAMOUNT ELSE 0 END) ");
            strSql.AppendLine(" + SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FFORMID = 'PUR_ReceiveBill' THEN T0.FIOPRICE*T0.FBASEOUTQTY ELSE 0 END)) / SUM(T0.FBASEOUTQTY), 23,10) ELSE 0 END AS FBASEOUTPRICE,");
            strSql.AppendLine(" SUM(T0.FSECOUTQTY),CASE WHEN SUM(T0.FSECOUTQTY) <> 0 THEN TO_DECIMAL((SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'O' THEN T0.FIOAMOUNT ELSE 0 END) ");
            strSql.AppendLine(" + SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FFORMID = 'PUR_ReceiveBill' THEN T0.FIOPRICE*T0.FBASEOUTQTY ELSE 0 END)) / SUM(T0.FSECOUTQTY), 23,10) ELSE 0 END AS FSECOUTPRICE,");
            // The issue amount starts from 'O' movement amounts whose own base issue quantity is
            // non-zero.
            strSql.AppendLine(" (SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'O' AND T0.FBASEOUTQTY <> 0 THEN T0.FIOAMOUNT ELSE 0 END) ");
            // The issued amount for a receive bill is its amount spread over the quantity received
            // and then scaled by the quantity issued. A row with amount 100, received 10 and
            // issued 4 adds 40. A receive-bill row whose received quantity is 0 adds nothing
            // here.
            strSql.AppendLine(" + TO_DECIMAL(SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FFORMID = 'PUR_ReceiveBill' AND T0.FBASEINQTY <> 0 THEN T0.FIOAMOUNT/T0.FBASEINQTY*T0.FBASEOUTQTY ELSE 0 END), 23,10)) AS FOUTAMOUNT, ");
            // Gain/loss quantities and amounts are summed as UpdateFullDataSql prepared them, and
            // prices are recomputed from the sums, giving 0 when a quantity sums to 0. Example: +5
            // for 50 and -2 for -20 give 3 and 30, price 10.
            strSql.AppendLine(" SUM(T0.FBASEYKQTY) AS FBASEYKQTY, CASE SUM(T0.FBASEYKQTY) WHEN 0 THEN 0 ELSE SUM(T0.FYKAMOUNT) / SUM(T0.FBASEYKQTY) END AS FBASEYKPRICE,");
            strSql.AppendLine(" SUM(T0.FSECYKQTY) AS FSECYKQTY, CASE SUM(T0.FSECYKQTY) WHEN 0 THEN 0 ELSE SUM(T0.FYKAMOUNT) / SUM(T0.FSECYKQTY) END AS FSECYKPRICE,");
            strSql.AppendLine(" SUM(T0.FYKAMOUNT) AS FYKAMOUNT ");
            strSql.AppendLine(string.Format(" FROM {0} T0 ", this.tmpFullTbl));
            // The inner join drops rows whose material has no T_BD_MATERIALBASE record.
            strSql.AppendLine(" INNER JOIN T_BD_MATERIALBASE MB ON T0.FMATERIALID = MB.FMATERIALID ");

            if (!isNotSplitPageByOrg)
            {
                strSql.AppendLine(string.Format(@"  WHERE T0.FSTOCKORGID={0}  ", pagerParm.StockOrgId.ToString()));
                if (isSplitPageByOwner)
                {//按组织&&货主方分页
                    strSql.AppendLine(string.Format(@"   AND T0.FOWNERTYPEID='{0}' AND T0.FOWNERID={1} ",
                        this.pagerParm.OwnerType,  this.pagerParm.OwnerId.ToString()));
                }
                // Three kinds of rows qualify. First, opening rows (-200) without a form id, dated
                // from the organization's closing date up to but not including the begin date.
                // Second, 'STKINV' opening rows dated exactly at the closing date. Third, every
                // movement row (0). dctOrgDate must hold the page's organization, or the lookup
                // throws.
                strSql.AppendLine(string.Format(
                    " AND ((T0.FORDERBY=-200 AND T0.FFORMID is null AND T0.FDATE>={0} AND T0.FDATE<{1}) OR (T0.FORDERBY=-200 AND T0.FFORMID='STKINV' AND T0.FDATE={0}) OR  T0.FORDERBY=0)",
                    this.GetKsqlDatetime(this.dctOrgDate[this.pagerParm.StockOrgId]), this.GetKsqlDatetime(this.beginDate)));
            }
            else
            {
                // Across organizations, T_BD_MATERIAL supplies the master id and creating
                // organization used for grouping.
                strSql.AppendLine(" INNER JOIN T_BD_MATERIAL TM ON T0.FMATERIALID = TM.FMATERIALID ");
                strSql.AppendLine("  WHERE 1 = 1 AND (");
                // Each cached organization adds an OR branch with its own closing date. The
                // trailing OR is closed by the movement-row test below, so movement rows from any
                // organization pass. Example with two organizations: (org1 opening tests) OR (org2
                // opening tests) OR T0.FORDERBY=0.
                foreach (DataRow row in this.CacheDataList.Values)
                {
                    strSql.AppendLine(string.Format(@" (T0.FSTOCKORGID={0} ",Convert.ToInt64(row["FSTOCKORGID"])));
                    strSql.AppendLine(string.Format(
                        " AND ((T0.FORDERBY=-200 AND T0.FFORMID is null AND T0.FDATE>={0} AND T0.FDATE<{1}) OR (T0.FORDERBY=-200 AND T0.FFORMID='STKINV' AND T0.FDATE={0}))) OR",
                        this.GetKsqlDatetime(this.dctOrgDate[Convert.ToInt64(row["FSTOCKORGID"])]), this.GetKsqlDatetime(this.beginDate)));
                }
                strSql.AppendLine(" T0.FORDERBY=0) ");
            }
            IBDCommonService service = ServiceFactory.GetService<IBDCommonService>(base.Context);
            // Isolation SQL is fetched for the stock summary rule configuration. Its aliases are
            // then rewritten to T0 columns, because this query reads stock, material, status and
            // BOM ids from T0.
            string baseDataFilterStr = service.GetBaseDataIsolationSql(base.Context, "T_BAS_RptDataRuleConfig", @"STK_StockSummaryRpt", listBaseDataTempTable);
            //基础资料组组织隔离，RuntimeColumn与实体不对应，SQL替换处理
            
            baseDataFilterStr = baseDataFilterStr.Replace("TBS.FStockId", "T0.FSTOCKID");
            baseDataFilterStr = baseDataFilterStr.Replace("TM.FMATERIALID", "T0.FMATERIALID");
            baseDataFilterStr = baseDataFilterStr.Replace("TBSS.FStockStatusId", "T0.FSTOCKSTATUSID");
            baseDataFilterStr = baseDataFilterStr.Replace("TBM.FID", "T0.FBOMID");
            // An empty or blank result adds nothing. Otherwise the text is appended unchanged,
            // right after the WHERE conditions.
            if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(baseDataFilterStr))
            {
                strSql.AppendLine(baseDataFilterStr);
            }

            // GROUP BY uses the same T0-prefixed list as the SELECT, which keeps the selected
            // columns valid for grouping.
            strSql.AppendFormat(" GROUP BY {0}  ", strGroupby);

            List<SqlParam> paramList = new List<SqlParam>();
            lstSql.Add(new SqlObject(strSql.ToString(), paramList));
        }
        /// <summary>
        /// 插入报表临时表2
        /// </summary>
        protected void GetInsertDataSql(List<SqlObject> lstSql, string strGroupby)
        {
            // This overload aggregates the per-row detail table instead. Name, number and unit
            // columns are already in tmpDetailRptTbl, so the grouping list carries them. Unit
            // precision and conversion columns are grouped on too, so no extended-data MERGE is
            // needed afterwards.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(String.Format(" INSERT /*+ APPEND */ INTO {0} ( ", this.tmpRptTbl));
            strSql.AppendFormat(" FGUID, FORDERBY,{0},FAUXPROP,FPRICEPRE,FAMOUNTPRE,FSTOREURNUM,FSTOREURNOM,FBASEUNITPRE,FSTOCKUNITPRE,FSECUNITPRE, ", strGroupby.Replace("T0.", ""));
            strSql.AppendLine(" FBASEQCQTY,FSECQCQTY, ");
            strSql.AppendLine(" FBASEINQTY,FBASEINPRICE,FSECINQTY,FSECINPRICE,FINAMOUNT, ");
            strSql.AppendLine(" FBASEOUTQTY,FBASEOUTPRICE,FSECOUTQTY,FSECOUTPRICE,FOUTAMOUNT, ");
            strSql.AppendLine(" FBASEYKQTY,FBASEYKPRICE,FSECYKQTY,FSECYKPRICE,FYKAMOUNT ");
            strSql.AppendLine(" ) ");
            strSql.AppendLine(" SELECT ");
            strSql.AppendFormat(" NEWID() AS FGUID, 0, {0}, ' ' AS FAUXPROP, 2 AS FPRICEPRE, 2 AS FAMOUNTPRE,FSTOREURNUM,FSTOREURNOM,FBASEUNITPRE,FSTOCKUNITPRE,FSECUNITPRE, ", strGroupby);
            strSql.AppendLine(" SUM(T0.FBASEQCQTY),SUM(T0.FSECQCQTY),");
            strSql.AppendLine(" SUM(T0.FBASEINQTY),CASE WHEN SUM(T0.FBASEINQTY) <>0 THEN TO_DECIMAL(SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'I' THEN T0.FIOAMOUNT ELSE 0 END)/ SUM(T0.FBASEINQTY),23,10) ELSE 0 END AS FBASEINPRICE,");
            strSql.AppendLine(" SUM(T0.FSECINQTY),CASE WHEN SUM(T0.FSECINQTY) <>0 THEN TO_DECIMAL(SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'I' THEN T0.FIOAMOUNT ELSE 0 END)/ SUM(T0.FSECINQTY),23,10) ELSE 0 END AS FSECINPRICE,");
            strSql.AppendLine(" SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'I' THEN T0.FIOAMOUNT ELSE 0 END) AS FINAMOUNT, ");
            strSql.AppendLine(" SUM(T0.FBASEOUTQTY),CASE WHEN SUM(T0.FBASEOUTQTY) <>0 THEN TO_DECIMAL((SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'O' THEN T0.FIOAMOUNT ELSE 0 END) ");
            strSql.AppendLine(" + SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FFORMID = 'PUR_ReceiveBill' THEN T0.FIOPRICE*T0.FBASEOUTQTY ELSE 0 END)) / SUM(T0.FBASEOUTQTY), 23,10) ELSE 0 END AS FBASEOUTPRICE,");
            strSql.AppendLine(" SUM(T0.FSECOUTQTY),CASE WHEN SUM(T0.FSECOUTQTY) <> 0 THEN TO_DECIMAL((SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'O' THEN T0.FIOAMOUNT ELSE 0 END) ");
            strSql.AppendLine(" + SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FFORMID = 'PUR_ReceiveBill' THEN T0.FIOPRICE*T0.FBASEOUTQTY ELSE 0 END)) / SUM(T0.FSECOUTQTY), 23,10) ELSE 0 END AS FSECOUTPRICE,");
            strSql.AppendLine(" (SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'O' THEN T0.FIOAMOUNT ELSE 0 END) ");
            strSql.AppendLine(" + TO_DECIMAL(SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FFORMID = 'PUR_ReceiveBill' AND T0.FBASEINQTY <> 0 THEN T0.FIOAMOUNT/T0.FBASEINQTY*T0.FBASEOUTQTY ELSE 0 END), 23,10)) AS FOUTAMOUNT, ");
            strSql.AppendLine(" SUM(T0.FBASEYKQTY) AS FBASEYKQTY, CASE SUM(T0.FBASEYKQTY) WHEN 0 THEN 0 ELSE SUM(T0.FYKAMOUNT) / SUM(T0.FBASEYKQTY) END AS FBASEYKPRICE,");
            strSql.AppendLine(" SUM(T0.FSECYKQTY) AS FSECYKQTY, CASE SUM(T0.FSECYKQTY) WHEN 0 THEN 0 ELSE SUM(T0.FYKAMOUNT) / SUM(T0.FSECYKQTY) END AS FSECYKPRICE,");
            strSql.AppendLine(" SUM(T0.FYKAMOUNT) AS FYKAMOUNT ");
            strSql.AppendLine(string.Format(" FROM {0} T0 ", this.tmpDetailRptTbl));
            strSql.AppendLine(" INNER JOIN T_BD_MATERIALBASE MB ON T0.FMATERIALID = MB.FMATERIALID ");

            // The advanced filter text refers to the report table by name. Replacing that name
            // with T0 points it at the detail rows, so rows are filtered before grouping.
            strSql.AppendLine(this.moreFilterFormat.Replace(this.tmpRptTbl, "T0"));

            strSql.AppendFormat(" GROUP BY {0}  ", strGroupby);
            // Unit conversion and precision columns are added to GROUP BY because the SELECT lists
            // them without aggregation.
            strSql.AppendLine(",FSTOREURNUM,FSTOREURNOM,FBASEUNITPRE,FSTOCKUNITPRE,FSECUNITPRE");
            List<SqlParam> paramList = new List<SqlParam>();
            lstSql.Add(new SqlObject(strSql.ToString(), paramList));
        }
        /// <summary>
        /// 更新价格精度
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetUpdatePricePrecSql(List<SqlObject> lstSql)
        {
            //取第一个存在的币别
            string strSql = "";
            // Takes a single row of tmpFullTbl with a positive currency id (TOP 1 on SQL Server,
            // ROWNUM on Oracle) and looks up that currency's price and amount digits. It then
            // writes those digits to every report row through a MERGE on 1 = 1. With no such row
            // nothing matches, and the default 2 from the inserts stays.
            if (Context.DatabaseType == DatabaseType.MsSqlServer)      //SQL2005 
            {
                strSql = string.Format(@"/*dialect*/ 
MERGE INTO {0} IT 
USING (SELECT TCU.FPRICEDIGITS,TCU.FAMOUNTDIGITS FROM (SELECT TOP 1 FCURRID FROM {1} WHERE FCURRID > 0) T1 
        INNER JOIN T_BD_CURRENCY TCU ON T1.FCURRID = TCU.FCURRENCYID) IT2
ON (1 = 1)
WHEN MATCHED THEN UPDATE 
SET IT.FPRICEPRE = IT2.FPRICEDIGITS,IT.FAMOUNTPRE = IT2.FAMOUNTDIGITS;", tmpRptTbl, this.tmpFullTbl);
            }
            else
            {
                strSql = string.Format(@"/*dialect*/ 
MERGE INTO {0} IT 
USING (SELECT TCU.FPRICEDIGITS,TCU.FAMOUNTDIGITS FROM (SELECT FCURRID FROM {1} WHERE FCURRID > 0 AND ROWNUM <= 1) T1 
        INNER JOIN T_BD_CURRENCY TCU ON T1.FCURRID = TCU.FCURRENCYID) IT2
ON (1 = 1)
WHEN MATCHED THEN UPDATE 
SET IT.FPRICEPRE = IT2.FPRICEDIGITS,IT.FAMOUNTPRE = IT2.FAMOUNTDIGITS", tmpRptTbl, this.tmpFullTbl);
            }
            
            List<SqlParam> paramList = new List<SqlParam>();
            lstSql.Add(new SqlObject(strSql, paramList));
        }
        /// <summary>
        /// 更新临时表中拓展数据(编码、名称等)
        /// </summary>
        /// <param name="lstSql"></param>
        protected void GetUpdateExtDataDataSql(List<SqlObject> lstSql)
        {
            // Fills the display columns of tmpRptTbl for the fast path. A MERGE keyed on FGUID
            // joins each row to material, stock, organization, unit, owner, keeper, BOM and
            // location master data in the user's locale.
            bool isMsSql = Context.DatabaseType == DatabaseType.MsSqlServer;//判断是否SQLSERVER数据库

            StringBuilder strSqlStockLoc = new StringBuilder();
            List<string> LstStockLocName = new List<string>();
            StringBuilder strSqlStockLocNumber = new StringBuilder();
            List<string> LstStockLocNumber = new List<string>();
            // Stock-location text is assembled only when each page covers one organization and a
            // location column is shown. Otherwise both location columns become an empty literal.
            if (!isNotSplitPageByOrg)
            {
                
                if (isShowStockLocName || isShowStockLocNumber)
                {
                    //仓位组信息
                    Dictionary<string, string> stockLocGroupdict = new Dictionary<string, string>();
                    Dictionary<string, string> stockLocGroupNumberdict = new Dictionary<string, string>();
                    // GetAllFlexValues fills two maps keyed by a column name of
                    // T_BAS_FLEXVALUESDETAIL. Their values are written as labels in front of each
                    // location value.
                    GetAllFlexValues(Context, ref stockLocGroupdict, ref stockLocGroupNumberdict);
                    // For each location dimension, left joins are added (localized names through
                    // V, codes through VV). Each also gets a CASE that yields 'label:value;', or
                    // an empty piece when that dimension has no value. Example: two dimensions
                    // with values A and 3 become 'Area:A;Shelf:3;'.
                    foreach (string strKey in stockLocGroupdict.Keys)
                    {
                        if (isMsSql)
                        {
                            if (isShowStockLocName)
                            {
                                strSqlStockLoc.AppendLine().AppendFormat(
                                    @"
                                                            LEFT JOIN T_BAS_FLEXVALUESENTRY_L AS V{0} 
                                                            ON FVD.{0}=V{0}.FENTRYID AND V{0}.FLOCALEID = @LocaleId", strKey);
                                // On SQL Server the pieces are later joined with +, and an empty
                                // piece is N''.
                                LstStockLocName.Add(string.Format(@" (CASE WHEN V{1}.FNAME IS NOT NULL THEN N'{0}:' + CONVERT(NVARCHAR(100), V{1}.FNAME) + N';' ELSE N'' END) ", stockLocGroupdict[strKey], strKey));
                            }
                            if (isShowStockLocNumber)
                            {

                                strSqlStockLocNumber.AppendLine().AppendFormat(@"
                                                            LEFT JOIN T_BAS_FLEXVALUESENTRY AS VV{0} 
                                                            ON FVD.{0}=VV{0}.FENTRYID ", strKey);
                                LstStockLocNumber.Add(string.Format(@" (CASE WHEN VV{1}.FNUMBER IS NOT NULL THEN N'{0}:' + CONVERT(NVARCHAR(100), VV{1}.FNUMBER) + N';' ELSE N'' END) ", stockLocGroupNumberdict[strKey], strKey));

                            }
                        }
                        else
                        {
                            if (isShowStockLocName)
                            {
                                strSqlStockLoc.AppendLine().AppendFormat(
                                    @"
                                                            LEFT JOIN T_BAS_FLEXVALUESENTRY_L V{0} 
                                                            ON FVD.{0}=V{0}.FENTRYID AND V{0}.FLOCALEID = :LocaleId", strKey);
                                // On Oracle an empty piece is a single space, and the pieces are
                                // joined with ||.
                                LstStockLocName.Add(string.Format(@" (CASE WHEN V{1}.FNAME IS NOT NULL THEN N'{0}:'|| CAST(V{1}.FNAME AS NVARCHAR2(100)) || N';' ELSE N' ' END) ", stockLocGroupdict[strKey], strKey));
                            }
                            if (isShowStockLocNumber)
                            {

                                strSqlStockLocNumber.AppendLine().AppendFormat(@"
                                                            LEFT JOIN T_BAS_FLEXVALUESENTRY VV{0} 
                                                            ON FVD.{0}=VV{0}.FENTRYID ", strKey);
                                LstStockLocNumber.Add(string.Format(@" (CASE WHEN VV{1}.FNUMBER IS NOT NULL THEN N'{0}:'|| CAST(VV{1}.FNUMBER AS NVARCHAR2(100)) || N';' ELSE N' ' END) ", stockLocGroupNumberdict[strKey], strKey));

                            }
                        }
                    }

                    
                }
            }

            StringBuilder strSql = new StringBuilder();
            if (isMsSql)      //SQL2005 
            {
                // ISNULL wraps the unit, conversion, precision and category lookups, so missing
                // master records leave 0 or '' rather than NULL. Owner and keeper type ids map
                // BD_Supplier and BD_Customer to their labels, and any other value to the business
                // organization label.
                strSql.AppendFormat(@"/*dialect*/ 
MERGE INTO {0} IT USING (
    SELECT TP.FGUID,TORG.FNUMBER AS FSTOCKORGNUMBER,TORGL.FNAME AS FSTOCKORGNAME,ISNULL(TMS.FSTOREURNUM,0) AS FSTOREURNUM,ISNULL(TMS.FSTOREURNOM,0) AS FSTOREURNOM,ISNULL(TM.FNUMBER,'') AS FMATERIALNO, 
        ISNULL(TUB.FPRECISION,0) AS FBASEUNITPRE, ISNULL(TUS.FPRECISION,0) AS FSTOCKUNITPRE, ISNULL(TUA.FPRECISION,0) AS FSECUNITPRE, 
        TM.FNUMBER AS FMATERIALNUMBER,TML.FNAME AS FMATERIALNAME,TML.FSPECIFICATION AS FMATERIALMODEL, 
        TMB.FERPCLSID AS FERPCLSID,ISNULL(TMG.FNUMBER, '') AS FMATERIALGROUP_FNUMBER,ISNULL(TMGL.FNAME, '') AS FMATERIALGROUP, ISNULL(TMTL.FNAME,'') AS FMATERIALTYPENAME,
        ISNULL(TMT.FCATEGORYID,0) AS FMATERIALTYPEID,TBS.FNUMBER AS FSTOCKNUMBER,TBSL.FNAME AS FSTOCKNAME,
        CONVERT(NVARCHAR(1500), {1}) AS FSTOCKLOC,
        CONVERT(NVARCHAR(1500), {6}) AS FSTOCKPOSNUMBER,
        TBSS.FNUMBER AS FSTOCKSTATUSNUMBER,TBSSL.FNAME AS FSTOCKSTATUSNAME,        
        CASE TP.FOWNERTYPEID WHEN 'BD_Supplier' THEN '{2}' WHEN 'BD_Customer' THEN '{3}' ELSE '{4}' END AS FOWNERTYPENAME,
        TKW.FNumber AS FOWNERNumber,TKWL.FNAME AS FOWNERNAME, 
        CASE TP.FKEEPERTYPEID WHEN 'BD_Supplier' THEN '{2}' WHEN 'BD_Customer' THEN '{3}' ELSE '{4}' END AS FKEEPERTYPENAME,
        TKP.FNumber AS FKEEPERNumber,TKPL.FNAME AS FKEEPERNAME,
        TBM.FNUMBER AS FBOMNO,TP.FMTONO,ISNULL(TMB.FBASEUNITID,0) AS FBASEUNITID,TULB.FNAME AS FBASEUNITNAME, 
        ISNULL(TMS.FSTOREUNITID,0) AS FSTOCKUNITID,TULS.FNAME AS FSTOCKUNITNAME, ISNULL(TMS.FAUXUNITID,0) AS FSECUNITID,TULA.FNAME AS FSECUNITNAME  
        FROM {0} TP LEFT JOIN T_BD_MATERIAL TM ON TP.FMATERIALID=TM.FMATERIALID 
        LEFT JOIN T_BD_STOCK TBS ON TP.FSTOCKID=TBS.FSTOCKID 
        LEFT JOIN T_BD_MATERIALBASE TMB ON TP.FMATERIALID=TMB.FMATERIALID 
        LEFT JOIN T_ORG_ORGANIZATIONS TORG ON TP.FSTOCKORGID=TORG.FORGID 
	    LEFT JOIN T_ORG_ORGANIZATIONS_L TORGL ON TORG.FORGID=TORGL.FORGID AND TORGL.FLOCALEID=@LocaleId 
        LEFT JOIN T_BD_MATERIAL_L TML ON TP.FMATERIALID=TML.FMATERIALID AND TML.FLOCALEID= @LocaleId 
        LEFT JOIN T_BD_MATERIALGROUP TMG ON TM.FMATERIALGROUP=TMG.FID 
        LEFT JOIN T_BD_MATERIALGROUP_L TMGL ON TMG.FID=TMGL.FID AND TMGL.FLOCALEID= @LocaleId 
        LEFT JOIN T_BD_MATERIALSTOCK TMS ON TP.FMATERIALID=TMS.FMATERIALID 
        LEFT JOIN T_BD_MATERIALCATEGORY TMT ON TMB.FCATEGORYID=TMT.FCATEGORYID 
        LEFT JOIN T_BD_MATERIALCATEGORY_L TMTL ON TMT.FCATEGORYID=TMTL.FCATEGORYID AND TMTL.FLOCALEID= @LocaleId 
        LEFT JOIN V_ITEMCLASS_KEEPER TKP ON TP.FKEEPERID=TKP.FITEMID
        LEFT JOIN V_ITEMCLASS_KEEPER_L TKPL ON TP.FKEEPERID=TKPL.FITEMID AND TKPL.FLOCALEID= @LocaleId 
        LEFT JOIN V_ITEMCLASS_OWNER TKW ON TP.FOWNERID=TKW.FITEMID  
        LEFT JOIN V_ITEMCLASS_OWNER_L TKWL ON TP.FOWNERID=TKWL.FITEMID AND TKWL.FLOCALEID= @LocaleId 
        LEFT JOIN T_BD_STOCK_L TBSL ON TP.FSTOCKID=TBSL.FSTOCKID AND TBSL.FLOCALEID= @LocaleId 
        LEFT JOIN T_BD_STOCKSTATUS TBSS ON TP.FSTOCKSTATUSID=TBSS.FSTOCKSTATUSID 
        LEFT JOIN T_BD_STOCKSTATUS_L TBSSL ON TBSS.FSTOCKSTATUSID=TBSSL.FSTOCKSTATUSID AND TBSSL.FLOCALEID= @LocaleId 
        LEFT JOIN T_BD_UNIT TUB ON TMB.FBASEUNITID=TUB.FUNITID 
        LEFT JOIN T_BD_UNIT TUS ON TMS.FSTOREUNITID=TUS.FUNITID 
        LEFT JOIN T_BD_UNIT TUA ON TMS.FAUXUNITID=TUA.FUNITID 
        LEFT JOIN T_BD_UNIT_L TULB ON TMB.FBASEUNITID=TULB.FUNITID AND TULB.FLOCALEID= @LocaleId 
        LEFT JOIN T_BD_UNIT_L TULS ON TMS.FSTOREUNITID=TULS.FUNITID AND TULS.FLOCALEID= @LocaleId 
        LEFT JOIN T_BD_UNIT_L TULA ON TMS.FAUXUNITID=TULA.FUNITID AND TULA.FLOCALEID= @LocaleId 
        LEFT JOIN T_ENG_BOM TBM ON TP.FBOMID=TBM.FID 
        LEFT JOIN T_BAS_FLEXVALUESDETAIL FVD ON TP.FSTOCKLOCID = FVD.FID 
        {5} 
        {7}
) IT2 
ON (IT.FGUID = IT2.FGUID)
WHEN MATCHED THEN UPDATE 
SET IT.FSTOREURNUM = IT2.FSTOREURNUM,IT.FSTOREURNOM = IT2.FSTOREURNOM,
IT.FMATERIALNO = IT2.FMATERIALNO,IT.FBASEUNITPRE = IT2.FBASEUNITPRE,
IT.FSTOCKORGNUMBER = IT2.FSTOCKORGNUMBER,IT.FSTOCKORGNAME = IT2.FSTOCKORGNAME,
IT.FSTOCKUNITPRE = IT2.FSTOCKUNITPRE,IT.FSECUNITPRE = IT2.FSECUNITPRE,
IT.FMATERIALNUMBER = IT2.FMATERIALNUMBER,IT.FMATERIALNAME = IT2.FMATERIALNAME,
IT.FMATERIALMODEL = IT2.FMATERIALMODEL,IT.FERPCLSID = IT2.FERPCLSID,
IT.FMATERIALGROUP_FNUMBER = IT2.FMATERIALGROUP_FNUMBER,IT.FMATERIALGROUP = IT2.FMATERIALGROUP,IT.FMATERIALTYPENAME = IT2.FMATERIALTYPENAME,
IT.FMATERIALTYPEID = IT2.FMATERIALTYPEID,IT.FSTOCKNUMBER = IT2.FSTOCKNUMBER,
IT.FSTOCKNAME = IT2.FSTOCKNAME,IT.FSTOCKLOC = IT2.FSTOCKLOC,IT.FSTOCKPOSNUMBER = IT2.FSTOCKPOSNUMBER,
IT.FSTOCKSTATUSNUMBER = IT2.FSTOCKSTATUSNUMBER,IT.FSTOCKSTATUSNAME = IT2.FSTOCKSTATUSNAME,
IT.FOWNERTYPENAME = IT2.FOWNERTYPENAME,IT.FOWNERNUMBER = IT2.FOWNERNUMBER,IT.FOWNERNAME = IT2.FOWNERNAME,
IT.FKEEPERTYPENAME = IT2.FKEEPERTYPENAME,IT.FKEEPERNUMBER = IT2.FKEEPERNUMBER,IT.FKEEPERNAME = IT2.FKEEPERNAME,
IT.FBOMNO = IT2.FBOMNO,IT.FMTONO = IT2.FMTONO,IT.FBASEUNITID = IT2.FBASEUNITID,
IT.FBASEUNITNAME = IT2.FBASEUNITNAME,IT.FSTOCKUNITID = IT2.FSTOCKUNITID,
IT.FSTOCKUNITNAME = IT2.FSTOCKUNITNAME,IT.FSECUNITID = IT2.FSECUNITID,
IT.FSECUNITNAME = IT2.FSECUNITNAME ;", 
tmpRptTbl, //物料交易临时表
LstStockLocName.Count == 0 ? "''" : string.Join(" + ", LstStockLocName),//仓位动态数据
ResManager.LoadKDString("供应商", "004021030004588", SubSystemType.SCM), //供应商
ResManager.LoadKDString("客户", "004021030004591", SubSystemType.SCM), //客户
ResManager.LoadKDString("业务组织", "004021030004594", SubSystemType.SCM),//业务组织   
strSqlStockLoc.ToString(),//连接语句
LstStockLocNumber.Count == 0 ? "''" : string.Join(" + ", LstStockLocNumber),//仓位动态数据
strSqlStockLocNumber.ToString() //连接语句 2
                );
                List<SqlParam> paramList = new List<SqlParam>();
                // @LocaleId is the only parameter, and every localized join uses it.
                paramList.Add(new SqlParam("@LocaleId", DbType.Int32, Context.UserLocale.LCID));
                lstSql.Add(new SqlObject(strSql.ToString(), paramList));
            }
            else            //ORACLE
            {
                // The Oracle text uses inner joins to material, material base, material stock and
                // the base and stock unit tables, where SQL Server uses left joins. On Oracle, a
                // row lacking any of those records gets no source row and keeps its inserted
                // values.
                strSql.AppendFormat(@"/*dialect*/ 
MERGE INTO {0} IT USING (
    SELECT TP.FGUID,TORG.FNUMBER AS FSTOCKORGNUMBER,TORGL.FNAME AS FSTOCKORGNAME,NVL(TMS.FSTOREURNUM,0) AS FSTOREURNUM,NVL(TMS.FSTOREURNOM,0) AS FSTOREURNOM,NVL(TM.FNUMBER,' ') AS FMATERIALNO, 
        NVL(TUB.FPRECISION,0) AS FBASEUNITPRE, NVL(TUS.FPRECISION,0) AS FSTOCKUNITPRE, NVL(TUA.FPRECISION,0) AS FSECUNITPRE, 
        TM.FNUMBER AS FMATERIALNUMBER,TML.FNAME AS FMATERIALNAME,TML.FSPECIFICATION AS FMATERIALMODEL, 
        TMB.FERPCLSID AS FERPCLSID,NVL(TMG.FNUMBER, ' ') AS FMATERIALGROUP_FNUMBER,NVL(TMGL.FNAME, ' ') AS FMATERIALGROUP, NVL(TMTL.FNAME,' ') AS FMATERIALTYPENAME,
        NVL(TMT.FCATEGORYID,0) AS FMATERIALTYPEID,TBS.FNUMBER AS FSTOCKNUMBER,TBSL.FNAME AS FSTOCKNAME,
        CAST({1} AS NVARCHAR2(1500)) AS FSTOCKLOC,
        CAST({6} AS NVARCHAR2(1500)) AS FSTOCKPOSNUMBER,
        TBSS.FNUMBER AS FSTOCKSTATUSNUMBER,TBSSL.FNAME AS FSTOCKSTATUSNAME,
        CASE TP.FOWNERTYPEID WHEN 'BD_Supplier' THEN '{2}' WHEN 'BD_Customer' THEN '{3}' ELSE '{4}' END AS FOWNERTYPENAME,
        TKW.FNumber AS FOWNERNumber,TKWL.FNAME AS FOWNERNAME, 
        CASE TP.FKEEPERTYPEID WHEN 'BD_Supplier' THEN '{2}' WHEN 'BD_Customer' THEN '{3}' ELSE '{4}' END AS FKEEPERTYPENAME,
        TKP.FNumber AS FKEEPERNumber,TKPL.FNAME AS FKEEPERNAME,
        TBM.FNUMBER AS FBOMNO,TP.FMTONO,NVL(TMB.FBASEUNITID,0) AS FBASEUNITID,TULB.FNAME AS FBASEUNITNAME, 
        NVL(TMS.FSTOREUNITID,0) AS FSTOCKUNITID,TULS.FNAME AS FSTOCKUNITNAME, NVL(TMS.FAUXUNITID,0) AS FSECUNITID,TULA.FNAME AS FSECUNITNAME  
        FROM {0} TP INNER JOIN T_BD_MATERIAL TM ON TP.FMATERIALID=TM.FMATERIALID 
        LEFT JOIN T_BD_STOCK TBS ON TP.FSTOCKID=TBS.FSTOCKID 
        INNER JOIN T_BD_MATERIALBASE TMB ON TP.FMATERIALID=TMB.FMATERIALID 
        LEFT JOIN T_ORG_ORGANIZATIONS TORG ON TP.FSTOCKORGID=TORG.FORGID 
	    LEFT JOIN T_ORG_ORGANIZATIONS_L TORGL ON TORG.FORGID=TORGL.FORGID AND TORGL.FLOCALEID=:LocaleId 
        LEFT JOIN T_BD_MATERIAL_L TML ON TP.FMATERIALID=TML.FMATERIALID AND TML.FLOCALEID= :LocaleId 
        LEFT JOIN T_BD_MATERIALGROUP TMG ON TM.FMATERIALGROUP=TMG.FID 
        LEFT JOIN T_BD_MATERIALGROUP_L TMGL ON TMG.FID=TMGL.FID AND TMGL.FLOCALEID= :LocaleId 
        INNER JOIN T_BD_MATERIALSTOCK TMS ON TP.FMATERIALID=TMS.FMATERIALID 
        LEFT JOIN T_BD_MATERIALCATEGORY TMT ON TMB.FCATEGORYID=TMT.FCATEGORYID 
        LEFT JOIN T_BD_MATERIALCATEGORY_L TMTL ON TMT.FCATEGORYID=TMTL.FCATEGORYID AND TMTL.FLOCALEID= :LocaleId
        LEFT JOIN V_ITEMCLASS_KEEPER TKP ON TP.FKEEPERID=TKP.FITEMID
        LEFT JOIN V_ITEMCLASS_KEEPER_L TKPL ON TP.FKEEPERID=TKPL.FITEMID AND TKPL.FLOCALEID= :LocaleId 
        LEFT JOIN V_ITEMCLASS_OWNER TKW ON TP.FOWNERID=TKW.FITEMID 
        LEFT JOIN V_ITEMCLASS_OWNER_L TKWL ON TP.FOWNERID=TKWL.FITEMID AND TKWL.FLOCALEID= :LocaleId 
        LEFT JOIN T_BD_STOCK_L TBSL ON TP.FSTOCKID=TBSL.FSTOCKID AND TBSL.FLOCALEID= :LocaleId 
        LEFT JOIN T_BD_STOCKSTATUS TBSS ON TP.FSTOCKSTATUSID=TBSS.FSTOCKSTATUSID 
        LEFT JOIN T_BD_STOCKSTATUS_L TBSSL ON TBSS.FSTOCKSTATUSID=TBSSL.FSTOCKSTATUSID AND TBSSL.FLOCALEID= :LocaleId 
        INNER JOIN T_BD_UNIT TUB ON TMB.FBASEUNITID=TUB.FUNITID 
        INNER JOIN T_BD_UNIT TUS ON TMS.FSTOREUNITID=TUS.FUNITID 
        LEFT JOIN T_BD_UNIT TUA ON TMS.FAUXUNITID=TUA.FUNITID 
        LEFT JOIN T_BD_UNIT_L TULB ON TMB.FBASEUNITID=TULB.FUNITID AND TULB.FLOCALEID= :LocaleId 
        LEFT JOIN T_BD_UNIT_L TULS ON TMS.FSTOREUNITID=TULS.FUNITID AND TULS.FLOCALEID= :LocaleId 
        LEFT JOIN T_BD_UNIT_L TULA ON TMS.FAUXUNITID=TULA.FUNITID AND TULA.FLOCALEID= :LocaleId 
        LEFT JOIN T_ENG_BOM TBM ON TP.FBOMID=TBM.FID 
        LEFT JOIN T_BAS_FLEXVALUESDETAIL FVD ON TP.FSTOCKLOCID = FVD.FID 
        {5} 
        {7}
) IT2 
ON (IT.FGUID = IT2.FGUID)
WHEN MATCHED THEN UPDATE 
SET IT.FSTOREURNUM = IT2.FSTOREURNUM,IT.FSTOREURNOM = IT2.FSTOREURNOM,
IT.FMATERIALNO = IT2.FMATERIALNO,IT.FBASEUNITPRE = IT2.FBASEUNITPRE,
IT.FSTOCKORGNUMBER = IT2.FSTOCKORGNUMBER,IT.FSTOCKORGNAME = IT2.FSTOCKORGNAME,
IT.FSTOCKUNITPRE = IT2.FSTOCKUNITPRE,IT.FSECUNITPRE = IT2.FSECUNITPRE,
IT.FMATERIALNUMBER = IT2.FMATERIALNUMBER,IT.FMATERIALNAME = IT2.FMATERIALNAME,
IT.FMATERIALMODEL = IT2.FMATERIALMODEL,IT.FERPCLSID = IT2.FERPCLSID,
IT.FMATERIALGROUP_FNUMBER = IT2.FMATERIALGROUP_FNUMBER,IT.FMATERIALGROUP = IT2.FMATERIALGROUP,IT.FMATERIALTYPENAME = IT2.FMATERIALTYPENAME,
IT.FMATERIALTYPEID = IT2.FMATERIALTYPEID,IT.FSTOCKNUMBER = IT2.FSTOCKNUMBER,
IT.FSTOCKNAME = IT2.FSTOCKNAME,IT.FSTOCKLOC = IT2.FSTOCKLOC,IT.FSTOCKPOSNUMBER = IT2.FSTOCKPOSNUMBER,
IT.FSTOCKSTATUSNUMBER = IT2.FSTOCKSTATUSNUMBER,IT.FSTOCKSTATUSNAME = IT2.FSTOCKSTATUSNAME,
IT.FOWNERTYPENAME = IT2.FOWNERTYPENAME,IT.FOWNERNUMBER = IT2.FOWNERNUMBER,IT.FOWNERNAME = IT2.FOWNERNAME,
IT.FKEEPERTYPENAME = IT2.FKEEPERTYPENAME,IT.FKEEPERNUMBER = IT2.FKEEPERNUMBER,IT.FKEEPERNAME = IT2.FKEEPERNAME,
IT.FBOMNO = IT2.FBOMNO,IT.FMTONO = IT2.FMTONO,IT.FBASEUNITID = IT2.FBASEUNITID,
IT.FBASEUNITNAME = IT2.FBASEUNITNAME,IT.FSTOCKUNITID = IT2.FSTOCKUNITID,
IT.FSTOCKUNITNAME = IT2.FSTOCKUNITNAME,IT.FSECUNITID = IT2.FSECUNITID,
IT.FSECUNITNAME = IT2.FSECUNITNAME "
, tmpRptTbl, //物料交易临时表
LstStockLocName.Count == 0 ? "' '" : string.Join(" || ", LstStockLocName),//仓位动态数据
ResManager.LoadKDString("供应商", "004021030004588", SubSystemType.SCM), //供应商
ResManager.LoadKDString("客户", "004021030004591", SubSystemType.SCM), //客户
ResManager.LoadKDString("业务组织", "004021030004594", SubSystemType.SCM),//业务组织   
strSqlStockLoc.ToString(),//连接语句
LstStockLocNumber.Count == 0 ? "' '" : string.Join(" || ", LstStockLocNumber),//仓位动态数据
strSqlStockLocNumber.ToString() //连接语句 2
                );
                List<SqlParam> paramList = new List<SqlParam>();
                // Oracle binds the same locale through the colon-prefixed name.
                paramList.Add(new SqlParam(":LocaleId", DbType.Int32, Context.UserLocale.LCID));
                lstSql.Add(new SqlObject(strSql.ToString(), paramList));
            }
        }
        /// <summary>
        /// Detail-path counterpart that refreshes only FSTOCKLOC and FSTOCKPOSNUMBER. Unlike the
        /// fast path, it builds location text whether or not paging spans organizations. It queues
        /// nothing when neither location column is shown.
        /// </summary>
        protected void GetUpdateStockLocDataDataSql(List<SqlObject> lstSql)
        {
            
            StringBuilder strSqlStockLoc = new StringBuilder();
            List<string> LstStockLocName = new List<string>();
            StringBuilder strSqlStockLocNumber = new StringBuilder();
            List<string> LstStockLocNumber = new List<string>();

            
            bool isMsSql = Context.DatabaseType == DatabaseType.MsSqlServer;//判断是否SQLSERVER数据库
            if (isShowStockLocName || isShowStockLocNumber)
            {
                //仓位组信息
                Dictionary<string, string> stockLocGroupdict = new Dictionary<string, string>();
                Dictionary<string, string> stockLocGroupNumberdict = new Dictionary<string, string>();
                GetAllFlexValues(Context, ref stockLocGroupdict, ref stockLocGroupNumberdict);
                foreach (string strKey in stockLocGroupdict.Keys)
                {
                    if (isMsSql)
                    {
                        if (isShowStockLocName)
                        {
                            strSqlStockLoc.AppendLine().AppendFormat(
                                @"
                                                            LEFT JOIN T_BAS_FLEXVALUESENTRY_L AS V{0} 
                                                            ON FVD.{0}=V{0}.FENTRYID AND V{0}.FLOCALEID = @LocaleId", strKey);
                            LstStockLocName.Add(string.Format(@" (CASE WHEN V{1}.FNAME IS NOT NULL THEN N'{0}:' + CONVERT(NVARCHAR(100), V{1}.FNAME) + N';' ELSE N'' END) ", stockLocGroupdict[strKey], strKey));
                        }
                        if (isShowStockLocNumber)
                        {

                            strSqlStockLocNumber.AppendLine().AppendFormat(@"
                                                            LEFT JOIN T_BAS_FLEXVALUESENTRY AS VV{0} 
                                                            ON FVD.{0}=VV{0}.FENTRYID ", strKey);
                            LstStockLocNumber.Add(string.Format(@" (CASE WHEN VV{1}.FNUMBER IS NOT NULL THEN N'{0}:' + CONVERT(NVARCHAR(100), VV{1}.FNUMBER) + N';' ELSE N'' END) ", stockLocGroupNumberdict[strKey], strKey));

                        }
                    }
                    else
                    {
                        if (isShowStockLocName)
                        {
                            strSqlStockLoc.AppendLine().AppendFormat(
                                @"
                                                            LEFT JOIN T_BAS_FLEXVALUESENTRY_L V{0} 
                                                            ON FVD.{0}=V{0}.FENTRYID AND V{0}.FLOCALEID = :LocaleId", strKey);
                            LstStockLocName.Add(string.Format(@" (CASE WHEN V{1}.FNAME IS NOT NULL THEN N'{0}:'|| CAST(V{1}.FNAME AS NVARCHAR2(100)) || N';' ELSE N' ' END) ", stockLocGroupdict[strKey], strKey));
                        }
                        if (isShowStockLocNumber)
                        {
                            strSqlStockLocNumber.AppendLine().AppendFormat(@"
                                                            LEFT JOIN T_BAS_FLEXVALUESENTRY VV{0} 
                                                            ON FVD.{0}=VV{0}.FENTRYID ", strKey);
                            LstStockLocNumber.Add(string.Format(@" (CASE WHEN VV{1}.FNUMBER IS NOT NULL THEN N'{0}:'|| CAST(VV{1}.FNUMBER AS NVARCHAR2(100)) || N';' ELSE N' ' END) ", stockLocGroupNumberdict[strKey], strKey));

                        }
                    }
                }


                // Both dialects use the same MERGE shape. It is keyed on FGUID and joins the
                // report table to itself through T_BAS_FLEXVALUESDETAIL.
                StringBuilder strSql = new StringBuilder();
                if (isMsSql)      //SQL2005 
                {
                    strSql.AppendFormat(@"/*dialect*/ 
MERGE INTO {0} IT USING (
    SELECT TP.FGUID, 
        CONVERT(NVARCHAR(1500), {1}) AS FSTOCKLOC,
        CONVERT(NVARCHAR(1500), {3}) AS FSTOCKPOSNUMBER 
        FROM {0} TP 
        LEFT JOIN T_BAS_FLEXVALUESDETAIL FVD ON TP.FSTOCKLOCID = FVD.FID 
        {2} 
        {4}
) IT2 
ON (IT.FGUID = IT2.FGUID)
WHEN MATCHED THEN UPDATE 
SET IT.FSTOCKLOC = IT2.FSTOCKLOC,
IT.FSTOCKPOSNUMBER = IT2.FSTOCKPOSNUMBER ; "
, tmpRptTbl, //物料交易临时表
LstStockLocName.Count==0 ? "''" :string.Join(" + ", LstStockLocName),//仓位动态数据
strSqlStockLoc.ToString(),//连接语句
LstStockLocNumber.Count == 0 ? "''" : string.Join(" + ", LstStockLocNumber),//仓位动态数据
strSqlStockLocNumber.ToString() //连接语句 2
                    );
                    List<SqlParam> paramList = new List<SqlParam>();
                    paramList.Add(new SqlParam("@LocaleId", DbType.Int32, Context.UserLocale.LCID));
                    lstSql.Add(new SqlObject(strSql.ToString(), paramList));
                }
                else            //ORACLE
                {
                    strSql.AppendFormat(@"/*dialect*/ 
MERGE INTO {0} IT USING (
    SELECT TP.FGUID, 
        CAST({1} AS NVARCHAR2(1500)) AS FSTOCKLOC,
        CAST({3} AS NVARCHAR2(1500)) AS FSTOCKPOSNUMBER 
        FROM {0} TP  
        LEFT JOIN T_BAS_FLEXVALUESDETAIL FVD ON TP.FSTOCKLOCID = FVD.FID 
        {2} 
        {4}
) IT2 
ON (IT.FGUID = IT2.FGUID)
WHEN MATCHED THEN UPDATE 
SET IT.FSTOCKLOC = IT2.FSTOCKLOC,
IT.FSTOCKPOSNUMBER = IT2.FSTOCKPOSNUMBER "
, tmpRptTbl, //物料交易临时表
LstStockLocName.Count == 0 ? "' '" : string.Join(" || ", LstStockLocName),//仓位动态数据
strSqlStockLoc.ToString(),//连接语句
LstStockLocNumber.Count == 0 ? "' '" : string.Join(" || ", LstStockLocNumber),//仓位动态数据
strSqlStockLocNumber.ToString() //连接语句 2
                    );
                    List<SqlParam> paramList = new List<SqlParam>();
                    paramList.Add(new SqlParam(":LocaleId", DbType.Int32, Context.UserLocale.LCID));
                    lstSql.Add(new SqlObject(strSql.ToString(), paramList));
                }
            }
            
        }
        /// <summary>
        /// 更新排序号
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetUpdateOrderBySql(List<SqlObject> lstSql, int orderBy)
        {
            // Sets FORDERBY on every row of tmpRptTbl to the given value through the @OrderBy
            // parameter. The statement has no WHERE clause.
            string strSql = string.Format(" UPDATE {0} SET FORDERBY = @OrderBy ", this.tmpRptTbl);
            lstSql.Add(new SqlObject(strSql, new SqlParam("@OrderBy", DbType.Int32, orderBy)));
        }
        /// <summary>
        /// 更新汇总期初金额
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetSumRptUpdteQcAmount(List<SqlObject> lstSql)
        {
            // Opening amount is opening base price times opening base quantity, cast to 23 digits
            // with 10 decimals. Example: 12.5 × 4 = 50.
            if (!this.canViewAmount)
            {
                return;
            }
            string strSql = string.Format(" UPDATE {0} SET FQCAMOUNT = TO_DECIMAL(FBASEQCPRICE*FBASEQCQTY,23,10)", this.tmpRptTbl);
            // With the zero-balance-amount option off and a price source other than zero-cost
            // opening, rows with zero opening quantity are left alone and keep their current
            // amount.
            if (!this.isNoRemainAmout && base.qcSrcPrice != StockRptEnums.Enu_QcSrcPrice.零成本期初)
            {
                strSql += " WHERE  FBASEQCQTY<>0 ";
            }
            lstSql.Add(new SqlObject(strSql, new List<SqlParam>()));
        }
        /// <summary>
        /// 更新出入金额
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetUpdateIoBaseAmountSql(List<SqlObject> lstSql)
        {
            if (!this.canViewAmount)
            {
                return;
            }
            
            // Only when movement prices come from the opening price are receive and issue amounts
            // and prices replaced, each amount becoming quantity times opening base price.
            // Example: opening price 8, received 10, issued 3 gives 80 and 24. Other price sources
            // keep the grouping insert's figures.
            if (this.ioSrcPrice == StockRptEnums.Enu_IoSrcPrice.期初价)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(String.Format(" UPDATE {0} SET  ", this.tmpRptTbl));
                strSql.AppendLine(" FINAMOUNT = TO_DECIMAL(FBASEINQTY*FBASEQCPRICE,23,10), ");
                strSql.AppendLine(" FBASEINPRICE = FBASEQCPRICE, ");
                strSql.AppendLine(" FOUTAMOUNT  = TO_DECIMAL(FBASEOUTQTY*FBASEQCPRICE,23,10), ");
                strSql.AppendLine(" FBASEOUTPRICE = FBASEQCPRICE ");
                lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            }
        }
        #endregion


        /// <summary>
        /// 取到插入报表临时表的字段
        /// </summary>
        /// <returns></returns>
        private string GetSumRptFieldSql()
        {
            // Returns the fixed column list appended after GetListPageFieldSql in SetRptDate.
            // Every name must exist in tmpRptTbl. The line starting with -- is an SQL comment that
            // ends at its newline, so joining these lines would comment out the rest of the list.
            return @"
                    FBASEUNITPRE,FSTOCKUNITPRE,FSECUNITPRE,FPRICEPRE,FAMOUNTPRE,
                    FMATERIALID,FMATERIALNUMBER,FMATERIALNAME,FMATERIALMODEL,FERPCLSID,FMATERIALGROUP_FNUMBER,FMATERIALGROUP,FAUXPROPID,FAUXPROP,FLOTNO, 
                    FMATERIALTYPENAME,FMATERIALTYPEID, 
                    FSTOCKID,FSTOCKNUMBER,FSTOCKNAME,FSTOCKLOCID,FSTOCKLOC,FSTOCKPOSNUMBER, 
                    FSTOCKSTATUSID,FSTOCKSTATUSNUMBER,FSTOCKSTATUSNAME,
                    FKEEPERTYPEID,FKEEPERTYPENAME,FKEEPERID,FKEEPERNAME,FPRODUCEDATE,FEXPIRYDATE,FBOMID,FBOMNO,FMTONO,
                    FBASEUNITID,FBASEUNITNAME,FSTOCKUNITID,FSTOCKUNITNAME,FSECUNITID,FSECUNITNAME, 
                    FBASEQCQTY,FBASEQCPRICE,FSTOCKQCQTY,FSTOCKQCPRICE,FSECQCQTY,FSECQCPRICE,FQCAMOUNT, 
                    FBASEINQTY,FBASEINPRICE,FSTOCKINQTY,FSTOCKINPRICE,FSECINQTY,FSECINPRICE,FINAMOUNT, 
                    FBASEOUTQTY,FBASEOUTPRICE,FSTOCKOUTQTY,FSTOCKOUTPRICE,FSECOUTQTY,FSECOUTPRICE,FOUTAMOUNT, 
                    FBASEJCQTY,FBASEJCPRICE,FSTOCKJCQTY,FSTOCKJCPRICE,FSECJCQTY,FSECJCPRICE,FJCAMOUNT, 
                    --dev_user add 2014-11-17 加入盈亏和实际结存字段
                    FBASEYKQTY,FBASEYKPRICE,FSTOCKYKQTY,FSTOCKYKPRICE,FSECYKQTY,FSECYKPRICE,FYKAMOUNT, 
                    FBASEACJCQTY,FBASEACJCPRICE,FSTOCKACJCQTY,FSTOCKACJCPRICE,FSECACJCQTY,FSECACJCPRICE,FACJCAMOUNT ";
        }
        /// <summary>
        /// 取得分组sql
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="strAnd">最终的where连接</param>
        /// <returns></returns>
        private string GetInvGroupField(IRptParams filter, ref string strAnd)
        {
            // 用于返回表头上的维度列
            List<string> lstHead = new List<string>();
            //对物料分类特殊处理
            Dictionary<string, string> allColumns = new Dictionary<string, string>();
            // Maps each displayable column key to the T0 column it groups on. Name, type and model
            // all map to T0.FMATERIALID, and both location keys map to T0.FSTOCKLOCID, so showing
            // several of them still groups once.
            allColumns.Add("FSTOCKORGID", "T0.FSTOCKORGID");
            allColumns.Add("FOWNERTYPEID", "T0.FOWNERTYPEID");
            allColumns.Add("FOWNERID", "T0.FOWNERID");
            allColumns.Add("FMATERIALID", "T0.FMATERIALID");
            allColumns.Add("FMATERIALNAME", "T0.FMATERIALID");
            allColumns.Add("FMATERIALTYPEID", "T0.FMATERIALID");
            allColumns.Add("FMATERIALMODEL", "T0.FMATERIALID");
            allColumns.Add("FAUXPROPID", "T0.FAUXPROPID");
            allColumns.Add("FLOTNO", "T0.FLOTNO");
            allColumns.Add("FSTOCKID", "T0.FSTOCKID");
            allColumns.Add("FSTOCKLOC", "T0.FSTOCKLOCID");
            allColumns.Add("FSTOCKPOSNUMBER", "T0.FSTOCKLOCID");
            allColumns.Add("FSTOCKSTATUSID", "T0.FSTOCKSTATUSID");
            allColumns.Add("FKEEPERTYPEID", "T0.FKEEPERTYPEID");
            allColumns.Add("FKEEPERID", "T0.FKEEPERID");
            allColumns.Add("FPRODUCEDATE", "T0.FPRODUCEDATE");
            allColumns.Add("FEXPIRYDATE", "T0.FEXPIRYDATE");
            allColumns.Add("FBOMID", "T0.FBOMID");
            allColumns.Add("FMTONO", "T0.FMTONO");
            StringBuilder sb = new StringBuilder();
            StringBuilder sbAnd = new StringBuilder();
            string strField = string.Empty;
            // Keys are compared upper-cased, and lstHead keeps only the first occurrence of each
            // mapped column. Example: FMATERIALID, FMATERIALNAME and FSTOCKID give
            // 'T0.FMATERIALID,T0.FSTOCKID'.
            foreach (ColumnField item in filter.FilterParameter.ColumnInfo)
            {
                strField = item.Key.ToUpperInvariant();
                if (allColumns.Keys.Contains(strField))
                {
                    if (!lstHead.Contains(allColumns[strField]))
                    {
                        sb.Append(allColumns[strField]);
                        sb.Append(",");
                        sbAnd.Append(" AND T0.");
                        sbAnd.Append(allColumns[strField]);
                        sbAnd.Append("=T1.");
                        sbAnd.Append(allColumns[strField]);
                        lstHead.Add(allColumns[strField]);
                    }
                }
                // The location display flags are set whether or not the key maps to a group
                // column. Nothing in this class clears them once they are set.
                if (strField.Equals("FSTOCKPOSNUMBER"))
                {
                    this.isShowStockLocNumber = true;
                }
                if (strField.Equals("FSTOCKLOC"))
                {
                    this.isShowStockLocName = true;
                }
            }
            if (sb.Length > 0)
            {

                // The trailing comma is cut off before the list is returned.
                return sb.ToString().Substring(0, sb.Length - 1);
            }
            sbAnd.Append(" AND T0.FMATERIALID=T1.FMATERIALID ");
            // With no mapped column on the layout, grouping falls back to material only.
            return "T0.FMATERIALID";
        }
        /// <summary>
        /// 取得分组sql
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="strAnd">最终的where连接</param>
        /// <returns></returns>
        private string GetInvGroupFullField(IRptParams filter, ref string strAnd)
        {
            // 用于返回表头上的维度列
            List<string> lstHead = new List<string>();
            //对物料分类特殊处理
            Dictionary<string, string> allColumns = new Dictionary<string, string>();
            // Same shape as GetInvGroupField, but each key maps to the id plus the number and name
            // columns stored in tmpDetailRptTbl. Group, ERP class and unit keys can also be
            // grouped on. Deduplication compares whole strings, so FMATERIALID and FMATERIALNAME,
            // with identical entries, are added once.
            allColumns.Add("FSTOCKORGID", "T0.FSTOCKORGID,T0.FSTOCKORGNUMBER,T0.FSTOCKORGNAME");
            allColumns.Add("FMATERIALID", "T0.FMATERIALID,T0.FMATERIALNUMBER,T0.FMATERIALNO,T0.FMATERIALNAME");
            allColumns.Add("FMATERIALNAME", "T0.FMATERIALID,T0.FMATERIALNUMBER,T0.FMATERIALNO,T0.FMATERIALNAME");
            allColumns.Add("FMATERIALMODEL", "T0.FMATERIALMODEL");
            allColumns.Add("FERPCLSID", "T0.FERPCLSID");
            allColumns.Add("FMATERIALGROUP", "T0.FMATERIALGROUP");
            allColumns.Add("FMATERIALTYPEID", "T0.FMATERIALTYPEID,T0.FMATERIALTYPENAME");
            allColumns.Add("FSTOCKID", "T0.FSTOCKID,T0.FSTOCKNUMBER,T0.FSTOCKNAME");
            allColumns.Add("FSTOCKLOC", "T0.FSTOCKLOCID,T0.FSTOCKLOC,T0.FSTOCKPOSNUMBER");
            allColumns.Add("FSTOCKPOSNUMBER", "T0.FSTOCKLOCID,T0.FSTOCKLOC,T0.FSTOCKPOSNUMBER");
            allColumns.Add("FSTOCKSTATUSID", "T0.FSTOCKSTATUSID,T0.FSTOCKSTATUSNUMBER,T0.FSTOCKSTATUSNAME");
            allColumns.Add("FOWNERTYPEID", "T0.FOWNERTYPEID,T0.FOWNERTYPENAME");
            allColumns.Add("FOWNERID", "T0.FOWNERID,T0.FOWNERNUMBER,T0.FOWNERNAME");
            allColumns.Add("FKEEPERTYPEID", "T0.FKEEPERTYPEID,T0.FKEEPERTYPENAME");
            allColumns.Add("FKEEPERID", "T0.FKEEPERID,T0.FKEEPERNUMBER,T0.FKEEPERNAME");
            allColumns.Add("FPRODUCEDATE", "T0.FPRODUCEDATE");
            allColumns.Add("FEXPIRYDATE", "T0.FEXPIRYDATE");
            allColumns.Add("FBOMID", "T0.FBOMID,T0.FBOMNO");
            allColumns.Add("FAUXPROPID", "T0.FAUXPROPID");
            allColumns.Add("FLOTNO", "T0.FLOTNO");
            allColumns.Add("FMTONO", "T0.FMTONO");
            allColumns.Add("FBASEUNITID", "T0.FBASEUNITID,T0.FBASEUNITNAME");
            allColumns.Add("FSTOCKUNITID", "T0.FSTOCKUNITID,T0.FSTOCKUNITNAME");
            allColumns.Add("FSECUNITID", "T0.FSECUNITID,T0.FSECUNITNAME");
            allColumns.Add("FMATERIALGROUP_FNUMBER", "T0.FMATERIALGROUP_FNUMBER");
            StringBuilder sb = new StringBuilder();
            StringBuilder sbAnd = new StringBuilder();
            string strField = string.Empty;
            foreach (ColumnField item in filter.FilterParameter.ColumnInfo)
            {
                strField = item.Key.ToUpperInvariant();
                if (allColumns.Keys.Contains(strField))
                {
                    if (!lstHead.Contains(allColumns[strField]))
                    {
                        sb.Append(allColumns[strField]);
                        sb.Append(",");
                        sbAnd.Append(" AND T0.");
                        sbAnd.Append(allColumns[strField]);
                        sbAnd.Append("=T1.");
                        sbAnd.Append(allColumns[strField]);
                        lstHead.Add(allColumns[strField]);
                    }
                }
                if (strField.Equals("FSTOCKPOSNUMBER"))
                {
                    this.isShowStockLocNumber = true;
                }
                if (strField.Equals("FSTOCKLOC"))
                {
                    this.isShowStockLocName = true;
                }
            }
            if (sb.Length > 0)
            {

                // The trailing comma is removed, exactly as in GetInvGroupField.
                return sb.ToString().Substring(0, sb.Length - 1);
            }
            sbAnd.Append(" AND T0.FMATERIALID=T1.FMATERIALID ");
            return "T0.FMATERIALID";
        }
        /// <summary>
        /// 获取报表SQL临时表表
        /// </summary>
        /// <param name="lstSql"></param>
        /// <param name="listBaseDataTempTable"></param>
        protected void GetRptFullDataSql(List<SqlObject> lstSql,List<BaseDataTempTable> listBaseDataTempTable)
        {
            // Copies the current page's qualifying tmpFullTbl rows into tmpDetailRptTbl one to
            // one, each with a new GUID. Organization, material, group, category, stock, status,
            // owner, keeper, BOM and unit numbers and names are attached in the user's locale.
            // Location text starts empty and is filled later by GetUpdateStockLocDataDataSql.
            bool isMsSql = Context.DatabaseType == DatabaseType.MsSqlServer;//判断是否SQLSERVER数据库
            StringBuilder strSql = new StringBuilder();
            if (isMsSql)      //SQL2005 
            {
                // Format arguments: {2} is the organization id, {3} an optional owner test, {4}
                // the closing date and {5} the begin date. {6} to {8} are the localized owner and
                // keeper type labels. Row selection is the same organization, owner and date test
                // as in the fast-path insert.
                strSql.AppendFormat(@"/*dialect*/ 
                                INSERT /*+ APPEND */ INTO {0} 
                                    (FGUID,FMATERIALID, 
                                   FORDERBY,FSTOCKIO,FIOPRICE,FIOAMOUNT,FSTOCKORGID,FOWNERTYPEID,FOWNERID,FKEEPERTYPEID,FKEEPERID,FPRODUCEDATE,
                                   FEXPIRYDATE,FBOMID,FAUXPROPID,FDATE,FCREATEDATE,FLOTNO,FSTOCKID,FDEPARTMENTID,FSTOCKSTATUSID,FSTOCKLOCID,
                                   FFORMID,FBILLNAME,FBILLID,FBILLSEQID,FBILLNO,FBILLTYPE,FENTRYTABLE,FBILLENTRYID,FBASEQCQTY,FBASEQCPRICE,FSECQCQTY,
                                   FBASEINQTY,FBASEINPRICE,FSECINQTY,FBASEOUTQTY,FBASEOUTPRICE,FSECOUTQTY,FBASEYKQTY,FBASEYKPRICE,FSECYKQTY,FYKAMOUNT,
                                    FSTOCKORGNUMBER,FSTOCKORGNAME,
                                    FSTOREURNUM,FSTOREURNOM,
                                    FMATERIALNO,
                                    FBASEUNITPRE,FSTOCKUNITPRE,FSECUNITPRE,
                                    FMATERIALNUMBER,FMATERIALNAME,
                                    FMATERIALMODEL,FERPCLSID,FMATERIALGROUP_FNUMBER,FMATERIALGROUP,
                                    FMATERIALTYPENAME,FMATERIALTYPEID,
                                    FSTOCKNUMBER,FSTOCKNAME,FSTOCKLOC,FSTOCKPOSNUMBER,
                                    FSTOCKSTATUSNUMBER,FSTOCKSTATUSNAME,
                                    FOWNERTYPENAME,FOWNERNUMBER,FOWNERNAME,
                                    FKEEPERTYPENAME,FKEEPERNUMBER,FKEEPERNAME,
                                    FBOMNO,FMTONO,
                                    FBASEUNITID,FBASEUNITNAME,
                                    FSTOCKUNITID,FSTOCKUNITNAME,
                                    FSECUNITID,FSECUNITNAME)
                                    SELECT NEWID() AS FGUID,T0.FMATERIALID,
                                   FORDERBY,FSTOCKIO,FIOPRICE,FIOAMOUNT,FSTOCKORGID,FOWNERTYPEID,FOWNERID,FKEEPERTYPEID,FKEEPERID,FPRODUCEDATE,
                                   FEXPIRYDATE,FBOMID,t0.FAUXPROPID,FDATE,T0.FCREATEDATE,FLOTNO,T0.FSTOCKID,T0.FDEPARTMENTID,T0.FSTOCKSTATUSID,T0.FSTOCKLOCID,
                                   T0.FFORMID,FBILLNAME,FBILLID,FBILLSEQID,FBILLNO,T0.FBILLTYPE,FENTRYTABLE,FBILLENTRYID,FBASEQCQTY,FBASEQCPRICE,FSECQCQTY,
                                   FBASEINQTY,FBASEINPRICE,FSECINQTY,FBASEOUTQTY,FBASEOUTPRICE,FSECOUTQTY,FBASEYKQTY,FBASEYKPRICE,FSECYKQTY,FYKAMOUNT,
                                    TORG.FNUMBER AS FSTOCKORGNUMBER,TORGL.FNAME AS FSTOCKORGNAME,
                                    ISNULL(TMS.FSTOREURNUM,0) AS FSTOREURNUM,ISNULL(TMS.FSTOREURNOM,0) AS FSTOREURNOM,
                                    ISNULL(TM.FNUMBER,'') AS FMATERIALNO, 
                                    ISNULL(TUB.FPRECISION,0) AS FBASEUNITPRE, ISNULL(TUS.FPRECISION,0) AS FSTOCKUNITPRE, ISNULL(TUA.FPRECISION,0) AS FSECUNITPRE, 
                                    TM.FNUMBER AS FMATERIALNUMBER,TML.FNAME AS FMATERIALNAME,
                                    TML.FSPECIFICATION AS FMATERIALMODEL, TMB.FERPCLSID AS FERPCLSID,ISNULL(TMG.FNUMBER,'') FMATERIALGROUP_FNUMBER, ISNULL(TMGL.FNAME,'') AS FMATERIALGROUP,
                                    ISNULL(TMTL.FNAME,'') AS FMATERIALTYPENAME,ISNULL(TMT.FCATEGORYID,0) AS FMATERIALTYPEID,
                                    TBS.FNUMBER AS FSTOCKNUMBER,TBSL.FNAME AS FSTOCKNAME,
                                    CONVERT(NVARCHAR(1500), '') AS FSTOCKLOC,CONVERT(NVARCHAR(1500), '') AS FSTOCKPOSNUMBER, 
                                    TBSS.FNUMBER AS FSTOCKSTATUSNUMBER,TBSSL.FNAME AS FSTOCKSTATUSNAME,        
                                    CASE T0.FOWNERTYPEID WHEN 'BD_Supplier' THEN '{6}' WHEN 'BD_Customer' THEN '{7}' ELSE '{8}' END AS FOWNERTYPENAME,TKW.FNumber AS FOWNERNumber,TKWL.FNAME AS FOWNERNAME, 
                                    CASE T0.FKEEPERTYPEID WHEN 'BD_Supplier' THEN '{6}' WHEN 'BD_Customer' THEN '{7}' ELSE '{8}' END AS FKEEPERTYPENAME,TKP.FNumber AS FKEEPERNumber,TKPL.FNAME AS FKEEPERNAME,
                                    ISNULL(TBM.FNUMBER,' ')  AS FBOMNO,T0.FMTONO,
                                    ISNULL(TMB.FBASEUNITID,0) AS FBASEUNITID,TULB.FNAME AS FBASEUNITNAME, 
                                    ISNULL(TMS.FSTOREUNITID,0) AS FSTOCKUNITID,TULS.FNAME AS FSTOCKUNITNAME, 
                                    ISNULL(TMS.FAUXUNITID,0) AS FSECUNITID,TULA.FNAME AS FSECUNITNAME  
                                    FROM {1} T0 
                                    LEFT JOIN T_BD_MATERIAL TM ON T0.FMATERIALID=TM.FMATERIALID 
                                    LEFT JOIN T_BD_STOCK TBS ON T0.FSTOCKID=TBS.FSTOCKID 
                                    LEFT JOIN T_BD_MATERIALBASE TMB ON T0.FMATERIALID=TMB.FMATERIALID 
                                    LEFT JOIN T_ORG_ORGANIZATIONS TORG ON T0.FSTOCKORGID=TORG.FORGID 
                                    LEFT JOIN T_ORG_ORGANIZATIONS_L TORGL ON TORG.FORGID=TORGL.FORGID AND TORGL.FLOCALEID=@LocaleId 
                                    LEFT JOIN T_BD_MATERIAL_L TML ON T0.FMATERIALID=TML.FMATERIALID AND TML.FLOCALEID= @LocaleId 
                                    LEFT JOIN T_BD_MATERIALGROUP TMG ON TM.FMATERIALGROUP=TMG.FID 
                                    LEFT JOIN T_BD_MATERIALGROUP_L TMGL ON TMG.FID=TMGL.FID AND TMGL.FLOCALEID= @LocaleId 
                                    LEFT JOIN T_BD_MATERIALSTOCK TMS ON T0.FMATERIALID=TMS.FMATERIALID 
                                    LEFT JOIN T_BD_MATERIALCATEGORY TMT ON TMB.FCATEGORYID=TMT.FCATEGORYID 
                                    LEFT JOIN T_BD_MATERIALCATEGORY_L TMTL ON TMT.FCATEGORYID=TMTL.FCATEGORYID AND TMTL.FLOCALEID= @LocaleId 
                                    LEFT JOIN V_ITEMCLASS_KEEPER TKP ON T0.FKEEPERID=TKP.FITEMID
                                    LEFT JOIN V_ITEMCLASS_KEEPER_L TKPL ON T0.FKEEPERID=TKPL.FITEMID AND TKPL.FLOCALEID= @LocaleId 
                                    LEFT JOIN V_ITEMCLASS_OWNER TKW ON T0.FOWNERID=TKW.FITEMID  
                                    LEFT JOIN V_ITEMCLASS_OWNER_L TKWL ON T0.FOWNERID=TKWL.FITEMID AND TKWL.FLOCALEID= @LocaleId 
                                    LEFT JOIN T_BD_STOCK_L TBSL ON T0.FSTOCKID=TBSL.FSTOCKID AND TBSL.FLOCALEID= @LocaleId 
                                    LEFT JOIN T_BD_STOCKSTATUS TBSS ON T0.FSTOCKSTATUSID=TBSS.FSTOCKSTATUSID 
                                    LEFT JOIN T_BD_STOCKSTATUS_L TBSSL ON TBSS.FSTOCKSTATUSID=TBSSL.FSTOCKSTATUSID AND TBSSL.FLOCALEID= @LocaleId 
                                    LEFT JOIN T_BD_UNIT TUB ON TMB.FBASEUNITID=TUB.FUNITID 
                                    LEFT JOIN T_BD_UNIT TUS ON TMS.FSTOREUNITID=TUS.FUNITID 
                                    LEFT JOIN T_BD_UNIT TUA ON TMS.FAUXUNITID=TUA.FUNITID 
                                    LEFT JOIN T_BD_UNIT_L TULB ON TMB.FBASEUNITID=TULB.FUNITID AND TULB.FLOCALEID= @LocaleId 
                                    LEFT JOIN T_BD_UNIT_L TULS ON TMS.FSTOREUNITID=TULS.FUNITID AND TULS.FLOCALEID= @LocaleId 
                                    LEFT JOIN T_BD_UNIT_L TULA ON TMS.FAUXUNITID=TULA.FUNITID AND TULA.FLOCALEID= @LocaleId 
                                    LEFT JOIN T_ENG_BOM TBM ON T0.FBOMID=TBM.FID 
                                    LEFT JOIN T_BAS_FLEXVALUESDETAIL FVD ON T0.FSTOCKLOCID = FVD.FID 
                                  WHERE T0.FSTOCKORGID={2}
                                  AND ((T0.FORDERBY=-200 AND T0.FFORMID is null AND T0.FDATE>={4} AND T0.FDATE<{5}) OR (T0.FORDERBY=-200 AND T0.FFORMID='STKINV' AND T0.FDATE={4}) OR  T0.FORDERBY=0)
                                  {3}  ",
                            this.tmpDetailRptTbl, //插入表
                            tmpFullTbl, //物料交易临时表
                            this.pagerParm.StockOrgId.ToString(),//组织
                            this.isSplitPageByOwner ? string.Format(" AND T0.FOWNERTYPEID='{0}' AND T0.FOWNERID={1} ", this.pagerParm.OwnerType, this.pagerParm.OwnerId.ToString()) : " ",
                            this.GetKsqlDatetime(this.dctOrgDate[this.pagerParm.StockOrgId]),//结账日期SQL表达
                            this.GetKsqlDatetime(this.beginDate),//起始日期SQL表达
                            ResManager.LoadKDString("供应商", "004021030004588", SubSystemType.SCM), //供应商
                            ResManager.LoadKDString("客户", "004021030004591", SubSystemType.SCM), //客户
                            ResManager.LoadKDString("业务组织", "004021030004594", SubSystemType.SCM)//业务组织
                    );
                IBDCommonService service = ServiceFactory.GetService<IBDCommonService>(base.Context);
                string baseDataFilterStr = service.GetBaseDataIsolationSql(base.Context, "T_BAS_RptDataRuleConfig", @"STK_StockSummaryRpt", listBaseDataTempTable);
                //基础资料组组织隔离，RuntimeColumn与实体不对应，SQL替换处理
                baseDataFilterStr = baseDataFilterStr.Replace("TBS.FStockId", "T0.FSTOCKID");
                baseDataFilterStr = baseDataFilterStr.Replace("TM.FMATERIALID", "T0.FMATERIALID");
                baseDataFilterStr = baseDataFilterStr.Replace("TBSS.FStockStatusId", "T0.FSTOCKSTATUSID");
                baseDataFilterStr = baseDataFilterStr.Replace("TBM.FID", "T0.FBOMID");
                // Owner supplier and customer aliases are rewritten to T0 columns too, which the
                // fast-path insert does not do.
                baseDataFilterStr = baseDataFilterStr.Replace("TOSU.FSupplierId", "T0.FOWNERSUPPLYID");
                baseDataFilterStr = baseDataFilterStr.Replace("TOCU.FCUSTID", "T0.FOWNERCUSTID");
                if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(baseDataFilterStr))
                {
                    strSql.AppendLine(baseDataFilterStr);
                }
                List<SqlParam> paramList = new List<SqlParam>();
                paramList.Add(new SqlParam("@LocaleId", DbType.Int32, Context.UserLocale.LCID));
                lstSql.Add(new SqlObject(strSql.ToString(), paramList));
            }
            else            //ORACLE
            {
                // On Oracle, SYS_GUID replaces NEWID, and dates are written with TO_DATE in
                // 'yyyy-MM-dd HH:mm:ss' form instead of through GetKsqlDatetime.
                strSql.AppendFormat(@"/*dialect*/
                                    INSERT /*+ APPEND */ INTO {0} 
                                    (FGUID,FMATERIALID, 
                                   FORDERBY,FSTOCKIO,FIOPRICE,FIOAMOUNT,FSTOCKORGID,FOWNERTYPEID,FOWNERID,FKEEPERTYPEID,FKEEPERID,FPRODUCEDATE,
                                   FEXPIRYDATE,FBOMID,FAUXPROPID,FDATE,FCREATEDATE,FLOTNO,FSTOCKID,FDEPARTMENTID,FSTOCKSTATUSID,FSTOCKLOCID,
                                   FFORMID,FBILLNAME,FBILLID,FBILLSEQID,FBILLNO,FBILLTYPE,FENTRYTABLE,FBILLENTRYID,FBASEQCQTY,FBASEQCPRICE,FSECQCQTY,
                                   FBASEINQTY,FBASEINPRICE,FSECINQTY,FBASEOUTQTY,FBASEOUTPRICE,FSECOUTQTY,FBASEYKQTY,FBASEYKPRICE,FSECYKQTY,FYKAMOUNT,
                                    FSTOCKORGNUMBER,FSTOCKORGNAME,
                                    FSTOREURNUM,FSTOREURNOM,
                                    FMATERIALNO,
                                    FBASEUNITPRE,FSTOCKUNITPRE,FSECUNITPRE,
                                    FMATERIALNUMBER,FMATERIALNAME,
                                    FMATERIALMODEL,FERPCLSID,FMATERIALGROUP_FNUMBER,FMATERIALGROUP,
                                    FMATERIALTYPENAME,FMATERIALTYPEID,
                                    FSTOCKNUMBER,FSTOCKNAME,FSTOCKLOC,FSTOCKPOSNUMBER,
                                    FSTOCKSTATUSNUMBER,FSTOCKSTATUSNAME,
                                    FOWNERTYPENAME,FOWNERNUMBER,FOWNERNAME,
                                    FKEEPERTYPENAME,FKEEPERNUMBER,FKEEPERNAME,
                                    FBOMNO,FMTONO,
                                    FBASEUNITID,FBASEUNITNAME,
                                    FSTOCKUNITID,FSTOCKUNITNAME,
                                    FSECUNITID,FSECUNITNAME)
                                    SELECT SYS_GUID() AS FGUID,T0.FMATERIALID,
                                   FORDERBY,FSTOCKIO,FIOPRICE,FIOAMOUNT,FSTOCKORGID,FOWNERTYPEID,FOWNERID,FKEEPERTYPEID,FKEEPERID,FPRODUCEDATE,
                                   FEXPIRYDATE,FBOMID,t0.FAUXPROPID,FDATE,T0.FCREATEDATE,FLOTNO,T0.FSTOCKID,T0.FDEPARTMENTID,T0.FSTOCKSTATUSID,T0.FSTOCKLOCID,
                                   T0.FFORMID,FBILLNAME,FBILLID,FBILLSEQID,FBILLNO,T0.FBILLTYPE,FENTRYTABLE,FBILLENTRYID,FBASEQCQTY,FBASEQCPRICE,FSECQCQTY,
                                   FBASEINQTY,FBASEINPRICE,FSECINQTY,FBASEOUTQTY,FBASEOUTPRICE,FSECOUTQTY,FBASEYKQTY,FBASEYKPRICE,FSECYKQTY,FYKAMOUNT,
                                    TORG.FNUMBER AS FSTOCKORGNUMBER,TORGL.FNAME AS FSTOCKORGNAME,
                                    NVL(TMS.FSTOREURNUM,0) AS FSTOREURNUM,NVL(TMS.FSTOREURNOM,0) AS FSTOREURNOM,
                                    NVL(TM.FNUMBER,' ') AS FMATERIALNO, 
                                    NVL(TUB.FPRECISION,0) AS FBASEUNITPRE, NVL(TUS.FPRECISION,0) AS FSTOCKUNITPRE, NVL(TUA.FPRECISION,0) AS FSECUNITPRE, 
                                    TM.FNUMBER AS FMATERIALNUMBER,TML.FNAME AS FMATERIALNAME,
                                    TML.FSPECIFICATION AS FMATERIALMODEL, TMB.FERPCLSID AS FERPCLSID,NVL(TMG.FNUMBER,' ') FMATERIALGROUP_FNUMBER, NVL(TMGL.FNAME,' ') AS FMATERIALGROUP, 
                                    NVL(TMTL.FNAME,'') AS FMATERIALTYPENAME,NVL(TMT.FCATEGORYID,0) AS FMATERIALTYPEID,
                                    TBS.FNUMBER AS FSTOCKNUMBER,TBSL.FNAME AS FSTOCKNAME,
                                    CAST(' ' AS NVARCHAR2(1500)) AS FSTOCKLOC,CAST(' ' AS NVARCHAR2(1500)) AS FSTOCKPOSNUMBER,
                                    TBSS.FNUMBER AS FSTOCKSTATUSNUMBER,TBSSL.FNAME AS FSTOCKSTATUSNAME,        
                                    CASE T0.FOWNERTYPEID WHEN 'BD_Supplier' THEN '{6}' WHEN 'BD_Customer' THEN '{7}' ELSE '{8}' END AS FOWNERTYPENAME,TKW.FNumber AS FOWNERNumber,TKWL.FNAME AS FOWNERNAME, 
                                    CASE T0.FKEEPERTYPEID WHEN 'BD_Supplier' THEN '{6}' WHEN 'BD_Customer' THEN '{7}' ELSE '{8}' END AS FKEEPERTYPENAME,TKP.FNumber AS FKEEPERNumber,TKPL.FNAME AS FKEEPERNAME,
                                    TBM.FNUMBER AS FBOMNO,T0.FMTONO,
                                    NVL(TMB.FBASEUNITID,0) AS FBASEUNITID,TULB.FNAME AS FBASEUNITNAME, 
                                    NVL(TMS.FSTOREUNITID,0) AS FSTOCKUNITID,TULS.FNAME AS FSTOCKUNITNAME, 
                                    NVL(TMS.FAUXUNITID,0) AS FSECUNITID,TULA.FNAME AS FSECUNITNAME  
                                    FROM {1} T0 
                                    LEFT JOIN T_BD_MATERIAL TM ON T0.FMATERIALID=TM.FMATERIALID 
                                    LEFT JOIN T_BD_STOCK TBS ON T0.FSTOCKID=TBS.FSTOCKID 
                                    LEFT JOIN T_BD_MATERIALBASE TMB ON T0.FMATERIALID=TMB.FMATERIALID 
                                    LEFT JOIN T_ORG_ORGANIZATIONS TORG ON T0.FSTOCKORGID=TORG.FORGID 
                                    LEFT JOIN T_ORG_ORGANIZATIONS_L TORGL ON TORG.FORGID=TORGL.FORGID AND TORGL.FLOCALEID=:LocaleId 
                                    LEFT JOIN T_BD_MATERIAL_L TML ON T0.FMATERIALID=TML.FMATERIALID AND TML.FLOCALEID= :LocaleId 
                                    LEFT JOIN T_BD_MATERIALGROUP TMG ON TM.FMATERIALGROUP=TMG.FID 
                                    LEFT JOIN T_BD_MATERIALGROUP_L TMGL ON TMG.FID=TMGL.FID AND TMGL.FLOCALEID= :LocaleId 
                                    LEFT JOIN T_BD_MATERIALSTOCK TMS ON T0.FMATERIALID=TMS.FMATERIALID 
                                    LEFT JOIN T_BD_MATERIALCATEGORY TMT ON TMB.FCATEGORYID=TMT.FCATEGORYID 
                                    LEFT JOIN T_BD_MATERIALCATEGORY_L TMTL ON TMT.FCATEGORYID=TMTL.FCATEGORYID AND TMTL.FLOCALEID= :LocaleId 
                                    LEFT JOIN V_ITEMCLASS_KEEPER TKP ON T0.FKEEPERID=TKP.FITEMID
                                    LEFT JOIN V_ITEMCLASS_KEEPER_L TKPL ON T0.FKEEPERID=TKPL.FITEMID AND TKPL.FLOCALEID= :LocaleId 
                                    LEFT JOIN V_ITEMCLASS_OWNER TKW ON T0.FOWNERID=TKW.FITEMID  
                                    LEFT JOIN V_ITEMCLASS_OWNER_L TKWL ON T0.FOWNERID=TKWL.FITEMID AND TKWL.FLOCALEID= :LocaleId 
                                    LEFT JOIN T_BD_STOCK_L TBSL ON T0.FSTOCKID=TBSL.FSTOCKID AND TBSL.FLOCALEID= :LocaleId 
                                    LEFT JOIN T_BD_STOCKSTATUS TBSS ON T0.FSTOCKSTATUSID=TBSS.FSTOCKSTATUSID 
                                    LEFT JOIN T_BD_STOCKSTATUS_L TBSSL ON TBSS.FSTOCKSTATUSID=TBSSL.FSTOCKSTATUSID AND TBSSL.FLOCALEID= :LocaleId 
                                    LEFT JOIN T_BD_UNIT TUB ON TMB.FBASEUNITID=TUB.FUNITID 
                                    LEFT JOIN T_BD_UNIT TUS ON TMS.FSTOREUNITID=TUS.FUNITID 
                                    LEFT JOIN T_BD_UNIT TUA ON TMS.FAUXUNITID=TUA.FUNITID 
                                    LEFT JOIN T_BD_UNIT_L TULB ON TMB.FBASEUNITID=TULB.FUNITID AND TULB.FLOCALEID= :LocaleId 
                                    LEFT JOIN T_BD_UNIT_L TULS ON TMS.FSTOREUNITID=TULS.FUNITID AND TULS.FLOCALEID= :LocaleId 
                                    LEFT JOIN T_BD_UNIT_L TULA ON TMS.FAUXUNITID=TULA.FUNITID AND TULA.FLOCALEID= :LocaleId 
                                    LEFT JOIN T_ENG_BOM TBM ON T0.FBOMID=TBM.FID 
                                    LEFT JOIN T_BAS_FLEXVALUESDETAIL FVD ON T0.FSTOCKLOCID = FVD.FID 
                                  WHERE T0.FSTOCKORGID={2}
                                  AND ((T0.FORDERBY=-200 AND T0.FFORMID is null AND T0.FDATE>={4} AND T0.FDATE<{5}) OR (T0.FORDERBY=-200 AND T0.FFORMID='STKINV' AND T0.FDATE={4}) OR  T0.FORDERBY=0)
                                  {3} ",
                            this.tmpDetailRptTbl, //插入表
                            tmpFullTbl, //物料交易临时表
                            this.pagerParm.StockOrgId.ToString(),//组织
                            this.isSplitPageByOwner ? string.Format(" AND T0.FOWNERTYPEID='{0}' AND T0.FOWNERID={1} ", this.pagerParm.OwnerType, this.pagerParm.OwnerId.ToString()) : " ",
                            "TO_DATE('" + this.dctOrgDate[this.pagerParm.StockOrgId].ToString("yyyy-MM-dd HH:mm:ss") + "','YYYY-MM-DD HH24:MI:SS')",//结账日期SQL表达
                            "TO_DATE('" + this.beginDate.ToString("yyyy-MM-dd HH:mm:ss") + "','YYYY-MM-DD HH24:MI:SS')",//起始日期SQL表达
                            ResManager.LoadKDString("供应商", "004021030004588", SubSystemType.SCM), //供应商
                            ResManager.LoadKDString("客户", "004021030004591", SubSystemType.SCM), //客户
                            ResManager.LoadKDString("业务组织", "004021030004594", SubSystemType.SCM)//业务组织
                    );
                IBDCommonService service = ServiceFactory.GetService<IBDCommonService>(base.Context);
                string baseDataFilterStr = service.GetBaseDataIsolationSql(base.Context, "T_BAS_RptDataRuleConfig", @"STK_StockSummaryRpt", listBaseDataTempTable);
                //基础资料组组织隔离，RuntimeColumn与实体不对应，SQL替换处理
                baseDataFilterStr = baseDataFilterStr.Replace("TBS.FStockId", "T0.FSTOCKID");
                baseDataFilterStr = baseDataFilterStr.Replace("TM.FMATERIALID", "T0.FMATERIALID");
                baseDataFilterStr = baseDataFilterStr.Replace("TBSS.FStockStatusId", "T0.FSTOCKSTATUSID");
                baseDataFilterStr = baseDataFilterStr.Replace("TBM.FID", "T0.FBOMID");
                baseDataFilterStr = baseDataFilterStr.Replace("TOSU.FSupplierId", "T0.FOWNERSUPPLYID");
                baseDataFilterStr = baseDataFilterStr.Replace("TOCU.FCUSTID", "T0.FOWNERCUSTID");
                if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(baseDataFilterStr))
                {
                    strSql.AppendLine(baseDataFilterStr);
                }
                List<SqlParam> paramList = new List<SqlParam>();
                paramList.Add(new SqlParam(":LocaleId", DbType.Int32, Context.UserLocale.LCID));
                lstSql.Add(new SqlObject(strSql.ToString(), paramList));
            }            

            // Executes the insert immediately and empties lstSql, so the caller's list is empty
            // when the method returns.
            DBUtils.ExecuteBatch(this.Context, lstSql);
            lstSql.Clear();

            // The FMATERIALID index on the detail table is created only when no index of that name
            // is listed in KSQL_INDEXES, so later pages do not try to create it again.
            string sqlIndex = string.Format(" IF NOT EXISTS (SELECT 1 FROM KSQL_INDEXES WHERE KSQL_INDNAME = 'IDX_TM_STK_RPTSUMDETAILM') CREATE INDEX IDX_TM_STK_RPTSUMDETAILM ON {0} (FMATERIALID)", this.tmpDetailRptTbl);
            Kingdee.BOS.App.Data.DBUtils.CreateSessionTemplateTableIndex(this.Context, sqlIndex);
        }
        /// <summary>
        /// 无发无收不显示
        /// </summary>
        /// <param name="lstSql"></param>
        protected void GetDeleteSql(List<SqlObject> lstSql)
        {
            // Up to three independent DELETEs are queued, each behind its own option. One removes
            // rows with no receipt, issue or gain/loss quantity. The others remove rows whose
            // closing and actual closing amounts, or base quantities, are both 0. The last two
            // depend on closing values computed earlier in the chain.
            StringBuilder strSql = new StringBuilder();
            if (this.isNoHappenNoShow)
            {
                strSql.AppendLine(string.Format(" DELETE FROM {0} WHERE FBASEINQTY=0 AND FBASEOUTQTY=0 AND FBASEYKQTY=0 ", this.tmpRptTbl));
                lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            }
            if (this.isNoBalanceNoShow)
            {
                // The builder is reused, so it is cleared before each new statement. The earlier
                // DELETE text has already been copied into its SqlObject.
                strSql.Clear();
                strSql.AppendLine(string.Format(" DELETE  FROM {0}  WHERE  ", this.tmpRptTbl));
                strSql.AppendLine(" FJCAMOUNT=0 AND FACJCAMOUNT=0 ");
                lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            }
            if (this.isNoQtyNoShow)
            {
                strSql.Clear();
                strSql.AppendLine(string.Format(" DELETE  FROM {0}  WHERE ", this.tmpRptTbl));
                strSql.AppendLine("  FBASEJCQTY=0 AND FBASEACJCQTY=0 ");
                lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            }
        }
        /// <summary>
        ///更新完结存数量和结存价格
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetJcQtyPriceAmountSql(List<SqlObject> lstSql)
        {
            // Closing equals opening plus in minus out, and actual closing also adds gain/loss.
            // Example: opening 10, in 5, out 3, gain -1 gives 12 and 11. Quantities are always
            // updated. Amounts and prices are updated only with amount rights.
            StringBuilder strSql = new StringBuilder();
            //更新数量
            strSql.AppendLine(String.Format(" UPDATE {0} SET ", this.tmpRptTbl));
            strSql.AppendLine(" FBASEJCQTY = FBASEQCQTY + FBASEINQTY - FBASEOUTQTY, ");
            strSql.AppendLine(" FSTOCKJCQTY = FSTOCKQCQTY + FSTOCKINQTY - FSTOCKOUTQTY, ");
            strSql.AppendLine(" FSECJCQTY = FSECQCQTY + FSECINQTY - FSECOUTQTY, ");
            strSql.AppendLine(" FBASEACJCQTY = FBASEQCQTY + FBASEINQTY - FBASEOUTQTY + FBASEYKQTY, ");
            strSql.AppendLine(" FSTOCKACJCQTY = FSTOCKQCQTY + FSTOCKINQTY - FSTOCKOUTQTY + FSTOCKYKQTY, ");
            strSql.AppendLine(" FSECACJCQTY = FSECQCQTY + FSECINQTY - FSECOUTQTY + FSECYKQTY");
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            if (!this.canViewAmount)
            {
                return;
            }
            //更新金额
            strSql.Clear();
            // The same formula applies to amounts. Example: opening 100, in 50, out 30, gain -10
            // gives 120 and 110.
            strSql.AppendFormat(" UPDATE {0} SET FJCAMOUNT = FQCAMOUNT + FINAMOUNT - FOUTAMOUNT, ", this.tmpRptTbl);
            strSql.AppendLine(" FACJCAMOUNT = FQCAMOUNT + FINAMOUNT - FOUTAMOUNT + FYKAMOUNT");
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            //选择当结存数量为0,同时显示结存金额时，直接将结存金额设为0
            if (this.isNoRemainAmout)
            {
                // With the zero-balance option, a zero closing or actual-closing base quantity
                // forces the matching amount to 0. The two updates share one text, separated by a
                // semicolon.
                strSql.Clear();
                strSql.AppendFormat(" UPDATE {0} SET FJCAMOUNT = 0 WHERE FBASEJCQTY=0;", this.tmpRptTbl);
                strSql.AppendFormat(" UPDATE {0} SET FACJCAMOUNT = 0 WHERE FBASEACJCQTY=0 ", this.tmpRptTbl);
                lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            }
            //更新价格
            strSql.Clear();
            // Closing prices divide the closing amount by each unit's closing quantity, giving 0
            // when that quantity is 0. This runs after the amount updates, so it sees final
            // amounts. Example: 120 over 12 base units gives 10.
            strSql.AppendLine(String.Format(" UPDATE {0} SET  ", this.tmpRptTbl));
            strSql.AppendLine(" FBASEJCPRICE = CASE WHEN FBASEJCQTY = 0 THEN 0 ELSE TO_DECIMAL(FJCAMOUNT/FBASEJCQTY,23,10) END, ");
            strSql.AppendLine(" FSTOCKJCPRICE = CASE WHEN FSTOCKJCQTY = 0 THEN 0 ELSE TO_DECIMAL(FJCAMOUNT/FSTOCKJCQTY,23,10) END, ");
            strSql.AppendLine(" FSECJCPRICE = CASE WHEN FSECJCQTY = 0 THEN 0 ELSE TO_DECIMAL(FJCAMOUNT/FSECJCQTY,23,10) END, ");
            strSql.AppendLine(" FBASEACJCPRICE = CASE WHEN FBASEACJCQTY = 0 THEN 0 ELSE TO_DECIMAL(FACJCAMOUNT/FBASEACJCQTY,23,10) END, ");
            strSql.AppendLine(" FSTOCKACJCPRICE = CASE WHEN FSTOCKACJCQTY = 0 THEN 0 ELSE TO_DECIMAL(FACJCAMOUNT/FSTOCKACJCQTY,23,10) END, ");
            strSql.AppendLine(" FSECACJCPRICE = CASE WHEN FSECACJCQTY = 0 THEN 0 ELSE TO_DECIMAL(FACJCAMOUNT/FSECACJCQTY,23,10) END ");
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }
        /// <summary>
        /// 插入报表查询临时表
        /// </summary>
        /// <param name="tableName"></param>
        private void SetRptDate(string tableName)
        {
            // Builds one SELECT ... INTO the platform-supplied table from tmpRptTbl. It takes the
            // list-page fields from the base, then the fixed summary fields, then a ROW_NUMBER
            // column named FIDENTITYID.
            List<SqlObject> lstSql = new List<SqlObject>();

            StringBuilder strSql = new StringBuilder();
            // KSQL_SEQ is kept on the instance as well as used here. Numbers follow ascending
            // FMATERIALNO, so rows sharing a material number get adjacent numbers in no fixed
            // order among themselves.
            this.KSQL_SEQ = String.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", " FMATERIALNO ASC ");
            //变动的行==>物料,仓库,仓位,辅助属性,状态
            strSql.AppendFormat(" SELECT {0},", this.GetListPageFieldSql());
            //计量单位,币别
            strSql.AppendLine(this.GetSumRptFieldSql());
            //序号
            strSql.AppendLine(String.Format(" , {0} INTO {1} FROM {2} ", this.KSQL_SEQ, tableName, this.tmpRptTbl));
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            strSql.Clear();
            Kingdee.BOS.App.Data.DBUtils.ExecuteBatch(this.Context, lstSql);
        }
        /// <summary>
        /// 获取本次报表页面数据 包括转换
        /// </summary>
        /// <param name="dtPageData"></param>
        /// <returns></returns>
        private DataTable GetThisRptPageData(DataTable dtPageData)
        {
            // For each page row with a positive auxiliary property id, FAUXPROP becomes the
            // property's extension values joined with ';', looked up once per row. Rows with a
            // NULL or non-positive id keep the value already loaded.
            for (int i = 0; i < dtPageData.Rows.Count; i++)
            {
                if (dtPageData.Rows[i]["FAUXPROPID"] != DBNull.Value
                    && Convert.ToInt64(dtPageData.Rows[i]["FAUXPROPID"]) > 0)
                {
                    dtPageData.Rows[i]["FAUXPROP"] = string.Join(";", this.GetAuxPropExtValues(this.Context, Convert.ToInt64(dtPageData.Rows[i]["FAUXPROPID"])));
                }
            }
            return dtPageData;
        }
        /// <summary>
        /// 是否设置了物料相关的物料组/物料类型
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private bool isExistDepenByMat(IRptParams filter)
        {
            // Returns true as soon as either material-group key appears, ignoring case, in the
            // displayed columns or the summary rows. Empty collections return false.
            foreach (ColumnField columns in filter.FilterParameter.ColumnInfo)
            {
                if (StringUtils.EqualsIgnoreCase(columns.Key, "FMATERIALGROUP") || StringUtils.EqualsIgnoreCase(columns.Key, "FMATERIALGROUP_FNUMBER"))
                {
                    return true;
                }
            }
            foreach (Kingdee.BOS.Core.CommonFilter.SummaryField columns in filter.FilterParameter.SummaryRows)
            {
                if (StringUtils.EqualsIgnoreCase(columns.Key, "FMATERIALGROUP") || StringUtils.EqualsIgnoreCase(columns.Key, "FMATERIALGROUP_FNUMBER"))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 建立报表所需索引
        /// </summary>
        protected void CreateRptTableIndex()
        {
            // Creates three single-column indexes on tmpRptTbl: FGUID for the MERGE and DELETE
            // correlations, FMATERIALID, and FSTOCKLOCID for the location joins. Each is created
            // only when its name is not yet in KSQL_INDEXES, so the method can run for every page.
            string sqlIndex = string.Format(" IF NOT EXISTS (SELECT 1 FROM KSQL_INDEXES WHERE KSQL_INDNAME = 'IDX_TM_STK_RPTSUMRPTU') CREATE INDEX IDX_TM_STK_RPTSUMRPTU ON {0} (FGUID)", this.tmpRptTbl);
            Kingdee.BOS.App.Data.DBUtils.CreateSessionTemplateTableIndex(this.Context, sqlIndex);
            sqlIndex = string.Format(" IF NOT EXISTS (SELECT 1 FROM KSQL_INDEXES WHERE KSQL_INDNAME = 'IDX_TM_STK_RPTSUMRPTM') CREATE INDEX IDX_TM_STK_RPTSUMRPTM ON {0} (FMATERIALID)", this.tmpRptTbl);
            Kingdee.BOS.App.Data.DBUtils.CreateSessionTemplateTableIndex(this.Context, sqlIndex);
            sqlIndex = string.Format(" IF NOT EXISTS (SELECT 1 FROM KSQL_INDEXES WHERE KSQL_INDNAME = 'IDX_TM_STK_RPTSUMRPTC') CREATE INDEX IDX_TM_STK_RPTSUMRPTC ON {0} (FSTOCKLOCID)", this.tmpRptTbl);
            Kingdee.BOS.App.Data.DBUtils.CreateSessionTemplateTableIndex(this.Context, sqlIndex);
        }
        private string sumOrderby = string.Empty;
        #endregion
    }
}
