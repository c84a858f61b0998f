/*
 * Builds a food cost tracing report. It sets the raw-material quantity consumed per organization,
 * department and master material beside the food sold in the same scope, with each recipe
 * material's per-unit usage, rate and price. It then derives gross, net and loss quantities and
 * costs. Initialize creates two helper tables. On SQL Server, BuilderReportSqlAndTempTable fills
 * them from POS sales data, copies the joined view into the report table, empties the helpers and
 * reprices costs by the chosen price source. GetReportData then blanks repeated group columns
 * before the base read, and CloseReportInstance releases and drops all three tables.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common;
using IxbeNo.FIN.App.Core;
using IxbeNo.FIN.Core;
using IxbeNo.SCM.App.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// The helper table names are created in Initialize and reused by InsertDataIntoTempTable,
    /// SetViewTable and CloseReportInstance, so those calls depend on Initialize having run first.
    /// </summary>
    [Description("食品成本追溯报表服务端插件")]
    public class FoodCostAscendRpt : TalnovelMaterialCommon
    {
        /// <summary>
        /// Name of the report result table handed in by the framework; it is set only in the SQL
        /// Server path of BuilderReportSqlAndTempTable and released in CloseReportInstance.
        /// </summary>
        private string tablename = "";
        /// <summary>
        /// Helper table of consumed raw-material quantity per material, master material,
        /// organization and department, joined under the alias MSUM in SetViewTable.
        /// </summary>
        protected string tmpRptTbl = string.Empty;
        /// <summary>
        /// Helper table of food sales per organization, department, food and recipe number, one row
        /// per recipe material with its per-unit quantity, reference price and rate, joined under
        /// the alias FM in SetViewTable.
        /// </summary>
        protected string tmpRptTb2 = string.Empty;

        public override void Initialize()
        {
            base.ReportProperty.ReportType = Kingdee.BOS.Core.Report.ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("食品成本追溯报表", "016003000000486", SubSystemType.POS), base.Context.UserLocale.LCID);
            this.ReportProperty.IsGroupSummary = true;
            // 主键索引字段，决定了取数SQL的样式
            this.ReportProperty.BillKeyFieldName = "FORGID";
            // Creates the two helper tables whose names the later SQL embeds;
            // InsertDataIntoTempTable and SetViewTable cannot run without them.
            this.CreateDataTable();
            // Registers which precision column rounds each numeric display column; see setDecimal.
            this.setDecimal();
            base.Initialize();
        }


        /// <summary>
        /// 重写GetReportTitles方法设置过滤字段的显示
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // A custom title is built only when a custom filter exists and its FOrgId entry is not
            // null, and either that entry holds non-blank text or more than one custom parameter
            // was passed; otherwise the base titles are used.
            if (filter.FilterParameter.CustomFilter != null
                && (filter.FilterParameter.CustomFilter["FOrgId"] != null)
                && (!string.IsNullOrWhiteSpace(filter.FilterParameter.CustomFilter["FOrgId"].ToString())
                || (filter.CustomParams != null && filter.CustomParams.Count > 1)))
            {
                return BuilderTitle(filter);
            }
            return base.GetReportTitles(filter);
        }

        /// <summary>
        /// 报表列名
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // Column keys must match the aliases produced by QryString, or the grid shows no data
            // for that column; numeric columns are declared as SQL decimals.
            ReportHeader header = new ReportHeader();

            header.AddChild("FORGNAME", new LocaleValue(ResManager.LoadKDString("组织", "016003000000257", SubSystemType.POS), base.Context.UserLocale.LCID));
            header.AddChild("FDEPTNAME", new LocaleValue(ResManager.LoadKDString("部门", "016003000000205", SubSystemType.POS), base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALNUMBER", new LocaleValue(ResManager.LoadKDString("物料编码", "016003000000257", SubSystemType.POS), base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALNAME", new LocaleValue(ResManager.LoadKDString("物料", "016003000000257", SubSystemType.POS), base.Context.UserLocale.LCID));
            header.AddChild("FBASEUNITNAME", new LocaleValue(ResManager.LoadKDString("单位", "016003000000257", SubSystemType.POS), base.Context.UserLocale.LCID));
            header.AddChild("FMaterialQtySum", new LocaleValue(ResManager.LoadKDString("毛料总数量", "016003000000257", SubSystemType.POS), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FOODKINDNAME", new LocaleValue(ResManager.LoadKDString("食品类别", "016003000000257", SubSystemType.POS), base.Context.UserLocale.LCID));
            header.AddChild("FOODNUMBER", new LocaleValue(ResManager.LoadKDString("食品编码", "016003000000266", SubSystemType.POS), base.Context.UserLocale.LCID));
            header.AddChild("FOODNAME", new LocaleValue(ResManager.LoadKDString("食品名称", "016003000000266", SubSystemType.POS), base.Context.UserLocale.LCID));
            header.AddChild("FVersionNumber", new LocaleValue(ResManager.LoadKDString("版本号", "016003000000266", SubSystemType.POS), base.Context.UserLocale.LCID));
            header.AddChild("FOODQTY", new LocaleValue(ResManager.LoadKDString("销售数量", "016003000000261", SubSystemType.POS), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FOODMATERIALQTY", new LocaleValue(ResManager.LoadKDString("菜品毛料数量", "016003000000264", SubSystemType.POS), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FBaseRefcost", new LocaleValue(ResManager.LoadKDString("参考单价", "016003000000265", SubSystemType.POS), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            // FRate is a percentage; every derived net figure divides it by 100.
            header.AddChild("FRate", new LocaleValue(ResManager.LoadKDString("出成率", "016003000000258", SubSystemType.POS), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FMATERIALREALQTY", new LocaleValue(ResManager.LoadKDString("净料总数量", "016053000000034", SubSystemType.POS), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FMATERIALCOST", new LocaleValue(ResManager.LoadKDString("毛料总成本", "016053000000035", SubSystemType.POS), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FREALCOST", new LocaleValue(ResManager.LoadKDString("净料总成本", "016003000000046", SubSystemType.POS), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FLOSSCOST", new LocaleValue(ResManager.LoadKDString("损耗总成本", "016003000000260", SubSystemType.POS), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return header;
        }

        /// <summary>
        /// Builds the title lines from the custom filter: business date range, organization list,
        /// the five range filters and the price source; with no custom filter it returns an empty
        /// title set.
        /// </summary>
        private Kingdee.BOS.Core.Report.ReportTitles BuilderTitle(IRptParams filter)
        {
            //表头
            ReportTitles filterParams = new ReportTitles();
            DynamicObject FilterObj = filter.FilterParameter.CustomFilter;
            if (FilterObj != null)
            {

                // Shows the dates as "from-to", removing the midnight time text that each date
                // value's string form carries.
                filterParams.AddTitle("FBusinessDate", FilterObj["FBusinessDateFrom"].ToString().Replace("0:00:00", "") + "-" + FilterObj["FBusinessDateTo"].ToString().Replace("0:00:00", ""));

                // FOrgId holds a comma-separated id list; GetDataByKey yields empty text when it
                // is missing, which OrgNameList turns into an empty title.
                filterParams.AddTitle("FOrgList", OrgNameList(Convert.ToString(GetDataByKey(FilterObj, "FOrgId"))));

                // Each range title comes out as "[number]name-[number]name", or only one side when
                // just one end is set; see SetBaseDataTitle.
                SetBaseDataTitle(filterParams, FilterObj, "FDeptFrom", "FDeptTo", "Name", "Number", "FDeptList");
                SetBaseDataTitle(filterParams, FilterObj, "FFoodKindFrom", "FFoodKindTo", "Name", "Number", "FFoodKindList");
                SetBaseDataTitle(filterParams, FilterObj, "FFoodFrom", "FFoodTo", "Name", "Number", "FFoodList");
                SetBaseDataTitle(filterParams, FilterObj, "FMaterialFrom", "FMaterialTo", "Name", "Number", "FMaterialList");
                // The recipe number range reuses the same helper with FBeginNumber and FEndNumber
                // as its two ends.
                SetBaseDataTitle(filterParams, FilterObj, "FBeginNumber", "FEndNumber", "Name", "Number", "FNumberScope");
                // The price source code is turned into display text by the inherited
                // GetPriceSource.
                filterParams.AddTitle("FPriceSource", GetPriceSource(FilterObj["FPriceSource"].ToString()));
            }
            return filterParams;
        }

        /// <summary>
        /// Looks up the listed organizations' names in the user's locale and joins them as
        /// "[number]name" entries separated by semicolons, e.g. two organizations give
        /// "[N1]Name1;[N2]Name2"; blank input gives an empty string.
        /// </summary>
        private string OrgNameList(string idList)
        {
            StringBuilder row = new StringBuilder();
            string returnOrgList = string.Empty;
            if (idList.Trim().Length > 0)
            {
                IQueryService queryService = Kingdee.BOS.Contracts.ServiceFactory.GetService<IQueryService>(this.Context);
                // ToIdList rewrites the ids as parsed integers before they enter the IN list, so a
                // non-numeric id raises a format error here.
                QueryBuilderParemeter queryBuilderParemeter = new QueryBuilderParemeter
                {
                    FormId = "ORG_Organizations",
                    SelectItems = SelectorItemInfo.CreateItems("FNAME,FNUMBER"),
                    FilterClauseWihtKey = string.Format(" FORGID IN ({0}) AND FLOCALEID={1}", ToIdList(idList), this.Context.UserLocale.LCID.ToString())
                };
                DynamicObjectCollection dataList = queryService.GetDynamicObjectCollection(this.Context, queryBuilderParemeter, null);
                foreach (DynamicObject item in dataList)
                {
                    row.Append("[");
                    row.Append(item["FNUMBER"].ToString());
                    row.Append("]");
                    row.Append(item["FNAME"].ToString());
                    row.Append(";");
                }
                returnOrgList = row.ToString();
                // Removes the trailing semicolon left by the loop; skipped when no organization
                // matched.
                if (returnOrgList.Length > 0)
                {
                    returnOrgList = returnOrgList.Substring(0, returnOrgList.Length - 1);
                }
            }
            return returnOrgList;
        }

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // Report data is built only for Microsoft SQL Server; on other databases this override
            // adds nothing and goes straight to the base implementation.
            bool isSqlServer = base.Context.DatabaseType == DatabaseType.MS_SQL_Server;
            if (isSqlServer)
            {
                // Fills both helper tables first, because the SELECT INTO below reads them through
                // SetViewTable.
                this.InsertDataIntoTempTable(filter);
                // Kept so CloseReportInstance can release the result table.
                tablename = tableName;
                FilterParameter fp = filter.FilterParameter;
                // SetViewTable's FROM text ends with the truncation of both helpers, so one batch
                // copies the joined rows into tableName, then empties the helpers, then runs the
                // price updates appended below.
                string SQL = "SELECT {0} into {1} FROM {2}; ";

                string orderStr = string.Format("order by {0}", fp.SortString.Length > 0 ? fp.SortString : this.ReportProperty.BillKeyFieldName);

                // Sets the inherited KSQL_SEQ to a row-numbering fragment ordered by organization,
                // department and master material.
                KSQL_SEQ = string.Format("ROW_NUMBER() OVER({0}) FIDENTITYID,ROW_NUMBER() OVER(partition by FORGID,", " order by FORGID,FDEPTID,FMASTERID");

                SQL = string.Format(SQL, QryString, tableName, this.SetViewTable(filter));
                SQL = string.Format("/*dialect*/ {0}", SQL);
                // The price source code decides how the cost columns are repriced; Convert.ToInt32
                // requires the stored value to be numeric.
                int iprice = Convert.ToInt32(filter.FilterParameter.CustomFilter["FPriceSource"]);
                // For any source other than reference cost, the view's reference-price figures are
                // zeroed first. Rows with no matching price row in the source subquery therefore
                // end with zero cost instead of keeping reference-cost amounts.
                if (iprice != (int)Enu_FPriceSource.RefCost)
                {
                    SQL += string.Format(@" Update {0} set 
                                                            FBaseRefcost = 0,
                                                            FMATERIALCOST      = 0,
                                                            FREALCOST   = 0,
                                                            FLOSSCOST  = 0;  
                    ", tableName);
                }
                // The three sources rewrite the same four columns, using FIOPRICE from the joined
                // subquery b in place of FBaseRefcost, with formulas mirroring SetViewTable.
                // Example: FOODQTY 10, FUNITWOOLQTY 0.2, FRate 80 and price 5 give gross cost
                // 10*0.2*5=10, net cost 10*0.2*80/100*5=8 and loss 10-8=2.
                switch ((Enu_FPriceSource)iprice)
                {
                    case Enu_FPriceSource.InStockPriceInOrderTime:
                        {

                            // Matches price rows on material only; the subquery from
                            // GetInStockPriceSQL must supply FMATERIALID and FIOPRICE.
                            SQL += string.Format(@" Update {0} set 
                                                            FBaseRefcost = FIOPRICE,   --参考单价
                                                            FMATERIALCOST      =   ISNULL(FOODQTY,0)*ISNULL(FUNITWOOLQTY,0 )*isnull(FIOPRICE,0),  --毛料总成本
                                                            FREALCOST   = ISNULL(FOODQTY,0)*ISNULL(FUNITWOOLQTY,0 )*isnull(FRate,0) / 100 *isnull(FIOPRICE,0),  --净料总成本
                                                            FLOSSCOST  = ISNULL(FOODQTY,0)*ISNULL(FUNITWOOLQTY,0 )*isnull(FIOPRICE,0)-ISNULL(FOODQTY,0)*ISNULL(FUNITWOOLQTY,0 )*isnull(FRate,0) / 100 *isnull(FIOPRICE,0) --损耗总成本
                                                    From 
                                                    {0} a,({1}) b 
                                                   WHERE a.FMATERIALID = b.FMATERIALID ;  
                    ", tableName, GetInStockPriceSQL());

                            break;
                        }
                    case Enu_FPriceSource.InStockCostActualCost:
                        {
                            // Same update as the in-stock case, with prices taken from
                            // GetOutStockPriceSQL and matched on material only.
                            SQL += string.Format(@" Update {0} set 
                                                            FBaseRefcost = FIOPRICE,   --参考单价
                                                            FMATERIALCOST      =   ISNULL(FOODQTY,0)*ISNULL(FUNITWOOLQTY,0 )*isnull(FIOPRICE,0),  --毛料总成本
                                                            FREALCOST   = ISNULL(FOODQTY,0)*ISNULL(FUNITWOOLQTY,0 )*isnull(FRate,0) / 100 *isnull(FIOPRICE,0),  --净料总成本
                                                            FLOSSCOST  = ISNULL(FOODQTY,0)*ISNULL(FUNITWOOLQTY,0 )*isnull(FIOPRICE,0)-ISNULL(FOODQTY,0)*ISNULL(FUNITWOOLQTY,0 )*isnull(FRate,0) / 100 *isnull(FIOPRICE,0) --损耗总成本
                                                    From 
                                                    {0} a,({1}) b 
                                                   WHERE a.FMATERIALID = b.FMATERIALID ;  
                    ", tableName, GetOutStockPriceSQL());
                            break;
                        }
                    case Enu_FPriceSource.QCAvgCost:
                        {
                            // The average-cost rows are matched on material plus the accounting
                            // system, main finance organization, policy, year, period and stock
                            // organization that the view attached to each row. A row whose
                            // organization got no accounting period has null keys, matches nothing
                            // and keeps zero cost.
                            SQL += string.Format(@" Update {0} set 
                                                            FBaseRefcost = FIOPRICE,   --参考单价
                                                            FMATERIALCOST      =   ISNULL(FOODQTY,0)*ISNULL(FUNITWOOLQTY,0 )*isnull(FIOPRICE,0),  --毛料总成本
                                                            FREALCOST   = ISNULL(FOODQTY,0)*ISNULL(FUNITWOOLQTY,0 )*isnull(FRate,0) / 100 *isnull(FIOPRICE,0),  --净料总成本
                                                            FLOSSCOST  = ISNULL(FOODQTY,0)*ISNULL(FUNITWOOLQTY,0 )*isnull(FIOPRICE,0)-ISNULL(FOODQTY,0)*ISNULL(FUNITWOOLQTY,0 )*isnull(FRate,0) / 100 *isnull(FIOPRICE,0) --损耗总成本
                                                    From 
                                                    {0} a,({1}) b 
                                                   WHERE a.FMATERIALID = b.FMATERIALID AND b.FACCTSYSTEMID=a.FACCTSYSTEMID AND b.FFINORGID=a.FMAINORGID AND b.FACCTPOLICYID = a.FACCTPOLICYID AND b.FYEAR=a.FYEAR AND b.FPERIOD=a.FPERIOD AND b.FSTOCKORGID = a.FSTOCKORGID ;   
                    ", tableName, GetQcAvgPriceSql());

                            break;
                        }

                    // Any other non-reference source leaves the costs at zero; the reference-cost
                    // source keeps the values computed in the view.
                    default:
                        break;
                }
                // Runs the copy, the truncation and any updates as one batch.
                DBUtils.Execute(base.Context, SQL);
            }

            // Runs for every database type, after the SQL Server data is in place.
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }



        /// <summary>
        /// 报表查询语句
        /// </summary>
        /// <returns></returns>
        protected string QryString
        {
            get
            {
                StringBuilder QryString = new StringBuilder();

                // Column list of the SELECT INTO read from the view aliased tmpTbl. Names must
                // match SetViewTable's aliases and include the accounting keys the average-cost
                // update joins on. FMaterialQtySum is kept only on the row numbered 1 within each
                // organization, department and master material, because that total repeats on
                // every food row of the group; e.g. a total of 50 shared by three foods yields 50,
                // 0, 0.
                QryString.AppendFormat(@"
                FMATERIALID,
                FMASTERID
                ,FMATERIALNUMBER
                ,FMATERIALNAME
                ,(case when FIDMATERIALENTITYID <>1 then 0 else FMaterialQtySum end) as FMaterialQtySum 
                ,FORGID
                ,FORGNUMBER
                ,FORGNAME
                ,FDEPTID 
                ,FDEPTNUMBER
                ,FDEPTNAME
                ,FFOODID
                ,FOODNUMBER
                ,FOODNAME
                ,FVersionNumber
                ,FOODKINDNUMBER
                ,FOODKINDNAME
                ,FOODQTY
                ,FUNITWOOLQTY 
                ,FOODMATERIALQTY
                ,FBaseRefcost
                ,FRate
                ,FBASEUNITID
                ,FBASEUNITNAME
                ,FPRECISIONAQTY
                ,FPRECISIONPRICE
                ,FPRECISIONAMOUNT
                ,FMATERIALREALQTY
                ,FMATERIALCOST
                ,FREALCOST
                ,FLOSSCOST,FIDENTITYID,FIDMATERIALENTITYID
                ,FACCTSYSTEMID
                ,FMAINORGID
                ,FACCTPOLICYID
                ,FYEAR
                ,FPERIOD
                ,FSTOCKORGID
                ");
                return QryString.ToString();
            }
        }

        /// <summary>
        /// 创建临时表
        /// </summary>
        protected void CreateDataTable()
        {
            // Names come from the platform's temporary-table service and are reused by every later
            // statement of this instance.
            IDBService service = ServiceHelper.GetService<IDBService>();
            tmpRptTbl = service.CreateTemporaryTableName(base.Context);
            tmpRptTb2 = service.CreateTemporaryTableName(base.Context);
            //统计临时表
            StringBuilder sb_tmptable = new StringBuilder();
            // MSUM-side table: summed consumed quantity per material, master material,
            // organization and department.
            sb_tmptable.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpRptTbl));
            sb_tmptable.AppendLine("     FMATERIALID INT  NULL DEFAULT(0),				        --物料ID ");
            sb_tmptable.AppendLine("     FMASTERID INT  NULL DEFAULT(0),				        --物料ID ");
            sb_tmptable.AppendLine("     FORGID INT  NULL DEFAULT(0),				        --组织ID ");
            sb_tmptable.AppendLine("     FDEPTID INT  NULL DEFAULT(0),				        --部门ID ");
            sb_tmptable.AppendLine("     Fmaterialqtysum DECIMAL(23,10)  NULL DEFAULT(0)		        --物料数量 ");
            sb_tmptable.AppendLine(" ) ");
            // FM-side table: sold food quantity with recipe material usage, reference price and
            // rate; FVersionNumber holds the recipe number text.
            sb_tmptable.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpRptTb2));
            sb_tmptable.AppendLine("     FORGID INT  NULL DEFAULT(0),				        --组织ID ");
            sb_tmptable.AppendLine("     FDEPTID INT  NULL DEFAULT(0),				        --部门ID ");
            sb_tmptable.AppendLine("     FFOODID INT  NULL DEFAULT(0),				        --食品ID ");
            sb_tmptable.AppendLine("     FVersionNumber nvarchar(50)  NULL DEFAULT(0),		--版本号 ");
            sb_tmptable.AppendLine("     foodqty DECIMAL(23,10)  NULL DEFAULT(0),		    --销售数量 ");
            sb_tmptable.AppendLine("     FUNITWOOLQTY DECIMAL(23,10)  NULL DEFAULT(0),		        --数量 ");
            sb_tmptable.AppendLine("     FMASTERID INT  NULL DEFAULT(0),				    --物料ID ");
            sb_tmptable.AppendLine("     FBaseRefcost DECIMAL(23,10)  NULL DEFAULT(0),	    --参考单价 ");
            sb_tmptable.AppendLine("     FRate DECIMAL(23,10)  NULL DEFAULT(0)		    --出成率 ");
            sb_tmptable.AppendLine(" ) ");

            // RequiresNew commits the table creation in its own transaction, independent of any
            // ambient one.
            using (KDTransactionScope scope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(base.Context, sb_tmptable.ToString());
                scope.Complete();
            }
        }

        /// <summary>
        /// Fills both helper tables in one statement, with the custom filter applied separately to
        /// each query.
        /// </summary>
        protected void InsertDataIntoTempTable(IRptParams filter)
        {
            // The first insert sums POS sales-bill material quantities, skipping rows without a
            // master material. The second sums sold quantity per food and recipe, one row per
            // recipe material, using only recipes with document status 'C' and forbid status 'A'.
            // A food without recipe materials gets FMASTERID 0 and never joins MSUM. Each "select
            // *" relies on column order matching its insert list. {1} and {3} get different where
            // fragments because the two queries use different aliases.
            string strIntoTable = string.Format(
            @"INsert into {0} (FMATERIALID,FMASTERID,FORGID,FDEPTID,Fmaterialqtysum) select * from 
             (
             SELECT BM.FMATERIALID,BM.FMASTERID,PB.FORGID,PB.FDEPTID, SUM(PBM.FQTY) Fmaterialqtysum FROM T_TALNOVEL_POSSalesBillMaterial PBM 
             LEFT JOIN T_BD_MATERIAL BM ON PBM.FMATERIALID = BM.FMATERIALID 
             LEFT JOIN T_TALNOVEL_POSSalesBill PB ON PBM.FID = PB.FID 
             LEFT JOIN T_BD_DEPARTMENT DEPT ON DEPT.FDEPTID = PB.FDEPTID 
             LEFT JOIN (select FDEPTID,FNAME from  T_BD_DEPARTMENT_L where FLOCALEID=2052) DEPTL ON DEPTL.FDEPTID = PB.FDEPTID 
             LEFT JOIN  T_ORG_ORGANIZATIONS O on O.FORGID=PB.FORGID
             LEFT JOIN  (select FORGID,FNAME from T_ORG_ORGANIZATIONS_L where FLOCALEID=2052) OL on OL.FORGID=PB.FORGID   
             WHERE (ISNULL(bm.fmasterid, 0) <> 0) {1}
             GROUP BY BM.FMASTERID,PB.FORGID,PB.FDEPTID,BM.FMATERIALID
             )  temp1 
            insert into {2} (FORGID 			        
            ,FDEPTID 
            ,FFOODID 
            ,FVersionNumber
            ,foodqty
            ,FUNITWOOLQTY 
            ,FMASTERID 
           , FBaseRefcost 
            ,FRate ) select * from 
            ( SELECT PB.FORGID, PB.FDEPTID, 
             PBE.FFOODID,fmd.FNUMBER, SUM(PBE.FQTY) foodqty,
              isnull(MB.FUNITWOOLQTY,0) FUNITWOOLQTY, isnull(BM.FMASTERID,0) FMASTERID,
               MB.FBaseRefcost, MB.FRate FROM T_TALNOVEL_POSSalesBillEntry PBE 
             LEFT JOIN T_TALNOVEL_POSSalesBill PB ON PBE.FID = PB.FID 
             LEFT JOIN POS_FoodMaterialDef fmd ON PBE.FFOODID = fmd.FFOODID 
             LEFT JOIN t_TALNOVEL_MaterialList MB ON fmd.FFOODID = MB.FOODID and  MB.fid = fmd.fid             
             LEFT JOIN T_BD_MATERIAL BM ON BM.FMATERIALID = MB.FMATERIALID 
             LEFT JOIN T_BD_DEPARTMENT DEPT ON DEPT.FDEPTID = PB.FDEPTID 
             LEFT JOIN POS_FoodDEF FD ON PBE.FFOODID = FD.FOODID 
             LEFT JOIN POS_FOODKIND PFK ON PFK.FID = FD.KINDNO 
             LEFT JOIN (select FDEPTID,FNAME from  T_BD_DEPARTMENT_L where FLOCALEID=2052) DEPTL ON DEPTL.FDEPTID = PB.FDEPTID 
             LEFT JOIN  T_ORG_ORGANIZATIONS O on O.FORGID=PB.FORGID
             LEFT JOIN  (select FORGID,FNAME from T_ORG_ORGANIZATIONS_L where FLOCALEID=2052) OL on OL.FORGID=PB.FORGID   
             WHERE 1 = 1 and fmd.fdocumentstatus='C' and fmd.fforbidstatus='A' {3} 
             GROUP BY PB.FORGID, PB.FDEPTID, PBE.FFOODID,fmd.FNUMBER, BM.FMASTERID, MB.FUNITWOOLQTY, MB.FBaseRefcost, MB.FRate)temp2   "
             , tmpRptTbl, this.GetMSUMCustomWhere(filter), tmpRptTb2, this.GetFSUMCustomWhere(filter));
            DBUtils.Execute(base.Context, strIntoTable.ToString());
        }

        /// <summary>
        /// 取数SQL
        /// </summary>
        /// <returns></returns>
        public string SetViewTable(IRptParams filter)
        {
            // Inner-joins MSUM to FM on master material, organization and department, so only
            // foods whose recipe materials were consumed in the same organization and department
            // appear. It adds names under locale id 2052, unit and currency precision, and the
            // costs at reference price. FIDENTITYID numbers all rows; FIDMATERIALENTITYID restarts
            // at 1 per organization, department and material group. The accounting subquery takes
            // the default non-forbidden system's period containing the begin date, joined by stock
            // organization.
            string sql = @"
            select
            MSUM.FMATERIALID
            ,MSUM.FMASTERID
            ,BM.FNUMBER FMATERIALNUMBER
            ,BML.FNAME FMATERIALNAME
            ,FMaterialQtySum 

            ,MSUM.FORGID
            ,O.FNUMBER FORGNUMBER
            ,OL.FNAME FORGNAME
            ,MSUM.FDEPTID 
            ,DEPT.FNUMBER FDEPTNUMBER
            ,DEPTL.FNAME FDEPTNAME
            --,PB.FBUSINESSDATE
            ,FM.FFOODID
            ,FD.FNUMBER FOODNUMBER
            ,FDL.FNAME FOODNAME
            ,FM.FVersionNumber 
            ,PFK.FNUMBER FOODKINDNUMBER
            ,PFKL.FNAME FOODKINDNAME
            ,FM.FOODQTY
            ,FM.FUNITWOOLQTY 
            ,ISNULL(FM.FOODQTY,0)*ISNULL(FM.FUNITWOOLQTY,0 ) FOODMATERIALQTY
            ,FM.FBaseRefcost
            ,FM.FRate
            ,BMB.FBASEUNITID
            ,BUL.FNAME FBASEUNITNAME
            ,BU.FPRECISION FPRECISIONAQTY
            ,BC.FPRICEDIGITS FPRECISIONPRICE
            ,BC.FAMOUNTDIGITS FPRECISIONAMOUNT
            , ISNULL(FM.FOODQTY,0)*ISNULL(FM.FUNITWOOLQTY,0 )*isnull(FM.FRate,0) /100 FMATERIALREALQTY
            , ISNULL(FM.FOODQTY,0)*ISNULL(FM.FUNITWOOLQTY,0 )*isnull(FM.FBaseRefcost,0) FMATERIALCOST
            , ISNULL(FM.FOODQTY,0)*ISNULL(FM.FUNITWOOLQTY,0 )*isnull(FM.FRate,0) / 100 *isnull(FM.FBaseRefcost,0) FREALCOST
            , ISNULL(FM.FOODQTY,0)*ISNULL(FM.FUNITWOOLQTY,0 )*isnull(FM.FBaseRefcost,0)-ISNULL(FM.FOODQTY,0)*ISNULL(FM.FUNITWOOLQTY,0 )*isnull(FM.FRate,0) / 100 *isnull(FM.FBaseRefcost,0) FLOSSCOST,
            ROW_NUMBER() OVER( order by MSUM.FORGID,MSUM.FDEPTID ,MSUM.FMASTERID) FIDENTITYID,ROW_NUMBER() OVER(partition by MSUM.FORGID,MSUM.FDEPTID ,MSUM.FMASTERID order by MSUM.FORGID,MSUM.FDEPTID ,MSUM.FMASTERID) FIDMATERIALENTITYID,FACCTSYSTEMID,FMAINORGID,ac.FACCTPOLICYID,FSTOCKORGID,FYEAR,FPERIOD
             from
             {0} MSUM
            inner join 
             {1} FM on MSUM.FMASTERID=FM.FMASTERID and MSUM.FORGID=FM.FORGID and MSUM.FDEPTID=FM.FDEPTID
            left join T_BD_MATERIALBASE BMB on BMB.FMATERIALID=MSUM.FMASTERID
            left join (select FUNITID,FNAME from T_BD_UNIT_L where FLOCALEID=2052)BUL on BMB.FBASEUNITID=BUL.FUNITID
            left join T_BD_UNIT BU on BU.FUNITID=BMB.FBASEUNITID
            left join T_ORG_ORGANIZATIONS O on O.FORGID=MSUM.FORGID
            left join (select FORGID,FNAME from T_ORG_ORGANIZATIONS_L where FLOCALEID=2052)OL on OL.FORGID=MSUM.FORGID

            --获取指定业务组织默认核算组织下的主账薄ID,会计年份,会计期间
            left join (SELECT TBK.FACCTSYSTEMID,TBK.FMAINORGID, TBK.FACCTPOLICYID, 
                                                    AP.FYEAR,AP.FPERIOD,FSTOCKORGID,'{2}' AS FBEGINDATE 
                                                     FROM T_BD_ACCOUNTCALENDAR AC 
                                                     INNER JOIN T_BD_ACCOUNTPERIOD AP ON AC.FID=AP.FID 
                                                     INNER JOIN T_FA_ACCTPOLICY PL ON PL.FACCTCALENDARID = AC.FID
                                                     INNER JOIN 
                                                     ( 
                                                         SELECT TOAE.FACCTSYSTEMID,TOAE.FMAINORGID,TOAE.FDEFACCTPOLICY AS FACCTPOLICYID,TOAD.FSUBORGID as FSTOCKORGID
                                                         FROM T_ORG_ACCTSYSENTRY TOAE 
                                                         INNER JOIN T_ORG_ACCOUNTSYSTEM TOA ON TOAE.FACCTSYSTEMID=TOA.FACCTSYSTEMID 
                                                         LEFT JOIN T_ORG_ACCTSYSDETAIL TOAD ON TOAE.FENTRYID=TOAD.FENTRYID 
                                                         WHERE TOA.FISDEFAULT = '1' 
                                                        --AND TOAD.FSUBORGID= {2} 
                                                        AND TOA.FFORBIDORID = 0
                                                     )  TBK ON TBK.FACCTPOLICYID=PL.FACCTPOLICYID
                                                     AND AP.FPERIODSTARTDATE<={3} AND AP.FPERIODENDDATE>={3} ) as ac on O.FOrgId = ac.FSTOCKORGID


            left join T_BD_DEPARTMENT DEPT on DEPT.FDEPTID=MSUM.FDEPTID
            left join (select FDEPTID,FNAME from T_BD_DEPARTMENT_L where FLOCALEID=2052)DEPTL on DEPTL.FDEPTID=MSUM.FDEPTID
            left join POS_FoodDEF FD on FM.FFOODID=FD.FOODID
            left join (select FOODID,FNAME from POS_FOODDEF_L where FLOCALEID=2052) FDL on FM.FFOODID= FDL.FOODID
            left join POS_FOODKIND PFK on PFK.FID=FD.KINDNO
            left join (select FID,FNAME from POS_FOODKIND_L where FLOCALEID=2052) PFKL on PFKL.FID=FD.KINDNO
            LEFT JOIN T_BD_MATERIAL_L BML ON MSUM.FMASTERID=BML.FMATERIALID AND BML.FLOCALEID=2052
            left join T_BD_MATERIAL BM on MSUM.FMASTERID=BM.FMATERIALID 
            left join T_BD_CURRENCY BC on BC.FCURRENCYID=1 ";
            // Wraps the query as derived table tmpTbl and appends TRUNCATE of both helpers, which
            // the caller's SELECT INTO places after the copy. Placeholders: {0} and {1} are the
            // helper tables, {2} is the begin date as short-date text returned as FBEGINDATE, and
            // {3} is the begin date through the inherited GetKsqlDatetime, bounding the period
            // window.
            return string.Format(@"({0}) tmpTbl  truncate table {1}   truncate table {2} ", string.Format(sql, tmpRptTbl, tmpRptTb2, Convert.ToDateTime(this.GetDataByKey(filter.FilterParameter.CustomFilter, "FBusinessDateFrom")).ToShortDateString(), this.GetKsqlDatetime(Convert.ToDateTime(this.GetDataByKey(filter.FilterParameter.CustomFilter, "FBusinessDateFrom")))), tmpRptTbl, tmpRptTb2);
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected override System.Data.DataTable GetReportData(string tablename, IRptParams filter)
        {
            // Rows after the first in each organization, department and material group get their
            // names and unit cleared and material total zeroed, so the grid shows them once per
            // group. Repeating this on every fetch gives the same result.
            string sql = string.Format("UPDATE {0} SET FORGNAME=null,FDEPTNAME=null, FMATERIALNAME=null,FBASEUNITNAME=null,FMaterialQtySum=0 where FIDMATERIALENTITYID<>1  ", tablename);
            DBUtils.Execute(base.Context, sql);
            return base.GetReportData(tablename, filter);
        }



        /// <summary>
        /// Where fragment for the material-consumption insert. It may use only that query's aliases
        /// (PB, BM, DEPT, DEPTL, O, OL), which is why it has no food-level filters.
        /// </summary>
        private string GetMSUMCustomWhere(IRptParams filter)
        {
            StringBuilder WhereString = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // FOrgId is a comma-separated id list placed in an IN clause through ToIdList.
            if (customFilter["FOrgId"] != null)
            {
                WhereString.AppendLine(string.Format(" AND PB.FORGID in ({0})", ToIdList(customFilter["FOrgId"].ToString())));
            }
            if (customFilter["FBusinessDateFrom"] != null)
            {
                // The date is embedded as quoted text produced by DateTime.ToString.
                WhereString.AppendLine(string.Format(" AND FBUSINESSDATE >= '{0}'", Convert.ToDateTime(customFilter["FBusinessDateFrom"]).ToString()));
            }
            if (customFilter["FBusinessDateTo"] != null)
            {
                WhereString.AppendLine(string.Format(" AND FBUSINESSDATE <= '{0}'", Convert.ToDateTime(customFilter["FBusinessDateTo"]).ToString()));
            }
            // A base-data bound counts as unset when its _id entry's text is "0"; otherwise its
            // Number is compared as text, with quotes doubled by EscapeSqlText.
            if (customFilter["FDeptFrom_id"].ToString() != "0")
            {
                WhereString.AppendLine(string.Format(" AND DEPT.FNUMBER >= '{0}'", EscapeSqlText(((DynamicObject)customFilter["FDeptFrom"])["Number"].ToString())));
            }
            if (customFilter["FDeptTo_id"].ToString() != "0")
            {
                WhereString.AppendLine(string.Format(" AND DEPT.FNUMBER <= '{0}'", EscapeSqlText(((DynamicObject)customFilter["FDeptTo"])["Number"].ToString())));
            }
            if (customFilter["FMaterialFrom_id"].ToString() != "0")
            {
                WhereString.AppendLine(string.Format(" AND BM.FNUMBER >= '{0}'", EscapeSqlText(((DynamicObject)customFilter["FMaterialFrom"])["Number"].ToString())));
            }
            if (customFilter["FMaterialTo_id"].ToString() != "0")
            {
                WhereString.AppendLine(string.Format(" AND BM.FNUMBER <= '{0}'", EscapeSqlText(((DynamicObject)customFilter["FMaterialTo"])["Number"].ToString())));
            }
            // The framework's filter string is appended after mapping report column names to table
            // columns, e.g. FORGNUMBER to O.FNUMBER; only these four names are mapped.
            string strWhere = filter.FilterParameter.FilterString;
            if (strWhere != "")
            {
                strWhere = " AND " + strWhere.Replace("FORGNUMBER", " O.FNUMBER").Replace("FORGNAME", "OL.FNAME").Replace("FDEPTNUMBER", "DEPT.FNUMBER").Replace("FDEPTNAME", "DEPTL.FNAME");
                WhereString.AppendLine(strWhere);
            }
            return WhereString.ToString();
        }

        /// <summary>
        /// Where fragment for the food-sales insert, using its aliases (PB, PBE, fmd, MB, BM, DEPT,
        /// FD, PFK, DEPTL, O, OL). It repeats the organization, date and department filters and
        /// adds food kind, food, recipe number and forbidden-food filters, with no material range.
        /// </summary>
        private string GetFSUMCustomWhere(IRptParams filter)
        {
            StringBuilder WhereString = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            if (customFilter["FOrgId"] != null)
            {
                WhereString.AppendLine(string.Format(" AND PB.FORGID in ({0})", ToIdList(customFilter["FOrgId"].ToString())));
            }
            if (customFilter["FBusinessDateFrom"] != null)
            {
                WhereString.AppendLine(string.Format(" AND FBUSINESSDATE >= '{0}'", Convert.ToDateTime(customFilter["FBusinessDateFrom"]).ToString()));
            }
            if (customFilter["FBusinessDateTo"] != null)
            {
                WhereString.AppendLine(string.Format(" AND FBUSINESSDATE <= '{0}'", Convert.ToDateTime(customFilter["FBusinessDateTo"]).ToString()));
            }
            if (customFilter["FDeptFrom_id"].ToString() != "0")
            {
                WhereString.AppendLine(string.Format(" AND DEPT.FNUMBER >= '{0}'", EscapeSqlText(((DynamicObject)customFilter["FDeptFrom"])["Number"].ToString())));
            }
            if (customFilter["FDeptTo_id"].ToString() != "0")
            {
                WhereString.AppendLine(string.Format(" AND DEPT.FNUMBER <= '{0}'", EscapeSqlText(((DynamicObject)customFilter["FDeptTo"])["Number"].ToString())));
            }
            if (customFilter["FFoodKindFrom_id"].ToString() != "0")
            {
                WhereString.AppendLine(string.Format(" AND PFK.FNUMBER >= '{0}'", EscapeSqlText(((DynamicObject)customFilter["FFoodKindFrom"])["Number"].ToString())));
            }
            if (customFilter["FFoodKindTo_id"].ToString() != "0")
            {
                WhereString.AppendLine(string.Format(" AND PFK.FNUMBER <= '{0}'", EscapeSqlText(((DynamicObject)customFilter["FFoodKindTo"])["Number"].ToString())));
            }
            if (customFilter["FFoodFrom_id"].ToString() != "0")
            {
                WhereString.AppendLine(string.Format(" AND FD.FNUMBER >= '{0}'", EscapeSqlText(((DynamicObject)customFilter["FFoodFrom"])["Number"].ToString())));
            }
            if (customFilter["FFoodTo_id"].ToString() != "0")
            {
                WhereString.AppendLine(string.Format(" AND FD.FNUMBER <= '{0}'", EscapeSqlText(((DynamicObject)customFilter["FFoodTo"])["Number"].ToString())));
            }
            // Recipe number bounds apply only when the entry has text and its Number is not null;
            // they are compared with the recipe number fmd.FNUMBER.
            if (GetDataByKey(customFilter, "FBeginNumber").Length > 0 && ((DynamicObject)customFilter["FBeginNumber"])["Number"] != null)
            {
                WhereString.AppendLine(string.Format(" AND fmd.FNUMBER >= '{0}' ", EscapeSqlText(((DynamicObject)customFilter["FBeginNumber"])["Number"].ToString())));
            }
            if (GetDataByKey(customFilter, "FEndNumber").Length > 0 && ((DynamicObject)customFilter["FEndNumber"])["Number"] != null)
            {
                WhereString.AppendLine(string.Format(" AND fmd.FNUMBER <= '{0}' ", EscapeSqlText(((DynamicObject)customFilter["FEndNumber"])["Number"].ToString())));
            }
            // When the show-forbidden option is present and false, only foods with forbid status
            // 'A' remain; Boolean.Parse needs the option's text to read True or False.
            if (customFilter["FIsShowForbiddenFood"] != null && !Boolean.Parse(customFilter["FIsShowForbiddenFood"].ToString()))
            {
                WhereString.AppendLine(string.Format(" AND FD.FFORBIDSTATUS='A' "));
            }
            string strWhere = filter.FilterParameter.FilterString;
            if (strWhere != "")
            {
                // Same column-name mapping as in GetMSUMCustomWhere, so both inserts see the same
                // quick filter.
                strWhere = " AND " + strWhere.Replace("FORGNUMBER", " O.FNUMBER").Replace("FORGNAME", "OL.FNAME").Replace("FDEPTNUMBER", "DEPT.FNUMBER").Replace("FDEPTNAME", "DEPTL.FNAME");
                WhereString.AppendLine(strWhere);
            }
            return WhereString.ToString();
        }

        /// <summary>
        /// Doubles each single quote so a number can sit inside a quoted SQL literal; null passes
        /// through unchanged.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Splits on commas, drops empty items, parses each trimmed item as a 64-bit integer and
        /// rejoins them, e.g. "3, 5,,7" becomes "3,5,7"; a non-numeric item throws a format error.
        /// </summary>
        private static string ToIdList(string idList)
        {
            return string.Join(",", idList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(id => Convert.ToInt64(id.Trim()).ToString()).ToArray());
        }

        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> lstSummaryField = new List<SummaryField>();
            string[] sumColArray = new string[] { "FMaterialQtySum", "FMATERIALREALQTY", "FMATERIALCOST", "FREALCOST", "FLOSSCOST", "FOODQTY", "FUNITWOOLQTY", "FRate", "FOODMATERIALQTY" };
            SummaryField sumField = null;
            foreach (string col in sumColArray)
            {
                // Columns whose name contains "Rate" (here only FRate) are averaged in subtotals
                // and all others summed; FBaseRefcost is not in the list and gets no subtotal.
                if (col.Contains("Rate"))
                {
                    sumField = new SummaryField(col, BOSEnums.Enu_SummaryType.AVG);
                }
                else
                {
                    sumField = new SummaryField(col, BOSEnums.Enu_SummaryType.SUM);
                }
                lstSummaryField.Add(sumField);
            }
            return lstSummaryField;
        }

        /// <summary>
        /// 报表关闭，清理临时表
        /// </summary>
        public override void CloseReportInstance()
        {
            // Releases the result table and both helper names through the platform, then drops the
            // two helpers with explicit DROP TABLE statements.
            IDBService iserive = ServiceHelper.GetService<IDBService>();
            List<string> lststring = new List<string>();
            lststring.Add(this.tablename);
            lststring.Add(tmpRptTbl);
            lststring.Add(tmpRptTb2);

            iserive.DeleteTemporaryTableName(base.Context, lststring.ToArray());
            string headTempTableName = string.Format(" drop  table {0}   drop table {1}", tmpRptTbl, tmpRptTb2);
            DBUtils.Execute(base.Context, headTempTableName);
        }


        /// <summary>
        /// Returns the given property of the base-data object stored under key. It returns "0" when
        /// the filter, the object or the property text is missing or blank, and callers treat "0"
        /// as no value.
        /// </summary>
        protected string GetBaseDataByKey(DynamicObject dy, string key, string val)
        {
            string value = "0";
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(((DynamicObject)dy[key])[val].ToString()))
            {
                value = ((DynamicObject)dy[key])[val].ToString();
            }
            return value;

        }
        /// <summary>
        /// Returns the entry's text, or an empty string when the filter or entry is null or the
        /// text is blank.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Adds a range title from a base-data from/to pair. If both are set the title is
        /// "[n1]a-[n2]b", if one is set it shows only that side, and if neither is set the title is
        /// empty.
        /// </summary>
        protected void SetBaseDataTitle(ReportTitles rptTitl, DynamicObject dyFilter, string baseDataFieldFromKey, string baseDataFieldToKey, string Name, string Number, string TilteText)
        {
            string DeptListFrom = string.Empty;
            string DeptListTo = string.Empty;
            DeptListFrom = Convert.ToString(GetBaseDataByKey(dyFilter, baseDataFieldFromKey, Name));
            DeptListTo = Convert.ToString(GetBaseDataByKey(dyFilter, baseDataFieldToKey, Name));
            DeptListFrom = DeptListFrom == "0" ? string.Empty : "[" + Convert.ToString(GetBaseDataByKey(dyFilter, baseDataFieldFromKey, Number)) + "]" + DeptListFrom;
            DeptListTo = DeptListTo == "0" ? string.Empty : "[" + Convert.ToString(GetBaseDataByKey(dyFilter, baseDataFieldToKey, Number)) + "]" + DeptListTo;
            // The product of the two lengths is positive only when both sides are non-empty.
            if (DeptListFrom.Length * DeptListTo.Length > 0)
            {
                rptTitl.AddTitle(TilteText, DeptListFrom + "-" + DeptListTo);
            }
            else
            {
                rptTitl.AddTitle(TilteText, DeptListFrom + DeptListTo);
            }
        }

        //报表小数控制字段
        private void setDecimal()
        {
            // Maps each numeric display column to the column holding its decimal count, all
            // selected in SetViewTable. Quantities and the rate follow the base unit precision,
            // the reference price the currency price digits, and the three costs the currency
            // amount digits.
            List<DecimalControlField> rTFieldName = new List<DecimalControlField>();
            DecimalControlField decimalControlField;
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FMaterialQtySum";
            decimalControlField.DecimalControlFieldName = "FPRECISIONAQTY";
            rTFieldName.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FOODMATERIALQTY";
            decimalControlField.DecimalControlFieldName = "FPRECISIONAQTY";
            rTFieldName.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FMATERIALREALQTY";
            decimalControlField.DecimalControlFieldName = "FPRECISIONAQTY";
            rTFieldName.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBaseRefcost";
            decimalControlField.DecimalControlFieldName = "FPRECISIONPRICE";
            rTFieldName.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FMATERIALCOST";
            decimalControlField.DecimalControlFieldName = "FPRECISIONAMOUNT";
            rTFieldName.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FREALCOST";
            decimalControlField.DecimalControlFieldName = "FPRECISIONAMOUNT";
            rTFieldName.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FLOSSCOST";
            decimalControlField.DecimalControlFieldName = "FPRECISIONAMOUNT";
            rTFieldName.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FOODQTY";
            decimalControlField.DecimalControlFieldName = "FPRECISIONAQTY";
            rTFieldName.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FUNITWOOLQTY";
            decimalControlField.DecimalControlFieldName = "FPRECISIONAQTY";
            rTFieldName.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FRate";
            decimalControlField.DecimalControlFieldName = "FPRECISIONAQTY";
            rTFieldName.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FOODMATERIALQTY";
            decimalControlField.DecimalControlFieldName = "FPRECISIONAQTY";
            rTFieldName.Add(decimalControlField);
            // Assigning the list sets the report's decimal-control fields in one step.
            base.ReportProperty.DecimalControlFieldList = rTFieldName;
        }

    }
}
