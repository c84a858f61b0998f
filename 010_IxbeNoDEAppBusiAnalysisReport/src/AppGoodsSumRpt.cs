/*
 * Builds a store requisition summary report that turns approved and auxiliary quantities per
 * applying organization into side-by-side column groups, with one report page per FPROCESSINGPLANT
 * value. Initialize creates a scratch table. GetList refills it with quantities grouped by
 * organization, material, plant and unit, appends one all-organization total row per group, and
 * returns the distinct plant values that drive paging. For each page, BuilderReportSqlAndTempTable
 * builds a pivoted page table and loads dtTemp with that plant's organizations; BuildRptHeader
 * turns dtTemp into column groups whose field names must match the pivot SQL's numbered aliases.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Orm.DataEntity;
using System.Transactions;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.Metadata.DataEntity;


namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    [DisplayName("要货申请汇总报表")]
    [Description("要货申请汇总服务端插件")]
    public class AppGoodsSumRpt : AppGoodsSumRptCommon
    {
        #region 定义私有变量
        /// <summary>
        /// sumOrderby holds the ordering used to number the rows of each page table, and
        /// GetRptDataSql rewrites it on every page.
        /// </summary>
        string sumOrderby = string.Empty, tempStatusTable = string.Empty, tOrderTable = string.Empty, tReciveTable = string.Empty, tInStockTable = string.Empty, tReturnTable = string.Empty, tFilterOrderTable = string.Empty, tSummaryTable = string.Empty;
        List<SqlObject> lstSql2 = new List<SqlObject>(), lstSql = new List<SqlObject>();
        StringBuilder tempSql = new StringBuilder(), sbSql = new StringBuilder();
        IDBService service = ServiceHelper.GetService<IDBService>();
        /// <summary>
        /// dtTemp carries the current page's organizations from GetRptDataSql to BuildRptHeader.
        /// Headers built before the page SQL runs would use the previous page's list, or an empty
        /// one.
        /// </summary>
        DataTable dtTemp = new DataTable();
        string tmpRptDetailTbl = "#TEMPDetailTbl";
        #endregion

        private bool onlyShowSummary;
        protected RptEnums.Enu_SummaryBasis_GrossProfit summaryBasis;
        private DynamicObject custFilter;
        private string orderBy;
        #region 重载基类方法
        /// <summary>
        /// 重载基类初始化
        /// </summary>
        public override void Initialize()
        {
            //重组报表列表  
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_LIST;
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("门店要货申请汇总报表", "016053000000032", SubSystemType.SCM), Context.UserLocale.LCID);
            // Maps each ID column to the name column shown in its place, so the grid shows names
            // while the page table keeps the numeric IDs used by the joins.
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns = new Dictionary<string, string>();
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FMATERIALID", "FMATERIALNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FPROCESSINGPLANT", "FPROCESSINGPLANTNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FUNITID", "FUNITNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FAUXUNITID", "FAUXUNITNAME");
            //不简化处理
            this.ReportProperty.SimpleAllCols = false;
            //精度设置
            this.SetDecimalControl();

            // The scratch table must exist before GetList truncates and refills it. Its name stays
            // in tmpRptTbl for every later query and for DropTmpTbl.
            CreateDataTable();
            base.Initialize();
        }

        /// <summary>
        /// 绑定表头
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>表头数据</returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return BuildRptTitle(filter);
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            return BuildRptHeader(filter);
        }

        /// <summary>
        /// 重载基类获取报表数据方法
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns></returns>
        public override DataTable GetList(IRptParams filter)
        {
            // Refills the scratch table on every list request, so each refresh reflects the
            // current filter instead of adding to earlier rows.
            this.GetDetailDataSql(filter);
            string filterString = " ";
            if (filter.FilterParameter.FilterString.Trim().Length > 0)
            {
                filterString = JoinFilterString(filterString, filter.FilterParameter.FilterString.Trim());
            }
            //如果有基类已经有过滤条件，也需要拼接
            if (parentFilter.Length > 0 )
            {
                filterString = JoinFilterString(filterString, parentFilter);
            }

            // Each distinct plant value becomes one report page. Total rows copy the plant value
            // of their group, so they add no extra pages.
            string sql = string.Format(" SELECT DISTINCT FPROCESSINGPLANT FROM {0} ", tmpRptTbl);
            DataTable dt = DBUtils.ExecuteDataSet(this.Context, sql).Tables[0];

            return dt;
        }

        protected override DataTable GetReportData(IRptParams filter)
        {
            return base.GetReportData(filter);
        }

        /// <summary>
        /// 获取分页报表数据
        /// </summary>
        /// <param name="filter">中间数据结构类</param>
        /// <param name="tableName">临时表名</param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // Builds the page table first, because GetRptDataSql also refreshes dtTemp, which
            // BuildRptHeader needs for this same page.
            SetRptDate(tableName, filter);
             // The current page's plant row is looked up by position, and the pager keeps that
             // plant value for the page.
             DataRow dy = CacheDataList[filter.CurrentPosition];
             pagerParm = new AppGoodsSumRptPager(dy["FPROCESSINGPLANT"].ToString());
        }

        /// <summary>
        /// 关闭报表（用于通用文件夹【报表模板通用配置】）
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// 用于实例类的关闭
        /// </summary>
        public override void CloseReportInstance()
        {
            // Releases the scratch table before the base class finishes closing the instance.
            DropTmpTbl();
            base.CloseReportInstance();
        }
        #endregion

        #region 重构基类的方法
        /// <summary>
        /// 构造报表表头
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>报表表头</returns>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();

            header.AddChild("FPROCESSINGPLANT", new LocaleValue(ResManager.LoadKDString("拣货分组", "016053000000033", SubSystemType.SCM), Context.UserLocale.LCID));
            header.AddChild("FMATERIALNO", new LocaleValue(ResManager.LoadKDString("物料编码", "016053000000034", SubSystemType.SCM), Context.UserLocale.LCID));
            header.AddChild("FMATERIALID", new LocaleValue(ResManager.LoadKDString("物料名称", "016053000000035", SubSystemType.SCM), Context.UserLocale.LCID));
            header.AddChild("FUNITID", new LocaleValue(ResManager.LoadKDString("计量单位", "016053000000036", SubSystemType.SCM), Context.UserLocale.LCID));
            header.AddChild("FAUXUNITID", new LocaleValue(ResManager.LoadKDString("辅助单位", "016053000000037", SubSystemType.SCM), Context.UserLocale.LCID));

            // dtTemp holds the page's organizations ordered by id, and the total row (id
            // 999999999) sorts after every smaller id. With no organizations, only the five fixed
            // columns appear.
            if (dtTemp.Rows.Count > 0)
            {
                ListHeader[] childList = new ListHeader[dtTemp.Rows.Count];
                //分配列
                foreach (DataRow dr in dtTemp.Rows)
                {
                    // Row index i ties each column group to the SQL aliases FAPPROVEQTY{i},
                    // FAUXQTY{i} and FENTRYNOTE{i} built in GetRptDataSql, so both loops must walk
                    // dtTemp in the same order.
                    childList[dtTemp.Rows.IndexOf(dr)] = header.AddChild();
                    // Places group i at (i-1)*4+16, so that i=0 gives 12, i=1 gives 16 and i=2
                    // gives 20, four positions apart.
                    childList[dtTemp.Rows.IndexOf(dr)].ColIndex = (dtTemp.Rows.IndexOf(dr) - 1) * 4 + 16;
                    // The caption is the organization name; the total group shows the localized
                    // total name stored for it in FAPPLICATIONORGNAME.
                    childList[dtTemp.Rows.IndexOf(dr)].Caption = new LocaleValue(ResManager.LoadKDString(string.Format("{0}", dr["FAPPLICATIONORGNAME"]), "004021030000862", SubSystemType.BOS), Context.UserLocale.LCID);

                    // Only columns left visible in the filter's column settings get a child field
                    // under each group. Keys other than FQty, FAuxQty and FNotes add nothing.
                    foreach (ColumnField filterColumn in filter.FilterParameter.ColumnInfo)
                    {
                        if (filterColumn.Visible)
                        {
                            switch (filterColumn.Key)
                            {
                                case "FQty":
                                    childList[dtTemp.Rows.IndexOf(dr)].AddChild(string.Format("FAPPROVEQTY{0}", dtTemp.Rows.IndexOf(dr)), new LocaleValue(ResManager.LoadKDString("数量", "016053000000038", SubSystemType.SCM), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
                                    break;
                                case "FAuxQty":
                                    childList[dtTemp.Rows.IndexOf(dr)].AddChild(string.Format("FAUXQTY{0}", dtTemp.Rows.IndexOf(dr)), new LocaleValue(ResManager.LoadKDString("辅助数量", "016053000000039", SubSystemType.SCM), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
                                    break;
                                case "FNotes":
                                    // The total group gets no notes column, since its FENTRYNOTE
                                    // is always inserted empty.
                                    if (dr["FAPPLICATIONORGID"].ToString() != "999999999")
                                    {
                                        childList[dtTemp.Rows.IndexOf(dr)].AddChild(string.Format("FENTRYNOTE{0}", dtTemp.Rows.IndexOf(dr)), new LocaleValue(ResManager.LoadKDString("备注", "016053000000040", SubSystemType.SCM), Context.UserLocale.LCID));
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            return header;
        }

        protected void CreateDataTable()
        {
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            tmpRptTbl = dbService.CreateTemporaryTableName(this.Context);

            StringBuilder sbCreateSql = new StringBuilder();
            sbCreateSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpRptTbl));
            // FAPPLICATIONORGID is INT, so the '999999999' text inserted for total rows is stored
            // as a number and sorts after smaller ids.
            sbCreateSql.AppendLine("     FAPPLICATIONORGID INT NOT NULL DEFAULT(0), ");
            sbCreateSql.AppendLine("     FAPPLICATIONORGNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbCreateSql.AppendLine("     FMATERIALID INT NOT NULL DEFAULT(0), ");
            sbCreateSql.AppendLine("     FMATERIALNO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbCreateSql.AppendLine("     FMATERIALNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbCreateSql.AppendLine("     FPROCESSINGPLANT NVARCHAR(36) NOT NULL DEFAULT(''), ");
            sbCreateSql.AppendLine("     FPROCESSINGPLANTNAME NVARCHAR(100) NULL, ");
            sbCreateSql.AppendLine("     FUNITID INT NOT NULL DEFAULT(0), ");
            sbCreateSql.AppendLine("     FUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbCreateSql.AppendLine("     FAUXUNITID INT NOT NULL DEFAULT(0), ");
            sbCreateSql.AppendLine("     FAUXUNITNAME NVARCHAR(100) NULL, ");
            sbCreateSql.AppendLine("     FAPPROVEQTY DECIMAL(23, 10) NOT NULL DEFAULT(0), ");
            sbCreateSql.AppendLine("     FAUXQTY DECIMAL(23, 10) NOT NULL DEFAULT(0), ");
            sbCreateSql.AppendLine("     FENTRYNOTE NVARCHAR(255) NOT NULL DEFAULT(''), ");
            sbCreateSql.AppendLine("     FPriceDecimal int  null default (0),--单价精度控制字段 ");
            sbCreateSql.AppendLine("     FAmountDecimal int  null default (0),--金额精度控制字段 ");
            sbCreateSql.AppendLine("     FQtyDecimal int  null default (0), --数量精度控制字段");
            sbCreateSql.AppendLine("     FORDER  VARCHAR(10) not null default(''), --排序");
            sbCreateSql.AppendLine("     FIDENTITYID int not null default(0),");
            sbCreateSql.AppendLine("     FSUMSORT  INT  default(0) --0：明细行，100:小计 101：合计，");
            sbCreateSql.AppendLine(" ) ");

            // Runs the CREATE TABLE in its own new transaction and commits it, apart from any
            // transaction the caller has open.
            using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(Context, sbCreateSql.ToString());
                scope.Complete();
            }
        }
        #endregion
        /// <summary>
        /// Runs the page SQL, a SELECT ... INTO that creates tableName, as a one-statement batch
        /// with no parameters. Because of that, tableName must not exist yet.
        /// </summary>
        private void SetRptDate(string tableName, IRptParams filter)
        {
            //创建报表临时表
            List<SqlObject> lstSql = new List<SqlObject>();
            StringBuilder sbSql = new StringBuilder();

            sbSql.AppendLine(GetRptDataSql(tableName, filter));
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

            DBUtils.ExecuteBatch(Context, lstSql);
        }

        protected void GetDetailDataSql(IRptParams filter)
        {
            #region 获取数据的SQL
            StringBuilder sbReceive = new StringBuilder();
            // Clears the previous request's rows so the refill does not duplicate them.
            sbReceive.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptTbl));

            sbReceive.AppendLine(string.Format(" INSERT INTO {0} (", tmpRptTbl));
            sbReceive.AppendLine(" FAPPLICATIONORGID, FAPPLICATIONORGNAME, FMATERIALID, FMATERIALNO, FMATERIALNAME, ");
            sbReceive.AppendLine(" FPROCESSINGPLANT, FPROCESSINGPLANTNAME, FUNITID, FUNITNAME, FAUXUNITID, FAUXUNITNAME, ");
            sbReceive.AppendLine(" FAPPROVEQTY, FAUXQTY, FENTRYNOTE )");
            // Sums quantities per organization, material, plant, unit and auxiliary unit across
            // all matching requisition entries. MAX keeps a single note per group, so different
            // notes on merged entries collapse to the greatest string.
            sbReceive.AppendLine(" SELECT TSAGSE.FAPPLICATIONORGID, TORGL.FNAME AS FAPPLICATIONORGNAME, ");
            sbReceive.AppendLine(" TSAGSE.FMATERIALID, TBM.FNUMBER AS FMATERIALNO, TBML.FNAME AS FMATERIALNAME, ");
            sbReceive.AppendLine(" TBM.FASSISTANT AS FPROCESSINGPLANT, TA.FDATAVALUE AS FPROCESSINGPLANTNAME, ");
            sbReceive.AppendLine(" TSAGSE.FUNITID, TBUL.FNAME AS FUNITNAME, TSAGSE.FAUXUNITID, TBUAL.FNAME AS FAUXUNITNAME, ");
            sbReceive.AppendLine(" SUM(TSAGSE.FAPPROVEQTY) AS FAPPROVEQTY, SUM(TSAGSE.FAUXQTY) AS FAUXQTY, MAX(TSAGSE.FENTRYNOTE) AS FENTRYNOTE ");
            sbReceive.AppendLine(" FROM T_SCMH_ApplyGoolsSum TSAGS ");
            sbReceive.AppendLine(" LEFT JOIN T_SCMH_ApplyGoolsSumEntry TSAGSE ON TSAGSE.FID = TSAGS.FID ");
            sbReceive.AppendLine(" LEFT JOIN T_ORG_ORGANIZATIONS_L TORGL ON TORGL.FORGID = TSAGSE.FAPPLICATIONORGID ");
            sbReceive.AppendLine(" LEFT JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TSAGSE.FMATERIALID ");
            // Material names are read in the user's locale only.
            sbReceive.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIAL_L TBML ON TBML.FMATERIALID = TBM.FMATERIALID AND TBML.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sbReceive.AppendLine(" LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L TA ON TBM.FASSISTANT = TA.FENTRYID ");
            sbReceive.AppendLine(" LEFT JOIN T_BD_UNIT_L TBUL ON TSAGSE.FUNITID = TBUL.FUNITID  ");
            sbReceive.AppendLine(" LEFT JOIN T_BD_UNIT_L TBUAL ON TSAGSE.FAUXUNITID = TBUAL.FUNITID  ");
            // WHERE 1=1 lets every condition from GetWhere and getAdvancedWhere start with AND.
            sbReceive.AppendLine(string.Format(" WHERE 1=1 {0} {1}", GetWhere(filter), getAdvancedWhere(filter)));
            sbReceive.AppendLine(" GROUP BY TSAGSE.FMATERIALID, TBM.FNUMBER, TBML.FNAME, TBM.FASSISTANT, TA.FDATAVALUE, ");
            sbReceive.AppendLine(" TSAGSE.FAPPLICATIONORGID, TORGL.FNAME, TSAGSE.FUNITID, TBUL.FNAME, TSAGSE.FAUXUNITID, TBUAL.FNAME ");
            //计算合计数据加入
            sbReceive.AppendLine(string.Format(" INSERT INTO {0} (", tmpRptTbl));
            sbReceive.AppendLine(" FAPPLICATIONORGID, FAPPLICATIONORGNAME, FMATERIALID, FMATERIALNO, FMATERIALNAME, ");
            sbReceive.AppendLine(" FPROCESSINGPLANT, FPROCESSINGPLANTNAME, FUNITID, FUNITNAME, FAUXUNITID, FAUXUNITNAME, ");
            sbReceive.AppendLine(" FAPPROVEQTY, FAUXQTY, FENTRYNOTE )");
            sbReceive.AppendLine(string.Format(" SELECT '999999999' AS FAPPLICATIONORGID, '{0}' AS FAPPLICATIONORGNAME, FMATERIALID, FMATERIALNO, FMATERIALNAME, ", ResManager.LoadKDString("合计", "016053000000402", SubSystemType.SCM)));
            sbReceive.AppendLine(" FPROCESSINGPLANT, FPROCESSINGPLANTNAME, FUNITID, FUNITNAME, FAUXUNITID, FAUXUNITNAME, ");
            sbReceive.AppendLine(" SUM(ISNULL(FAPPROVEQTY,0)) AS FAPPROVEQTY, SUM(ISNULL(FAUXQTY, 0)) AS FAUXQTY,");
            sbReceive.AppendLine(" '' AS FENTRYNOTE");
            sbReceive.AppendLine(string.Format(" FROM {0}", tmpRptTbl));
            sbReceive.AppendLine(" GROUP BY FMATERIALID, FMATERIALNO, FMATERIALNAME, ");
            sbReceive.AppendLine(" FPROCESSINGPLANT, FPROCESSINGPLANTNAME, FUNITID, FUNITNAME, FAUXUNITID, FAUXUNITNAME");
            DBUtils.Execute(this.Context, sbReceive.ToString()); // 插入数据到目标表  
            sbReceive.Clear();
            #endregion
        }

        /// <summary>
        /// Builds a SELECT ... INTO that creates the page table for the current plant. The table
        /// holds one row per material, plant, unit and auxiliary unit, with one numbered column
        /// trio per organization; the method also reloads dtTemp as a side effect.
        /// </summary>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            DataRow dy = CacheDataList[filter.CurrentPosition];
            StringBuilder tmpSql = new StringBuilder();
            string source = "";
            //查询当前动态列ApplyOrgId的值 

            string dtSql = string.Format(" SELECT DISTINCT FAPPLICATIONORGID, FAPPLICATIONORGNAME FROM {0} WHERE FPROCESSINGPLANT = '{1}' ORDER BY FAPPLICATIONORGID", tmpRptTbl, dy["FPROCESSINGPLANT"].ToString().Replace("'", "''"));
            dtTemp = DBUtils.ExecuteDataSet(Context, dtSql).Tables[0];
            if (dtTemp.Rows.Count > 0)
            {
                foreach (DataRow dr in dtTemp.Rows)
                {
                    // Example: organizations 101, 102 and the total give aliases T0, T1 and T2,
                    // with columns FAPPROVEQTY0..2, FAUXQTY0..2 and FENTRYNOTE0..2.
                    source += string.Format(",T{0}.FAPPROVEQTY AS FAPPROVEQTY{0}, T{0}.FAUXQTY AS FAUXQTY{0}, T{0}.FENTRYNOTE AS FENTRYNOTE{0}", dtTemp.Rows.IndexOf(dr));
                }
            }
            sumOrderby = " T1.FMATERIALID ASC, T1.FPROCESSINGPLANT ASC, T1.FUNITID ASC, T1.FAUXUNITID ASC ";
            // FIDENTITYID numbers the page rows from 1, ordered by material, plant, unit and
            // auxiliary unit.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);
            #region 拼接SQL

            tmpSql.AppendLine(" SELECT T1.* ");
            tmpSql.AppendLine(string.Format(" , {0} INTO {1} ", KSQL_SEQ, tableName));
            tmpSql.AppendLine(" FROM ");
            tmpSql.AppendLine(" ( ");
            // A holds one row per organization for each key, but no selected column depends on A's
            // organization. DISTINCT therefore collapses them to one row per material, plant, unit
            // and auxiliary unit.
            tmpSql.AppendLine(" SELECT DISTINCT A.FMATERIALID, A.FMATERIALNO, A.FMATERIALNAME,  ");
            tmpSql.AppendLine(" A.FPROCESSINGPLANT, A.FPROCESSINGPLANTNAME, ");
            tmpSql.AppendLine(" A.FUNITID, A.FUNITNAME, A.FAUXUNITID, A.FAUXUNITNAME ");
            tmpSql.AppendLine(string.Format("{0}", source));
            // Fixes quantity, price and amount precision at 2 for every row.
            tmpSql.AppendLine(" ,2 AS FPriceDecimal, 2 AS FAmountDecimal, 2 AS FQtyDecimal");
            tmpSql.AppendLine(string.Format(" FROM {0} A", tmpRptTbl));
            if (dtTemp.Rows.Count > 0)
            {
                foreach (DataRow dr in dtTemp.Rows)
                {
                    // Each T{i} join picks organization i's row for the same key. An organization
                    // that did not request that material leaves its three columns NULL.
                    tmpSql.AppendLine(string.Format(" LEFT JOIN {0} T{1} ON A.FMATERIALID = T{1}.FMATERIALID AND A.FPROCESSINGPLANT = T{1}.FPROCESSINGPLANT AND A.FUNITID = T{1}.FUNITID AND A.FAUXUNITID = T{1}.FAUXUNITID AND T{1}.FAPPLICATIONORGID = {2} ", tmpRptTbl, dtTemp.Rows.IndexOf(dr), dr["FAPPLICATIONORGID"]));
                }
            }
            tmpSql.AppendLine(string.Format(" WHERE A.FPROCESSINGPLANT = '{0}'",dy["FPROCESSINGPLANT"].ToString().Replace("'", "''")));
            tmpSql.AppendLine(" ) T1");
            #endregion
            return tmpSql.ToString();
        }


        #region 获取公共过滤条件
        /// <summary>
        /// Returns AND-prefixed conditions on the aliases TSAGS, TSAGSE and TBM, so the result only
        /// fits inside GetDetailDataSql's FROM clause.
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder sbWhere = new StringBuilder();
            DynamicObject customParams = filter.FilterParameter.CustomFilter;

            // Without an applying organization, 1<>1 is false for every row, so the report stays
            // empty until one is chosen.
            if (GetDataByKey(customParams, "ApplyOrgId").Length > 0)
            {
                sbWhere.AppendLine(string.Format(" AND TSAGS.FDISTRIBUTIONORGID IN ({0})", ToIdList(customParams["DispatchOrgId"].ToString())));
                sbWhere.AppendLine(string.Format(" AND TSAGSE.FAPPLICATIONORGID IN ({0})", ToIdList(customParams["ApplyOrgId"].ToString())));
                // Only the date part of each bound is used, and BETWEEN is inclusive, so both the
                // begin day and the end day are included.
                sbWhere.AppendLine(string.Format(" AND TSAGS.FSUMDATE BETWEEN '{0}' AND '{1}' ", Convert.ToDateTime(GetDataByKey(customParams, "BeginDate")).ToShortDateString(), Convert.ToDateTime(GetDataByKey(customParams, "EndDate")).ToShortDateString()));
            }
            else
            {
                sbWhere.AppendLine(" AND 1<>1");
            }

            // A material bound counts as set when its _id value is not "0". Numbers are compared
            // as text, so the order is lexical: for example, 'M10' sorts before 'M9'.
            if (customParams["BeginMaterialId_id"].ToString() != "0")
            {
                sbWhere.AppendLine(string.Format(" AND TBM.FNUMBER >= '{0}'", ((DynamicObject)customParams["BeginMaterialId"])["Number"].ToString().Replace("'", "''")));
            }
            if (customParams["EndMaterialId_id"].ToString() != "0")
            {
                sbWhere.AppendLine(string.Format(" AND TBM.FNUMBER <= '{0}'", ((DynamicObject)customParams["EndMaterialId"])["Number"].ToString().Replace("'", "''")));
            }

            // Builds a quoted list of the selected groups; the Substring drops the trailing comma,
            // so items A and B give 'A','B'.
            DynamicObjectCollection FMulGroup = (DynamicObjectCollection)customParams["FMulGroup"];
            string mulGroupWhere = "";
            if (FMulGroup.Count > 0)
            {
                foreach (DynamicObject item in FMulGroup)
                {
                    mulGroupWhere = mulGroupWhere + "'" + item["FMulGroup_Id"].ToString().Replace("'", "''") + "',";
                }
                if (mulGroupWhere.Length > 0) mulGroupWhere = mulGroupWhere.Substring(0, mulGroupWhere.Length - 1);
                sbWhere.AppendLine(string.Format(" AND TBM.FASSISTANT IN ({0})", mulGroupWhere));
            }
            // Each bill-number bound is optional and is skipped when null. The comparison is by
            // string.
            if (customParams["BeginBillNo"] != null)
            {
                sbWhere.AppendLine(string.Format(" AND TSAGS.FBILLNO >= '{0}'", customParams["BeginBillNo"].ToString().Replace("'", "''")));
            }
            if (customParams["EndBillNo"] != null)
            {
                sbWhere.AppendLine(string.Format(" AND TSAGS.FBILLNO <= '{0}'", customParams["EndBillNo"].ToString().Replace("'", "''")));
            }

            // Any status other than ALL (compared case-insensitively through ToUpper) limits rows
            // to that exact document status.
            if (customParams["BillStatus"].ToString().ToUpper() != "ALL")
            {
                sbWhere.AppendLine(string.Format(" AND TSAGS.FDOCUMENTSTATUS = '{0}'", customParams["BillStatus"].ToString().Replace("'", "''")));
            }
            return sbWhere.ToString();
        }

        /// <summary>
        /// Turns a comma-separated id string into a normalized numeric list. Blank parts are
        /// skipped, and long.Parse throws on any part that is not a number. Example: " 101,
        /// 102,,103" gives "101,102,103", and empty input gives an empty string.
        /// </summary>
        private static string ToIdList(string value)
        {
            List<string> ids = new List<string>();
            foreach (string part in value.Split(','))
            {
                string trimmed = part.Trim();
                if (trimmed.Length > 0)
                {
                    ids.Add(long.Parse(trimmed).ToString());
                }
            }
            return string.Join(",", ids.ToArray());
        }

        /// <summary>
        /// Returns the platform's advanced filter text prefixed with AND, or an empty string when
        /// none is set; the text is added to the detail query's WHERE as is.
        /// </summary>
        private string getAdvancedWhere(IRptParams filter)
        {
            string whereSql = "";
            whereSql = filter.FilterParameter.FilterString.Trim();
            if (whereSql != "")
            {
                whereSql = " AND " + whereSql;
            }
            return whereSql;
        }
        #endregion
    }

}
