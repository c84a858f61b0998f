/*
 * Builds a paged stock receive-and-issue summary in which each row carries opening, incoming,
 * outgoing, count gain/loss (YK), book closing (JC) and actual closing (ACJC) quantities, prices
 * and amounts, grouped by the columns the user shows. GetList must run first: it creates the full
 * detail temp table, collects each stock organization's latest count date into dctOrgDate, fills
 * the page cache, and then moves count gain and loss bills out of the in/out columns into the YK
 * columns. For the cached page row picked by CurrentPosition, BuilderReportSqlAndTempTable
 * aggregates that data into tmpRptTbl by one of two routes. It then runs a fixed chain of UPDATE
 * and DELETE statements and copies the result into the platform's report table with a row number.
 * The chain shares tmpFullTbl, tmpDetailRptTbl, tmpRptTbl, pagerParm, stockQtyRule and
 * isShowStockLocNumber, so later steps depend on columns that earlier steps have filled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Permission.Objects;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.BD.Contracts;
using IxbeNo.BD.Contracts.FIN;
using IxbeNo.DE.Core;
using IxbeNo.FIN.Core;
using IxbeNo.SCM.App.Stock.Report;
using static IxbeNo.SCM.App.Stock.Report.StockRptEnums;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// Server-side summary report that adds count gain/loss and actual closing balances on top of
    /// the shared stock report base. Every SQL statement is built as text against session temp
    /// tables, and dialect-specific statements are written twice, once for SQL Server (NEWID,
    /// ISNULL, @ parameters) and once for the other database (SYS_GUID, NVL, : parameters,
    /// TO_DATE).
    /// </summary>
    [Description("餐饮物料收发汇总表服务端插件"), DisplayName("餐饮物料收发汇总表")]
    public class TalnovelMatStkSumRpt : TalnovelMatStkRptCommon
    {
        protected Enu_SummaryBasis summaryBasis;
        private string sumOrderby = string.Empty;
        /// <summary>
        /// Becomes true when a stock position number column is among the displayed columns; the
        /// group-field methods set it and the two stock-location MERGE builders read it to decide
        /// whether position text is produced.
        /// </summary>
        private Boolean isShowStockLocNumber = false;
        /// <summary>
        /// Chosen by the private SetFilter on each page build; when it is BaseQty the stock-unit
        /// quantities are filled afterwards by GetUpdateStkQtySql, otherwise the insert statements
        /// compute them inline from the base quantities.
        /// </summary>
        protected Enu_StockQtyRule stockQtyRule;

        //库存单价大于该值不进行计算
        protected string maxPrice = "0";
        //库存单价小于该值不进行计算
        protected string minPrice = "0";

        #region 重新初始化、创建报表等
        /// <summary>
        /// Configures the report as a grouped list report, registers its bill and precision
        /// settings, and sets the price bounds used when closing unit prices are derived.
        /// </summary>
        public override void Initialize()
        {
            //基类初始化
            base.Initialize();

            // Both the summary and its drill-down are plain list reports.
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_LIST;

            //详细表的报表名
            this.ReportProperty.DetailReportType = ReportType.REPORTTYPE_LIST;//报表类型：列表，OEM重写
            // Identifier of the list report opened as this summary's detail report.
            this.ReportProperty.DetailReportId = "DE_BA_TalnovelStockDetailRpt";
            //汇总表的报表名
            this.ReportProperty.ReportName = new LocaleValue("餐饮物料收发汇总表", this.Context.UserLocale.LCID);
            // Group totals are turned on; the columns summed in those totals are the ones returned
            // by GetSummaryColumnInfo.
            this.ReportProperty.IsGroupSummary = true;

            this.ReportProperty.IsUIDesignerColumns = true;//是否启用性能更佳的报表送显方案

            // Replaces display columns before the bill is registered below, so registration sees
            // the replaced headers.
            SetDspInsteadColumns();//取代列表头

            //注册表头
            SetDecimalControl();
            // The same identifier is passed to the base-data isolation service in the SQL
            // builders, so the registered bill and the data-rule lookups refer to one report.
            RegisterRptBill("DE_BA_TalnovelStockSummaryRpt");

            // These strings are pasted straight into SQL by GetJcQtyPriceAmountSql as clamp
            // bounds; for example, a closing amount of 50000000000000 over a quantity of 1 yields
            // a price above the upper bound, so the stored price becomes 9999999999999.00 instead.
            this.maxPrice = "9999999999999.00";  //13位整数2位小数
            this.minPrice = "-999999999999.00";  //12位整数2位小数
        }
        /// <summary>
        /// Starts from the base titles and then makes sure exactly one FQCPriceSource title exists,
        /// holding the display name of the opening-price source picked in the custom filter; the
        /// filter value must not be null, because it is converted with ToString.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            ReportTitles titles = BuildRptTitle(filter);

            //获取价格来源
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // Looks for an existing title first so a second call does not add the same key twice.
            var title = titles.Where(p => p.TitleKey == "FQCPriceSource").FirstOrDefault();
            if (title != null)
            {
                // Overwrites the value in place when the base already supplied this title.
                title.TitleValue = GetEnumName(this.Context, customFilter["QCPriceSource"].ToString());
            }
            else
            {
                titles.AddTitle("FQCPriceSource", GetEnumName(this.Context, customFilter["QCPriceSource"].ToString()));
            }
            return titles;
        }

        //汇总表重写GetList方法
        public override DataTable GetList(IRptParams filter)
        {
            // The custom filter carries the chosen stock organizations as one string; nothing is
            // prepared without it.
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // With no organization selected the method returns the current page table as it
            // stands, and no temp tables are created, so BuilderReportSqlAndTempTable later finds
            // an empty cache and returns early.
            if (customFilter["StockOrgId"] == null || string.IsNullOrWhiteSpace(customFilter["StockOrgId"].ToString()))
            {
                return this.pageDt;
            }
            //创建全信息临时表
            this.CreateFullTbl();

            // Stored on the base before the date and page queries run, because those queries read
            // the organization set from this field.
            base.stkOrgIdCollect = customFilter["StockOrgId"].ToString();
            //便利组织，获取最近盘点日期，更新全级表当前库存
            this.GetOrgDate(customFilter);

            //查询当前页记录，包含分级分条查询
            this.GetPageDt(filter);
            //更新盘盈盘亏数据
            this.UpdateFullDataSql();
            // The returned table is the page cache; BuilderReportSqlAndTempTable later indexes
            // into CacheDataList by CurrentPosition to know which organization, and optionally
            // which owner, to build.
            return this.pageDt;
        }

        /// <summary>
        /// 提供子类重载
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // Base-data temp tables from the platform are handed to the isolation service so data
            // rules can restrict materials, stocks and owners.
            List<BaseDataTempTable> listBaseDataTempTable = filter.BaseDataTempTable;
            // Without cached page rows there is no organization to build for, so the target table
            // is left untouched.
            if (this.CacheDataList == null || this.CacheDataList.Count == 0)
            {
                return;
            }

            // All statements for one page run inside this scope, and the session temp tables it
            // uses are dropped at the end of the block.
            using (new SessionScope())
            {
                this.ReBuildCurPageTable();

                // Passed by reference to the group-field helpers, which do not assign it, so it
                // stays empty until the first branch replaces it with the returned group-by list.
                string ownerGroup = string.Empty;//汇总维度

                //加载过滤条件
                base.SetFilter(filter);
                // The private SetFilter fills stockQtyRule; it has to run before GetInsertDataSql,
                // which decides from that field whether stock-unit quantity columns are inserted.
                this.SetFilter(filter);

                //加载当前分级分条数据
                DataRow curRow = this.CacheDataList[filter.CurrentPosition];
                // When pages are split by owner, the cached row must also hold FOWNERTYPEID and
                // FOWNERID, and every later WHERE clause adds that owner as a filter.
                if (this.isSplitPageByOwner)
                {
                    this.pagerParm = new StockRptPager(Convert.ToInt64(curRow["FSTOCKORGID"]), curRow["FOWNERTYPEID"].ToString(), Convert.ToInt64(curRow["FOWNERID"]));
                }
                else
                {
                    // Organization-only paging; the org id picks the count date out of dctOrgDate
                    // in the insert statements.
                    this.pagerParm = new StockRptPager(Convert.ToInt64(curRow["FSTOCKORGID"]));
                }

                #region 下面是生成报表临时表sql ，此次处理源查询组装子段全局收发汇总
                // Statements queue here and run in batches; the list is cleared after each batch
                // so nothing runs twice.
                List<SqlObject> lstSql = new List<SqlObject>();
                // Subclass hook for in/out price updates; they go first in the batch, so they run
                // before the insert that reads prices from the full table.
                List<SqlObject> lstJcPriceSql = this.GetUpdateIOPriceSql(filter);
                if (lstJcPriceSql != null && lstJcPriceSql.Count > 0)
                {
                    lstSql.AddRange(lstJcPriceSql);
                }
                //是否按物料组、基本单位、库存单位查询，这三个属性在插入数据临时表时还需用到，故以变量定义保存
                bool isDepenByMat = false;
                // Material group columns cannot be grouped on tmpFullTbl directly, because that
                // table holds only ids, so their presence forces the detail-table route below.
                isDepenByMat = this.isExistDepenByMat(filter);
                //根据库存单位，基本单位查询
                if ((base.moreFilter.IsNullOrEmpty()) && !isDepenByMat)
                {
                    //生成报表临时表查询结果插入临时表
                    ownerGroup = this.GetInvGroupField(filter, ref ownerGroup);
                    // Direct route: tmpFullTbl is grouped by id columns only, and names and unit
                    // data are merged in afterwards by GetUpdateExtDataDataSql, matched on FGUID.
                    this.GetInsertDataSql(lstSql, ownerGroup, listBaseDataTempTable);
                    // On failure every queued statement is written to the log together with the
                    // message, and the exception is rethrown so the report build stops.
                    try
                    {
                        DBUtils.ExecuteBatch(this.Context, lstSql);
                    }
                    catch (Exception ex)
                    {
                        StringBuilder sbSql = new StringBuilder();
                        foreach (SqlObject sqlo in lstSql)
                        {
                            sbSql.AppendLine(sqlo.Sql);
                        }
                        Logger.Error("BuilderReportSqlAndTempTable->if (base.moreFilter.IsNullOrEmpty() && !isDepenByMat)->DBUtils.ExecuteBatch(this.Context, lstSql);", string.Format("{0}:{1}", ex.Message, sbSql.ToString()));
                        throw;
                    }
                    // Cleared so the statements that follow are not mixed with ones that have
                    // already run.
                    lstSql.Clear();

                    //创建报告索引
                    this.CreateRptTableIndex();

                    //更新维度字段
                    this.GetUpdateExtDataDataSql(lstSql);
                }
                else
                {
                    // Detail route: the group-by list includes name and number columns, which the
                    // detail table already carries, so grouping and the extra filter can work on
                    // them.
                    string strGroupbyFull = this.GetInvGroupFullField(filter, ref ownerGroup);
                    //创建中间表
                    this.CreateDetialTable();
                    //生成报表的全信息数据
                    this.GetRptFullDataSql(lstSql, listBaseDataTempTable);
                    //创建过滤格式化语句
                    base.SetMoreFilterFormat();
                    //生成报表临时表查询结果插入临时表
                    this.GetInsertDataSql(lstSql, strGroupbyFull);
                    // Only the grouped insert is left in the list here, because GetRptFullDataSql
                    // has already run and cleared its own batch.
                    try
                    {
                        DBUtils.ExecuteBatch(this.Context, lstSql);
                    }
                    catch (Exception ex)
                    {
                        StringBuilder sbSql = new StringBuilder();
                        foreach (SqlObject sqlo in lstSql)
                        {
                            sbSql.AppendLine(sqlo.Sql);
                        }
                        Logger.Error("BuilderReportSqlAndTempTable->else->DBUtils.ExecuteBatch(this.Context, lstSql);", string.Format("{0}:{1}", ex.Message, sbSql.ToString()));
                        // Rethrown after logging so a partly built page is never returned as
                        // complete.
                        throw;
                    }
                    // Clearing here keeps the statements from this route out of the per-statement
                    // loop below.
                    lstSql.Clear();
                    //创建报告索引
                    this.CreateRptTableIndex();
                    //处理报告中与仓位相关的字段
                    this.GetUpdateStockLocDataDataSql(lstSql);
                }

                //根据参数"利润小数位"，以及"核算小数位"，更新报表临时表里面的"单价精确度","金额精确度"
                this.GetUpdatePricePrecSql(lstSql);
                // These statements run one at a time, so only the one that failed is logged.
                foreach (SqlObject sqlo in lstSql)
                {
                    try
                    {
                        DBUtils.Execute(this.Context, sqlo.Sql, sqlo.Param);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("BuilderReportSqlAndTempTable->foreach (SqlObject sqlo in lstSql)->DBUtils.Execute(this.Context, sqlo.Sql, sqlo.Param)1", string.Format("{0}:{1}", ex.Message, sqlo.Sql.ToString()));
                        throw;
                    }
                }
                #endregion

                // The second phase works only on tmpRptTbl. The order matters: opening price comes
                // before opening amount, opening amount before closing amount, and closing values
                // before the deletes that test them.
                lstSql.Clear();

                //库存数量规则
                if (this.stockQtyRule == Enu_StockQtyRule.BaseQty)
                {
                    //按库存数量规则显示库存数据
                    this.GetUpdateStkQtySql(lstSql);
                }
                //处理期初数量和单价(有金额权限时重置单价)
                List<SqlObject> lstQcPriceSql = this.GetUpdateQcPriceSql(filter);
                // A null result from a subclass is allowed and simply adds nothing.
                if (lstQcPriceSql != null && lstQcPriceSql.Count > 0)
                {
                    lstSql.AddRange(lstQcPriceSql);
                }
                //处理期初金额
                this.GetSumRptUpdteQcAmount(lstSql);
                //处理收入单价都为0情况
                this.GetUpdateIoBaseAmountSql(lstSql);
                //处理结存数量、结存金额
                this.GetUpdateSql(lstSql);
                //清空结存数量0、结存金额0、实际数量0、实际金额0的记录
                this.GetJcQtyPriceAmountSql(lstSql);
                //清空不符合的记录
                this.GetDeleteSql(lstSql);

                // 格式化排序：此处修改为不直接进行格式化，先插入到报表临时表，再进行格式化输出
                base.GetPreFormatSql(lstSql);

                // Runs the second phase, logging each failing statement with its text before
                // rethrowing.
                foreach (SqlObject sqlo in lstSql)
                {
                    try
                    {
                        DBUtils.Execute(this.Context, sqlo.Sql, sqlo.Param);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("BuilderReportSqlAndTempTable->foreach (SqlObject sqlo in lstSql)->DBUtils.Execute(this.Context, sqlo.Sql, sqlo.Param)2", string.Format("{0}:{1}", ex.Message, sqlo.Sql.ToString()));
                        throw;
                    }
                }

                //将最终临时表数据更新到返回报表的临时表当中
                this.SetRptDate(tableName, filter);

                //先进行手工删除
                this.DropBuilderSessionTempTable();
            }
        }
        /// <summary>
        /// 获取最终收入单价的更新语句：本类留空，供子类重写
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public virtual List<SqlObject> GetUpdateIOPriceSql(IRptParams filter)
        {
            // Returning null here tells BuilderReportSqlAndTempTable to add no price update at
            // all.
            return null;
        }

        /// <summary>
        /// 由于期初单价有在插入临时表的时候更新，因此这里需要是单据级汇总后，更新，考虑有权控制情况
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public virtual List<SqlObject> GetUpdateQcPriceSql(IRptParams filter)
        {
            // Delegates to the base overload with its flag set to false, so a subclass can replace
            // the whole opening-price step by overriding this method.
            return this.GetUpdateQcPriceSql(filter, false);
        }
        /// <summary>
        /// 备注：用户权限可能过滤掉部分数据，此时应生成临时表SQL
        /// 经过删除\仓位有权限等可以过滤掉记录后，会产生原始表达到结果表的映射关系表，然后生成单据级临时表
        /// </summary>
        /// <param name="lstSql"></param>
        /// <param name="listBaseDataTempTable"></param>
        protected void GetRptFullDataSql(List<SqlObject> lstSql, List<BaseDataTempTable> listBaseDataTempTable)
        {
            // Picks the SQL dialect; both branches insert the same columns and differ only in
            // GUID, null-handling, parameter prefix and date literal syntax.
            bool isSqlServer = this.Context.DatabaseType == DatabaseType.MS_SQL_Server;
            // Holds one INSERT ... SELECT, plus any data-rule clause appended after the WHERE.
            StringBuilder sbSql = new StringBuilder();
            if (isSqlServer)
            {
                // Copies this page's organization rows from tmpFullTbl into the detail table with
                // names, numbers and unit precisions attached. Rows kept are current-period rows
                // (FORDERBY 0), opening rows without a form dated from the org's count date D up
                // to but not including the report start B, and STKINV opening rows dated exactly
                // D. Inner joins drop rows whose material, stock, material base, organization,
                // base unit or stock unit record is missing. Stock position fields get a blank
                // placeholder here and are filled later.
                sbSql.AppendFormat(@"/*dialect*/ 
                                INSERT /*+ APPEND */ INTO {0} 
                                    (FGUID,FMATERIALID, 
                                   FORDERBY,FSTOCKIO,FIOPRICE,FIOAMOUNT,FSTOCKORGID,FOWNERTYPEID,FOWNERID,FKEEPERTYPEID,FKEEPERID,FPRODUCEDATE,
                                   FEXPIRYDATE,FBOMID,FAUXPROPID,FAUXPROPIDR,FDATE,FCREATEDATE,FLOTNO,FSTOCKID,FDEPARTMENTID,FSTOCKSTATUSID,FSTOCKLOCID,FSTOCKLOCIDR,
                                   FFORMID,FBILLNAME,FBILLID,FBILLSEQID,FBILLNO,FBILLTYPE,FENTRYTABLE,FBILLENTRYID,FBASEQCQTY,FBASEQCPRICE,FSECQCQTY,
                                   FBASEINQTY,FBASEINPRICE,FSECINQTY,FBASEOUTQTY,FBASEOUTPRICE,FSECOUTQTY,
                                    FBASEYKQTY,FBASEYKPRICE,FSECYKQTY,FYKAMOUNT,                       ---XYZ添加盈亏
                                    FSTOCKORGNUMBER,FSTOCKORGNAME,
                                    FSTOREURNUM,FSTOREURNOM,
                                    FMATERIALNO,
                                    FBASEUNITPRE,FSTOCKUNITPRE,FSECUNITPRE,
                                    FMATERIALNUMBER,FMATERIALNAME,
                                    FMATERIALMODEL,FERPCLSID,FMATERIALGROUP_FNUMBER,FMATERIALGROUP,
                                    FMATERIALTYPENAME,FMATERIALTYPEID,
                                    FSTOCKNUMBER,FSTOCKNAME,FSTOCKLOC,FSTOCKPOSNUMBER,FSTOCKGROUP,
                                    FSTOCKSTATUSNUMBER,FSTOCKSTATUSNAME,
                                    FOWNERTYPENAME,FOWNERNUMBER,FOWNERNAME,
                                    FKEEPERTYPENAME,FKEEPERNUMBER,FKEEPERNAME,
                                    FBOMNO,FMTONO,
                                    FBASEUNITID,FBASEUNITNAME,
                                    FSTOCKUNITID,FSTOCKUNITNAME,
                                    FSECUNITID,FSECUNITNAME)
                                    SELECT NEWID() AS FGUID,T0.FMATERIALID,
                                   FORDERBY,FSTOCKIO,FIOPRICE,FIOAMOUNT,FSTOCKORGID,FOWNERTYPEID,FOWNERID,FKEEPERTYPEID,FKEEPERID,FPRODUCEDATE,
                                   FEXPIRYDATE,FBOMID,t0.FAUXPROPID,t0.FAUXPROPID,FDATE,T0.FCREATEDATE,FLOTNO,T0.FSTOCKID,T0.FDEPARTMENTID,T0.FSTOCKSTATUSID,T0.FSTOCKLOCID,T0.FSTOCKLOCID,
                                   T0.FFORMID,FBILLNAME,FBILLID,FBILLSEQID,FBILLNO,T0.FBILLTYPE,FENTRYTABLE,FBILLENTRYID,FBASEQCQTY,FBASEQCPRICE,FSECQCQTY,
                                   FBASEINQTY,FBASEINPRICE,FSECINQTY,FBASEOUTQTY,FBASEOUTPRICE,FSECOUTQTY,
                                    FBASEYKQTY,FBASEYKPRICE,FSECYKQTY,FYKAMOUNT,                       ---XYZ添加盈亏
                                    TORG.FNUMBER AS FSTOCKORGNUMBER,TORGL.FNAME AS FSTOCKORGNAME,
                                    ISNULL(TMS.FSTOREURNUM,0) AS FSTOREURNUM,ISNULL(TMS.FSTOREURNOM,0) AS FSTOREURNOM,
                                    ISNULL(TM.FNUMBER,'') AS FMATERIALNO, 
                                    ISNULL(TUB.FPRECISION,0) AS FBASEUNITPRE, ISNULL(TUS.FPRECISION,0) AS FSTOCKUNITPRE, ISNULL(TUA.FPRECISION,0) AS FSECUNITPRE, 
                                    TM.FNUMBER AS FMATERIALNUMBER,TML.FNAME AS FMATERIALNAME,
                                    TML.FSPECIFICATION AS FMATERIALMODEL, TMB.FERPCLSID AS FERPCLSID,ISNULL(TMG.FNUMBER,'') FMATERIALGROUP_FNUMBER, ISNULL(TMGL.FNAME,'') AS FMATERIALGROUP,
                                    ISNULL(TMTL.FNAME,'') AS FMATERIALTYPENAME,ISNULL(TMT.FCATEGORYID,0) AS FMATERIALTYPEID,
                                    TBS.FNUMBER AS FSTOCKNUMBER,TBSL.FNAME AS FSTOCKNAME,
                                    '{6}' AS FSTOCKLOC,'{6}' AS FSTOCKPOSNUMBER,ISNULL(TSGL.FNAME,'') AS FSTOCKGROUP,
                                    TBSS.FNUMBER AS FSTOCKSTATUSNUMBER,TBSSL.FNAME AS FSTOCKSTATUSNAME,        
                                    CASE T0.FOWNERTYPEID WHEN 'BD_Supplier' THEN '{7}' WHEN 'BD_Customer' THEN '{8}' ELSE '{9}' END AS FOWNERTYPENAME,TKW.FNumber AS FOWNERNumber,TKWL.FNAME AS FOWNERNAME, 
                                    CASE T0.FKEEPERTYPEID WHEN 'BD_Supplier' THEN '{7}' WHEN 'BD_Customer' THEN '{8}' ELSE '{9}' END AS FKEEPERTYPENAME,TKP.FNumber AS FKEEPERNumber,TKPL.FNAME AS FKEEPERNAME,
                                    ISNULL(TBM.FNUMBER,' ')  AS FBOMNO,T0.FMTONO,
                                    ISNULL(TMB.FBASEUNITID,0) AS FBASEUNITID,TULB.FNAME AS FBASEUNITNAME, 
                                    ISNULL(TMS.FSTOREUNITID,0) AS FSTOCKUNITID,TULS.FNAME AS FSTOCKUNITNAME, 
                                    ISNULL(TMS.FAUXUNITID,0) AS FSECUNITID,TULA.FNAME AS FSECUNITNAME  
                                    FROM {1} T0 
                                    INNER JOIN T_BD_MATERIAL TM ON T0.FMATERIALID=TM.FMATERIALID 
                                    INNER JOIN T_BD_STOCK TBS ON T0.FSTOCKID=TBS.FSTOCKID 
                                    INNER JOIN T_BD_MATERIALBASE TMB ON T0.FMATERIALID=TMB.FMATERIALID 
                                    INNER JOIN T_ORG_ORGANIZATIONS TORG ON T0.FSTOCKORGID=TORG.FORGID 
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
                                    LEFT JOIN T_BD_STOCKGROUP_L TSGL ON TBS.FGROUP=TSGL.FID AND TSGL.FLOCALEID= @LocaleId 
                                    LEFT JOIN T_BD_STOCKSTATUS TBSS ON T0.FSTOCKSTATUSID=TBSS.FSTOCKSTATUSID 
                                    LEFT JOIN T_BD_STOCKSTATUS_L TBSSL ON TBSS.FSTOCKSTATUSID=TBSSL.FSTOCKSTATUSID AND TBSSL.FLOCALEID= @LocaleId 
                                    INNER JOIN T_BD_UNIT TUB ON TMB.FBASEUNITID=TUB.FUNITID 
                                    INNER JOIN T_BD_UNIT TUS ON TMS.FSTOREUNITID=TUS.FUNITID 
                                    LEFT JOIN T_BD_UNIT TUA ON TMS.FAUXUNITID=TUA.FUNITID 
                                    LEFT JOIN T_BD_UNIT_L TULB ON TMB.FBASEUNITID=TULB.FUNITID AND TULB.FLOCALEID= @LocaleId 
                                    LEFT JOIN T_BD_UNIT_L TULS ON TMS.FSTOREUNITID=TULS.FUNITID AND TULS.FLOCALEID= @LocaleId 
                                    LEFT JOIN T_BD_UNIT_L TULA ON TMS.FAUXUNITID=TULA.FUNITID AND TULA.FLOCALEID= @LocaleId 
                                    LEFT JOIN T_ENG_BOM TBM ON T0.FBOMID=TBM.FID 
                                    LEFT JOIN T_BAS_FLEXVALUESDETAIL FVD ON T0.FSTOCKLOCID = FVD.FID 
                                  WHERE T0.FSTOCKORGID={2}
                                  AND ((T0.FORDERBY=-200 AND T0.FFORMID is null AND T0.FDATE>={4} AND T0.FDATE<{5}) OR (T0.FORDERBY=-200 AND T0.FFORMID='STKINV' AND T0.FDATE={4}) OR  T0.FORDERBY=0)
                                  {3}  ",
                    this.tmpDetailRptTbl, this.tmpFullTbl, this.pagerParm.StockOrgId.ToString(),
                    this.isSplitPageByOwner ? string.Format(" AND T0.FOWNERTYPEID='{0}' AND T0.FOWNERID={1} ", this.pagerParm.OwnerType, this.pagerParm.OwnerId.ToString()) : " ",
                    this.GetKsqlDatetime(this.dctOrgDate[this.pagerParm.StockOrgId]), this.GetKsqlDatetime(this.beginDate), " ",
                    ResManager.LoadKDString("供应商", "004021030004588", SubSystemType.BD),
                    ResManager.LoadKDString("客户", "004021030004591", SubSystemType.BD),
                    ResManager.LoadKDString("业务组织", "004021030004594", SubSystemType.BD)
                    );

                // The service returns a data-rule clause written against its own aliases.
                IBDCommonService service = ServiceFactory.GetService<IBDCommonService>(base.Context);
                string strSql = service.GetBaseDataIsolationSql(base.Context, "T_BAS_RptDataRuleConfig", "DE_BA_TalnovelStockSummaryRpt", listBaseDataTempTable);
                // Each replacement retargets an alias used by that clause onto the matching T0
                // column this insert exposes, so the clause can filter the detail rows directly.
                strSql = strSql.Replace("TBS.FStockId", "T0.FSTOCKID");
                strSql = strSql.Replace("TM.FMATERIALID", "T0.FMATERIALID");
                strSql = strSql.Replace("TBSS.FStockStatusId", "T0.FSTOCKSTATUSID");
                strSql = strSql.Replace("TBM.FID", "T0.FBOMID");
                strSql = strSql.Replace("TOSU.FSupplierId", "T0.FOWNERSUPPLYID");
                strSql = strSql.Replace("TOCU.FCUSTID", "T0.FOWNERCUSTID");
                // An empty clause adds nothing, leaving only the organization, date and owner
                // filters.
                if (!strSql.IsNullOrEmptyOrWhiteSpace())
                {
                    sbSql.AppendLine(strSql);
                }
                List<SqlParam> lstParam = new List<SqlParam>();
                // A single locale parameter serves every name lookup, so every localized name
                // comes out in the user's language.
                lstParam.Add(new SqlParam("@LocaleId", KDDbType.Int32, base.Context.UserLocale.LCID));
                lstSql.Add(new SqlObject(sbSql.ToString(), lstParam));
            }
            else
            {
                // The same insert for the other dialect; blanks are ' ' instead of '' because that
                // database treats an empty string as NULL. Dates are given as TO_DATE literals
                // formatted to the second, and FBOMNO has no null fallback in this branch.
                sbSql.AppendFormat(@"/*dialect*/
                                    INSERT /*+ APPEND */ INTO {0} 
                                    (FGUID,FMATERIALID, 
                                   FORDERBY,FSTOCKIO,FIOPRICE,FIOAMOUNT,FSTOCKORGID,FOWNERTYPEID,FOWNERID,FKEEPERTYPEID,FKEEPERID,FPRODUCEDATE,
                                   FEXPIRYDATE,FBOMID,FAUXPROPID,FAUXPROPIDR,FDATE,FCREATEDATE,FLOTNO,FSTOCKID,FDEPARTMENTID,FSTOCKSTATUSID,FSTOCKLOCID,FSTOCKLOCIDR,
                                   FFORMID,FBILLNAME,FBILLID,FBILLSEQID,FBILLNO,FBILLTYPE,FENTRYTABLE,FBILLENTRYID,FBASEQCQTY,FBASEQCPRICE,FSECQCQTY,
                                   FBASEINQTY,FBASEINPRICE,FSECINQTY,FBASEOUTQTY,FBASEOUTPRICE,FSECOUTQTY,
                                    FBASEYKQTY,FBASEYKPRICE,FSECYKQTY,FYKAMOUNT,                  ---XYZ添加盈亏
                                    FSTOCKORGNUMBER,FSTOCKORGNAME,
                                    FSTOREURNUM,FSTOREURNOM,
                                    FMATERIALNO,
                                    FBASEUNITPRE,FSTOCKUNITPRE,FSECUNITPRE,
                                    FMATERIALNUMBER,FMATERIALNAME,
                                    FMATERIALMODEL,FERPCLSID,FMATERIALGROUP_FNUMBER,FMATERIALGROUP,
                                    FMATERIALTYPENAME,FMATERIALTYPEID,
                                    FSTOCKNUMBER,FSTOCKNAME,FSTOCKLOC,FSTOCKPOSNUMBER,FSTOCKGROUP,
                                    FSTOCKSTATUSNUMBER,FSTOCKSTATUSNAME,
                                    FOWNERTYPENAME,FOWNERNUMBER,FOWNERNAME,
                                    FKEEPERTYPENAME,FKEEPERNUMBER,FKEEPERNAME,
                                    FBOMNO,FMTONO,
                                    FBASEUNITID,FBASEUNITNAME,
                                    FSTOCKUNITID,FSTOCKUNITNAME,
                                    FSECUNITID,FSECUNITNAME)
                                    SELECT SYS_GUID() AS FGUID,T0.FMATERIALID,
                                   FORDERBY,FSTOCKIO,FIOPRICE,FIOAMOUNT,FSTOCKORGID,FOWNERTYPEID,FOWNERID,FKEEPERTYPEID,FKEEPERID,FPRODUCEDATE,
                                   FEXPIRYDATE,FBOMID,t0.FAUXPROPID,t0.FAUXPROPID,FDATE,T0.FCREATEDATE,FLOTNO,T0.FSTOCKID,T0.FDEPARTMENTID,T0.FSTOCKSTATUSID,T0.FSTOCKLOCID,T0.FSTOCKLOCID,
                                   T0.FFORMID,FBILLNAME,FBILLID,FBILLSEQID,FBILLNO,T0.FBILLTYPE,FENTRYTABLE,FBILLENTRYID,FBASEQCQTY,FBASEQCPRICE,FSECQCQTY,
                                   FBASEINQTY,FBASEINPRICE,FSECINQTY,FBASEOUTQTY,FBASEOUTPRICE,FSECOUTQTY,
                                    FBASEYKQTY,FBASEYKPRICE,FSECYKQTY,FYKAMOUNT,                  ---XYZ添加盈亏
                                    TORG.FNUMBER AS FSTOCKORGNUMBER,TORGL.FNAME AS FSTOCKORGNAME,
                                    NVL(TMS.FSTOREURNUM,0) AS FSTOREURNUM,NVL(TMS.FSTOREURNOM,0) AS FSTOREURNOM,
                                    NVL(TM.FNUMBER,' ') AS FMATERIALNO, 
                                    NVL(TUB.FPRECISION,0) AS FBASEUNITPRE, NVL(TUS.FPRECISION,0) AS FSTOCKUNITPRE, NVL(TUA.FPRECISION,0) AS FSECUNITPRE, 
                                    TM.FNUMBER AS FMATERIALNUMBER,TML.FNAME AS FMATERIALNAME,
                                    TML.FSPECIFICATION AS FMATERIALMODEL, TMB.FERPCLSID AS FERPCLSID,NVL(TMG.FNUMBER,' ') FMATERIALGROUP_FNUMBER, NVL(TMGL.FNAME,' ') AS FMATERIALGROUP, 
                                    NVL(TMTL.FNAME,'') AS FMATERIALTYPENAME,NVL(TMT.FCATEGORYID,0) AS FMATERIALTYPEID,
                                    TBS.FNUMBER AS FSTOCKNUMBER,TBSL.FNAME AS FSTOCKNAME,
                                    '{6}' AS FSTOCKLOC,'{6}' AS FSTOCKPOSNUMBER,NVL(TSGL.FNAME,' ') AS FSTOCKGROUP, 
                                    TBSS.FNUMBER AS FSTOCKSTATUSNUMBER,TBSSL.FNAME AS FSTOCKSTATUSNAME,        
                                    CASE T0.FOWNERTYPEID WHEN 'BD_Supplier' THEN '{7}' WHEN 'BD_Customer' THEN '{8}' ELSE '{9}' END AS FOWNERTYPENAME,TKW.FNumber AS FOWNERNumber,TKWL.FNAME AS FOWNERNAME, 
                                    CASE T0.FKEEPERTYPEID WHEN 'BD_Supplier' THEN '{7}' WHEN 'BD_Customer' THEN '{8}' ELSE '{9}' END AS FKEEPERTYPENAME,TKP.FNumber AS FKEEPERNumber,TKPL.FNAME AS FKEEPERNAME,
                                    TBM.FNUMBER AS FBOMNO,T0.FMTONO,
                                    NVL(TMB.FBASEUNITID,0) AS FBASEUNITID,TULB.FNAME AS FBASEUNITNAME, 
                                    NVL(TMS.FSTOREUNITID,0) AS FSTOCKUNITID,TULS.FNAME AS FSTOCKUNITNAME, 
                                    NVL(TMS.FAUXUNITID,0) AS FSECUNITID,TULA.FNAME AS FSECUNITNAME  
                                    FROM {1} T0 
                                    INNER JOIN T_BD_MATERIAL TM ON T0.FMATERIALID=TM.FMATERIALID 
                                    INNER JOIN T_BD_STOCK TBS ON T0.FSTOCKID=TBS.FSTOCKID 
                                    INNER JOIN T_BD_MATERIALBASE TMB ON T0.FMATERIALID=TMB.FMATERIALID 
                                    INNER JOIN T_ORG_ORGANIZATIONS TORG ON T0.FSTOCKORGID=TORG.FORGID 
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
                                    LEFT JOIN T_BD_STOCKGROUP_L TSGL ON TBS.FGROUP=TSGL.FID AND TSGL.FLOCALEID= :LocaleId 
                                    LEFT JOIN T_BD_STOCKSTATUS TBSS ON T0.FSTOCKSTATUSID=TBSS.FSTOCKSTATUSID 
                                    LEFT JOIN T_BD_STOCKSTATUS_L TBSSL ON TBSS.FSTOCKSTATUSID=TBSSL.FSTOCKSTATUSID AND TBSSL.FLOCALEID= :LocaleId 
                                    INNER JOIN T_BD_UNIT TUB ON TMB.FBASEUNITID=TUB.FUNITID 
                                    INNER JOIN T_BD_UNIT TUS ON TMS.FSTOREUNITID=TUS.FUNITID 
                                    LEFT JOIN T_BD_UNIT TUA ON TMS.FAUXUNITID=TUA.FUNITID 
                                    LEFT JOIN T_BD_UNIT_L TULB ON TMB.FBASEUNITID=TULB.FUNITID AND TULB.FLOCALEID= :LocaleId 
                                    LEFT JOIN T_BD_UNIT_L TULS ON TMS.FSTOREUNITID=TULS.FUNITID AND TULS.FLOCALEID= :LocaleId 
                                    LEFT JOIN T_BD_UNIT_L TULA ON TMS.FAUXUNITID=TULA.FUNITID AND TULA.FLOCALEID= :LocaleId 
                                    LEFT JOIN T_ENG_BOM TBM ON T0.FBOMID=TBM.FID 
                                    LEFT JOIN T_BAS_FLEXVALUESDETAIL FVD ON T0.FSTOCKLOCID = FVD.FID 
                                  WHERE T0.FSTOCKORGID={2}
                                  AND ((T0.FORDERBY=-200 AND T0.FFORMID is null AND T0.FDATE>={4} AND T0.FDATE<{5}) OR (T0.FORDERBY=-200 AND T0.FFORMID='STKINV' AND T0.FDATE={4}) OR  T0.FORDERBY=0)
                                  {3} ",
                    this.tmpDetailRptTbl, this.tmpFullTbl, this.pagerParm.StockOrgId.ToString(),
                    this.isSplitPageByOwner ? string.Format(" AND T0.FOWNERTYPEID='{0}' AND T0.FOWNERID={1} ", this.pagerParm.OwnerType, this.pagerParm.OwnerId.ToString()) : " ",
                    "TO_DATE('" + this.dctOrgDate[this.pagerParm.StockOrgId].ToString("yyyy-MM-dd HH:mm:ss") + "','YYYY-MM-DD HH24:MI:SS')", "TO_DATE('" + this.beginDate.ToString("yyyy-MM-dd HH:mm:ss") + "','YYYY-MM-DD HH24:MI:SS')", " ",
                    ResManager.LoadKDString("供应商", "004021030004588", SubSystemType.BD),
                    ResManager.LoadKDString("客户", "004021030004591", SubSystemType.BD),
                    ResManager.LoadKDString("业务组织", "004021030004594", SubSystemType.BD)
                    );
                // Same data-rule clause and alias rewrite as in the SQL Server branch.
                IBDCommonService service = ServiceFactory.GetService<IBDCommonService>(base.Context);
                string strSql = service.GetBaseDataIsolationSql(base.Context, "T_BAS_RptDataRuleConfig", "DE_BA_TalnovelStockSummaryRpt", listBaseDataTempTable);
                strSql = strSql.Replace("TBS.FStockId", "T0.FSTOCKID");
                strSql = strSql.Replace("TM.FMATERIALID", "T0.FMATERIALID");
                strSql = strSql.Replace("TBSS.FStockStatusId", "T0.FSTOCKSTATUSID");
                strSql = strSql.Replace("TBM.FID", "T0.FBOMID");
                strSql = strSql.Replace("TOSU.FSupplierId", "T0.FOWNERSUPPLYID");
                strSql = strSql.Replace("TOCU.FCUSTID", "T0.FOWNERCUSTID");
                if (!strSql.IsNullOrEmptyOrWhiteSpace())
                {
                    sbSql.AppendLine(strSql);
                }
                List<SqlParam> lstParam = new List<SqlParam>();
                // Colon-prefixed parameter name to match the :LocaleId placeholders in this
                // dialect.
                lstParam.Add(new SqlParam(":LocaleId", KDDbType.Int32, base.Context.UserLocale.LCID));
                lstSql.Add(new SqlObject(sbSql.ToString(), lstParam));
            }
            // Runs everything queued so far, including any subclass price statements the caller
            // added first, then clears the list for the caller's next step.
            try
            {
                DBUtils.ExecuteBatch(base.Context, lstSql);
            }
            catch (Exception ex)
            {
                StringBuilder failedSql = new StringBuilder();
                foreach (SqlObject sqlo in lstSql)
                {
                    failedSql.AppendLine(sqlo.Sql);
                }
                Logger.Error("GetRptFullDataSql()->DBUtils.ExecuteBatch(this.Context, lstSql);", string.Format("{0}:{1}", ex.Message, failedSql.ToString()));
                throw;
            }
            // The caller reuses this list, so it must come back empty.
            lstSql.Clear();

            //日结月结表表增加索引
            string strIndex = string.Format(" IF NOT EXISTS (SELECT 1 FROM KSQL_INDEXES WHERE KSQL_INDNAME = 'IDX_TM_STK_RPTCOMMONDETAILM') CREATE INDEX IDX_TM_STK_RPTCOMMONDETAILM ON {0} (FMATERIALID)", this.tmpDetailRptTbl);
            // The grouped insert and the merges read the detail table by material, so an index on
            // FMATERIALID is created once per session if it does not already exist.
            DBUtils.CreateSessionTemplateTableIndex(base.Context, strIndex);
        }
        protected void GetDeleteDataSql(List<SqlObject> lstSql)
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendFormat(" DELETE FROM {0} WHERE FISDELETE = '1' ", this.tmpRptTbl);
            List<SqlParam> lstParam = new List<SqlParam>();
            lstSql.Add(new SqlObject(sbSql.ToString(), lstParam));
        }

        /// <summary>
        /// 获取更新的语句，parentSql或非单级汇总查询专用
        /// </summary>
        /// <param name="lstSql"></param>
        /// <param name="strGroupby"></param>
        protected void GetInsertDataSql(List<SqlObject> lstSql, string strGroupby)
        {
            // Stock-unit quantities are converted from base quantity as base × FSTOREURNOM /
            // FSTOREURNUM, rounded to the stock unit's precision. For example, base 24 with NOM 1
            // and NUM 12 gives 2. When either factor is 0, the base quantity is used unchanged.
            string insertStockQtyField = " ";
            string insertStockQty = " ";
            if (this.stockQtyRule != Enu_StockQtyRule.BaseQty)
            {
                insertStockQtyField = ",FSTOCKQCQTY,FSTOCKINQTY,FSTOCKOUTQTY,FSTOCKYKQTY ";
                StringBuilder sbSqlStockQty = new StringBuilder();
                sbSqlStockQty.AppendLine(",SUM(ROUND(CASE WHEN FSTOREURNUM=0 OR FSTOREURNOM=0 THEN FBASEQCQTY ELSE TO_DECIMAL(TO_DECIMAL(FBASEQCQTY*FSTOREURNOM, 23,10)/FSTOREURNUM, 23,10) END, FSTOCKUNITPRE)) AS FSTOCKQCQTY ");
                sbSqlStockQty.AppendLine(",SUM(ROUND(CASE WHEN FSTOREURNUM=0 OR FSTOREURNOM=0 THEN FBASEINQTY ELSE TO_DECIMAL(TO_DECIMAL(FBASEINQTY*FSTOREURNOM, 23,10)/FSTOREURNUM, 23,10) END, FSTOCKUNITPRE)) AS FSTOCKINQTY ");
                sbSqlStockQty.AppendLine(",SUM(ROUND(CASE WHEN FSTOREURNUM=0 OR FSTOREURNOM=0 THEN FBASEOUTQTY ELSE TO_DECIMAL(TO_DECIMAL(FBASEOUTQTY*FSTOREURNOM, 23,10)/FSTOREURNUM, 23,10) END, FSTOCKUNITPRE)) AS FSTOCKOUTQTY ");
                sbSqlStockQty.AppendLine(",SUM(ROUND(CASE WHEN FSTOREURNUM=0 OR FSTOREURNOM=0 THEN FBASEYKQTY ELSE TO_DECIMAL(TO_DECIMAL(FBASEYKQTY*FSTOREURNOM, 23,10)/FSTOREURNUM, 23,10) END, FSTOCKUNITPRE)) AS FSTOCKYKQTY ");
                insertStockQty = sbSqlStockQty.ToString();
            }
            // Groups the detail table into tmpRptTbl on the caller's column list; the conversion
            // factors and precisions are grouped as well, because the select list uses them
            // without aggregation.
            StringBuilder sbSql = new StringBuilder();

            sbSql.AppendLine(string.Format(" INSERT /*+ APPEND */ INTO {0} ( ", this.tmpRptTbl));
            // The insert column list is the group list with its T0 prefixes stripped, so it must
            // line up one-for-one with the select expressions below.
            sbSql.AppendFormat(" FGUID, FORDERBY,{0},FAUXPROP,FPRICEPRE,FAMOUNTPRE,FSTOREURNUM,FSTOREURNOM,FBASEUNITPRE,FSTOCKUNITPRE,FSECUNITPRE, ", strGroupby.Replace("T0.", ""));
            sbSql.AppendLine(" FBASEQCQTY,FSECQCQTY, ");
            sbSql.AppendLine(" FBASEINQTY,FBASEINPRICE,FSECINQTY,FSECINPRICE,FINAMOUNT, ");
            sbSql.AppendFormat(" FBASEOUTQTY,FBASEOUTPRICE,FSECOUTQTY,FSECOUTPRICE,FOUTAMOUNT {0},", insertStockQtyField);
            sbSql.AppendLine(" FBASEYKQTY,FBASEYKPRICE,FSECYKQTY,FSECYKPRICE,FYKAMOUNT ");
            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" SELECT ");
            // The R flex columns are filled from their id columns, which is why GetFlexGroupString
            // groups by the id columns too. Price and amount precision start at 2 and may be
            // raised later by GetUpdatePricePrecSql.
            sbSql.AppendFormat(" NEWID() AS FGUID, 0, {0}, ' ' AS FAUXPROP, 2 AS FPRICEPRE, 2 AS FAMOUNTPRE,FSTOREURNUM,FSTOREURNOM,FBASEUNITPRE,FSTOCKUNITPRE,FSECUNITPRE, ", strGroupby.Replace("FAUXPROPIDR", "FAUXPROPID").Replace("FSTOCKLOCIDR", "FSTOCKLOCID"));
            sbSql.AppendLine(" SUM(T0.FBASEQCQTY),SUM(T0.FSECQCQTY),");
            // In price = amount of current incoming rows ÷ total incoming quantity. For example,
            // amounts 50 and 40 over quantities 10 and 5 give 90 ÷ 15 = 6. A zero total gives 0
            // instead of dividing.
            sbSql.AppendLine(" SUM(T0.FBASEINQTY),CASE WHEN SUM(T0.FBASEINQTY) <>0 THEN TO_DECIMAL(SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'I' THEN T0.FIOAMOUNT ELSE 0 END)/ SUM(T0.FBASEINQTY),23,10) ELSE 0 END AS FBASEINPRICE,");
            sbSql.AppendLine(" SUM(T0.FSECINQTY),CASE WHEN SUM(T0.FSECINQTY) <>0 THEN TO_DECIMAL(SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'I' THEN T0.FIOAMOUNT ELSE 0 END)/ SUM(T0.FSECINQTY),23,10) ELSE 0 END AS FSECINPRICE,");
            sbSql.AppendLine(" SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'I' THEN T0.FIOAMOUNT ELSE 0 END) AS FINAMOUNT, ");
            // Out price adds purchase receipt rows valued at their unit price times outgoing
            // quantity to the ordinary outgoing amounts, then divides by total outgoing quantity.
            sbSql.AppendLine(" SUM(T0.FBASEOUTQTY),CASE WHEN SUM(T0.FBASEOUTQTY) <>0 THEN TO_DECIMAL((SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'O' THEN T0.FIOAMOUNT ELSE 0 END) ");
            sbSql.AppendLine(" + SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FFORMID = 'PUR_ReceiveBill' THEN T0.FIOPRICE*T0.FBASEOUTQTY ELSE 0 END)) / SUM(T0.FBASEOUTQTY), 23,10) ELSE 0 END AS FBASEOUTPRICE,");
            sbSql.AppendLine(" SUM(T0.FSECOUTQTY),CASE WHEN SUM(T0.FSECOUTQTY) <> 0 THEN TO_DECIMAL((SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'O' THEN T0.FIOAMOUNT ELSE 0 END) ");
            sbSql.AppendLine(" + SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FFORMID = 'PUR_ReceiveBill' THEN T0.FIOPRICE*T0.FBASEOUTQTY ELSE 0 END)) / SUM(T0.FSECOUTQTY), 23,10) ELSE 0 END AS FSECOUTPRICE,");
            sbSql.AppendLine(" (SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'O' THEN T0.FIOAMOUNT ELSE 0 END) ");
            // Out amount values purchase receipt outflows proportionally: a receipt with in 10,
            // amount 100 and out 4 adds 100 ÷ 10 × 4 = 40. Rows with zero incoming quantity are
            // skipped to avoid dividing by zero.
            sbSql.AppendFormat(" + TO_DECIMAL(SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FFORMID = 'PUR_ReceiveBill' AND T0.FBASEINQTY<>0 THEN T0.FIOAMOUNT/T0.FBASEINQTY*T0.FBASEOUTQTY ELSE 0 END), 23,10)) AS FOUTAMOUNT {0},", insertStockQty);
            // Gain/loss price is gain/loss amount ÷ gain/loss quantity, or 0 when the quantity
            // sums to zero.
            sbSql.AppendLine(" SUM(T0.FBASEYKQTY) AS FBASEYKQTY, CASE SUM(T0.FBASEYKQTY) WHEN 0 THEN 0 ELSE SUM(T0.FYKAMOUNT) / SUM(T0.FBASEYKQTY) END AS FBASEYKPRICE,");
            sbSql.AppendLine(" SUM(T0.FSECYKQTY) AS FSECYKQTY, CASE SUM(T0.FSECYKQTY) WHEN 0 THEN 0 ELSE SUM(T0.FYKAMOUNT) / SUM(T0.FSECYKQTY) END AS FSECYKPRICE,");
            sbSql.AppendLine(" SUM(T0.FYKAMOUNT) AS FYKAMOUNT ");
            sbSql.AppendLine(string.Format(" FROM {0} T0 ", this.tmpDetailRptTbl));
            // The extra-filter text from SetMoreFilterFormat names tmpRptTbl, so it is redirected
            // to the T0 alias of the detail table; the caller has to build it before this method
            // runs.
            sbSql.AppendLine(this.moreFilterFormat.Replace(this.tmpRptTbl, "T0"));
            // Flex R columns are swapped for their id columns in the GROUP BY to match the select
            // list.
            string strFlexGroupBy = this.GetFlexGroupString(strGroupby);
            sbSql.AppendFormat(" GROUP BY {0}  ", strFlexGroupBy);
            sbSql.AppendLine(",FSTOREURNUM,FSTOREURNOM,FBASEUNITPRE,FSTOCKUNITPRE,FSECUNITPRE");
            List<SqlParam> lstParam = new List<SqlParam>();
            lstSql.Add(new SqlObject(sbSql.ToString(), lstParam));
        }
        /// <summary>
        /// Removes an FAUXPROPIDR or FSTOCKLOCIDR entry from a comma-separated group list and makes
        /// sure the matching id column appears once. For example,
        /// "T0.FMATERIALID,T0.FAUXPROPIDR,T0.FSTOCKID" becomes
        /// "T0.FMATERIALID,T0.FSTOCKID,T0.FAUXPROPID".
        /// </summary>
        private string GetFlexGroupString(string strGroupby)
        {
            string strFlexGroupBy = strGroupby;
            bool isFlex = false;

            // The three checks cover the entry with a trailing comma, with a leading comma, or
            // alone, so no stray comma is left behind.
            if (strFlexGroupBy.Contains("T0.FAUXPROPIDR,"))
            {
                isFlex = true;
                strFlexGroupBy = strFlexGroupBy.Replace("T0.FAUXPROPIDR,", "");
            }
            else if (strFlexGroupBy.Contains(",T0.FAUXPROPIDR"))
            {
                isFlex = true;
                strFlexGroupBy = strFlexGroupBy.Replace(",T0.FAUXPROPIDR", "");
            }
            else if (strFlexGroupBy.Contains("T0.FAUXPROPIDR"))
            {
                isFlex = true;
                strFlexGroupBy = strFlexGroupBy.Replace("T0.FAUXPROPIDR", "");
            }

            // The id column is appended only if it is not already listed, so no column is grouped
            // twice. The R entry has already been removed, so this check cannot match it as a
            // prefix.
            if (isFlex && !strFlexGroupBy.Contains("T0.FAUXPROPID"))
            {
                strFlexGroupBy += ",T0.FAUXPROPID";
            }

            // Reset so that the stock location test does not inherit the result of the auxiliary
            // property test.
            isFlex = false;
            if (strFlexGroupBy.Contains("T0.FSTOCKLOCIDR,"))
            {
                isFlex = true;
                strFlexGroupBy = strFlexGroupBy.Replace("T0.FSTOCKLOCIDR,", "");
            }
            else if (strFlexGroupBy.Contains(",T0.FSTOCKLOCIDR"))
            {
                isFlex = true;
                strFlexGroupBy = strFlexGroupBy.Replace(",T0.FSTOCKLOCIDR", "");
            }
            else if (strFlexGroupBy.Contains("T0.FSTOCKLOCIDR"))
            {
                isFlex = true;
                strFlexGroupBy = strFlexGroupBy.Replace("T0.FSTOCKLOCIDR", "");
            }

            // Same rule for stock location: group on FSTOCKLOCID whenever FSTOCKLOCIDR was
            // requested.
            if (isFlex && !strFlexGroupBy.Contains("T0.FSTOCKLOCID"))
            {
                strFlexGroupBy += ",T0.FSTOCKLOCID";
            }
            // Returns the list unchanged when neither R column was present.
            return strFlexGroupBy;
        }
        /// <summary>
        /// 获取更新的语句，parentSql或非单级汇总查询专用
        /// </summary>
        /// <param name="lstSql"></param>
        /// <param name="strGroupby"></param>
        protected void GetInsertDataSql(List<SqlObject> lstSql, string strGroupby, List<BaseDataTempTable> listBaseDataTempTable)
        {
            // This overload groups tmpFullTbl directly, so conversion factors and precisions come
            // from joined master tables instead of the detail row; with a missing factor the base
            // quantity is kept, and with a missing precision the value is rounded to 0 places.
            string insertStockQtyField = " ";
            string insertStockQty = " ";
            if (this.stockQtyRule != Enu_StockQtyRule.BaseQty)
            {
                insertStockQtyField = ",FSTOCKQCQTY,FSTOCKINQTY,FSTOCKOUTQTY,FSTOCKYKQTY ";
                StringBuilder sbSqlStockQty = new StringBuilder();
                sbSqlStockQty.AppendLine(",SUM(ROUND(CASE WHEN ISNULL(TMS.FSTOREURNUM,0)=0 OR ISNULL(TMS.FSTOREURNOM,0)=0 THEN FBASEQCQTY ELSE TO_DECIMAL(TO_DECIMAL(FBASEQCQTY*TMS.FSTOREURNOM, 23,10)/TMS.FSTOREURNUM, 23,10) END, ISNULL(TUS.FPRECISION,0))) AS FSTOCKQCQTY ");
                sbSqlStockQty.AppendLine(",SUM(ROUND(CASE WHEN ISNULL(TMS.FSTOREURNUM,0)=0 OR ISNULL(TMS.FSTOREURNOM,0)=0 THEN FBASEINQTY ELSE TO_DECIMAL(TO_DECIMAL(FBASEINQTY*TMS.FSTOREURNOM, 23,10)/TMS.FSTOREURNUM, 23,10) END, ISNULL(TUS.FPRECISION,0))) AS FSTOCKINQTY ");
                sbSqlStockQty.AppendLine(",SUM(ROUND(CASE WHEN ISNULL(TMS.FSTOREURNUM,0)=0 OR ISNULL(TMS.FSTOREURNOM,0)=0 THEN FBASEOUTQTY ELSE TO_DECIMAL(TO_DECIMAL(FBASEOUTQTY*TMS.FSTOREURNOM, 23,10)/TMS.FSTOREURNUM, 23,10) END, ISNULL(TUS.FPRECISION,0))) AS FSTOCKOUTQTY ");
                sbSqlStockQty.AppendLine(",SUM(ROUND(CASE WHEN ISNULL(TMS.FSTOREURNUM,0)=0 OR ISNULL(TMS.FSTOREURNOM,0)=0 THEN FBASEYKQTY ELSE TO_DECIMAL(TO_DECIMAL(FBASEYKQTY*TMS.FSTOREURNOM, 23,10)/TMS.FSTOREURNUM, 23,10) END, ISNULL(TUS.FPRECISION,0))) AS FSTOCKYKQTY ");
                insertStockQty = sbSqlStockQty.ToString();
            }
            // The insert column list is the group list without prefixes, computed before any
            // override below.
            string selectGroupField = strGroupby.Replace("T0.", "");
            // Without organization paging, rows are grouped by the material's master id and
            // creating organization and stored in FMATERIALID and FSTOCKORGID, so the same master
            // material from different organizations folds into one row.
            if (this.isNotSplitPageByOrg)
            {
                strGroupby = "TM.Fmasterid,TM.FCREATEORGID";
                selectGroupField = "FMATERIALID,FSTOCKORGID";
            }
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(string.Format(" INSERT /*+ APPEND */ INTO {0} ( ", this.tmpRptTbl));
            sbSql.AppendFormat(" FGUID, FORDERBY,{0},FAUXPROP,FPRICEPRE,FAMOUNTPRE, ", selectGroupField);
            sbSql.AppendLine(" FBASEQCQTY,FSECQCQTY, ");
            sbSql.AppendLine(" FBASEINQTY,FBASEINPRICE,FSECINQTY,FSECINPRICE,FINAMOUNT, ");
            sbSql.AppendFormat(" FBASEOUTQTY,FBASEOUTPRICE,FSECOUTQTY,FSECOUTPRICE,FOUTAMOUNT {0},", insertStockQtyField);
            sbSql.AppendLine(" FBASEYKQTY,FBASEYKPRICE,FSECYKQTY,FSECYKPRICE,FYKAMOUNT ");
            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" SELECT ");
            // Same aggregate expressions as the detail-table overload, with flex R columns read
            // from their id columns.
            sbSql.AppendFormat(" NEWID() AS FGUID, 0, {0}, ' ' AS FAUXPROP, 2 AS FPRICEPRE, 2 AS FAMOUNTPRE, ", strGroupby.Replace("FAUXPROPIDR", "FAUXPROPID").Replace("FSTOCKLOCIDR", "FSTOCKLOCID"));
            sbSql.AppendLine(" SUM(T0.FBASEQCQTY),SUM(T0.FSECQCQTY),");
            sbSql.AppendLine(" SUM(T0.FBASEINQTY),CASE WHEN SUM(T0.FBASEINQTY) <>0 THEN TO_DECIMAL(SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'I' THEN T0.FIOAMOUNT ELSE 0 END)/ SUM(T0.FBASEINQTY),23,10) ELSE 0 END AS FBASEINPRICE,");
            sbSql.AppendLine(" SUM(T0.FSECINQTY),CASE WHEN SUM(T0.FSECINQTY) <>0 THEN TO_DECIMAL(SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'I' THEN T0.FIOAMOUNT ELSE 0 END)/ SUM(T0.FSECINQTY),23,10) ELSE 0 END AS FSECINPRICE,");
            sbSql.AppendLine(" SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'I' THEN T0.FIOAMOUNT ELSE 0 END) AS FINAMOUNT, ");
            sbSql.AppendLine(" SUM(T0.FBASEOUTQTY),CASE WHEN SUM(T0.FBASEOUTQTY) <>0 THEN TO_DECIMAL((SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'O' THEN T0.FIOAMOUNT ELSE 0 END) ");
            sbSql.AppendLine(" + SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FFORMID = 'PUR_ReceiveBill' THEN T0.FIOPRICE*T0.FBASEOUTQTY ELSE 0 END)) / SUM(T0.FBASEOUTQTY), 23,10) ELSE 0 END AS FBASEOUTPRICE,");
            sbSql.AppendLine(" SUM(T0.FSECOUTQTY),CASE WHEN SUM(T0.FSECOUTQTY) <> 0 THEN TO_DECIMAL((SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'O' THEN T0.FIOAMOUNT ELSE 0 END) ");
            sbSql.AppendLine(" + SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FFORMID = 'PUR_ReceiveBill' THEN T0.FIOPRICE*T0.FBASEOUTQTY ELSE 0 END)) / SUM(T0.FSECOUTQTY), 23,10) ELSE 0 END AS FSECOUTPRICE,");
            sbSql.AppendLine(" (SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FSTOCKIO = 'O' THEN T0.FIOAMOUNT ELSE 0 END) ");
            sbSql.AppendFormat(" + TO_DECIMAL(SUM(CASE WHEN T0.FORDERBY = 0 AND T0.FFORMID = 'PUR_ReceiveBill' AND T0.FBASEINQTY<>0 THEN T0.FIOAMOUNT/T0.FBASEINQTY*T0.FBASEOUTQTY ELSE 0 END), 23,10)) AS FOUTAMOUNT {0},", insertStockQty);
            sbSql.AppendLine(" SUM(T0.FBASEYKQTY) AS FBASEYKQTY, CASE SUM(T0.FBASEYKQTY) WHEN 0 THEN 0 ELSE SUM(T0.FYKAMOUNT) / SUM(T0.FBASEYKQTY) END AS FBASEYKPRICE,");
            sbSql.AppendLine(" SUM(T0.FSECYKQTY) AS FSECYKQTY, CASE SUM(T0.FSECYKQTY) WHEN 0 THEN 0 ELSE SUM(T0.FYKAMOUNT) / SUM(T0.FSECYKQTY) END AS FSECYKPRICE,");
            sbSql.AppendLine(" SUM(T0.FYKAMOUNT) AS FYKAMOUNT ");
            sbSql.AppendLine(string.Format(" FROM {0} T0 ", this.tmpFullTbl));
            // The inner join drops rows whose material has no base record.
            sbSql.AppendLine(" INNER JOIN T_BD_MATERIALBASE MB ON T0.FMATERIALID = MB.FMATERIALID ");
            // Material stock and unit tables are joined only when the inline stock quantity
            // expressions need them.
            if (this.stockQtyRule != Enu_StockQtyRule.BaseQty)
            {
                sbSql.AppendLine(" LEFT JOIN T_BD_MATERIALSTOCK TMS ON MB.FMATERIALID=TMS.FMATERIALID ");
                sbSql.AppendLine(" LEFT JOIN T_BD_UNIT TUS ON TMS.FSTOREUNITID=TUS.FUNITID ");
            }
            // TM supplies the master id and creating organization used by the organization-free
            // grouping.
            if (this.isNotSplitPageByOrg)
            {
                sbSql.AppendLine(" INNER JOIN T_BD_MATERIAL TM ON T0.FMATERIALID = TM.FMATERIALID ");
            }
            // Single-organization page: keeps current rows plus opening rows from that
            // organization's count date up to the report start, and STKINV rows on the count date.
            if (this.IsSplitPageByOrg)
            {
                sbSql.AppendLine(string.Format(" WHERE T0.FSTOCKORGID={0}  ", this.pagerParm.StockOrgId.ToString()));
                sbSql.AppendLine(string.Format(" AND ((T0.FORDERBY=-200 AND T0.FFORMID is null AND T0.FDATE>={0} AND T0.FDATE<{1}) OR (T0.FORDERBY=-200 AND T0.FFORMID='STKINV' AND T0.FDATE={0}) OR  T0.FORDERBY=0)", this.GetKsqlDatetime(this.dctOrgDate[this.pagerParm.StockOrgId]), this.GetKsqlDatetime(this.beginDate)));
            }
            else
            {
                // Multi-organization page: one bracketed condition per entry in dctOrgDate, each
                // with its own count date, joined with OR. For example, two organizations give
                // "(org A window) OR (org B window)".
                StringBuilder sbOrg = new StringBuilder();
                int iCount = 0;
                foreach (KeyValuePair<long, DateTime> dct in this.dctOrgDate)
                {
                    // The first condition has no leading OR; every later condition is prefixed
                    // with one.
                    if (iCount == 0)
                    {
                        sbOrg.AppendFormat(" (T0.FSTOCKORGID={2} AND ((T0.FORDERBY=-200 AND T0.FFORMID is null AND T0.FDATE>={0} AND T0.FDATE<{1}) OR (T0.FORDERBY=-200 AND T0.FFORMID='STKINV' AND T0.FDATE={0}) OR T0.FORDERBY=0)) ", this.GetKsqlDatetime(this.dctOrgDate[dct.Key]), this.GetKsqlDatetime(this.beginDate), dct.Key);
                    }
                    else
                    {
                        sbOrg.AppendFormat(" OR (T0.FSTOCKORGID={2} AND ((T0.FORDERBY=-200 AND T0.FFORMID is null AND T0.FDATE>={0} AND T0.FDATE<{1}) OR (T0.FORDERBY=-200 AND T0.FFORMID='STKINV' AND T0.FDATE={0}) OR T0.FORDERBY=0)) ", this.GetKsqlDatetime(this.dctOrgDate[dct.Key]), this.GetKsqlDatetime(this.beginDate), dct.Key);
                    }
                    iCount++;
                }
                sbSql.AppendLine(string.Format(" WHERE ({0})", sbOrg.ToString()));
            }
            // Owner paging narrows the rows to the owner of the current cached row.
            if (this.isSplitPageByOwner)
            {
                sbSql.AppendLine(string.Format("   AND T0.FOWNERTYPEID='{0}' AND T0.FOWNERID={1} ", this.pagerParm.OwnerType, this.pagerParm.OwnerId.ToString()));
            }

            // Same data-rule clause as in GetRptFullDataSql, appended before the GROUP BY so it
            // filters source rows rather than groups.
            IBDCommonService service = ServiceFactory.GetService<IBDCommonService>(base.Context);
            string strSql = service.GetBaseDataIsolationSql(base.Context, "T_BAS_RptDataRuleConfig", "DE_BA_TalnovelStockSummaryRpt", listBaseDataTempTable);
            strSql = strSql.Replace("TBS.FStockId", "T0.FSTOCKID");
            strSql = strSql.Replace("TM.FMATERIALID", "T0.FMATERIALID");
            strSql = strSql.Replace("TBSS.FStockStatusId", "T0.FSTOCKSTATUSID");
            strSql = strSql.Replace("TBM.FID", "T0.FBOMID");
            strSql = strSql.Replace("TOSU.FSupplierId", "T0.FOWNERSUPPLYID");
            strSql = strSql.Replace("TOCU.FCUSTID", "T0.FOWNERCUSTID");
            if (!strSql.IsNullOrEmptyOrWhiteSpace())
            {
                sbSql.AppendLine(strSql);
            }
            // GROUP BY uses the original group list, or the master id and creating organization
            // when the list was overridden above.
            string strFlexGroupBy = this.GetFlexGroupString(strGroupby);
            sbSql.AppendFormat(" GROUP BY {0}  ", strFlexGroupBy);
            List<SqlParam> lstParam = new List<SqlParam>();
            lstSql.Add(new SqlObject(sbSql.ToString(), lstParam));
        }

        /// <summary>
        /// 根据"利润小数位"，"核算小数位"，更新报表临时表里面的"单价精确度"，"金额精确度"
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetUpdatePricePrecSql(List<SqlObject> lstSql)
        {
            // Reads the price and amount digit counts of the local currency for the page's
            // organization and queues an update of FPRICEPRE and FAMOUNTPRE on every row of
            // tmpRptTbl.
            string sqlPricePrecAmountPrec = "";
            //获取FIN系统默认汇率类型，本位币ID
            string strDRTandCurr = ServiceFactory.GetService<IFINServiceForCommon>(this.Context).GetDefaultRateTypeAndCurrDataBySubOrgIds(this.Context, this.pagerParm.StockOrgId.ToString(), 0L);
            int ipricePre = 0, iamountPre = 0;
            // Only the first row is read, so a single currency setting applies to the whole page.
            sqlPricePrecAmountPrec = string.Format("SELECT TOP 1 ISNULL(T1.FSETTLEORGID,0) FSETTLEORGID,ISNULL(T2.FPRICEDIGITS,0) FPRICEDIGITS,ISNULL(T2.FAMOUNTDIGITS ,0) FAMOUNTDIGITS\r\nFROM {0} T1 INNER JOIN T_BD_CURRENCY T2 ON T1.FLOCALCURRENCYID= T2.FCURRENCYID", strDRTandCurr);
            //获取价格精确度,金额精确度
            DataTable dtPricePrecAmountPrec = DBUtils.ExecuteDataSet(this.Context, sqlPricePrecAmountPrec).Tables[0];
            // With no row found both digits stay 0 and no update is queued, so the 2 set by the
            // insert remains.
            if (dtPricePrecAmountPrec.Rows.Count > 0)
            {
                ipricePre = Convert.ToInt32(dtPricePrecAmountPrec.Rows[0]["FPRICEDIGITS"]);
                iamountPre = Convert.ToInt32(dtPricePrecAmountPrec.Rows[0]["FAMOUNTDIGITS"]);
            }
            //价格精确度或者金额精度不为0 执行更新语句
            if (ipricePre > 0 || iamountPre > 0)
            {
                // Runs when at least one digit count is positive, and then writes both values; a
                // digit count of 0 therefore overwrites the insert's 2 with 0.
                sqlPricePrecAmountPrec = string.Format("UPDATE {0} SET FPRICEPRE = @PricePre,FAMOUNTPRE = @AmountPre", this.tmpRptTbl);
                List<SqlParam> lstParam = new List<SqlParam>();
                lstParam.Add(new SqlParam("@PricePre", KDDbType.Int32, ipricePre));
                lstParam.Add(new SqlParam("@AmountPre", KDDbType.Int32, iamountPre));
                lstSql.Add(new SqlObject(sqlPricePrecAmountPrec, lstParam));
            }
        }

        /// <summary>
        /// 更新额外数据：包括库存组织、供应商、客户、业务组织、物料对应的名称
        /// </summary>
        /// <param name="lstSql"></param>
        protected void GetUpdateExtDataDataSql(List<SqlObject> lstSql)
        {
            // Fills names, numbers, unit data and precisions into tmpRptTbl rows after an id-only
            // grouped insert, using a MERGE matched on FGUID. Rows with no match in the source
            // keep their existing values.
            StringBuilder strSql = new StringBuilder();
            StringBuilder sbFlexValues = new StringBuilder();
            List<string> flexFieldPositions = new List<string>();
            bool isSqlServer = this.Context.DatabaseType == DatabaseType.MS_SQL_Server;
            // Position text is built only on organization-paged pages and only when the position
            // column is shown; otherwise the expression falls back to an empty literal.
            if (!this.isNotSplitPageByOrg && this.isShowStockLocNumber)
            {
                Dictionary<string, string> dctStkLocGroupSummary = new Dictionary<string, string>();
                Dictionary<string, string> dctLocFlexNameField = new Dictionary<string, string>();
                // Returns the flex dimension columns of the location detail table as keys and
                // their display names as values; each key becomes its own join and text segment.
                base.GetAllFlexValues(base.Context, ref dctStkLocGroupSummary, ref dctLocFlexNameField);
                foreach (string StockLocFlexField in dctStkLocGroupSummary.Keys)
                {
                    if (isSqlServer)
                    {
                        if (this.isShowStockLocNumber)
                        {
                            // Each dimension joins its value entry through the matching FVD
                            // column, under an alias made from the column name.
                            sbFlexValues.AppendLine().AppendFormat(
                            @"
                                                            LEFT JOIN T_BAS_FLEXVALUESENTRY AS VV{0} 
                                                            ON FVD.{0}=VV{0}.FENTRYID ", StockLocFlexField);
                            // Segment "Name:Number;" per dimension, empty when the dimension has
                            // no value. For dimensions named Row and Shelf with numbers 01 and 03,
                            // the concatenated text is "Row:01;Shelf:03;".
                            flexFieldPositions.Add(string.Format(@" (CASE WHEN VV{1}.FNUMBER IS NOT NULL THEN N'{0}:' + CONVERT(NVARCHAR(100), VV{1}.FNUMBER) + N';' ELSE N'' END) ", dctLocFlexNameField[StockLocFlexField], StockLocFlexField));
                        }
                    }
                    else
                    {
                        if (this.isShowStockLocNumber)
                        {
                            sbFlexValues.AppendLine().AppendFormat(
                            @"
                                                            LEFT JOIN T_BAS_FLEXVALUESENTRY VV{0} 
                                                            ON FVD.{0}=VV{0}.FENTRYID ", StockLocFlexField);
                            // Same segment in the other dialect, using || for concatenation and a
                            // single space as the empty value.
                            flexFieldPositions.Add(string.Format(@" (CASE WHEN VV{1}.FNUMBER IS NOT NULL THEN N'{0}:'|| CAST(VV{1}.FNUMBER AS NVARCHAR2(100)) || N';' ELSE N' ' END) ", dctLocFlexNameField[StockLocFlexField], StockLocFlexField));
                        }
                    }
                }
            }
            if (isSqlServer)
            {
                // Every join in this dialect is a LEFT JOIN, so every report row appears in the
                // source and is updated even when master data is missing. Placeholder {5} expands
                // to nothing, because the builder is still empty when its text is passed in, and
                // {6} is the concatenated position text or an empty literal.
                strSql.AppendFormat(
                    @"/*dialect*/ 
MERGE INTO {0} IT USING (
    SELECT TP.FGUID,TORG.FNUMBER AS FSTOCKORGNUMBER,TORGL.FNAME AS FSTOCKORGNAME,ISNULL(TMS.FSTOREURNUM,0) AS FSTOREURNUM,ISNULL(TMS.FSTOREURNOM,0) AS FSTOREURNOM,ISNULL(TM.FNUMBER,'') AS FMATERIALNO, 
        ISNULL(TUB.FPRECISION,0) AS FBASEUNITPRE, ISNULL(TUS.FPRECISION,0) AS FSTOCKUNITPRE, ISNULL(TUA.FPRECISION,0) AS FSECUNITPRE, 
        TM.FNUMBER AS FMATERIALNUMBER,TML.FNAME AS FMATERIALNAME,TML.FSPECIFICATION AS FMATERIALMODEL, 
        TMB.FERPCLSID AS FERPCLSID,ISNULL(TMG.FNUMBER, '') AS FMATERIALGROUP_FNUMBER,ISNULL(TMGL.FNAME, '') AS FMATERIALGROUP, ISNULL(TMTL.FNAME,'') AS FMATERIALTYPENAME,
        ISNULL(TMT.FCATEGORYID,0) AS FMATERIALTYPEID,TBS.FNUMBER AS FSTOCKNUMBER,TBSL.FNAME AS FSTOCKNAME,ISNULL(TSGL.FNAME, '') AS FSTOCKGROUP,
        '{1}' AS FSTOCKLOC,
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
        LEFT JOIN T_BD_STOCKGROUP_L TSGL ON TBS.FGROUP=TSGL.FID AND TSGL.FLOCALEID= @LocaleId 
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
IT.FSTOCKNAME = IT2.FSTOCKNAME,IT.FSTOCKPOSNUMBER = IT2.FSTOCKPOSNUMBER,IT.FSTOCKGROUP = IT2.FSTOCKGROUP,
IT.FSTOCKSTATUSNUMBER = IT2.FSTOCKSTATUSNUMBER,IT.FSTOCKSTATUSNAME = IT2.FSTOCKSTATUSNAME,
IT.FOWNERTYPENAME = IT2.FOWNERTYPENAME,IT.FOWNERNUMBER = IT2.FOWNERNUMBER,IT.FOWNERNAME = IT2.FOWNERNAME,
IT.FKEEPERTYPENAME = IT2.FKEEPERTYPENAME,IT.FKEEPERNUMBER = IT2.FKEEPERNUMBER,IT.FKEEPERNAME = IT2.FKEEPERNAME,
IT.FBOMNO = IT2.FBOMNO,IT.FMTONO = IT2.FMTONO,IT.FBASEUNITID = IT2.FBASEUNITID,
IT.FBASEUNITNAME = IT2.FBASEUNITNAME,IT.FSTOCKUNITID = IT2.FSTOCKUNITID,
IT.FSTOCKUNITNAME = IT2.FSTOCKUNITNAME,IT.FSECUNITID = IT2.FSECUNITID,
IT.FSECUNITNAME = IT2.FSECUNITNAME ;",
                    this.tmpRptTbl, " ",
                    ResManager.LoadKDString("供应商", "004021030004588", SubSystemType.BD),
                    ResManager.LoadKDString("客户", "004021030004591", SubSystemType.BD),
                    ResManager.LoadKDString("业务组织", "004021030004594", SubSystemType.BD),
                    strSql.ToString(),
                    (flexFieldPositions.Count == 0) ? "''" : string.Join(" + ", flexFieldPositions),
                    sbFlexValues.ToString()
                    );
                // Locale parameter shared by every localized name join in the merge.
                List<SqlParam> lstParam = new List<SqlParam>();
                lstParam.Add(new SqlParam("@LocaleId", KDDbType.Int32, base.Context.UserLocale.LCID));
                lstSql.Add(new SqlObject(strSql.ToString(), lstParam));
            }
            else
            {
                // The other dialect's merge uses inner joins on material, material base, material
                // stock and both units, so report rows lacking those records drop out of the
                // source and keep their unfilled values.
                strSql.AppendFormat(
                    @"/*dialect*/ 
MERGE INTO {0} IT USING (
    SELECT TP.FGUID,TORG.FNUMBER AS FSTOCKORGNUMBER,TORGL.FNAME AS FSTOCKORGNAME,NVL(TMS.FSTOREURNUM,0) AS FSTOREURNUM,NVL(TMS.FSTOREURNOM,0) AS FSTOREURNOM,NVL(TM.FNUMBER,' ') AS FMATERIALNO, 
        NVL(TUB.FPRECISION,0) AS FBASEUNITPRE, NVL(TUS.FPRECISION,0) AS FSTOCKUNITPRE, NVL(TUA.FPRECISION,0) AS FSECUNITPRE, 
        TM.FNUMBER AS FMATERIALNUMBER,TML.FNAME AS FMATERIALNAME,TML.FSPECIFICATION AS FMATERIALMODEL, 
        TMB.FERPCLSID AS FERPCLSID,NVL(TMG.FNUMBER, ' ') AS FMATERIALGROUP_FNUMBER,NVL(TMGL.FNAME, ' ') AS FMATERIALGROUP, NVL(TMTL.FNAME,' ') AS FMATERIALTYPENAME,
        NVL(TMT.FCATEGORYID,0) AS FMATERIALTYPEID,TBS.FNUMBER AS FSTOCKNUMBER,TBSL.FNAME AS FSTOCKNAME,NVL(TSGL.FNAME, ' ') AS FSTOCKGROUP, 
        '{1}' AS FSTOCKLOC,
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
        LEFT JOIN T_BD_STOCKGROUP_L TSGL ON TBS.FGROUP=TSGL.FID AND TSGL.FLOCALEID= :LocaleId 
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
IT.FSTOCKNAME = IT2.FSTOCKNAME,IT.FSTOCKPOSNUMBER = IT2.FSTOCKPOSNUMBER,IT.FSTOCKGROUP = IT2.FSTOCKGROUP,
IT.FSTOCKSTATUSNUMBER = IT2.FSTOCKSTATUSNUMBER,IT.FSTOCKSTATUSNAME = IT2.FSTOCKSTATUSNAME,
IT.FOWNERTYPENAME = IT2.FOWNERTYPENAME,IT.FOWNERNUMBER = IT2.FOWNERNUMBER,IT.FOWNERNAME = IT2.FOWNERNAME,
IT.FKEEPERTYPENAME = IT2.FKEEPERTYPENAME,IT.FKEEPERNUMBER = IT2.FKEEPERNUMBER,IT.FKEEPERNAME = IT2.FKEEPERNAME,
IT.FBOMNO = IT2.FBOMNO,IT.FMTONO = IT2.FMTONO,IT.FBASEUNITID = IT2.FBASEUNITID,
IT.FBASEUNITNAME = IT2.FBASEUNITNAME,IT.FSTOCKUNITID = IT2.FSTOCKUNITID,
IT.FSTOCKUNITNAME = IT2.FSTOCKUNITNAME,IT.FSECUNITID = IT2.FSECUNITID,
IT.FSECUNITNAME = IT2.FSECUNITNAME ",
                    this.tmpRptTbl, " ",
                    ResManager.LoadKDString("供应商", "004021030004588", SubSystemType.BD),
                    ResManager.LoadKDString("客户", "004021030004591", SubSystemType.BD),
                    ResManager.LoadKDString("业务组织", "004021030004594", SubSystemType.BD),
                    strSql.ToString(),
                    (flexFieldPositions.Count == 0) ? "' '" : string.Join(" || ", flexFieldPositions),
                    sbFlexValues.ToString()
                    );
                List<SqlParam> lstParam = new List<SqlParam>();
                lstParam.Add(new SqlParam(":LocaleId", KDDbType.Int32, base.Context.UserLocale.LCID));
                lstSql.Add(new SqlObject(strSql.ToString(), lstParam));
            }
        }
        /// <summary>
        /// Used on the detail-table route, where names already came from the grouped insert: it
        /// recomputes only FSTOCKPOSNUMBER, and only when the position column is shown.
        /// </summary>
        protected void GetUpdateStockLocDataDataSql(List<SqlObject> lstSql)
        {
            StringBuilder strSql = new StringBuilder();
            List<string> flexFieldPositions = new List<string>();
            bool isSqlServer = this.Context.DatabaseType == DatabaseType.MS_SQL_Server;
            if (this.isShowStockLocNumber)
            {
                Dictionary<string, string> dctStkLocGroupSummary = new Dictionary<string, string>();
                Dictionary<string, string> dctLocFlexNameField = new Dictionary<string, string>();
                base.GetAllFlexValues(base.Context, ref dctStkLocGroupSummary, ref dctLocFlexNameField);
                // Collects one join and one text segment per flex dimension, in the same way as
                // GetUpdateExtDataDataSql.
                foreach (string StockLocFlexField in dctStkLocGroupSummary.Keys)
                {
                    if (isSqlServer)
                    {
                        if (this.isShowStockLocNumber)
                        {
                            strSql.AppendLine().AppendFormat(
                            @"
                                                            LEFT JOIN T_BAS_FLEXVALUESENTRY AS VV{0} 
                                                            ON FVD.{0}=VV{0}.FENTRYID ", StockLocFlexField);
                            flexFieldPositions.Add(string.Format(@" (CASE WHEN VV{1}.FNUMBER IS NOT NULL THEN N'{0}:' + CONVERT(NVARCHAR(100), VV{1}.FNUMBER) + N';' ELSE N'' END) ", dctLocFlexNameField[StockLocFlexField], StockLocFlexField));
                        }
                    }
                    else
                    {
                        if (this.isShowStockLocNumber)
                        {
                            strSql.AppendLine().AppendFormat(
                            @"
                                                            LEFT JOIN T_BAS_FLEXVALUESENTRY VV{0} 
                                                            ON FVD.{0}=VV{0}.FENTRYID ", StockLocFlexField);
                            flexFieldPositions.Add(string.Format(@" (CASE WHEN VV{1}.FNUMBER IS NOT NULL THEN N'{0}:'|| CAST(VV{1}.FNUMBER AS NVARCHAR2(100)) || N';' ELSE N' ' END) ", dctLocFlexNameField[StockLocFlexField], StockLocFlexField));
                        }
                    }
                }
                // The MERGE source reads tmpRptTbl itself and joins the location detail table
                // through FSTOCKLOCID.
                if (isSqlServer)
                {
                    // When no dimensions exist, the text becomes an empty literal, converted to
                    // fit the 1500-character column.
                    string strMergeSql = string.Format(
                        @"/*dialect*/ 
MERGE INTO {0} IT USING (
    SELECT TP.FGUID, 
        CONVERT(NVARCHAR(1500), {1}) AS FSTOCKPOSNUMBER 
        FROM {0} TP 
        LEFT JOIN T_BAS_FLEXVALUESDETAIL FVD ON TP.FSTOCKLOCID = FVD.FID 
        {2} 
) IT2 
ON (IT.FGUID = IT2.FGUID)
WHEN MATCHED THEN UPDATE 
SET IT.FSTOCKPOSNUMBER = IT2.FSTOCKPOSNUMBER ; ",
                        this.tmpRptTbl,
                        (flexFieldPositions.Count == 0) ? "''" : string.Join(" + ", flexFieldPositions),
                        strSql.ToString()
                        );
                    List<SqlParam> lstParam = new List<SqlParam>();
                    lstParam.Add(new SqlParam("@LocaleId", KDDbType.Int32, base.Context.UserLocale.LCID));
                    lstSql.Add(new SqlObject(strMergeSql, lstParam));
                }
                else
                {
                    // Other-dialect version; the empty case is a single space, since an empty
                    // string would be NULL there.
                    string strMergeSql = string.Format(
                        @"/*dialect*/ 
MERGE INTO {0} IT USING (
    SELECT TP.FGUID, 
        CAST({1} AS NVARCHAR2(1500)) AS FSTOCKPOSNUMBER
        FROM {0} TP  
        LEFT JOIN T_BAS_FLEXVALUESDETAIL FVD ON TP.FSTOCKLOCID = FVD.FID 
        {2} 
) IT2 
ON (IT.FGUID = IT2.FGUID)
WHEN MATCHED THEN UPDATE 
SET IT.FSTOCKPOSNUMBER = IT2.FSTOCKPOSNUMBER ",
                        this.tmpRptTbl,
                        (flexFieldPositions.Count == 0) ? "' '" : string.Join(" || ", flexFieldPositions),
                        strSql.ToString()
                        );
                    List<SqlParam> lstParam = new List<SqlParam>();
                    lstParam.Add(new SqlParam(":LocaleId", KDDbType.Int32, base.Context.UserLocale.LCID));
                    lstSql.Add(new SqlObject(strMergeSql, lstParam));
                }
            }
        }

        /// <summary>
        /// 处理期初金额
        /// </summary>
        /// <param name="lstSql"></param>
        private void GetSumRptUpdteQcAmount(List<SqlObject> lstSql)
        {
            // Opening amount = opening price × opening quantity; without permission to view
            // amounts, the amount columns are not computed.
            if (!this.canViewAmount)
            {
                return;
            }
            string strSqlUpdtQcAmount = string.Format(" UPDATE {0} SET FQCAMOUNT = TO_DECIMAL(FBASEQCPRICE*FBASEQCQTY,23,10)", this.tmpRptTbl);
            // The WHERE clause limits the update to rows with nonzero opening quantity in two
            // cases: when zero balances are not cleared and the price source is neither hs
            // variant, or when the price source is an hs variant and IsHsStockFields is set. In
            // every other case all rows are updated, and zero-quantity rows get amount 0.
            if (!this.isNoRemainAmout && (Enu_QcSrcPrice.PriceHsStockQty != this.qcSrcPrice) && (Enu_QcSrcPrice.AvgHsStockQty != this.qcSrcPrice))
            {
                strSqlUpdtQcAmount += " WHERE  FBASEQCQTY<>0 ";
            }
            else if ((this.qcSrcPrice == Enu_QcSrcPrice.PriceHsStockQty) || (this.qcSrcPrice == Enu_QcSrcPrice.AvgHsStockQty))
            {
                if (this.IsHsStockFields)
                {
                    strSqlUpdtQcAmount += " WHERE  FBASEQCQTY<>0 ";
                }
            }
            // No parameters are needed, because the table name is inlined.
            lstSql.Add(new SqlObject(strSqlUpdtQcAmount, new List<SqlParam>()));
        }

        /// <summary>
        /// 更新收入单位成本全为0的情况
        /// </summary>
        private void GetUpdateIoBaseAmountSql(List<SqlObject> lstSql)
        {
            // Skipped without amount permission, like the other amount steps.
            if (!this.canViewAmount)
            {
                return;
            }
            // When in/out prices come from the opening price, both sides are revalued at it. For
            // example, opening price 3, in 10 and out 4 give in amount 30 and out amount 12, and
            // both prices become 3.
            if (this.ioSrcPrice == Enu_IoSrcPrice.QCPrice)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(string.Format(" UPDATE {0} SET  ", this.tmpRptTbl));
                strSql.AppendLine(" FINAMOUNT = TO_DECIMAL(FBASEINQTY*FBASEQCPRICE,23,10), ");
                strSql.AppendLine(" FBASEINPRICE = FBASEQCPRICE, ");
                strSql.AppendLine(" FOUTAMOUNT  = TO_DECIMAL(FBASEOUTQTY*FBASEQCPRICE,23,10), ");
                strSql.AppendLine(" FBASEOUTPRICE = FBASEQCPRICE ");
                lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            }
        }
        /// <summary>
        /// Column list copied from tmpRptTbl into the platform table by SetRptDate; every name here
        /// must exist in tmpRptTbl. It follows the page field list on the same SELECT.
        /// </summary>
        private string GetSumRptFieldSql()
        {
            return @"
            FBASEUNITPRE,FSTOCKUNITPRE,FSECUNITPRE,FPRICEPRE,FAMOUNTPRE,
            FMATERIALID,FMATERIALNUMBER,FMATERIALNAME,FMATERIALMODEL,FERPCLSID,FMATERIALGROUP_FNUMBER,FMATERIALGROUP,FAUXPROPID,FAUXPROPIDR,FAUXPROP,FLOTNO, 
            FMATERIALTYPENAME,FMATERIALTYPEID, 
            FSTOCKID,FSTOCKNUMBER,FSTOCKNAME,FSTOCKLOCID,FSTOCKLOCIDR,FSTOCKLOC,FSTOCKPOSNUMBER,FSTOCKGROUP,
            FSTOCKSTATUSID,FSTOCKSTATUSNUMBER,FSTOCKSTATUSNAME,
            FKEEPERTYPEID,FKEEPERTYPENAME,FKEEPERID,FKEEPERNAME,FPRODUCEDATE,FEXPIRYDATE,FBOMID,FBOMNO,FMTONO,
            FBASEUNITID,FBASEUNITNAME,FSTOCKUNITID,FSTOCKUNITNAME,FSECUNITID,FSECUNITNAME, 
            FBASEQCQTY,FBASEQCPRICE,FSTOCKQCQTY,FSTOCKQCPRICE,FSECQCQTY,FSECQCPRICE,FQCAMOUNT, 
            FBASEINQTY,FBASEINPRICE,FSTOCKINQTY,FSTOCKINPRICE,FSECINQTY,FSECINPRICE,FINAMOUNT, 
            FBASEOUTQTY,FBASEOUTPRICE,FSTOCKOUTQTY,FSTOCKOUTPRICE,FSECOUTQTY,FSECOUTPRICE,FOUTAMOUNT, 
            FBASEJCQTY,FBASEJCPRICE,FSTOCKJCQTY,FSTOCKJCPRICE,FSECJCQTY,FSECJCPRICE,FJCAMOUNT,
            --XYZ加入盈亏和实际结存字段
            FBASEYKQTY,FBASEYKPRICE,FSTOCKYKQTY,FSTOCKYKPRICE,FSECYKQTY,FSECYKPRICE,FYKAMOUNT, 
            FBASEACJCQTY,FBASEACJCPRICE,FSTOCKACJCQTY,FSTOCKACJCPRICE,FSECACJCQTY,FSECACJCPRICE,FACJCAMOUNT";
        }
        /// <summary>
        /// Maps each displayed column to its group-by expression on tmpFullTbl ids. Several name
        /// columns fold onto FMATERIALID, and position number folds onto FSTOCKLOCID. For example,
        /// columns FMATERIALNAME, FMATERIALID and FSTOCKID give "T0.FMATERIALID,T0.FSTOCKID". With
        /// no mapped columns the result is "T0.FMATERIALID".
        /// </summary>
        private string GetInvGroupField(IRptParams filter, ref string strAnd)
        {
            List<string> lstAdd = new List<string>();
            Dictionary<string, string> dctGroup = new Dictionary<string, string>();

            #region dctGroup

            //不联动其他字段
            dctGroup.Add("FSTOCKORGID", "T0.FSTOCKORGID");
            dctGroup.Add("FOWNERTYPEID", "T0.FOWNERTYPEID");
            dctGroup.Add("FOWNERID", "T0.FOWNERID");
            dctGroup.Add("FMATERIALID", "T0.FMATERIALID");
            dctGroup.Add("FMATERIALNAME", "T0.FMATERIALID");
            dctGroup.Add("FMATERIALTYPEID", "T0.FMATERIALID");
            dctGroup.Add("FMATERIALMODEL", "T0.FMATERIALID");
            dctGroup.Add("FAUXPROPID", "T0.FAUXPROPID");
            dctGroup.Add("FLOTNO", "T0.FLOTNO");
            dctGroup.Add("FSTOCKID", "T0.FSTOCKID");
            dctGroup.Add("FAUXPROPIDR", "T0.FAUXPROPIDR");
            dctGroup.Add("FSTOCKLOCID", "T0.FSTOCKLOCID");
            dctGroup.Add("FSTOCKLOCIDR", "T0.FSTOCKLOCIDR");
            dctGroup.Add("FSTOCKPOSNUMBER", "T0.FSTOCKLOCID");
            dctGroup.Add("FSTOCKSTATUSID", "T0.FSTOCKSTATUSID");
            dctGroup.Add("FKEEPERTYPEID", "T0.FKEEPERTYPEID");
            dctGroup.Add("FKEEPERID", "T0.FKEEPERID");
            dctGroup.Add("FPRODUCEDATE", "T0.FPRODUCEDATE");
            dctGroup.Add("FEXPIRYDATE", "T0.FEXPIRYDATE");
            dctGroup.Add("FBOMID", "T0.FBOMID");
            dctGroup.Add("FMTONO", "T0.FMTONO");
            #endregion dctGroup

            StringBuilder strGroup = new StringBuilder();
            StringBuilder strAndAdd = new StringBuilder();
            //过滤列
            List<Kingdee.BOS.Core.CommonFilter.DspInstance> lstDsp = filter.FilterFieldInfo.DspColumnFieldList;

            //汇总，数组中无值，filter.FilterParameter.ColumnInfo
            //非汇总，数组中有值，这个时候，从filter.FilterParameter.ColumnInfo，取过滤列
            string strFK = string.Empty;
            // Grouped and summary columns are both read from ColumnInfo.
            foreach (ColumnField dsp in filter.FilterParameter.ColumnInfo)
            {
                // A flex sub-column such as one auxiliary property dimension is mapped through its
                // parent key, so every dimension of one flex field groups on the parent's column.
                if (string.IsNullOrWhiteSpace(dsp.FlexParentFieldKey))
                {
                    strFK = dsp.Key.ToUpperInvariant();
                }
                else
                {
                    strFK = dsp.FlexParentFieldKey.ToUpperInvariant();
                }
                // lstAdd drops repeats, so two columns mapping to the same expression add it once.
                if (dctGroup.Keys.Contains(strFK) && !lstAdd.Contains(dctGroup[strFK]))
                {
                    strGroup.Append(dctGroup[strFK]);
                    strGroup.Append(",");
                    strAndAdd.Append(" AND T0.");
                    strAndAdd.Append(dctGroup[strFK]);
                    strAndAdd.Append("=T1.");
                    strAndAdd.Append(dctGroup[strFK]);
                    lstAdd.Add(dctGroup[strFK]);
                }

                //存在仓位编码列，设置该变量
                if (strFK.Equals("FSTOCKPOSNUMBER"))
                {
                    this.isShowStockLocNumber = true;
                }
            }
            if (strGroup.Length > 0)
            {
                // Drops the trailing comma left by the last appended expression.
                return strGroup.ToString().Substring(0, strGroup.Length - 1);
            }
            else
            {
                // Falls back to grouping by material alone when no shown column maps to a
                // dimension.
                strAndAdd.Append(" AND T0.FMATERIALID=T1.FMATERIALID ");
                return "T0.FMATERIALID";
            }
        }

        /// <summary>
        /// 返回新建临时表查询字段用，返回tmpFullTbl中的维度字段，不必进行修改了
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="strAnd"></param>
        /// <returns></returns>
        private string GetInvGroupFullField(IRptParams filter, ref string strAnd)
        {
            // Detail-table variant: each displayed dimension maps to its id plus the name and
            // number columns that go with it. Those extra columns are then grouped and inserted
            // too, so no later merge is needed. For example, FSTOCKID expands to
            // "T0.FSTOCKID,T0.FSTOCKNUMBER,T0.FSTOCKNAME". Material group entries exist only here.
            List<string> lstAdd = new List<string>();
            Dictionary<string, string> dctGroup = new Dictionary<string, string>();

            #region dctGroup

            //不联动其他字段
            dctGroup.Add("FSTOCKORGID", "T0.FSTOCKORGID,T0.FSTOCKORGNUMBER,T0.FSTOCKORGNAME");
            dctGroup.Add("FMATERIALID", "T0.FMATERIALID,T0.FMATERIALNUMBER,T0.FMATERIALNO,T0.FMATERIALNAME");
            dctGroup.Add("FMATERIALNAME", "T0.FMATERIALID,T0.FMATERIALNUMBER,T0.FMATERIALNO,T0.FMATERIALNAME");
            dctGroup.Add("FMATERIALMODEL", "T0.FMATERIALMODEL");
            dctGroup.Add("FERPCLSID", "T0.FERPCLSID");
            dctGroup.Add("FMATERIALGROUP", "T0.FMATERIALGROUP");
            dctGroup.Add("FMATERIALTYPEID", "T0.FMATERIALTYPEID,T0.FMATERIALTYPENAME");
            dctGroup.Add("FSTOCKID", "T0.FSTOCKID,T0.FSTOCKNUMBER,T0.FSTOCKNAME");
            dctGroup.Add("FSTOCKLOCID", "T0.FSTOCKLOCID");
            dctGroup.Add("FSTOCKPOSNUMBER", "T0.FSTOCKLOCID");
            dctGroup.Add("FSTOCKLOCIDR", "T0.FSTOCKLOCIDR");
            dctGroup.Add("FSTOCKSTATUSID", "T0.FSTOCKSTATUSID,T0.FSTOCKSTATUSNUMBER,T0.FSTOCKSTATUSNAME");
            dctGroup.Add("FOWNERTYPEID", "T0.FOWNERTYPEID,T0.FOWNERTYPENAME");
            dctGroup.Add("FOWNERID", "T0.FOWNERID,T0.FOWNERNUMBER,T0.FOWNERNAME");
            dctGroup.Add("FKEEPERTYPEID", "T0.FKEEPERTYPEID,T0.FKEEPERTYPENAME");
            dctGroup.Add("FKEEPERID", "T0.FKEEPERID,T0.FKEEPERNUMBER,T0.FKEEPERNAME");
            dctGroup.Add("FPRODUCEDATE", "T0.FPRODUCEDATE");
            dctGroup.Add("FEXPIRYDATE", "T0.FEXPIRYDATE");
            dctGroup.Add("FBOMID", "T0.FBOMID,T0.FBOMNO");
            dctGroup.Add("FAUXPROPID", "T0.FAUXPROPID");
            dctGroup.Add("FAUXPROPIDR", "T0.FAUXPROPIDR");
            dctGroup.Add("FLOTNO", "T0.FLOTNO");
            dctGroup.Add("FMTONO", "T0.FMTONO");
            dctGroup.Add("FBASEUNITID", "T0.FBASEUNITID,T0.FBASEUNITNAME");
            dctGroup.Add("FSTOCKUNITID", "T0.FSTOCKUNITID,T0.FSTOCKUNITNAME");
            dctGroup.Add("FSECUNITID", "T0.FSECUNITID,T0.FSECUNITNAME");
            dctGroup.Add("FMATERIALGROUP_FNUMBER", "T0.FMATERIALGROUP_FNUMBER");
            dctGroup.Add("FSTOCKGROUP", "T0.FSTOCKGROUP");

            #endregion dctGroup

            StringBuilder strGroup = new StringBuilder();
            StringBuilder strAndAdd = new StringBuilder();

            //过滤列
            List<Kingdee.BOS.Core.CommonFilter.DspInstance> lstDsp = filter.FilterFieldInfo.DspColumnFieldList;
            //汇总，数组中无值，filter.FilterParameter.ColumnInfo
            //非汇总，数组中有值，这个时候，从filter.FilterParameter.ColumnInfo，取过滤列
            string strFK = string.Empty;
            foreach (ColumnField dsp in filter.FilterParameter.ColumnInfo)
            {
                if (string.IsNullOrWhiteSpace(dsp.FlexParentFieldKey))
                {
                    strFK = dsp.Key.ToUpperInvariant();
                }
                else
                {
                    strFK = dsp.FlexParentFieldKey.ToUpperInvariant();
                }
                // Repeats are checked by the whole mapped string, so FMATERIALID and
                // FMATERIALNAME, whose strings are identical, contribute it once.
                if (dctGroup.Keys.Contains(strFK) && !lstAdd.Contains(dctGroup[strFK]))
                {
                    strGroup.Append(dctGroup[strFK]);
                    strGroup.Append(",");
                    strAndAdd.Append(" AND T0.");
                    strAndAdd.Append(dctGroup[strFK]);
                    strAndAdd.Append("=T1.");
                    strAndAdd.Append(dctGroup[strFK]);
                    lstAdd.Add(dctGroup[strFK]);
                }

                //存在仓位编码列，设置该变量
                if (strFK.Equals("FSTOCKPOSNUMBER"))
                {
                    this.isShowStockLocNumber = true;
                }
            }
            if (strGroup.Length > 0)
            {
                return strGroup.ToString().Substring(0, strGroup.Length - 1);
            }
            else
            {
                strAndAdd.Append(" AND T0.FMATERIALID=T1.FMATERIALID ");
                return "T0.FMATERIALID";
            }
        }

        /// <summary>
        /// Removes rows the display options exclude, and must run after the closing quantities and
        /// amounts are computed. The no-movement options are exclusive, with isNoHappenNoShow
        /// taking precedence. The no-balance and no-quantity options are independent and can both
        /// add a delete.
        /// </summary>
        protected void GetDeleteSql(List<SqlObject> lstSql)
        {
            StringBuilder strSql = new StringBuilder();
            //无发生额不显示
            //删除期初、发生额、盈亏为0的记录
            if (this.isNoHappenNoShow)
            {
                // Drops rows with no in, out or gain/loss movement, even if they have an opening
                // balance.
                strSql.AppendLine(string.Format(" DELETE FROM {0} WHERE FBASEINQTY=0 AND FBASEOUTQTY=0 AND FBASEYKQTY=0 ", this.tmpRptTbl));
                lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            }
            else if (this.isNoHappenNoQCNoShow)
            {
                //无发生额无月初不显示
                //清空期初、发生额为0的记录
                strSql.AppendLine(string.Format(" DELETE FROM {0} WHERE FBASEQCQTY = 0 AND FBASEINQTY=0 AND FBASEOUTQTY=0 AND FBASEYKQTY=0 ", this.tmpRptTbl));
                lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            }

            //无结存额不显示
            if (this.isNoBalanceNoShow)
            {
                strSql.Clear();
                strSql.AppendLine(string.Format(" DELETE  FROM {0}  WHERE  ", this.tmpRptTbl));
                // A row is removed only when both the book and the actual closing amounts are
                // zero.
                strSql.AppendLine(" FJCAMOUNT=0 AND FACJCAMOUNT=0  ");
                lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            }

            //无数量不显示
            if (this.isNoQtyNoShow)
            {
                strSql.Clear();
                strSql.AppendLine(string.Format(" DELETE  FROM {0}  WHERE ", this.tmpRptTbl));
                // A row is removed only when both closing quantities are zero; for example, book 0
                // with actual 2 is kept.
                strSql.AppendLine(" FBASEJCQTY=0 AND FBASEACJCQTY=0  ");
                lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            }
        }
        /// <summary>
        /// Book closing = opening + in − out; actual closing adds gain/loss. For example, opening
        /// 10, in 5, out 3 and gain/loss −1 give book 12 and actual 11. The same rule is applied to
        /// base, stock and secondary units.
        /// </summary>
        private void GetJcQtyPriceAmountSql(List<SqlObject> lstSql)
        {
            StringBuilder strSql = new StringBuilder();
            //数量处理
            strSql.AppendLine(string.Format(" UPDATE {0} SET ", this.tmpRptTbl));
            // Quantities are always updated; amounts and prices below depend on amount permission.
            strSql.AppendLine(" FBASEJCQTY = FBASEQCQTY + FBASEINQTY - FBASEOUTQTY, ");
            strSql.AppendLine(" FSTOCKJCQTY = FSTOCKQCQTY + FSTOCKINQTY - FSTOCKOUTQTY, ");
            strSql.AppendLine(" FSECJCQTY = FSECQCQTY + FSECINQTY - FSECOUTQTY, ");
            strSql.AppendLine(" FBASEACJCQTY = FBASEQCQTY + FBASEINQTY - FBASEOUTQTY + FBASEYKQTY, ");
            strSql.AppendLine(" FSTOCKACJCQTY = FSTOCKQCQTY + FSTOCKINQTY - FSTOCKOUTQTY + FSTOCKYKQTY, ");
            strSql.AppendLine(" FSECACJCQTY = FSECQCQTY + FSECINQTY - FSECOUTQTY + FSECYKQTY");
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));

            //无金额权利，则无金额处理
            if (!this.canViewAmount)
            {
                return;
            }

            //金额处理
            strSql.Clear();
            // Amounts follow the same rule as quantities, using the opening amount from
            // GetSumRptUpdteQcAmount and the in/out amounts from the insert.
            strSql.AppendFormat(" UPDATE {0} SET FJCAMOUNT = FQCAMOUNT + FINAMOUNT - FOUTAMOUNT, ", this.tmpRptTbl);
            strSql.AppendLine(" FACJCAMOUNT = FQCAMOUNT + FINAMOUNT - FOUTAMOUNT + FYKAMOUNT");
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));

            //结存为0,则清空金额
            if (this.isNoRemainAmout)
            {
                strSql.Clear();
                // Two statements share one SqlObject, separated by semicolons; each clears the
                // amount only where its own closing quantity is zero.
                strSql.AppendFormat(" UPDATE {0} SET FJCAMOUNT = 0 WHERE FBASEJCQTY=0; ", this.tmpRptTbl);
                strSql.AppendFormat(" UPDATE {0} SET FACJCAMOUNT = 0 WHERE FBASEACJCQTY=0; ", this.tmpRptTbl);
                lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            }
            strSql.Clear();
            strSql.AppendLine(string.Format(" UPDATE {0} SET  ", this.tmpRptTbl));
            //修改库存结存成本
            strSql.AppendLine().AppendFormat(" FBASEJCPRICE = CASE WHEN FBASEJCQTY = 0 THEN 0 WHEN FJCAMOUNT/FBASEJCQTY > {0} THEN {0} WHEN FJCAMOUNT/FBASEJCQTY < {1} THEN {1} ELSE TO_DECIMAL(FJCAMOUNT/FBASEJCQTY,23,10) END, ", this.maxPrice, this.minPrice);
            //修改库存结存成本
            strSql.AppendLine().AppendFormat(" FSTOCKJCPRICE = CASE WHEN FSTOCKJCQTY = 0 THEN 0 WHEN FJCAMOUNT/FSTOCKJCQTY > {0} THEN {0} WHEN FJCAMOUNT/FSTOCKJCQTY < {1} THEN {1} ELSE TO_DECIMAL(FJCAMOUNT/FSTOCKJCQTY,23,10) END, ", this.maxPrice, this.minPrice);
            //修改库存结存成本
            strSql.AppendLine().AppendFormat(" FSECJCPRICE = CASE WHEN FSECJCQTY = 0 THEN 0 WHEN FJCAMOUNT/FSECJCQTY > {0} THEN {0} WHEN FJCAMOUNT/FSECJCQTY < {1} THEN {1} ELSE TO_DECIMAL(FJCAMOUNT/FSECJCQTY,23,10) END, ", this.maxPrice, this.minPrice);
            //修改成本结存成本
            strSql.AppendLine().AppendFormat(" FBASEACJCPRICE = CASE WHEN FBASEACJCQTY = 0 THEN 0 WHEN FACJCAMOUNT/FBASEACJCQTY > {0} THEN {0} WHEN FACJCAMOUNT/FBASEACJCQTY < {1} THEN {1} ELSE TO_DECIMAL(FACJCAMOUNT/FBASEACJCQTY,23,10) END, ", this.maxPrice, this.minPrice);
            //修改成本结存成本
            strSql.AppendLine().AppendFormat(" FSTOCKACJCPRICE = CASE WHEN FSTOCKACJCQTY = 0 THEN 0 WHEN FACJCAMOUNT/FSTOCKACJCQTY > {0} THEN {0} WHEN FACJCAMOUNT/FSTOCKACJCQTY < {1} THEN {1} ELSE TO_DECIMAL(FACJCAMOUNT/FSTOCKACJCQTY,23,10) END, ", this.maxPrice, this.minPrice);
            //修改成本结存成本
            strSql.AppendLine().AppendFormat(" FSECACJCPRICE = CASE WHEN FSECACJCQTY = 0 THEN 0 WHEN FACJCAMOUNT/FSECACJCQTY > {0} THEN {0} WHEN FACJCAMOUNT/FSECACJCQTY < {1} THEN {1} ELSE TO_DECIMAL(FACJCAMOUNT/FSECACJCQTY,23,10) END ", this.maxPrice, this.minPrice);
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }
        /// <summary>
        /// 将报表临时表数据写入返回报表的临时表
        /// </summary>
        /// <param name="tableName"></param>
        private void SetRptDate(string tableName, IRptParams filter)
        {
            // Copies tmpRptTbl into the platform table with SELECT ... INTO, adding FIDENTITYID as
            // a row number in the user's sort order, or by material number when no sort is set.
            List<SqlObject> lstSql = new List<SqlObject>();
            StringBuilder strSql = new StringBuilder();
            string strOrder = filter.FilterParameter.SortString;
            if (!string.IsNullOrEmpty(strOrder))
            {
                // The sort string from the filter is placed into the OVER clause as is.
                this.KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", strOrder);
            }
            else
            {
                this.KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", " FMATERIALNO ASC ");
            }
            // The base page fields come first, followed by this report's column list, then the row
            // number column.
            strSql.AppendFormat(" SELECT {0},", base.GetListPageFieldSql());
            strSql.AppendLine(this.GetSumRptFieldSql());
            strSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2} ", this.KSQL_SEQ, tableName, this.tmpRptTbl));
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            strSql.Clear();
            try
            {
                DBUtils.ExecuteBatch(this.Context, lstSql);
            }
            catch (Exception ex)
            {
                StringBuilder sbSql = new StringBuilder();
                foreach (SqlObject sqlo in lstSql)
                {
                    sbSql.AppendLine(sqlo.Sql);
                }

                Logger.Error("SetRptDate()->DBUtils.ExecuteBatch(this.Context, lstSql);", string.Format("{0}:{1}", ex.Message, sbSql.ToString()));
                throw;
            }
        }

        #endregion 重新初始化、创建报表等
        /// <summary>
        /// Fills the display text for auxiliary property and stock location only for rows on the
        /// current page; rows with a null or non-positive id keep whatever text they already hold.
        /// </summary>
        private DataTable GetThisRptPageData(DataTable dtPageData)
        {
            for (int i = 0; i < dtPageData.Rows.Count; i++)
            {
                //处理辅助属性
                if (dtPageData.Rows[i]["FAUXPROPID"] != DBNull.Value && Convert.ToInt64(dtPageData.Rows[i]["FAUXPROPID"]) > 0)
                {
                    dtPageData.Rows[i]["FAUXPROP"] = this.GetAuxPropExtValues(this.Context, Convert.ToInt64(dtPageData.Rows[i]["FAUXPROPID"]));
                }
                if (dtPageData.Rows[i]["FSTOCKLOCID"] != DBNull.Value && Convert.ToInt64(dtPageData.Rows[i]["FSTOCKLOCID"]) > 0)
                {
                    dtPageData.Rows[i]["FSTOCKLOC"] = this.GetStockLocExtValues(this.Context, Convert.ToInt64(dtPageData.Rows[i]["FSTOCKLOCID"]));
                }
            }
            return dtPageData;
        }

        #region --报表数据--
        /// <summary>
        /// Runs after the base has read the page, so the per-row lookups touch only rows actually
        /// shown.
        /// </summary>
        protected override DataTable GetReportData(string tablename, IRptParams filter)
        {
            DataTable dt = base.GetReportData(tablename, filter);
            return this.GetThisRptPageData(dt);
        }
        /// <summary>
        /// Sums every quantity and amount column of the opening, in, out, book closing, gain/loss
        /// and actual closing sections for group totals. Price columns are not listed, so group
        /// totals show no unit prices.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> summaryFieldLst = new List<SummaryField>();
            SummaryField summaryField;

            summaryField = new SummaryField("FBASEQCQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);
            summaryField = new SummaryField("FSTOCKQCQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);
            summaryField = new SummaryField("FSECQCQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);

            summaryField = new SummaryField("FQCAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);

            summaryField = new SummaryField("FBASEINQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);
            summaryField = new SummaryField("FSTOCKINQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);
            summaryField = new SummaryField("FSECINQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);
            summaryField = new SummaryField("FINAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);

            summaryField = new SummaryField("FBASEOUTQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);
            summaryField = new SummaryField("FSTOCKOUTQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);
            summaryField = new SummaryField("FSECOUTQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);
            summaryField = new SummaryField("FOUTAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);

            summaryField = new SummaryField("FBASEJCQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);
            summaryField = new SummaryField("FSTOCKJCQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);
            summaryField = new SummaryField("FSECJCQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);
            summaryField = new SummaryField("FJCAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);

            summaryField = new SummaryField("FBASEYKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);
            summaryField = new SummaryField("FSTOCKYKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);
            summaryField = new SummaryField("FSECYKQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);
            summaryField = new SummaryField("FYKAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);

            summaryField = new SummaryField("FBASEACJCQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);
            summaryField = new SummaryField("FSTOCKACJCQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);
            summaryField = new SummaryField("FSECACJCQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);
            summaryField = new SummaryField("FACJCAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            summaryFieldLst.Add(summaryField);

            return summaryFieldLst;
        }

        /// <summary>
        /// Rewrites count gain and count loss bills in tmpFullTbl into the gain/loss columns. A
        /// gain with in 3 and amount 15 becomes gain/loss quantity 3, amount 15 and price 5. A loss
        /// with out 2 and amount 20 becomes −2, −20 and price 10. The third statement then zeros
        /// their in/out columns; it has to run last because the first two read those columns.
        /// </summary>
        protected void UpdateFullDataSql()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(string.Format(" UPDATE {0} SET  ", this.tmpFullTbl));
            strSql.AppendLine(" FBASEYKQTY = FBASEINQTY - FBASEOUTQTY, ");
            strSql.AppendLine(" FBASEYKPRICE = CASE (FBASEINQTY - FBASEOUTQTY) WHEN 0 THEN 0 ELSE FIOAMOUNT/(FBASEINQTY - FBASEOUTQTY) END,");
            strSql.AppendLine(" FSECYKQTY = FSECINQTY - FSECOUTQTY, ");
            strSql.AppendLine(" FYKAMOUNT = FIOAMOUNT");
            strSql.AppendLine(" WHERE FORDERBY = 0 ");
            // Opening rows are left alone; only current-period rows of these two forms are
            // rewritten.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ;", "STK_StockCountGain");
            strSql.AppendLine(string.Format(" UPDATE {0} SET  ", this.tmpFullTbl));
            strSql.AppendLine(" FBASEYKQTY = FBASEINQTY - FBASEOUTQTY, ");
            strSql.AppendLine(" FBASEYKPRICE = CASE (FBASEINQTY - FBASEOUTQTY) WHEN 0 THEN 0 ELSE (0 - FIOAMOUNT)/(FBASEINQTY - FBASEOUTQTY) END,");
            strSql.AppendLine(" FSECYKQTY = FSECINQTY - FSECOUTQTY, ");
            strSql.AppendLine(" FYKAMOUNT = 0 - FIOAMOUNT");
            strSql.AppendLine(" WHERE FORDERBY = 0 ");
            // Loss amounts are negated so that adding the gain/loss amount lowers the actual
            // closing amount.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') = '{0}' ;", "STK_StockCountLoss");
            strSql.AppendLine(string.Format(" UPDATE {0} SET  ", this.tmpFullTbl));
            strSql.AppendLine(" FBASEINQTY = 0, ");
            strSql.AppendLine(" FBASEINPRICE = 0, ");
            strSql.AppendLine(" FSECINQTY = 0, ");
            strSql.AppendLine(" FBASEOUTQTY = 0, ");
            strSql.AppendLine(" FBASEOUTPRICE = 0,");
            strSql.AppendLine(" FSECOUTQTY = 0");
            strSql.AppendLine(" WHERE FORDERBY = 0 ");
            // After this, a gain or loss changes only the actual closing values and never the book
            // closing values.
            strSql.AppendFormat(" AND ISNULL(FFORMID,'') IN ('{0}','{1}') ;", "STK_StockCountGain", "STK_StockCountLoss");
            try
            {
                // All three statements are sent in one call, in the order built.
                DBUtils.Execute(this.Context, strSql.ToString());
            }
            catch (Exception ex)
            {
                Logger.Error("UpdateFullDataSql()->DBUtils.Execute(this.Context, sbSql.ToString());", string.Format("{0}:{1}", ex.Message, strSql.ToString()));
                throw;
            }
        }

        /// <summary>
        /// This report's own temp tables are dropped before the base closes.
        /// </summary>
        public override void CloseReport()
        {
            //释放临时表
            //报表表头临时表需要自己删除
            this.DropTmpTbl(false);
            base.CloseReport();
        }
        /// <summary>
        /// The base tables are dropped first, then this report's own.
        /// </summary>
        public override void DropTempTable()
        {
            base.DropTempTable();
            this.DropTmpTbl(false);
        }
        /// <summary>
        /// Reads the stock quantity rule from the custom filter; if the filter has no such
        /// property, or its value is empty, the rule falls back to BaseQty.
        /// </summary>
        private void SetFilter(IRptParams filter)
        {
            DynamicObject filterObj = filter.FilterParameter.CustomFilter;
            //过滤查询条件：数据来源
            bool QtyValue = filterObj.DynamicObjectType.Properties.Contains("StockQtyRule");

            // Checking the property list first lets filter schemas without this field use the
            // default instead of failing on the lookup.
            if (QtyValue && (filterObj["StockQtyRule"] != null) && !ObjectUtils.IsNullOrEmptyOrWhiteSpace(Convert.ToString(filterObj["StockQtyRule"])))
            {
                //取数据
                this.stockQtyRule = (Enu_StockQtyRule)Convert.ToInt32(filterObj["StockQtyRule"]);
            }
            else
            {
                //给上默认值
                this.stockQtyRule = Enu_StockQtyRule.BaseQty;
            }
        }
        /// <summary>
        /// True when a material group column, by name or by number, appears among the displayed
        /// columns or the summary rows, compared without regard to case; this sends the page down
        /// the detail-table route.
        /// </summary>
        private bool isExistDepenByMat(IRptParams filter)
        {
            foreach (ColumnField dsp in filter.FilterParameter.ColumnInfo)
            {
                if (StringUtils.EqualsIgnoreCase(dsp.Key, "FMATERIALGROUP") || StringUtils.EqualsIgnoreCase(dsp.Key, "FMATERIALGROUP_FNUMBER"))
                {
                    return true;
                }
            }
            foreach (Kingdee.BOS.Core.CommonFilter.SummaryField dsp in filter.FilterParameter.SummaryRows)
            {
                if (StringUtils.EqualsIgnoreCase(dsp.Key, "FMATERIALGROUP") || StringUtils.EqualsIgnoreCase(dsp.Key, "FMATERIALGROUP_FNUMBER"))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion --报表数据--
    }
}
