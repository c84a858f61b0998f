/*
 * Builds the store receipt-and-return summary report with SQL run over work tables inherited from
 * SendReceiveRptCommon. GetReportHeaders reads the summary options from the filter and lays out
 * the columns. BuilderReportSqlAndTempTable then copies detail movement rows from the full table
 * into the report table, joining in master data names and precisions. It aggregates those rows in
 * the group table into summary lines, per-group subtotals and one grand total, and sets prices as
 * amount over quantity. Finally it copies the result into the table the framework names and
 * truncates the work tables. The summary basis and the only-summary flag are fields set during the
 * header call, and the later SQL build reads them back, falling back to the defaults if they were
 * never set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS;
using Kingdee.BOS.Log;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System.ComponentModel;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 门店收退货汇总报表服务端插件
    /// </summary>

    [Description("门店收退货汇总报表服务端插件"), DisplayName("门店收退货汇总报表")]//单据增加类的描述说明
    public class SendReceiveSummaryRpt : SendReceiveRptCommon
    {
        #region 参数、常量

        #region 参数
        /// <summary>
        /// Set from the OnlyShowSummary filter key in SetSumFilter. When true, the final copy in
        /// BuilderReportSqlAndTempTable keeps only the subtotal and grand-total rows, which are
        /// recognised by their FMATERIALNUMBER_H markers.
        /// </summary>
        private bool onlyShowSummary;//只显示汇总
        /// <summary>
        /// Drives three things: the header columns, the grouping level of the detail and subtotal
        /// rows in GetGroupbySql2, and the sort lists. Any value outside the three handled cases
        /// gets the default header and produces no detail or subtotal rows, only the grand total.
        /// </summary>
        protected SendReceiveRptEnums.Enu_SummaryBasis summaryBasis = SendReceiveRptEnums.Enu_SummaryBasis.KdMtrlType;//汇总依据

        /// <summary>
        /// ORDER BY list chosen in BuilderReportSqlAndTempTable from summaryBasis and used inside
        /// ROW_NUMBER. It starts with FORDERBY, so detail and subtotal rows (1717) sort before the
        /// grand total (99999999).
        /// </summary>
        private string sumOrderby = string.Empty;
        #endregion

        // 取用户临时对象可见表
        private string tempStatusTable = string.Empty;
        private string tOrderTable = string.Empty;
        private string tReciveTable = string.Empty;
        private string tInStockTable = string.Empty;
        private string tReturnTable = string.Empty;
        private string tFilterOrderTable = string.Empty;
        private string tSummaryTable = string.Empty;

        //sql集合
        private List<SqlObject> lstSql2 = new List<SqlObject>();
        private List<SqlObject> lstSql = new List<SqlObject>();
        private StringBuilder tempSql = new StringBuilder();
        private StringBuilder sbSql = new StringBuilder();

        /// <summary>
        /// Resolved through the service helper once, when this report instance is constructed.
        /// </summary>
        private IDBService service = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
        #endregion

        #region 生成框架
        /// <summary>
        /// 在此可以设置智能报表的属性
        /// </summary>
        public override void Initialize()
        {
            // Both the main and the detail report type are set to summary, and the report name is
            // a localized resource shown in the user's locale.
            base.ReportProperty.ReportType = ReportType.REPORTTYPE_SUMMARY;
            base.ReportProperty.DetailReportType = ReportType.REPORTTYPE_SUMMARY;
            base.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("门店收退货汇总表", "016003000000336", SubSystemType.SCM),base.Context.UserLocale.LCID);

            // Inherited setup helpers run in this order before base.Initialize. The SQL below
            // works on the inherited table names tmpFullTbl, tmpRptTbl, tmpRptGbTbl and
            // tmpListTbl.
            SetDecimalControl();
            CreateDataTable();
            CreateFullTbl();
            CreateListTbl();
            CreateDataTableGb();
            RegisterRptBill();

            base.Initialize();
        }

        /// <summary>
        /// 设置动态表头部
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Title building is delegated unchanged to the inherited helper with the same filter.
            return BuildRptTitle(filter);
        }

        /// <summary>
        /// 设置表头动态列。
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {

            // SetSumFilter must run before BuildRptHeader, because the column set depends on
            // summaryBasis. This call is the only place in the class that assigns summaryBasis and
            // onlyShowSummary, and BuilderReportSqlAndTempTable later relies on both.
            SetSumFilter(filter);

            return BuildRptHeader(filter);
        }

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // The summary basis used below is the one SetSumFilter last stored, or the
            // material-type default if the header was never built.
            this.SetFilter(filter);
            StringBuilder strSql = new StringBuilder();

            #region 生成默认汇总依据排序字段
            // Every sort list begins with FORDERBY and ends with FMATERIALNUMBER_H. Subtotal rows
            // carry the marker 'ZZZZZZZZZZZW' there, so within the same group they follow detail
            // rows whose material numbers compare lower. If the basis matches no case, sumOrderby
            // keeps its previous value.
            switch (summaryBasis)
            {
                case SendReceiveRptEnums.Enu_SummaryBasis.KdMtrlType://物料类别
                    sumOrderby = "FORDERBY,FMATERIALTYPENAME,FMATERIALNUMBER_H";
                    break;

                case SendReceiveRptEnums.Enu_SummaryBasis.KdStkAndDeptAndMt://仓库+部门+物料类别
                    sumOrderby = "FORDERBY,FMATERIALTYPENAME,FSTOCKNUMBER,FDEPTNUMBER,FMATERIALNUMBER_H";
                    break;

                case SendReceiveRptEnums.Enu_SummaryBasis.KdStockAndDept://仓库+部门
                    sumOrderby = "FORDERBY,FSTOCKNUMBER,FDEPTNUMBER,FMATERIALNUMBER_H";
                    break;
            }
            // For the stock-plus-department basis this gives "ROW_NUMBER() OVER(ORDER BY
            // FORDERBY,FSTOCKNUMBER,FDEPTNUMBER,FMATERIALNUMBER_H ) FIDENTITYID", which becomes
            // the row-number column of the result table.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);
            #endregion

            // Fills tmpRptTbl from tmpFullTbl, or returns early when no stock organization is
            // given. It must finish before the grouping step reads tmpRptTbl.
            GetRptData(filter);

            StringBuilder finalSql = new StringBuilder();
            List<SqlObject> finalSqlList = new List<SqlObject>();

            // With a non-blank stock organization, the grouping pipeline runs and its output is
            // copied with sorting and the optional summary filter. Without one, the copy in the
            // else branch reads tmpRptGbTbl as it stands, with no grouping, WHERE, ORDER BY or
            // truncation.
            if (filter.FilterParameter.CustomFilter["StockOrgId"] != null
                && filter.FilterParameter.CustomFilter["StockOrgId"].ToString() != "")
            {
                this.lstSql.Clear();

                // 生成分组统计表数据 后面的查询、汇总查询做数据来源
                GetGroupbySql2();

                // 生成SQL写入“临时表”
                finalSql.Clear();
                // The group table's FINQTY, FINPRICE, FOUTQTY and FOUTPRICE are renamed here to
                // FBASEINQTY, FBASEINPRICE, FBASEOUTQTY and FBASEOUTPRICE. These aliases, together
                // with FINAMOUNT and FOUTAMOUNT, must match the keys added in BuildRptHeader.
                finalSql.AppendLine(" SELECT FMATERIALNUMBER,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPENAME,");
                finalSql.AppendLine(" FSTOCKNAME,FDEPTNAME,FSTOCKUNITNAME,FINQTY FBASEINQTY,FINPRICE FBASEINPRICE,");
                finalSql.AppendLine(" FINAMOUNT,FOUTQTY FBASEOUTQTY,FOUTPRICE FBASEOUTPRICE,FOUTAMOUNT,");
                finalSql.AppendLine(" FQtyDecimal,FPriceDecimal,FAmountDecimal");
                // SELECT ... INTO creates tableName, the framework's result table. FIDENTITYID
                // numbers the copied rows by sumOrderby.
                finalSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, tmpRptGbTbl));
                if (this.onlyShowSummary)
                {
                    // Keeps only subtotal ('ZZZZZZZZZZZW') and grand-total ('ZZZZZZZZZZZZ') rows.
                    // Detail rows carry their own material number in FMATERIALNUMBER_H and are
                    // dropped.
                    finalSql.AppendLine(" WHERE FMATERIALNUMBER_H IN ('ZZZZZZZZZZZW','ZZZZZZZZZZZZ')");
                }
                //根据明细样式设置sql
                switch (this.summaryBasis)
                {
                    // These ORDER BY lists repeat the sumOrderby choice for each basis, so the
                    // statement's ordering agrees with the FIDENTITYID numbering.
                    case SendReceiveRptEnums.Enu_SummaryBasis.KdMtrlType://物料类别
                        finalSql.AppendLine(string.Format(" {0}", "ORDER BY FORDERBY,FMATERIALTYPENAME,FMATERIALNUMBER_H"));
                        break;

                    case SendReceiveRptEnums.Enu_SummaryBasis.KdStkAndDeptAndMt://仓库+部门+物料类别
                        finalSql.AppendLine(string.Format(" {0}", "ORDER BY FORDERBY,FMATERIALTYPENAME,FSTOCKNUMBER,FDEPTNUMBER,FMATERIALNUMBER_H"));
                        break;

                    case SendReceiveRptEnums.Enu_SummaryBasis.KdStockAndDept://仓库+部门
                        finalSql.AppendLine(string.Format(" {0}", "ORDER BY FORDERBY,FSTOCKNUMBER,FDEPTNUMBER,FMATERIALNUMBER_H"));
                        break;
                }
                finalSqlList.Add(new SqlObject(finalSql.ToString(), new List<SqlParam>()));

                // 删除临时表数据
                finalSql.Clear();
                // Runs in the same batch, after the copy, so the work tables are emptied only once
                // the result table holds the rows. The next build then starts from empty work
                // tables.
                finalSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", this.tmpRptGbTbl)); // 明细表 
                finalSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", this.tmpRptTbl)); // 汇总表
                finalSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", this.tmpFullTbl)); // 全量表
                finalSql.AppendLine(string.Format(" TRUNCATE TABLE {0} ", this.tmpListTbl)); // 分页临时表
                finalSqlList.Add(new SqlObject(finalSql.ToString(), new List<SqlParam>()));

                finalSql.Clear();
                // Executes the copy and the truncation as one batch, in the order they were added.
                DBUtils.ExecuteBatch(this.Context, finalSqlList);
            }
            else
            {
                // 生成SQL写入“临时表”
                finalSql.Clear();
                finalSql.AppendLine(" SELECT FMATERIALNUMBER,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPENAME,");
                finalSql.AppendLine(" FSTOCKNAME,FDEPTNAME,FSTOCKUNITNAME,FINQTY FBASEINQTY,FINPRICE FBASEINPRICE,");
                finalSql.AppendLine(" FINAMOUNT,FOUTQTY FBASEOUTQTY,FOUTPRICE FBASEOUTPRICE,FOUTAMOUNT,");
                finalSql.AppendLine(" FQtyDecimal,FPriceDecimal,FAmountDecimal");
                finalSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, tmpRptGbTbl));
                // Same column list and aliases as the branch above, so the result table has
                // identical columns in both cases.
                finalSqlList.Add(new SqlObject(finalSql.ToString(), new List<SqlParam>()));

                finalSql.Clear();
                DBUtils.ExecuteBatch(this.Context, finalSqlList);
            }

            lstSql.Clear();
        }

        /// <summary>
        /// 生成报表数据
        /// </summary>
        /// <param name="filter"></param>
        public void GetRptData(IRptParams filter)
        {
            // The custom filter object carries the StockOrgId key checked below.
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;

            // A refresh empties the precomputed data through the inherited helper first, even when
            // no stock organization is set afterwards.
            if (filter.IsRefresh)
            {
                //清空账先计算表数据
                this.TrunCateFullData();
            }


            // Without a non-blank StockOrgId nothing more happens, so tmpRptTbl gets no rows.
            // BuilderReportSqlAndTempTable checks the same key and then skips the grouping step.
            if (customFilter["StockOrgId"] == null || string.IsNullOrWhiteSpace(customFilter["StockOrgId"].ToString())) return;
            // The filter text is stored before the inherited loaders below run.
            stkOrgIdCollect = customFilter["StockOrgId"].ToString();

            // Organization and page data are loaded only when the inherited cache list is null or
            // empty. With cached data that load is skipped and only the detail copy runs.
            if (base.CacheDataList == null || base.CacheDataList.Count == 0)
            {
                // 获取组织数据源并添加库存组织数据
                this.GetOrgDate();

                // 获取分页数据
                this.GetPageDt(filter);
            }

            // Runs on every call that has a stock organization, moving rows from tmpFullTbl into
            // tmpRptTbl.
            GetDetailDataSql();
        }
        #endregion

        #region 数据逻辑
        /// <summary>
        /// 提取数据
        /// </summary>
        private void GetDetailDataSql()
        {
            StringBuilder strSql = new StringBuilder();

            // The target column list includes the text from GetRptFieldSql, and INSERT ... SELECT
            // matches columns by position. The SELECT list below must therefore stay in the same
            // order as that helper's fields; a change on one side alone breaks the match.
            strSql.AppendLine(string.Format(" INSERT INTO {0} ( ", this.tmpRptTbl));
            strSql.AppendLine(" FGUID,FSTOREURNUM,FSTOREURNOM,FSTOCKORGID,FOWNERTYPEID,FOWNERID,FMATERIALNO, ");
            strSql.AppendLine(GetRptFieldSql()); // 报表字段
            strSql.AppendLine(",FPriceDecimal,FAmountDecimal,FQtyDecimal");
            strSql.AppendLine(" ) ");
            strSql.AppendLine(" SELECT ");
            // 报表字段
            strSql.AppendLine(" NEWID() AS FGUID,TMS.FSTOREURNUM AS FSTOREURNUM,TMS.FSTOREURNOM AS FSTOREURNOM, ");
            strSql.AppendLine(" T1.FSTOCKORGID,T1.FOWNERTYPEID,T1.FOWNERID,TM.FNUMBER AS FMATERIALNO,T1.FORDERBY, ");
            // Unit precisions fall back to 0, and price and amount digits to 2, when the joined
            // unit or currency row is missing.
            strSql.AppendLine(" ISNULL(TUB.FPRECISION,0) AS FBASEUNITPRE, ");
            strSql.AppendLine(" ISNULL(TUS.FPRECISION,0) AS FSTOCKUNITPRE, ");
            strSql.AppendLine(" ISNULL(TUA.FPRECISION,0) AS FSECUNITPRE, ");
            strSql.AppendLine(" ISNULL(TCU.FPRICEDIGITS,2) AS FPRICEPRE,ISNULL(TCU.FAMOUNTDIGITS,2) FAMOUNTPRE,T1.FSTOCKIO,T1.FIOPRICE,T1.FIOAMOUNT, ");
            strSql.AppendLine(" T1.FMATERIALID,TM.FNUMBER AS FMATERIALNUMBER,TML.FNAME AS FMATERIALNAME,TML.FSPECIFICATION AS FMATERIALMODEL, ");
            strSql.AppendLine(" T1.FAUXPROPID,' ' AS FAUXPROP,T1.FDATE,T1.FCREATEDATE,T1.FLOTNO, ");
            strSql.AppendLine(" ISNULL(TMTL.FNAME,'') AS FMATERIALTYPENAME,ISNULL(TMT.FCATEGORYID,0) AS FMATERIALTYPEID, ");
            strSql.AppendLine(" T1.FSTOCKID,TBS.FNUMBER AS FSTOCKNUMBER,TBSL.FNAME AS FSTOCKNAME,T1.FSTOCKLOCID, ");
            strSql.AppendLine(" T1.FSTOCKSTATUSID,TBSS.FNUMBER AS FSTOCKSTATUSNUMBER,TBSSL.FNAME AS FSTOCKSTATUSNAME, ");
            strSql.AppendLine(" T1.FDEPTID, TDP.FNUMBER FDEPTNUMBER, TDPL.FNAME FDEPTNAME, '' FDEPTSTATUSID, '' FDEPTSTATUSNUMBER, '' FDEPTSTATUSNAME, ");
            strSql.AppendLine(" T1.FFORMID,T1.FBILLNAME,T1.FBILLID,T1.FBILLNO,T1.FBILLTYPE,TBTL.FNAME AS FBILLTYPENAME, ");
            strSql.AppendLine(" TMB.FBASEUNITID AS FBASEUNITID,TULB.FNAME AS FBASEUNITNAME, ");
            strSql.AppendLine(" TMS.FSTOREUNITID AS FSTOCKUNITID,TULS.FNAME AS FSTOCKUNITNAME, ");
            strSql.AppendLine(" TMS.FAUXUNITID AS FSECUNITID,TULA.FNAME AS FSECUNITNAME, ");
            // Stock-unit quantities and prices, secondary-unit prices, the opening amount and
            // every closing (JC) column are written as literal 0. The base-unit and secondary
            // quantities, the base prices and the in and out amounts come from the source rows.
            strSql.AppendLine(" T1.FBASEQCQTY,T1.FBASEQCPRICE,0 AS FSTOCKQCQTY,0 AS FSTOCKQCPRICE,T1.FSECQCQTY,0 AS FSECQCPRICE,0 AS FQCAMOUNT, ");
            strSql.AppendLine(" T1.FBASEINQTY,T1.FBASEINPRICE,0 AS FSTOCKINQTY,0 AS FSTOCKINPRICE,T1.FSECINQTY,0 AS FSECINPRICE,FINAMOUNT, ");
            strSql.AppendLine(" T1.FBASEOUTQTY,T1.FBASEOUTPRICE,0 AS FSTOCKOUTQTY,0 AS FSTOCKOUTPRICE,T1.FSECOUTQTY,0 AS FSECOUTPRICE,FOUTAMOUNT, ");
            strSql.AppendLine(" 0 AS FBASEJCQTY,0 AS FBASEJCPRICE,0 AS FSTOCKJCQTY,0 AS FSTOCKJCPRICE,0 AS FSECJCQTY,0 AS FSECJCPRICE,0 AS FJCAMOUNT ");
            strSql.AppendLine(",T1.FPriceDecimal,T1.FAmountDecimal,T1.FQtyDecimal");
            strSql.AppendLine(string.Format(" FROM {0} T1 ", this.tmpFullTbl));
            // The INNER JOINs drop any source row that lacks a material, stock, material base or
            // material stock record, a material name in the user's locale, or base and stock unit
            // names in that locale. Department, category, bill type, stock status, owner and
            // currency are LEFT JOINs and may be NULL.
            strSql.AppendLine(" INNER JOIN T_BD_MATERIAL TM ON T1.FMATERIALID=TM.FMATERIALID ");
            strSql.AppendLine(" INNER JOIN T_BD_STOCK TBS ON T1.FSTOCKID=TBS.FSTOCKID ");
            strSql.AppendLine(" LEFT JOIN T_BD_DEPARTMENT TDP ON T1.FDEPTID=TDP.FDEPTID ");
            strSql.AppendLine(" INNER JOIN T_BD_MATERIALBASE TMB ON T1.FMATERIALID=TMB.FMATERIALID ");
            // The user's locale id is formatted into the SQL text as a number for each localized
            // join.
            strSql.AppendLine(string.Format(" INNER JOIN T_BD_MATERIAL_L TML ON T1.FMATERIALID=TML.FMATERIALID AND TML.FLOCALEID={0} ", base.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine(" INNER JOIN T_BD_MATERIALSTOCK TMS ON T1.FMATERIALID=TMS.FMATERIALID ");
            strSql.AppendLine(" LEFT JOIN T_BD_MATERIALCATEGORY TMT ON TMB.FCATEGORYID=TMT.FCATEGORYID ");
            strSql.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIALCATEGORY_L TMTL ON TMT.FCATEGORYID=TMTL.FCATEGORYID AND TMTL.FLOCALEID={0} ", base.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine(string.Format(" LEFT JOIN T_BAS_BILLTYPE_L TBTL ON T1.FBILLTYPE=TBTL.FBILLTYPEID AND TBTL.FLOCALEID={0} ", base.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine(string.Format(" LEFT JOIN V_ITEMCLASS_OWNER_L TOWNERL ON T1.FOWNERID=TOWNERL.FITEMID AND TOWNERL.FLOCALEID={0} ", base.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine(string.Format(" LEFT JOIN T_BD_STOCK_L TBSL ON T1.FSTOCKID=TBSL.FSTOCKID AND TBSL.FLOCALEID={0} ", base.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine(string.Format(" LEFT JOIN T_BD_DEPARTMENT_L TDPL ON T1.FDEPTID=TDPL.FDEPTID AND TDPL.FLOCALEID={0} ", base.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine(" LEFT JOIN T_BD_STOCKSTATUS TBSS ON T1.FSTOCKSTATUSID=TBSS.FSTOCKSTATUSID ");
            strSql.AppendLine(string.Format(" LEFT JOIN T_BD_STOCKSTATUS_L TBSSL ON TBSS.FSTOCKSTATUSID=TBSSL.FSTOCKSTATUSID AND TBSSL.FLOCALEID={0} ", base.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine(" LEFT JOIN T_BD_UNIT TUB ON TMB.FBASEUNITID=TUB.FUNITID ");
            strSql.AppendLine(" LEFT JOIN T_BD_UNIT TUS ON TMS.FSTOREUNITID=TUS.FUNITID ");
            strSql.AppendLine(" LEFT JOIN T_BD_UNIT TUA ON TMS.FAUXUNITID=TUA.FUNITID ");
            strSql.AppendLine(string.Format(" INNER JOIN T_BD_UNIT_L TULB ON TMB.FBASEUNITID=TULB.FUNITID AND TULB.FLOCALEID={0} ", base.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine(string.Format(" INNER JOIN T_BD_UNIT_L TULS ON TMS.FSTOREUNITID=TULS.FUNITID AND TULS.FLOCALEID={0} ", base.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine(string.Format(" LEFT JOIN T_BD_UNIT_L TULA ON TMS.FAUXUNITID=TULA.FUNITID AND TULA.FLOCALEID={0} ", base.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine(" LEFT JOIN T_BD_CURRENCY TCU ON T1.FCURRID=TCU.FCURRENCYID ");
            // Only source rows whose FORDERBY is -200 or 0 are copied.
            strSql.AppendLine(string.Format(" WHERE T1.FORDERBY IN (-200,0)"));
            // The same command text then deletes every row from tmpFullTbl, so after it runs the
            // copied rows exist only in tmpRptTbl.
            strSql.AppendLine(string.Format(" DELETE FROM {0} ", this.tmpFullTbl));

            DBUtils.Execute(this.Context, strSql.ToString());
        }

        /// <summary>
        /// 关闭智能报表的实例，释放资源
        /// </summary>
        public override void CloseReportInstance()
        {
            // The temporary tables are dropped before the base instance closes.
            this.DropTmpTbl();

            base.CloseReportInstance();
        }
        #endregion

        #region 辅助逻辑
        /// <summary>
        /// 设置汇总过滤参数
        /// </summary>
        /// <param name="filter">过滤参数，如有参数中没有这个属性，可要求客户打补丁</param>
        private void SetSumFilter(IRptParams filter)
        {
            // Convert.ToBoolean returns false for a null value, so a missing OnlyShowSummary shows
            // all rows.
            this.onlyShowSummary = Convert.ToBoolean(filter.FilterParameter.CustomFilter["OnlyShowSummary"]);

            // A null or blank SummaryBasis falls back to material type. Otherwise the value is
            // converted to int and cast to the enum without a range check, so an unlisted number
            // reaches the default header branch. Text that is not numeric makes Convert.ToInt32
            // throw.
            if (filter.FilterParameter.CustomFilter["SummaryBasis"] != null
                && filter.FilterParameter.CustomFilter["SummaryBasis"].ToString().Trim().Length > 0)
            {
                this.summaryBasis = (SendReceiveRptEnums.Enu_SummaryBasis)Convert.ToInt32(filter.FilterParameter.CustomFilter["SummaryBasis"]);
            }
            else
            {
                this.summaryBasis = SendReceiveRptEnums.Enu_SummaryBasis.KdMtrlType;
            }
        }

        /// <summary>
        /// 返回报表表头
        /// </summary>
        /// <returns></returns>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            // Key columns depend on the basis. Material type shows the type column; stock plus
            // department shows stock and department but no type; the combined basis shows all
            // three. Any other value gets only number, name and model.
            switch (this.summaryBasis)
            {
                case SendReceiveRptEnums.Enu_SummaryBasis.KdMtrlType:  //物料类别
                    //汇总依据：物料类别
                    header.AddChild("FMATERIALNUMBER", new LocaleValue(ResManager.LoadKDString("物料编码", "016053000000034", SubSystemType.SCM),base.Context.UserLocale.LCID));
                    header.AddChild("FMATERIALNAME", new LocaleValue(ResManager.LoadKDString("物料名称", "016053000000035", SubSystemType.SCM),base.Context.UserLocale.LCID));
                    header.AddChild("FMATERIALMODEL", new LocaleValue(ResManager.LoadKDString("规格型号", "016003000000046", SubSystemType.SCM),base.Context.UserLocale.LCID));
                    header.AddChild("FMATERIALTYPENAME", new LocaleValue(ResManager.LoadKDString("物料类别", "016003000000141", SubSystemType.SCM),base.Context.UserLocale.LCID));
                    break;

                case SendReceiveRptEnums.Enu_SummaryBasis.KdStockAndDept:
                    //汇总依据：仓库+部门
                    header.AddChild("FMATERIALNUMBER", new LocaleValue(ResManager.LoadKDString("物料编码", "016053000000034", SubSystemType.SCM),base.Context.UserLocale.LCID));
                    header.AddChild("FMATERIALNAME", new LocaleValue(ResManager.LoadKDString("物料名称", "016053000000035", SubSystemType.SCM),base.Context.UserLocale.LCID));
                    header.AddChild("FMATERIALMODEL", new LocaleValue(ResManager.LoadKDString("规格型号", "016003000000046", SubSystemType.SCM),base.Context.UserLocale.LCID));
                    header.AddChild("FSTOCKNAME", new LocaleValue(ResManager.LoadKDString("仓库", "016003000000223", SubSystemType.SCM),base.Context.UserLocale.LCID));//仓库
                    header.AddChild("FDEPTNAME", new LocaleValue(ResManager.LoadKDString("部门", "016003000000337", SubSystemType.SCM),base.Context.UserLocale.LCID));
                    break;

                case SendReceiveRptEnums.Enu_SummaryBasis.KdStkAndDeptAndMt://仓库+部门+物料类别
                    header.AddChild("FMATERIALNUMBER", new LocaleValue(ResManager.LoadKDString("物料编码", "016053000000034", SubSystemType.SCM),base.Context.UserLocale.LCID));
                    header.AddChild("FMATERIALNAME", new LocaleValue(ResManager.LoadKDString("物料名称", "016053000000035", SubSystemType.SCM),base.Context.UserLocale.LCID));
                    header.AddChild("FMATERIALMODEL", new LocaleValue(ResManager.LoadKDString("规格型号", "016003000000046", SubSystemType.SCM),base.Context.UserLocale.LCID));
                    header.AddChild("FMATERIALTYPENAME", new LocaleValue(ResManager.LoadKDString("物料类别", "016003000000141", SubSystemType.SCM),base.Context.UserLocale.LCID));
                    header.AddChild("FSTOCKNAME", new LocaleValue(ResManager.LoadKDString("仓库", "016003000000223", SubSystemType.SCM),base.Context.UserLocale.LCID));//仓库
                    header.AddChild("FDEPTNAME", new LocaleValue(ResManager.LoadKDString("部门", "016003000000337", SubSystemType.SCM),base.Context.UserLocale.LCID));
                    break;

                default:
                    header.AddChild("FMATERIALNUMBER", new LocaleValue(ResManager.LoadKDString("物料编码", "016053000000034", SubSystemType.SCM),base.Context.UserLocale.LCID));
                    header.AddChild("FMATERIALNAME", new LocaleValue(ResManager.LoadKDString("物料名称", "016053000000035", SubSystemType.SCM),base.Context.UserLocale.LCID));
                    header.AddChild("FMATERIALMODEL", new LocaleValue(ResManager.LoadKDString("规格型号", "016003000000046", SubSystemType.SCM),base.Context.UserLocale.LCID));
                    break;
            }
            // Added after the switch, so the stock unit column appears for every basis.
            header.AddChild("FSTOCKUNITNAME", new LocaleValue(ResManager.LoadKDString("库存单位", "016003000000175", SubSystemType.SCM),base.Context.UserLocale.LCID));

            // An unnamed parent header groups receipt quantity, price and amount under one
            // caption. Quantity is typed decimal while price and amount are money, and each key
            // matches an alias in the final SELECT INTO.
            ListHeader storeInParent = header.AddChild();//门店收货
            storeInParent.Caption = new LocaleValue(ResManager.LoadKDString("门店收货", "016003000000182", SubSystemType.SCM),base.Context.UserLocale.LCID);//门店收货
            storeInParent.AddChild("FBASEINQTY", new LocaleValue(ResManager.LoadKDString("数量", "016053000000038", SubSystemType.SCM),base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);//数量
            storeInParent.AddChild("FBASEINPRICE", new LocaleValue(ResManager.LoadKDString("单价", "016003000000168", SubSystemType.SCM),base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);//单价
            storeInParent.AddChild("FINAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM),base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);//金额

            // The mirror group for returns, keyed to FBASEOUTQTY, FBASEOUTPRICE and FOUTAMOUNT.
            ListHeader storeOutParent = header.AddChild();//门店退货
            storeOutParent.Caption = new LocaleValue(ResManager.LoadKDString("门店退货", "016003000000189", SubSystemType.SCM),base.Context.UserLocale.LCID);//门店退货
            storeOutParent.AddChild("FBASEOUTQTY", new LocaleValue(ResManager.LoadKDString("数量", "016053000000038", SubSystemType.SCM),base.Context.UserLocale.LCID), SqlStorageType.Sqldecimal, true);//数量
            storeOutParent.AddChild("FBASEOUTPRICE", new LocaleValue(ResManager.LoadKDString("单价", "016003000000168", SubSystemType.SCM),base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);//单价
            storeOutParent.AddChild("FOUTAMOUNT", new LocaleValue(ResManager.LoadKDString("金额", "016003000000180", SubSystemType.SCM),base.Context.UserLocale.LCID), SqlStorageType.SqlMoney, true);//金额
            return header;
        }
        #endregion

        /// <summary>
        /// Builds tmpRptGbTbl from tmpRptTbl in one batch, where each statement reads rows inserted
        /// by earlier ones. FORDERBY 9494 marks per-key sums, 1414 their merge, 1717 the displayed
        /// detail and subtotal rows, and 99999999 the grand total. The 9494 and 1414 rows are
        /// deleted before the batch ends, and the statement order must be kept.
        /// </summary>
        protected void GetGroupbySql2()
        {
            StringBuilder strSql = new StringBuilder();
            List<SqlObject> lstSqlB = new List<SqlObject>();
            strSql.Clear();

            #region 明细值
            // Receipt-only source rows (in quantity above 0, return quantity exactly 0) are summed
            // per material, stock, department and stock unit. Their return side is written as 0,
            // and prices start at 0 for the later update.
            strSql.AppendLine(string.Format(" INSERT INTO {0} ", tmpRptGbTbl));
            strSql.AppendLine("(FGUID,FORDERBY,FMATERIALNUMBER,FMATERIALNUMBER_H,");
            strSql.AppendLine("FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPENAME,");
            strSql.AppendLine("FSTOCKNUMBER,FSTOCKNAME,FDEPTNUMBER,FDEPTNAME,");
            strSql.AppendLine("FSTOCKUNITNAME,FINQTY,FINAMOUNT,FINPRICE,");
            strSql.AppendLine("FOUTQTY,FOUTAMOUNT,FOUTPRICE)");
            strSql.AppendLine("SELECT NEWID(),9494 FORDERBY,FMATERIALNUMBER,FMATERIALNUMBER FMATERIALNUMBER_H,");
            strSql.AppendLine("FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPENAME,");
            strSql.AppendLine("FSTOCKNUMBER,FSTOCKNAME,FDEPTNUMBER,FDEPTNAME,");
            strSql.AppendLine("FSTOCKUNITNAME,SUM(FBASEINQTY) FINQTY,SUM(FINAMOUNT) FINAMOUNT,0 FINPRICE,");
            strSql.AppendLine("0 FOUTQTY,0 FOUTAMOUNT,0 FOUTPRICE");
            strSql.AppendLine(string.Format("FROM {0}", tmpRptTbl));
            strSql.AppendLine("WHERE FBASEINQTY>0 AND FBASEOUTQTY=0");
            strSql.AppendLine("GROUP BY FMATERIALNUMBER,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPENAME,");
            strSql.AppendLine("FSTOCKNUMBER,FSTOCKNAME,FDEPTNUMBER,FDEPTNAME,FSTOCKUNITNAME");
            lstSqlB.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            strSql.Clear();

            // The mirror case: return-only rows (return quantity above 0, in quantity exactly 0)
            // summed per the same key, with the receipt side written as 0.
            strSql.AppendLine(string.Format(" INSERT INTO {0} ", tmpRptGbTbl));
            strSql.AppendLine("(FGUID,FORDERBY,FMATERIALNUMBER,FMATERIALNUMBER_H,");
            strSql.AppendLine("FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPENAME,");
            strSql.AppendLine("FSTOCKNUMBER,FSTOCKNAME,FDEPTNUMBER,FDEPTNAME,");
            strSql.AppendLine("FSTOCKUNITNAME,FINQTY,FINAMOUNT,FINPRICE,");
            strSql.AppendLine("FOUTQTY,FOUTAMOUNT,FOUTPRICE)");
            strSql.AppendLine("SELECT NEWID(),9494 FORDERBY,FMATERIALNUMBER,FMATERIALNUMBER FMATERIALNUMBER_H,");
            strSql.AppendLine("FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPENAME,");
            strSql.AppendLine("FSTOCKNUMBER,FSTOCKNAME,FDEPTNUMBER,FDEPTNAME,");
            strSql.AppendLine("FSTOCKUNITNAME,0 FINQTY,0 FINAMOUNT,0 FINPRICE,");
            strSql.AppendLine("SUM(FBASEOUTQTY) FOUTQTY,SUM(FOUTAMOUNT) FOUTAMOUNT,0 FOUTPRICE");
            strSql.AppendLine(string.Format("FROM {0}", tmpRptTbl));
            strSql.AppendLine("WHERE FBASEOUTQTY>0 AND FBASEINQTY=0");
            strSql.AppendLine("GROUP BY FMATERIALNUMBER,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPENAME,");
            strSql.AppendLine("FSTOCKNUMBER,FSTOCKNAME,FDEPTNUMBER,FDEPTNAME,FSTOCKUNITNAME");
            lstSqlB.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            strSql.Clear();

            // Rows with both quantities above 0 keep both sums. Source rows matching none of the
            // three filters, such as all-zero or negative quantities, never reach the report.
            strSql.AppendLine(string.Format(" INSERT INTO {0} ", tmpRptGbTbl));
            strSql.AppendLine("(FGUID,FORDERBY,FMATERIALNUMBER,FMATERIALNUMBER_H,");
            strSql.AppendLine("FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPENAME,");
            strSql.AppendLine("FSTOCKNUMBER,FSTOCKNAME,FDEPTNUMBER,FDEPTNAME,");
            strSql.AppendLine("FSTOCKUNITNAME,FINQTY,FINAMOUNT,FINPRICE,");
            strSql.AppendLine("FOUTQTY,FOUTAMOUNT,FOUTPRICE)");
            strSql.AppendLine("SELECT NEWID(),9494 FORDERBY,FMATERIALNUMBER,FMATERIALNUMBER FMATERIALNUMBER_H,");
            strSql.AppendLine("FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPENAME,");
            strSql.AppendLine("FSTOCKNUMBER,FSTOCKNAME,FDEPTNUMBER,FDEPTNAME,");
            strSql.AppendLine("FSTOCKUNITNAME,SUM(FBASEINQTY) FINQTY,SUM(FINAMOUNT) FINAMOUNT,0 FINPRICE,");
            strSql.AppendLine("SUM(FBASEOUTQTY) FOUTQTY,SUM(FOUTAMOUNT) FOUTAMOUNT,0 FOUTPRICE");
            strSql.AppendLine(string.Format("FROM {0}", tmpRptTbl));
            strSql.AppendLine("WHERE FBASEOUTQTY>0 AND FBASEINQTY>0");
            strSql.AppendLine("GROUP BY FMATERIALNUMBER,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPENAME,");
            strSql.AppendLine("FSTOCKNUMBER,FSTOCKNAME,FDEPTNUMBER,FDEPTNAME,FSTOCKUNITNAME");
            lstSqlB.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            strSql.Clear();

            // Merges the three 9494 sets into one 1414 row per key. Example: for one material,
            // stock and department, a receipt-only group of 10 worth 500 and a return-only group
            // of 2 worth 100 become one row with in 10/500 and out 2/100.
            strSql.AppendLine(string.Format(" INSERT INTO {0} ", tmpRptGbTbl));
            strSql.AppendLine("(FGUID,FORDERBY,FMATERIALNUMBER,FMATERIALNUMBER_H,");
            strSql.AppendLine("FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPENAME,");
            strSql.AppendLine("FSTOCKNUMBER,FSTOCKNAME,FDEPTNUMBER,FDEPTNAME,");
            strSql.AppendLine("FSTOCKUNITNAME,FINQTY,FINAMOUNT,FINPRICE,");
            strSql.AppendLine("FOUTQTY,FOUTAMOUNT,FOUTPRICE)");
            strSql.AppendLine("SELECT NEWID(),1414 FORDERBY,FMATERIALNUMBER,FMATERIALNUMBER FMATERIALNUMBER_H,");
            strSql.AppendLine("FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPENAME,");
            strSql.AppendLine("FSTOCKNUMBER,FSTOCKNAME,FDEPTNUMBER,FDEPTNAME,");
            strSql.AppendLine("FSTOCKUNITNAME,SUM(FINQTY) FINQTY,SUM(FINAMOUNT) FINAMOUNT,0 FINPRICE,");
            strSql.AppendLine("SUM(FOUTQTY) FOUTQTY,SUM(FOUTAMOUNT) FOUTAMOUNT,0 FOUTPRICE");
            strSql.AppendLine(string.Format("FROM {0}", tmpRptGbTbl));
            strSql.AppendLine("WHERE FORDERBY=9494");
            strSql.AppendLine("GROUP BY FMATERIALNUMBER,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPENAME,");
            strSql.AppendLine("FSTOCKNUMBER,FSTOCKNAME,FDEPTNUMBER,FDEPTNAME,FSTOCKUNITNAME");
            lstSqlB.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            strSql.Clear();

            switch (this.summaryBasis)
            {
                #region case 1
                // Material type: detail rows drop stock and department, so a material received
                // into two stocks becomes one 1717 line. Its stock and department columns stay
                // NULL.
                case SendReceiveRptEnums.Enu_SummaryBasis.KdMtrlType:
                    strSql.AppendLine(string.Format(" INSERT INTO {0} ", tmpRptGbTbl));
                    strSql.AppendLine("(FGUID,FORDERBY,FMATERIALNUMBER,FMATERIALNUMBER_H,");
                    strSql.AppendLine("FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPENAME,FSTOCKUNITNAME,");
                    strSql.AppendLine("FINQTY,FINAMOUNT,FINPRICE,");
                    strSql.AppendLine("FOUTQTY,FOUTAMOUNT,FOUTPRICE)");
                    strSql.AppendLine("SELECT NEWID(),1717 FORDERBY,FMATERIALNUMBER,FMATERIALNUMBER FMATERIALNUMBER_H,");
                    strSql.AppendLine("FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPENAME,FSTOCKUNITNAME,");
                    strSql.AppendLine("SUM(FINQTY) FINQTY,SUM(FINAMOUNT) FINAMOUNT,0 FINPRICE,");
                    strSql.AppendLine("SUM(FOUTQTY) FOUTQTY,SUM(FOUTAMOUNT) FOUTAMOUNT,0 FOUTPRICE");
                    strSql.AppendLine(string.Format("FROM {0}", tmpRptGbTbl));
                    strSql.AppendLine("WHERE FORDERBY=1414");
                    strSql.AppendLine("GROUP BY FMATERIALNUMBER,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPENAME,");
                    strSql.AppendLine("FSTOCKUNITNAME");

                    lstSqlB.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
                    strSql.Clear();
                    #region 小计单一
                    strSql.AppendLine(string.Format(" INSERT INTO {0} ", tmpRptGbTbl));
                    strSql.AppendLine("(FGUID,FORDERBY,FMATERIALNUMBER,FMATERIALNUMBER_H,");
                    strSql.AppendLine("FMATERIALTYPENAME,");
                    strSql.AppendLine("FINQTY,FINAMOUNT,FINPRICE,FPriceDecimal,FAmountDecimal,FQtyDecimal,");
                    strSql.AppendLine("FOUTQTY,FOUTAMOUNT,FOUTPRICE)");
                    // The whole SELECT fragment, including the subtotal label, is loaded as a
                    // localized resource, so any translation must keep its column list intact.
                    // Subtotals group by material type alone and write 2 into each decimal
                    // setting.
                    strSql.AppendLine(ResManager.LoadKDString("SELECT NEWID(),1717 FORDERBY,'小计' FMATERIALNUMBER,'ZZZZZZZZZZZW' FMATERIALNUMBER_H,", "016003000000338", SubSystemType.SCM));
                    strSql.AppendLine("FMATERIALTYPENAME,");
                    strSql.AppendLine("SUM(FINQTY) FINQTY,SUM(FINAMOUNT) FINAMOUNT,0 FINPRICE,2,2,2,");
                    strSql.AppendLine("SUM(FOUTQTY) FOUTQTY,SUM(FOUTAMOUNT) FOUTAMOUNT,0 FOUTPRICE");
                    strSql.AppendLine(string.Format("FROM {0}", tmpRptGbTbl));
                    strSql.AppendLine("WHERE FORDERBY=1414");
                    strSql.AppendLine("GROUP BY FMATERIALTYPENAME");
                    #endregion
                    lstSqlB.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
                    strSql.Clear();
                    break;
                #endregion

                #region case 3
                // Stock plus department: detail rows keep material, stock and department but leave
                // the type NULL. Subtotals are built per stock and department.
                case SendReceiveRptEnums.Enu_SummaryBasis.KdStockAndDept:
                    strSql.AppendLine(string.Format(" INSERT INTO {0} ", tmpRptGbTbl));
                    strSql.AppendLine("(FGUID,FORDERBY,FMATERIALNUMBER,FMATERIALNUMBER_H,");
                    strSql.AppendLine("FMATERIALNAME,FMATERIALMODEL,");
                    strSql.AppendLine("FSTOCKNUMBER,FSTOCKNAME,FDEPTNUMBER,FDEPTNAME,FSTOCKUNITNAME,");
                    strSql.AppendLine("FINQTY,FINAMOUNT,FINPRICE,");
                    strSql.AppendLine("FOUTQTY,FOUTAMOUNT,FOUTPRICE)");
                    strSql.AppendLine("SELECT NEWID(),1717 FORDERBY,FMATERIALNUMBER,FMATERIALNUMBER FMATERIALNUMBER_H,");
                    strSql.AppendLine("FMATERIALNAME,FMATERIALMODEL,FSTOCKNUMBER,FSTOCKNAME,");
                    strSql.AppendLine("FDEPTNUMBER,FDEPTNAME,FSTOCKUNITNAME,");
                    strSql.AppendLine("SUM(FINQTY) FINQTY,SUM(FINAMOUNT) FINAMOUNT,0 FINPRICE,");
                    strSql.AppendLine("SUM(FOUTQTY) FOUTQTY,SUM(FOUTAMOUNT) FOUTAMOUNT,0 FOUTPRICE");
                    strSql.AppendLine(string.Format("FROM {0}", tmpRptGbTbl));
                    strSql.AppendLine("WHERE FORDERBY=1414");
                    strSql.AppendLine("GROUP BY FMATERIALNUMBER,FMATERIALNAME,FMATERIALMODEL,FSTOCKNUMBER,FSTOCKNAME,FDEPTNUMBER,FDEPTNAME,");
                    strSql.AppendLine("FSTOCKUNITNAME --HAVING SUM(FINQTY)>0 AND SUM(FOUTQTY)>0");
                    lstSqlB.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
                    strSql.Clear();

                    #region 小计单一
                    strSql.AppendLine(string.Format(" INSERT INTO {0} ", tmpRptGbTbl));
                    strSql.AppendLine("(FGUID,FORDERBY,FMATERIALNUMBER,FMATERIALNUMBER_H,");
                    strSql.AppendLine("FSTOCKNUMBER,FSTOCKNAME,FDEPTNUMBER,FDEPTNAME,");
                    strSql.AppendLine("FINQTY,FINAMOUNT,FINPRICE,FPriceDecimal,FAmountDecimal,FQtyDecimal,");
                    strSql.AppendLine("FOUTQTY,FOUTAMOUNT,FOUTPRICE)");
                    // Same localized fragment as the material-type subtotal. Here the subtotal
                    // carries stock and department so it sorts inside its stock and department
                    // group.
                    strSql.AppendLine(ResManager.LoadKDString("SELECT NEWID(),1717 FORDERBY,'小计' FMATERIALNUMBER,'ZZZZZZZZZZZW' FMATERIALNUMBER_H,", "016003000000338", SubSystemType.SCM));
                    strSql.AppendLine("FSTOCKNUMBER,FSTOCKNAME,FDEPTNUMBER,FDEPTNAME,");
                    strSql.AppendLine("SUM(FINQTY) FINQTY,SUM(FINAMOUNT) FINAMOUNT,0 FINPRICE,2,2,2,");
                    strSql.AppendLine("SUM(FOUTQTY) FOUTQTY,SUM(FOUTAMOUNT) FOUTAMOUNT,0 FOUTPRICE");
                    strSql.AppendLine(string.Format("FROM {0}", tmpRptGbTbl));
                    strSql.AppendLine("WHERE FORDERBY=1414");
                    strSql.AppendLine("GROUP BY FSTOCKNUMBER,FSTOCKNAME,FDEPTNUMBER,FDEPTNAME");
                    #endregion
                    lstSqlB.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
                    strSql.Clear();
                    break;
                #endregion

                #region case 6
                // Combined basis: detail rows keep material type, stock and department. Subtotals
                // group by stock, department and type, matching the sort list
                // FORDERBY,FMATERIALTYPENAME,FSTOCKNUMBER,FDEPTNUMBER.
                case SendReceiveRptEnums.Enu_SummaryBasis.KdStkAndDeptAndMt:
                    strSql.AppendLine(string.Format(" INSERT INTO {0} ", tmpRptGbTbl));
                    strSql.AppendLine("(FGUID,FORDERBY,FMATERIALNUMBER,FMATERIALNUMBER_H,");
                    strSql.AppendLine("FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPENAME,");
                    strSql.AppendLine("FSTOCKNUMBER,FSTOCKNAME,FDEPTNUMBER,FDEPTNAME,FSTOCKUNITNAME,");
                    strSql.AppendLine("FINQTY,FINAMOUNT,FINPRICE,");
                    strSql.AppendLine("FOUTQTY,FOUTAMOUNT,FOUTPRICE)");
                    strSql.AppendLine("SELECT NEWID(),1717 FORDERBY,FMATERIALNUMBER,FMATERIALNUMBER FMATERIALNUMBER_H,");
                    strSql.AppendLine("FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPENAME,FSTOCKNUMBER,FSTOCKNAME,");
                    strSql.AppendLine("FDEPTNUMBER,FDEPTNAME,FSTOCKUNITNAME,");
                    strSql.AppendLine("SUM(FINQTY) FINQTY,SUM(FINAMOUNT) FINAMOUNT,0 FINPRICE,");
                    strSql.AppendLine("SUM(FOUTQTY) FOUTQTY,SUM(FOUTAMOUNT) FOUTAMOUNT,0 FOUTPRICE");
                    strSql.AppendLine(string.Format("FROM {0}", tmpRptGbTbl));
                    strSql.AppendLine("WHERE FORDERBY=1414");
                    strSql.AppendLine("GROUP BY FMATERIALNUMBER,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPENAME,FSTOCKNUMBER,FSTOCKNAME,FDEPTNUMBER,FDEPTNAME,");
                    strSql.AppendLine("FSTOCKUNITNAME --HAVING SUM(FINQTY)>0 AND SUM(FOUTQTY)>0");

                    lstSqlB.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
                    strSql.Clear();

                    #region 小计单一
                    strSql.AppendLine(string.Format(" INSERT INTO {0} ", tmpRptGbTbl));
                    strSql.AppendLine("(FGUID,FORDERBY,FMATERIALNUMBER,FMATERIALNUMBER_H,");
                    strSql.AppendLine("FSTOCKNUMBER,FSTOCKNAME,FDEPTNUMBER,FDEPTNAME,FMATERIALTYPENAME,");
                    strSql.AppendLine("FINQTY,FINAMOUNT,FINPRICE,FPriceDecimal,FAmountDecimal,FQtyDecimal,");
                    strSql.AppendLine("FOUTQTY,FOUTAMOUNT,FOUTPRICE)");
                    strSql.AppendLine(ResManager.LoadKDString("SELECT NEWID(),1717 FORDERBY,'小计' FMATERIALNUMBER,'ZZZZZZZZZZZW' FMATERIALNUMBER_H,", "016003000000338", SubSystemType.SCM));
                    strSql.AppendLine("FSTOCKNUMBER,FSTOCKNAME,FDEPTNUMBER,FDEPTNAME,FMATERIALTYPENAME,");
                    strSql.AppendLine("SUM(FINQTY) FINQTY,SUM(FINAMOUNT) FINAMOUNT,0 FINPRICE,2,2,2,");
                    strSql.AppendLine("SUM(FOUTQTY) FOUTQTY,SUM(FOUTAMOUNT) FOUTAMOUNT,0 FOUTPRICE");
                    strSql.AppendLine(string.Format("FROM {0}", tmpRptGbTbl));
                    strSql.AppendLine("WHERE FORDERBY=1414");
                    strSql.AppendLine("GROUP BY FSTOCKNUMBER,FSTOCKNAME,FDEPTNUMBER,FDEPTNAME,FMATERIALTYPENAME");
                    #endregion
                    lstSqlB.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
                    strSql.Clear();
                    break;
                #endregion
            }

            strSql.AppendLine(string.Format(" INSERT INTO {0} ", tmpRptGbTbl));
            strSql.AppendLine("(FGUID,FORDERBY,FMATERIALNUMBER,FMATERIALNUMBER_H,");
            strSql.AppendLine("FINQTY,FINAMOUNT,FINPRICE,");
            strSql.AppendLine("FOUTQTY,FOUTAMOUNT,FOUTPRICE)");
            // The grand total sums every 1414 row whatever the basis and gets FORDERBY 99999999,
            // so it sorts after all 1717 rows. Like the subtotals, this whole fragment is a
            // localized resource.
            strSql.AppendLine(ResManager.LoadKDString("SELECT NEWID(),99999999 FORDERBY,'总计' FMATERIALNUMBER,'ZZZZZZZZZZZZ' FMATERIALNUMBER_H,", "016003000000339", SubSystemType.SCM));
            strSql.AppendLine("SUM(FINQTY) FINQTY,SUM(FINAMOUNT) FINAMOUNT,0 FINPRICE,");
            strSql.AppendLine("SUM(FOUTQTY) FOUTQTY,SUM(FOUTAMOUNT) FOUTAMOUNT,0 FOUTPRICE");
            strSql.AppendLine(string.Format("FROM {0}", tmpRptGbTbl));
            strSql.AppendLine("WHERE FORDERBY=1414");
            lstSqlB.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            strSql.Clear();
            #endregion


            // 更新平均价
            strSql.AppendLine(string.Format(" UPDATE {0} SET ", tmpRptGbTbl));
            // Average price is amount divided by quantity, set only where quantity is above 0,
            // which also avoids dividing by zero. For example, 500/10 gives 50, while
            // zero-quantity rows keep price 0. On subtotal and total rows this yields a weighted
            // average over their group.
            strSql.AppendLine("FINPRICE=FINAMOUNT/FINQTY WHERE FINQTY>0");
            lstSqlB.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            strSql.Clear();

            strSql.AppendLine(string.Format(" UPDATE {0} SET ", tmpRptGbTbl));
            // The same rule for the return side.
            strSql.AppendLine("FOUTPRICE=FOUTAMOUNT/FOUTQTY WHERE FOUTQTY>0");
            lstSqlB.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            strSql.Clear();

            strSql.AppendLine(string.Format(" DELETE FROM {0} ", tmpRptGbTbl));
            // Removes the intermediate sums only after the 1717 and total rows have been derived
            // from them, so it must stay after those inserts in the batch.
            strSql.AppendLine("WHERE FORDERBY IN (9494,1414) ");

            lstSqlB.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            strSql.Clear();

            // Copies the decimal settings from the source rows by matching material number. Rows
            // that match nothing get NULL, which also overwrites the 2 set on subtotal rows. If
            // several source rows match, the largest setting of each is taken.
            strSql.AppendLine(string.Format("UPDATE {0} as a set (FQtyDecimal,FPriceDecimal,FAmountDecimal)=", tmpRptGbTbl));//更新取最大小数
            strSql.AppendLine(string.Format("(SELECT MAX(b.FQtyDecimal),MAX(b.FPriceDecimal),MAX(b.FAmountDecimal) FROM {0} b WHERE a.FMATERIALNUMBER=b.FMATERIALNUMBER AND b.FMATERIALNUMBER<>'' AND b.FMATERIALNAME<>'')", tmpRptTbl));
            lstSqlB.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            strSql.Clear();

            // 执行SQL
            DBUtils.ExecuteBatch(this.Context, lstSqlB);
        }


        /// <summary>
        /// Copies rows with FORDERBY 100, 200 or 300 from tmpRptTbl into tableName, keeping only
        /// 300 when onlyShowSummary is set. It then empties tmpRptTbl and tmpFullTbl in the same
        /// batch, and it reuses sumOrderby for both ROW_NUMBER and ORDER BY.
        /// </summary>
        private void SetRptDate(string tableName)
        {
            List<SqlObject> finalSqlList = new List<SqlObject>();
            StringBuilder finalSql = new StringBuilder();

            this.KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", this.sumOrderby);// 序时簿排序字段 

            #region MyRegion
            // 查询汇总数据、小计数据、总计数据  FORDERBY IN (100,200,300)
            finalSql.AppendLine(" SELECT ");
            // The selected columns come from GetRptFieldSql, the same list used for the insert
            // into tmpRptTbl.
            finalSql.AppendLine(this.GetRptFieldSql());
            finalSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2} ", KSQL_SEQ, tableName, tmpRptTbl));
            if (!onlyShowSummary)
            {
                finalSql.AppendLine(" WHERE FORDERBY IN (100,200,300)");
            }
            else
            {
                finalSql.AppendLine(" WHERE FORDERBY IN (300)");
            }
            finalSql.AppendLine(string.Format(" ORDER BY {0} ", this.sumOrderby));
            finalSqlList.Add(new SqlObject(finalSql.ToString(), new List<SqlParam>()));
            finalSql.Clear();

            // 删除临时表数据
            finalSql.AppendLine(string.Format(" DELETE FROM {0} ", this.tmpRptTbl));
            // Runs after the copy within one batch, so both tables are emptied only once the
            // result table exists.
            finalSql.AppendLine(string.Format(" DELETE FROM {0} ", this.tmpFullTbl));

            finalSqlList.Add(new SqlObject(finalSql.ToString(), new List<SqlParam>()));
            #endregion

            // 执行SQL
            DBUtils.ExecuteBatch(this.Context, finalSqlList);
        }


        /// <summary>
        /// 取出高级条件中的有关逻辑，进行替换
        /// </summary>
        /// <param name="filter">过滤参数</param>
        /// <returns></returns>
        private string getAdvancedWhere(IRptParams filter)
        {
            string andWhere = "";
            // Starts from the framework's advanced-filter text with surrounding spaces trimmed.
            andWhere = filter.FilterParameter.FilterString.Trim();

            // Filter field names are rewritten to columns on the aliases TORG, TORGL, TMC, TMCL,
            // TM, TML, TBS and TBSL. Replace matches substrings and runs in this order, so a key
            // is rewritten wherever it appears, including inside a longer name.
            andWhere = andWhere.Replace("FORGNO", "TORG.FNUMBER");
            andWhere = andWhere.Replace("FORGNANE", "TORGL.FNAME");
            andWhere = andWhere.Replace("FMATERIALTYPENO", "TMC.FNUMBER");
            andWhere = andWhere.Replace("FMATERIALTYPENAME", "TMCL.FName");
            andWhere = andWhere.Replace("FMATERIALNO", "TM.FNUMBER");
            andWhere = andWhere.Replace("FMATERIALNAME", "TML.FNAME");
            andWhere = andWhere.Replace("FMATERIALMODEL", "TML.FSPECIFICATION");
            andWhere = andWhere.Replace("FSTOCKNO", "TBS.FNUMBER");
            andWhere = andWhere.Replace("FSTOCKNAME", "TBSL.FNAME");

            // An empty filter yields an empty string. Otherwise the text gets a leading " AND " so
            // it can follow an existing WHERE clause.
            if (andWhere != "")
            {
                andWhere = " AND " + andWhere;
            }
            return andWhere;
        }

    }
}
