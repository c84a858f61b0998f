/*
 * Builds a monthly receipt-price grid for a Kingdee report: for each material, receiving
 * organization, category and pricing unit, it shows the local-currency unit price on each day
 * 1–31. When the platform calls BuilderReportSqlAndTempTable, the class creates the temp table and
 * assembles a query on inbound stock documents from GetSelect, GetFrom and GetWhere. GetWhere
 * merges the custom filter object, the user's filter string and the sort string. The rows are then
 * pivoted in memory into RptData objects and inserted in one transaction. GetReportHeaders and
 * SetDecimalControl describe the same FD1–FD31 columns the temp table holds, and GetReportTitles
 * echoes the chosen filters above the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.App.CentralDistribution.Report
{
    [Description("物料收货价格异动表——报表插件")]
    public class MaterialReceiptPriceTransactionRpt : SysReportBaseService
    {

        /// <summary>
        /// One pivoted report row. LoadDataToTable keeps one instance per combination of
        /// MaterialId, RevOrgId, CategoryId and UnitId, and Price[d - 1] holds the price seen for
        /// day d of the month.
        /// </summary>
        public class RptData
        {
            public string RevOrg { get; set; }
            public int RevOrgId { get; set; }
            public string Category { get; set; }
            public int CategoryId { get; set; }
            public int MaterialId { get; set; }
            public string MaterialNO { get; set; }
            public int MaterialGroup { get; set; }
            public string MaterialGroupName { get; set; }
            public string MaterialName { get; set; }
            public string UnitName { get; set; }
            public int UnitId { get; set; }
            public string YearMonth { get; set; }
            /// <summary>
            /// Index 0 is day 1 and index 30 is day 31; InsertRptData writes element j - 1 to
            /// column FDj.
            /// </summary>
            public decimal[] Price { get; set; }

            public RptData()
            {
                // All 31 slots start at 0, so any day with no receipt is written to the temp table
                // as 0 rather than left empty.
                Price = new decimal[31];
            }
        }
        /// <summary>
        /// 表头展示保留字段
        /// </summary>
        public string newMoreFilter { get; set; }
        /// <summary>
        /// 报表字段名枚举
        /// </summary>
        public struct SelectField
        {
            /// <summary>
            /// The prefixes a through n, TMG and TMGL are the table aliases declared in GetFrom, so
            /// renaming a join alias there means changing these strings too. BuildCustomFilter and
            /// the two Rebuild methods splice these values straight into SQL text.
            /// </summary>
            public const string RevOrgID = "a.FSTOCKORGID";          /**收货组织代码**/
            public const string RevOrg = "g.FNAME";                 /**收货组织**/
            public const string RevOrgNumber = "l.FNUMBER";                 /**收货组织**/
            public const string CategoryID = "e.FCATEGORYID";          /**物料类别代码**/
            public const string Category = "h.FNAME";                /**物料类别名称**/
            public const string CategoryNumber = "m.FNUMBER";                /**物料类别编码**/
            public const string MaterialID = "b.FMATERIALID";           /**物料代码**/
            public const string Material = "d.FNAME";                 /**物料名称**/
            public const string UnitID = "b.FBASEUNITID";              /**物料单位ID代码**/
            public const string Unit = "i.FNAME";                  /** 物料单位名称**/
            public const string UnitNumber = "n.FNUMBER";                  /** 物料单位编码**/
            public const string Date = "a.FDATE";                   /**入库日期**/
            public const string Price = "c.FPRICE";                  /**物料单价**/
            public const string MaterialNumber = "k.FNUMBER";        /**物料编码**/
            public const string DocumentStatus = "a.FDOCUMENTSTATUS";/**单据状态**/
            // 分组处理
            public const string MaterialGroup_Where = "TMG.FNUMBER"; /*物料分组*/
            /// <summary>
            /// Used only in WHERE text produced by RebuildmoreFilter, where the TMGL join has
            /// already been limited to the user's locale.
            /// </summary>
            public const string MaterialGroupName_Where = "TMGL.FNAME"; /*物料分组*/
            /// <summary>
            /// The _OrderBy values are column aliases from GetSelect, not table columns, so they
            /// only resolve in the ORDER BY clause.
            /// </summary>
            public const string MaterialGroup_OrderBy = "FMATERIALGROUP"; /*物料分组*/
            public const string MaterialGroupName_OrderBy = "FMATERIALGROUPNAME"; /*物料分组名称*/
        }

        public override void Initialize()
        {
            // Must name the temp-table column that InsertRptData fills with 1, 2, 3 … in list
            // order.
            base.ReportProperty.IdentityFieldName = "FIDENTITYID";
            base.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            base.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("物料收货价格异动表", "016058000000877", SubSystemType.SCP), base.Context.UserLocale.LCID);
            // Registers the per-day decimal rules on ReportProperty before the base initialization
            // runs.
            SetDecimalControl();
            base.Initialize();
        }

        /// <summary>
        /// Fills the title fields shown above the grid from the same custom filter object that
        /// BuildCustomFilter turns into SQL.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            ReportTitles titles = new ReportTitles();
            DynamicObject dyFilter = filter.FilterParameter.CustomFilter;
            // Produces the comma-joined organization names, not the ids that BuildCustomFilter
            // puts into the query.
            string orgScope = GetorgScope(dyFilter["FRecvOrgList"] as DynamicObjectCollection);
            // When FDate is empty, this returns default(DateTime), and the title then shows that
            // value's year and month.
            DateTime effDate = GetDataByKey<DateTime>(dyFilter, "FDate");
            string mType = GetDataByKey(dyFilter["FCategoryID"] as DynamicObject, "Name");

            string beginmaterial = GetDataByKey(dyFilter["FBeginMaterialId"] as DynamicObject, "Number");
            string endmaterial = GetDataByKey(dyFilter["FEndMaterialId"] as DynamicObject, "Number");

            titles.AddTitle("FSHOrg", orgScope);
            titles.AddTitle("FDataScope", effDate.ToString("yyyy-MM", DateTimeFormatInfo.CurrentInfo));
            titles.AddTitle("FMaterialTypeScope", mType);
            // An empty start or end number still prints the separator, for example "——X" when only
            // the end is chosen.
            titles.AddTitle("FMaterialScope", beginmaterial + "——" + endmaterial);

            return titles;
        }
        /// <summary>
        /// 收货组织名称列表
        /// </summary>
        /// <param name="orgList">收货组织集合</param>
        /// <returns>以逗号分隔的组织名称</returns>
        private String GetorgScope(DynamicObjectCollection orgList)
        {
            List<String> items = new List<String>();

            // Each entry of the multi-select collection carries the organization object under the
            // same key name as the collection, FRecvOrgList, and its display name is read from
            // that object.
            foreach (var item in orgList)
            {
                items.Add(Convert.ToString((item["FRecvOrgList"] as DynamicObject)["Name"]));
            }


            return string.Join(",", items);
        }

        /// <summary>
        /// 获取报表数据源
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <param name="tableName">临时报表名</param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            //1、新建临时表存储报表数据,报表数据由SQL产生
            CreateResultTable(tableName);
            //2、生成报表数据并入库
            DynamicObjectCollection rptDatas = CreateRptDatas(filter);
            // The pivot and insert happen after the query finishes, so the whole month's rows are
            // held in memory at once.
            LoadDataToTable(rptDatas, tableName);
        }

        /// <summary>
        /// Turns one query row per receipt line into one RptData per material/org/category/unit
        /// key, placing each price in the slot for its day of the month.
        /// </summary>
        private void LoadDataToTable(DynamicObjectCollection rptDatas, string tableName)
        {
            List<RptData> rptDatalist = new List<RptData>();

            foreach (DynamicObject item in rptDatas)
            {
                // The cast requires every returned row to carry a non-null FDATE.
                DateTime dTime = (DateTime)item["FDATE"];

                // The lookup is a linear scan of the list built so far. Because an item is added
                // only when no match exists, at most one can match, so SingleOrDefault never sees
                // two.
                var resultLocal = rptDatalist.Where(p => p.MaterialId == (int)item["MaterialId"]
                    && p.RevOrgId == Convert.ToInt32(item["RevOrgID"])
                    && p.CategoryId == Convert.ToInt32(item["CategoryID"])
                    && p.UnitId == Convert.ToInt32(item["UnitID"])
                    ).SingleOrDefault();


                // A later row for the same key and day replaces the earlier price. For example,
                // two receipts on day 5 priced 10 and 12 leave Price[4] at whichever arrives last
                // in query order.
                if (resultLocal != null)
                {
                    resultLocal.Price[dTime.Day - 1] = Convert.ToDecimal(item["Price"]);
                }
                else
                {
                    // The first row seen for a key fixes the descriptive text (names, number,
                    // group). Output rows therefore follow the first-appearance order of the
                    // query, which the sort string controls.
                    RptData rptData = new RptData();
                    // The "MMM" pattern gives the abbreviated month name in the current culture.
                    rptData.YearMonth = dTime.ToString("yyyyMMM");
                    rptData.RevOrg = (item["RevOrg"]).ToString();
                    rptData.RevOrgId = Convert.ToInt32(item["RevOrgID"]);
                    rptData.Category = (item["Category"]).ToString();
                    rptData.CategoryId = Convert.ToInt32(item["CategoryID"]);
                    rptData.MaterialId = Convert.ToInt32(item["MaterialId"]);
                    rptData.MaterialNO = (item["MaterialNO"]).ToString();
                    rptData.MaterialName = (item["MaterialName"]).ToString();
                    rptData.MaterialGroup = Convert.ToInt32(item["FMATERIALGROUP"]);
                    rptData.MaterialGroupName = (item["FMATERIALGROUPNAME"]).ToString();
                    rptData.UnitName = (item["UnitName"]).ToString();
                    rptData.UnitId = Convert.ToInt32(item["UnitID"]);
                    rptData.Price[dTime.Day - 1] = Convert.ToDecimal(item["Price"]);

                    rptDatalist.Add(rptData);
                }
            }

            // Rows reach the insert in first-seen order, and that order becomes FIDENTITYID.
            InsertRptData(rptDatalist, tableName);
        }
        /// <summary>
        /// 转述数据
        /// </summary>
        /// <param name="rptDatalist">报表数据</param>
        /// <param name="tableName">临时表名</param>
        private void InsertRptData(List<RptData> rptDatalist, string tableName)
        {
            string sqlInsert = string.Format(@"INSERT INTO {0}
           ([FIDENTITYID]
           ,[FRevOrg]
           ,[FCategory]
           ,[FMaterialId]
           ,[FMaterialNO] 
           ,[FMaterialName]
           ,[FMATERIALGROUP]
           ,[FMATERIALGROUPNAME]
           ,[FUnitName]
           ,[FPriceDecimal]
           ,[FD1]
           ,[FD2]
           ,[FD3]
           ,[FD4]
           ,[FD5]
           ,[FD6]
           ,[FD7]
           ,[FD8]
           ,[FD9]
           ,[FD10]
           ,[FD11]
           ,[FD12]
           ,[FD13]
           ,[FD14]
           ,[FD15]
           ,[FD16]
           ,[FD17]
           ,[FD18]
           ,[FD19]
           ,[FD20]
           ,[FD21]
           ,[FD22]
           ,[FD23]
           ,[FD24]
           ,[FD25]
           ,[FD26]
           ,[FD27]
           ,[FD28]
           ,[FD29]
           ,[FD30]
           ,[FD31])
     VALUES
           (@FIDENTITYID
           ,@FRevOrg
           ,@FCategory
           ,@FMaterialId
           ,@FMaterialNO
           ,@FMaterialName
           ,@FMATERIALGROUP
           ,@FMATERIALGROUPNAME
           ,@FUnitName
           ,@FPriceDecimal
           ,@FD1
           ,@FD2
           ,@FD3
           ,@FD4
           ,@FD5
           ,@FD6
           ,@FD7
           ,@FD8
           ,@FD9
           ,@FD10
           ,@FD11
           ,@FD12
           ,@FD13
           ,@FD14
           ,@FD15
           ,@FD16
           ,@FD17
           ,@FD18
           ,@FD19
           ,@FD20
           ,@FD21
           ,@FD22
           ,@FD23
           ,@FD24
           ,@FD25
           ,@FD26
           ,@FD27
           ,@FD28
           ,@FD29
           ,@FD30
           ,@FD31)", tableName);
            // One parameter list per row. All lists are built before the transaction opens, so no
            // database work happens while they are prepared.
            List<List<SqlParam>> posts = new List<List<SqlParam>>();

            for (int i = 0; i < rptDatalist.Count(); i++)
            {
                List<SqlParam> sqlPara = new List<SqlParam>();

                // Sequential ids start at 1 and follow list order, which gives the report its
                // identity column values.
                sqlPara.Add(new SqlParam("FIDENTITYID", System.Data.DbType.Int32, i + 1));
                sqlPara.Add(new SqlParam("FRevOrg", System.Data.DbType.String, rptDatalist[i].RevOrg));
                sqlPara.Add(new SqlParam("FCategory", System.Data.DbType.String, rptDatalist[i].Category));
                sqlPara.Add(new SqlParam("FMaterialId", System.Data.DbType.Int32, rptDatalist[i].MaterialId)); 
                sqlPara.Add(new SqlParam("FMaterialNO", System.Data.DbType.String, rptDatalist[i].MaterialNO));
                sqlPara.Add(new SqlParam("FMaterialName", System.Data.DbType.String, rptDatalist[i].MaterialName));
                sqlPara.Add(new SqlParam("FMATERIALGROUP", System.Data.DbType.Int32, rptDatalist[i].MaterialGroup));
                sqlPara.Add(new SqlParam("FMATERIALGROUPNAME", System.Data.DbType.String, rptDatalist[i].MaterialGroupName));
                sqlPara.Add(new SqlParam("FUnitName", System.Data.DbType.String, rptDatalist[i].UnitName));
                //数量、单价精度固定行，分组
                sqlPara.Add(new SqlParam("FPriceDecimal", DbType.Int32, 6));
                // j runs 1 to 31 to build parameters @FD1 to @FD31 from Price[0] to Price[30].
                for (int j = 1; j < 32; j++)
                {
                    sqlPara.Add(new SqlParam(string.Format("FD{0}", j), DbType.Decimal, rptDatalist[i].Price[j - 1]));
                }

                posts.Add(sqlPara);
            }

            //事务
            using (KDTransactionScope trans = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
            {
                // Each row is a separate Execute call inside the same ambient transaction scope.
                foreach (var sqlPara in posts)
                {
                    DBUtils.Execute(this.Context, sqlInsert, sqlPara);
                }

                // Only reaching Complete commits the inserts. If any Execute throws, the scope is
                // disposed without completing and none of the rows are kept.
                trans.Complete();
            }
        }

        /// <summary>
        /// 创建临时结果表
        /// </summary>
        /// <param name="tableName">表名</param>
        private void CreateResultTable(string tableName)
        {
            // The {0} placeholder receives the platform-supplied temp table name. The day columns
            // are decimal(23, 10) with default 0, and FIDENTITYID is the field named in
            // Initialize.
            string strSql = @"
CREATE TABLE {0}
(
	FIDENTITYID int not null,
	FRevOrg nvarchar(50) NOT NULL DEFAULT(''),
	FCategory nvarchar(50) NOT NULL DEFAULT(''),
	FMaterialId bigint NOT NULL DEFAULT(0),
    FMaterialNO nvarchar(80) NOT NULL DEFAULT(''),
	FMaterialName nvarchar(50) NOT NULL DEFAULT(''),
	FMATERIALGROUP bigint NOT NULL DEFAULT(0),
	FMATERIALGROUPNAME nvarchar(50) NOT NULL DEFAULT(''),
	FUnitName nvarchar(50) NOT NULL DEFAULT(''),	
    FPriceDecimal int  null default (0),
	FD1 decimal(23, 10) NOT NULL DEFAULT(0),			
	FD2 decimal(23, 10) NOT NULL DEFAULT(0),
	FD3 decimal(23, 10) NOT NULL DEFAULT(0),
	FD4 decimal(23, 10) NOT NULL DEFAULT(0),
	FD5 decimal(23, 10) NOT NULL DEFAULT(0),
	FD6 decimal(23, 10) NOT NULL DEFAULT(0),
	FD7 decimal(23, 10) NOT NULL DEFAULT(0),
	FD8 decimal(23, 10) NOT NULL DEFAULT(0),
	FD9 decimal(23, 10) NOT NULL DEFAULT(0),
	FD10 decimal(23, 10) NOT NULL DEFAULT(0),
	FD11 decimal(23, 10) NOT NULL DEFAULT(0),
	FD12 decimal(23, 10) NOT NULL DEFAULT(0),
	FD13 decimal(23, 10) NOT NULL DEFAULT(0),
	FD14 decimal(23, 10) NOT NULL DEFAULT(0),
	FD15 decimal(23, 10) NOT NULL DEFAULT(0),
	FD16 decimal(23, 10) NOT NULL DEFAULT(0),
	FD17 decimal(23, 10) NOT NULL DEFAULT(0),
	FD18 decimal(23, 10) NOT NULL DEFAULT(0),
	FD19 decimal(23, 10) NOT NULL DEFAULT(0),
	FD20 decimal(23, 10) NOT NULL DEFAULT(0),
	FD21 decimal(23, 10) NOT NULL DEFAULT(0),
	FD22 decimal(23, 10) NOT NULL DEFAULT(0),
	FD23 decimal(23, 10) NOT NULL DEFAULT(0),
	FD24 decimal(23, 10) NOT NULL DEFAULT(0),
	FD25 decimal(23, 10) NOT NULL DEFAULT(0),
	FD26 decimal(23, 10) NOT NULL DEFAULT(0),
	FD27 decimal(23, 10) NOT NULL DEFAULT(0),
	FD28 decimal(23, 10) NOT NULL DEFAULT(0),
	FD29 decimal(23, 10) NOT NULL DEFAULT(0),
	FD30 decimal(23, 10) NOT NULL DEFAULT(0),
	FD31 decimal(23, 10) NOT NULL DEFAULT(0)
)";
            strSql = string.Format(strSql, tableName);
            // The table has to exist before LoadDataToTable inserts into it, which is why
            // BuilderReportSqlAndTempTable calls this first.
            DBUtils.Execute(this.Context, strSql);
        }

        /// <summary>
        /// 获取SQL数据
        /// </summary>
        /// <returns>查询结果</returns>
        private DynamicObjectCollection CreateRptDatas(IRptParams filter)
        {
            string strSql = GetSelect();
            string strFrom = GetFrom();
            string strWhere = GetWhere(filter);

            string strAllSql = strSql + strFrom + strWhere;

            // No parameters are passed. All filter values are already embedded as text in the
            // statement.
            return DBUtils.ExecuteDynamicObject(this.Context, strAllSql, null, null, CommandType.Text);
        }
        /// <summary>
        /// 获取SQL-Select
        /// </summary>
        /// <returns>Select语句</returns>
        private string GetSelect()
        {
            // The column aliases here (RevOrgID, MaterialId, FDATE, Price and so on) are the keys
            // LoadDataToTable reads from each row.
            StringBuilder strSql = new StringBuilder();

            // DISTINCT drops only rows that are identical in every selected column, so two
            // receipts with the same price on the same day collapse into one row.
            strSql.AppendLine(" select distinct  ");
            strSql.AppendLine(" a.FSTOCKORGID RevOrgID --收货组织代码 ");
            strSql.AppendLine(" ,g.FNAME RevOrg --收货组织名称 ");
            strSql.AppendLine(" ,e.FCATEGORYID CategoryID --物料类别代码 ");
            strSql.AppendLine(" ,h.FNAME  Category--物料类别名称 ");
            strSql.AppendLine(" ,b.FMATERIALID MaterialId--物料代码 ");
            strSql.AppendLine(" ,d.FNAME MaterialName--物料名称 ");
            // The unit comes from the pricing unit on the finance entry, matching the n and i
            // joins in GetFrom.
            strSql.AppendLine(" ,c.FPriceUnitID UnitID--单位代码 ");
            strSql.AppendLine(" ,i.FNAME UnitName--单位名称 ");
            strSql.AppendLine(" ,a.FDATE --日期 ");
            // The document price is multiplied by the exchange rate stored with the document's
            // finance data, giving a price in the local currency.
            strSql.AppendLine(" ,(c.FPRICE*f.FExchangeRate) Price--单价(本位币) ");
            strSql.AppendLine(" ,k.FNUMBER MaterialNO --物料编码 ");
            // ISNULL keeps these columns non-null, so the Convert.ToInt32 and ToString calls in
            // LoadDataToTable get a value for materials without a group.
            strSql.AppendLine(" ,ISNULL(k.FMATERIALGROUP, 0) AS FMATERIALGROUP --物料分组 ");
            strSql.AppendLine(" ,ISNULL(TMGL.FNAME,'') AS FMATERIALGROUPNAME --物料分组名称 ");

            return strSql.ToString();
        }
        /// <summary>
        /// 获取SQL-From
        /// </summary>
        /// <returns>From语句</returns>
        private string GetFrom()
        {
            // Every join is a LEFT JOIN from the stock-in header a. The locale tests that GetWhere
            // adds for d, g, h, i and j still drop rows that lack a matching name row.
            StringBuilder strFrom = new StringBuilder();

            strFrom.AppendLine(" from  t_STK_InStock a ");
            strFrom.AppendLine(" left join T_STK_INSTOCKENTRY b on a.FID=b.FID   ");
            strFrom.AppendLine(" left join T_STK_INSTOCKENTRY_F c on b.FENTRYID = C.FENTRYID ");
            strFrom.AppendLine(" left join T_BD_MATERIAL_L d on b.FMATERIALID=d.FMATERIALID ");
            strFrom.AppendLine(" left join t_BD_MaterialBase e on b.FMATERIALID = e.FMATERIALID ");
            strFrom.AppendLine(" left join t_STK_InStockFin f on a.FID = f.FID ");
            strFrom.AppendLine(" left join T_ORG_ORGANIZATIONS_L g on a.FSTOCKORGID=g.FORGID ");
            strFrom.AppendLine(" left join T_BD_MATERIALCATEGORY_L h on e.FCATEGORYID=h.FCATEGORYID ");
            strFrom.AppendLine(" left join T_BD_UNIT_L i on c.FPriceUnitID=i.FUNITID ");
            strFrom.AppendLine(" left join T_BD_CURRENCY_L j on f.FSETTLECURRID=j.FCURRENCYID ");
            strFrom.AppendLine(" left join T_BD_MATERIAL k on b.FMATERIALID = k.FMATERIALID ");
            strFrom.AppendLine(" left join T_ORG_ORGANIZATIONS l on a.FSTOCKORGID=l.FORGID ");
            strFrom.AppendLine(" left join T_BD_MATERIALCATEGORY m on e.FCATEGORYID = m.FCATEGORYID ");
            strFrom.AppendLine(" left join T_BD_UNIT n on c.FPriceUnitID = n.FUNITID ");
            //取物料分组和物料分组名称连接
            strFrom.AppendLine(string.Format( " LEFT JOIN T_BD_MATERIALGROUP TMG ON k.FMATERIALGROUP = TMG.FID "));
            // Putting the locale test in the ON clause keeps materials with no group name for the
            // user's locale, which ISNULL then shows as ''.
            strFrom.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIALGROUP_L TMGL ON k.FMATERIALGROUP = TMGL.FID AND TMGL.FLOCALEID = {0} ", base.Context.UserLocale.LCID.ToString()));

            return strFrom.ToString();
        }
        /// <summary>
        /// 获取SQL-Where
        /// </summary>
        /// <returns>Where及排序语句</returns>
        private string GetWhere(IRptParams filter)
        {
            DynamicObject dyFilter = filter.FilterParameter.CustomFilter;
            string strMoreFilter = filter.FilterParameter.FilterString.Trim();
            string strCustomFilter = BuildCustomFilter(dyFilter);//单据条件替换,
            string strRebuiltMoreFilter = RebuildmoreFilter(strMoreFilter);


            StringBuilder strWhere = new StringBuilder();
            strWhere.AppendLine(" where  ");
            // These locale-2052 conditions sit in WHERE, not in the joins, so a receipt is
            // returned only if every one of those name tables has a row in that locale.
            strWhere.AppendLine(" d.FLOCALEID=2052  ");
            strWhere.AppendLine(" and g.FLOCALEID=2052 ");
            strWhere.AppendLine(" and h.FLOCALEID=2052  ");
            strWhere.AppendLine(" and i.FLOCALEID=2052  ");
            strWhere.AppendLine(" and j.FLOCALEID=2052  ");
            // Combined with status option Q from BuildCustomFilter, which allows A through D, the
            // statuses actually returned are B, C and D.
            strWhere.AppendLine(" and a.FDOCUMENTSTATUS <> 'A' ");
            if (!string.IsNullOrWhiteSpace(strCustomFilter))
            {
                // Each fragment from BuildCustomFilter already begins with " and ", so it can
                // follow the fixed conditions directly.
                strWhere.AppendLine(strCustomFilter);
            }


            if (!string.IsNullOrWhiteSpace(strRebuiltMoreFilter))
            {
                // The user's filter string carries no leading connector, so " and " is added
                // before it.
                strWhere.AppendLine(" and ");
                strWhere.AppendLine(strRebuiltMoreFilter);
            }


            string strOrderBy = filter.FilterParameter.SortString;

            if (!string.IsNullOrWhiteSpace(strOrderBy))
            {
                strWhere.AppendLine(" order by ");
                strWhere.AppendLine(RebuildSortFilter(strOrderBy));
            }

            return strWhere.ToString();
        }
        /// <summary>
        /// Turns the custom filter fields into SQL text. Each condition is written as " and …" and
        /// is skipped when its field is empty. A null filter object yields an empty string.
        /// </summary>
        private string BuildCustomFilter(DynamicObject dyFilter)
        {
            if (dyFilter == null)
            {
                return string.Empty;
            }

            StringBuilder rlt = new StringBuilder(256);

            DynamicObjectCollection recvOrgList = dyFilter["FRecvOrgList"] as DynamicObjectCollection;
            List<String> items = new List<String>();

            foreach (var item in recvOrgList)
            {
                items.Add(Convert.ToString(item["FRecvOrgList_Id"]));
            }

            //收货组织
            string strRecOrgId = string.Join(",", items);
            if (!string.IsNullOrWhiteSpace(strRecOrgId))
            {
                rlt.AppendFormat(" and {0} in ({1}) ", SelectField.RevOrgID, strRecOrgId);
            }

            //物料业务日期过滤 业务日期-年份和月份
            DateTime tempEnd = Convert.ToDateTime(dyFilter["FDate"]);
            int year = 0;
            int month = 0;
            if (tempEnd != DateTime.MinValue)
            {
                year = tempEnd.Year;
                month = tempEnd.Month;
                // Only the year and month of the chosen date are used. A date in month 3 restricts
                // receipts to YEAR(a.FDATE) equal to that year and MONTH(a.FDATE)=3, whatever the
                // day.
                rlt.AppendFormat(" and YEAR({0})={1} and MONTH({0})={2} ", SelectField.Date, year, month);
            }

            //物料类别
            string categoryId = GetDataByKey(dyFilter, "FCategoryID_Id");
            // Category id 0 means no category was chosen, so no condition is added. The id is
            // placed in the SQL unquoted.
            if (!string.IsNullOrWhiteSpace(categoryId) && int.Parse(categoryId) != 0)
            {
                rlt.AppendFormat(" and {0} = {1} ", SelectField.CategoryID, categoryId);
            }

            //物料起始编码
            string strBeginMaterial = GetDataByKey(dyFilter["FBeginMaterialId"] as DynamicObject, "Number");
            if (!string.IsNullOrWhiteSpace(strBeginMaterial))
            {
                // The range compares material numbers as strings, and single quotes are doubled so
                // the value stays inside its SQL literal.
                rlt.AppendFormat(" and {0} >= '{1}' ", SelectField.MaterialNumber, strBeginMaterial.Replace("'", "''"));
            }
            //物料截至编码
            string strEndMaterial = GetDataByKey(dyFilter["FEndMaterialId"] as DynamicObject, "Number");
            if (!string.IsNullOrWhiteSpace(strEndMaterial))
            {
                rlt.AppendFormat(" and {0}<='{1}' ", SelectField.MaterialNumber, strEndMaterial.Replace("'", "''"));
            }

            //单据状态
            string strDocument = GetDataByKey(dyFilter, "FCombo");
            if (!string.IsNullOrWhiteSpace(strDocument))
            {
                // Option Q, matched regardless of case, selects all four statuses A to D. Any
                // other value is used as a single status code.
                if (strDocument.Equals("Q", StringComparison.InvariantCultureIgnoreCase))
                {

                    rlt.AppendFormat(" and {0} in ({1}) ", SelectField.DocumentStatus, "'A','B','C','D'");
                }
                else
                {
                    rlt.AppendFormat(" and {0}='{1}' ", SelectField.DocumentStatus, strDocument.Replace("'", "''"));
                }

            }

            return rlt.ToString();
        }
        /// <summary>
        /// 范围条件格式调整
        /// </summary>
        /// <param name="p">以|或,分隔的范围串</param>
        /// <param name="IsId">是否取ID部分</param>
        /// <returns>以逗号分隔的结果</returns>
        private string GetorgScope(string p, bool IsId)
        {
            string[] sArray = p.Split('|', ',');
            List<string> lstAct = new List<string>();

            for (int i = 0; i < sArray.Length; i++)
            {
                if (IsId)
                {
                    if (i % 2 != 0)
                    {
                        lstAct.Add(sArray[i]);
                    }
                }
                else
                {
                    if (i % 2 == 0)
                    {
                        lstAct.Add(sArray[i]);
                    }
                }
            }

            return string.Join(",", lstAct);
        }
        /// <summary>
        /// 自定义过滤条件替换
        /// </summary>
        /// <param name="moreFilter">过滤条件</param>
        /// <returns>替换后的过滤条件</returns>
        private string RebuildmoreFilter(string moreFilter)
        {
            string upMoreFilter = moreFilter.ToUpperInvariant();
            string lastMoreFilter = upMoreFilter.Replace("FMATERIALNO", SelectField.MaterialNumber)//物料代码
                .Replace("FMATERIALNAME", SelectField.Material) //物料名称
                .Replace("FMATERIALCATEGORY", SelectField.CategoryNumber) //物料类别
                .Replace("FUNITID", SelectField.UnitNumber)//物料单位
                .Replace("FRCVORGID", SelectField.RevOrgNumber)//收货组织
                .Replace("FRCVORGNAME", SelectField.RevOrg)
                .Replace("FMATERIALGROUPNAME", SelectField.MaterialGroupName_Where) //物料分组名称
                .Replace("FMATERIALGROUP", SelectField.MaterialGroup_Where); //物料分组
            return lastMoreFilter;
        }
        /// <summary>
        /// 排序过滤条件替换
        /// </summary>
        /// <param name="SortFilter">排序条件</param>
        /// <returns>替换后的排序条件</returns>
        private string RebuildSortFilter(string SortFilter)
        {
            string upMoreFilter = SortFilter.ToUpperInvariant();
            string lastMoreFilter = upMoreFilter.Replace("FMATERIALNO", SelectField.MaterialNumber)//物料代码
                .Replace("FMATERIALNAME", SelectField.Material) //物料名称
                .Replace("FMATERIALCATEGORY", SelectField.CategoryID) //物料类别
                .Replace("FRCVORGNAME", SelectField.RevOrg)
                .Replace("FUNITNAME", SelectField.Unit)
                .Replace("FMATERIALGROUPNAME",SelectField.MaterialGroupName_OrderBy);


            return lastMoreFilter;
        }

        /// <summary>
        /// 获取报表表头
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>报表表头</returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();

            header.AddChild("FRevOrg", new LocaleValue(ResManager.LoadKDString("收货组织", "016058000000878", SubSystemType.SCP), Context.UserLocale.LCID));
            header.AddChild("FCategory", new LocaleValue(ResManager.LoadKDString("物料类别", "016058000000879", SubSystemType.SCP), Context.UserLocale.LCID));
            header.AddChild("FMaterialNO", new LocaleValue("物料编码", Context.UserLocale.LCID));
            header.AddChild("FMaterialName", new LocaleValue(ResManager.LoadKDString("物料名称", "016058000000881", SubSystemType.SCP), Context.UserLocale.LCID));
            header.AddChild("FMATERIALGROUPNAME", new LocaleValue("物料分组", Context.UserLocale.LCID)); //物料分组
            header.AddChild("FUnitName", new LocaleValue(ResManager.LoadKDString("计价单位", "016058000000882", SubSystemType.SCP), Context.UserLocale.LCID));

            // Adds 31 decimal columns FD1 to FD31, each titled with its day number inserted into
            // the localized pattern, for every month regardless of its length.
            for (int i = 1; i < 32; i++)
            {
                header.AddChild(string.Format("FD{0}", i), new LocaleValue(string.Format(ResManager.LoadKDString("{0}号价格", "016058000000883", SubSystemType.SCP), i), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            }
            return header;
        }
        /// <summary>
        /// 设置小数位数控制规则
        /// </summary>
        protected void SetDecimalControl()
        {
            //根据订货价格精度设置价格小数位数控制规则
            List<DecimalControlField> decimalControlFieldList = new List<DecimalControlField>();

            // Each of the 31 day columns takes its number of decimal places from the FPriceDecimal
            // column of the same row.
            for (int i = 1; i < 32; i++)
            {
                DecimalControlField decimalControlField = new DecimalControlField();
                decimalControlField.DecimalControlFieldName = "FPriceDecimal";
                decimalControlField.ByDecimalControlFieldName = string.Format("FD{0}", i);
                decimalControlFieldList.Add(decimalControlField);
            }

            ReportProperty.DecimalControlFieldList = decimalControlFieldList;
        }

        #region common

        /// <summary>
        /// 根据指定的键获取相应的值。可以根据具体的业务对象来判空做处理
        /// </summary>
        /// <param name="dy">数据对象</param>
        /// <param name="key">键</param>
        /// <returns>值的字符串，为空时返回空串</returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// 根据指定的基础资料对象的键获取值
        /// </summary>
        /// <typeparam name="T">值类型</typeparam>
        /// <param name="dy">数据对象</param>
        /// <param name="key">键</param>
        /// <returns>值，为空时返回默认值</returns>
        protected T GetDataByKey<T>(object dy, string key)
        {
            DynamicObject o = dy as DynamicObject;
            if (o == null)
            {
                return default(T);
            }
            if (o[key] != null)
            {
                return (T)(o[key]);
            }
            return default(T);
        }
        /// <summary>
        /// 根据多个键获取值的字典
        /// </summary>
        /// <typeparam name="T">值类型</typeparam>
        /// <param name="dy">数据对象</param>
        /// <param name="key">键集合</param>
        /// <returns>键值字典</returns>
        protected Dictionary<string, T> GetDataByKey<T>(DynamicObject dy, string[] key)
        {
            Dictionary<string, T> rlt = new Dictionary<string, T>();
            if (dy == null)
            {
                return rlt;
            }

            foreach (var item in key)
            {
                if (dy[item] != null)
                {
                    T value = (T)(dy[item]);
                    rlt.Add(item, value);
                }
            }

            return rlt;
        }
        #endregion

    }
}
