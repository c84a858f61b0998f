/*
 * Builds a store instant-inventory report. The build step selects rows from a SQL view that
 * full-joins summed POS sales-bill quantities with on-hand inventory, numbers them, and writes
 * them into the temp table the platform names; that name is kept so it can be released on close.
 * When data is requested, ConvertQty first rescales both quantity columns through unit conversion
 * rates and fills the real quantity, and then the whole table is read back. The column names are
 * shared across the view, the select list, the filter fields, the headers, the summary and the
 * decimal-control list, so renaming one means renaming it everywhere. Titles show the chosen
 * organizations and the stock and material ranges.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.SQL;
using IxbeNo.DE.Core.Report;
using IxbeNo.DE.Core;


namespace IxbeNo.DE.App.Dining.Report.Invent
{
    /// <summary>
    /// 门店即时库存监控报告服务器端插件
    /// </summary>
    [Description("门店即时库存监控报告服务器端插件"), DisplayName("门店即时库存监控报告服务器端插件")]
    public class TALNOVEL_InventRpt : SysReportBaseService
	{

        #region 过滤条件参数
        /// <summary>
        /// 价格方案
        /// </summary>
        private string ORM_chkscheme = string.Empty;

        /// <summary>
        /// 销售组织列表
        /// </summary>
        private string ORM_SaleOrgList = string.Empty;
        private DateTime ORM_DateFrom;
        private DateTime ORM_DateTo;
        /// <summary>
        /// 业务类型
        /// </summary>
        private string ORM_BusinessType = string.Empty;

        private long ORM_PSDepartFrom_Id;
        private long ORM_PSDepartTo_Id;
        private long ORM_MaterialIdFrom_Id;
        private long ORM_MaterialIdTo_Id;
        #endregion

        #region 我的临时表名
        /// <summary>
        /// 临时tablename
        /// </summary>
        private string tablename = "";
        #endregion
        private string superFilter = string.Empty;
        private string orderFilter = string.Empty;
        private string groupFilter = string.Empty;
        private List<SqlObject> sqlList = new List<SqlObject>();

        private List<long> lstNormalIds = new List<long>();
        private List<long> lstStockIds = new List<long>();
        private List<long> lstStraightIds = new List<long>();

        public override void Initialize()
        {
            // Grouped summaries are switched on here, and the organization id column is used as
            // the bill key. FSTOCKORGID must therefore stay in the temp table's select list.
            this.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("门店即时库存报表", "016003000000456", SubSystemType.MF),base.Context.UserLocale.LCID);
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.BillKeyFieldName = "FSTOCKORGID";

            // Decimal-control settings are placed on ReportProperty before the base class
            // initializes.
            setDecimal();
            base.Initialize();
        }

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject rptFilter = filter.FilterParameter.CustomFilter;
            // The operators group as "null OR (blank AND at most one custom param)". A null
            // organization value always falls back to the base titles. A blank value falls back
            // only when there are no more than one custom parameters.
            if (rptFilter["FMulStockOrg"] == null ||
                string.IsNullOrWhiteSpace(rptFilter["FMulStockOrg"].ToString()) && filter.CustomParams.Count <= 1)
            {
                return base.GetReportTitles(filter);
            }
            else
            {
                return BuilderTitle(filter);
            }
           
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // Each header key must name a column produced by QryString, or the column has no data
            // to show.
            ReportHeader header = new ReportHeader();
            //现库存报表：库存组织、物料编码、物料名称、仓库名称、仓位、库存单位、库存量、未消减耗用量、实际库存数量
            header.AddChild("FSTOCKORGNAME", new LocaleValue(ResManager.LoadKDString("库存组织", "016003000000257", SubSystemType.MF), base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALNUMBER", new LocaleValue(ResManager.LoadKDString("物料编码", "016003000000266", SubSystemType.MF), base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALNAME", new LocaleValue(ResManager.LoadKDString("物料名称", "016003000000261", SubSystemType.MF), base.Context.UserLocale.LCID));
            header.AddChild("FSTOCKNAME", new LocaleValue(ResManager.LoadKDString("仓库名称", "016003000000264", SubSystemType.MF), base.Context.UserLocale.LCID));
            header.AddChild("FSTOCKLOCNAME", new LocaleValue(ResManager.LoadKDString("仓位", "016003000000265", SubSystemType.MF), this.Context.UserLocale.LCID));
            header.AddChild("FSTOCKUNITNAME", new LocaleValue(ResManager.LoadKDString("库存单位", "016053000000034", SubSystemType.MF), this.Context.UserLocale.LCID));
            // These three quantity columns are declared as decimal storage. Their rounding comes
            // from FPRECISION through setDecimal.
            header.AddChild("FQTY", new LocaleValue(ResManager.LoadKDString("库存量", "016053000000035", SubSystemType.MF), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal, true);
            header.AddChild("FSTOCKACTUALQTY", new LocaleValue(ResManager.LoadKDString("未消减耗用量", "016003000000046", SubSystemType.MF), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal, true);
            header.AddChild("FREALQTY", new LocaleValue(ResManager.LoadKDString("实际库存数量", "016003000000260", SubSystemType.MF), this.Context.UserLocale.LCID), SqlStorageType.Sqlserver_Decimal, true);
            return header;

        }
        /// <summary>
        /// 构造标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private ReportTitles BuilderTitle(IRptParams filter)
        {
            ReportTitles reportTitles = new ReportTitles();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            //自定义参数
            if (customFilter != null)
            {
                // The stored organization id list is turned into readable "[number]name" text. An
                // empty or missing list gives an empty title.
                reportTitles.AddTitle("FStockOrgText", OrgNameList(Convert.ToString(GetDataByKey(customFilter, "FMulStockOrg"))));
                // These two calls pass the Name and Number properties of the from/to base-data
                // objects, giving range text such as "[S01]Main-[S09]Back".
                SetBaseDataTitle(reportTitles, customFilter, "FStockFrom", "FStockTo", "Name", "Number", "FStockText");//仓库
                SetBaseDataTitle(reportTitles, customFilter, "FMaterialFrom", "FMaterialTo", "Name", "Number", "FMaterialText");//物料

                // The raw comma-separated organization ids are kept as their own title, next to
                // the readable names.
                reportTitles.AddTitle("FStockOrgId", Convert.ToString(customFilter["FMulStockOrg"]));
            }
            return reportTitles;
        }

        private string OrgNameList(string idList)
        {
            StringBuilder sb = new StringBuilder();
            string orgidlist = string.Empty;
            // Each entry is trimmed, and any piece that does not parse as a long is dropped. For
            // example, "1001, x,1002" becomes "1001,1002". Only numbers ever reach the IN clause
            // built below.
            string safeIdList = string.Join(",", idList.Split(',').Select(s => s.Trim()).Where(s => { long id; return long.TryParse(s, out id); }).ToArray());
            // With no valid ids, the query is skipped and an empty string is returned.
            if (safeIdList.Length > 0)
            {
                IQueryService queryService = ServiceFactory.GetService<IQueryService>(this.Context);
                QueryBuilderParemeter paramter = new QueryBuilderParemeter();
                paramter.FormId = "ORG_Organizations";
                paramter.SelectItems = SelectorItemInfo.CreateItems("FNAME,FNUMBER");
                // Names are filtered to the user's locale, so there is one name row per
                // organization in that language.
                paramter.FilterClauseWihtKey = string.Format(" FORGID IN ({0}) AND FLOCALEID={1}", safeIdList,this.Context.UserLocale.LCID.ToString());
                DynamicObjectCollection dyList = queryService.GetDynamicObjectCollection(this.Context, paramter, null);
                foreach (DynamicObject dyOrg in dyList)
                {
                    sb.Append("[");
                    sb.Append(dyOrg["FNUMBER"].ToString());
                    sb.Append("]");
                    sb.Append(dyOrg["FNAME"].ToString());
                    sb.Append(";");
                }

                orgidlist = sb.ToString();
                // Each organization adds a trailing ";", so the last one is cut off. Two
                // organizations give "[N1]A;[N2]B".
                if (orgidlist.Length > 0)
                {
                    orgidlist = orgidlist.Substring(0, orgidlist.Length - 1);
                }
            }
            return orgidlist;
        }


            public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
            {
                #region PostgreSql
                // Pg支持select * into tmpTableName from sql自动创表   
                // The temp table and its rows are filled here on every database: SELECT ... INTO
                // creates the table from the query, once translated to the current dialect.
                {
                    // The name is kept in a field so CloseReport can release this same temp table
                    // later.
                    tablename = tableName;
                    //构建取数SQL语句，可以是直接的SQL语句，也可以是存储过程语句
                    FilterParameter customParam = filter.FilterParameter;
                    string sqlPattern = "SELECT {0},{1} into {2} FROM {3} WHERE {4}";
                    string orderinfo = string.Format("order by {0}",
                    customParam.SortString.Length > 0 ? customParam.SortString : "FSTOCKORGID,FMATERIALNUMBER,FSTOCKID,FSTOCKLOCID");
                    KSQL_SEQ = string.Format("ROW_NUMBER() OVER({0}) FIDENTITYID", orderinfo);
                    // The filter's WHERE is applied to the tmpTbl derived table, not to the select
                    // list. It can therefore test FDEPTNUMBER, which is in the view but not copied
                    // into the temp table.
                    sqlPattern = string.Format(sqlPattern, this.QryString, KSQL_SEQ, tableName, this.SetViewTable, this.GetFilterString(filter));
                    // The statement is translated for the current database type and marked with
                    // the dialect prefix, so the SELECT ... INTO text runs as translated.
                    sqlPattern = string.Format("/*dialect*/ {0}", TransUtil.Translate(sqlPattern, (int)this.Context.DatabaseType));
                    DBUtils.Execute(this.Context, sqlPattern);
                }
                #endregion


            //创建临时表
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }

        /// <summary>
        /// 查询的记录
        /// </summary>
        protected string QryString
        {
            get
            {
                StringBuilder strQry = new StringBuilder();
                strQry.Append("FSTOCKORGID" + "\r\n");
                strQry.Append(",FSTOCKORGNAME" + "\r\n");
                strQry.Append(",FMATERIALID" + "\r\n");
                strQry.Append("/*,FMASTERID*/" + "\r\n");
                strQry.Append(", FMATERIALNUMBER" + "\r\n");
                strQry.Append(", FMATERIALNAME" + "\r\n");
                strQry.Append("/*,FWORKSHOPID" + "\r\n");
                strQry.Append(",FDEPTNUMBER" + "\r\n");
                strQry.Append(", FDEPTNAME*/" + "\r\n");
                strQry.Append(",FSTOCKID" + "\r\n");
                strQry.Append(",FSTOCKNUMBER" + "\r\n");
                strQry.Append(",FSTOCKNAME" + "\r\n");
                strQry.Append(",FSTOCKLOCID" + "\r\n");
                strQry.Append(",FSTOCKLOCNAME" + "\r\n");
                strQry.Append(",FSTOCKUNITID" + "\r\n");
                strQry.Append(",FBASEUNITID" + "\r\n");
                strQry.Append(",FSTOCKBASEUNITID" + "\r\n");
                strQry.Append(",FSTOCKUNITNAME" + "\r\n");
                strQry.Append(",FQTY" + "\r\n");
                strQry.Append(",FSTOCKACTUALQTY" + "\r\n");
                strQry.Append(",FREALQTY" + "\r\n");
                strQry.Append(",FSTOREURNUM" + "\r\n");
                strQry.Append(",FSTOREURNOM" + "\r\n");
                // The last column ends with spaces instead of a line break, because the ROW_NUMBER
                // column is joined right after it with a comma.
                strQry.Append(",FPRECISION" + "  ");

                return strQry.ToString();
            }
        }
        /// <summary>
        /// 作为视图查询的数据表
        /// </summary>
        public string SetViewTable
        {
            get
            {
                // The inner S0 sums approved POS sales-bill material quantities (status B, C or D)
                // minus related quantities for each organization, material, department stock and
                // location. I0 sums the inventory base quantity for each organization, material,
                // stock and location, skipping rows where both quantities are zero. The FULL JOIN
                // keeps keys found on either side, and ISNULL takes the sales-side key first.
                // Names are read for one fixed locale id. FREALQTY starts as a decimal zero and is
                // filled in later by ConvertQty. FPRECISION falls back to 2 when the stock unit
                // has no row.
                string sql = @"
SELECT
 S0.FSTOCKORGID
,O0L.FNAME FSTOCKORGNAME
,S0.FMATERIALID
,M0.FNUMBER FMATERIALNUMBER
,M0L.FNAME FMATERIALNAME
,S0.FSTOCKID
,St0.FNUMBER FSTOCKNUMBER
,S0L.FNAME FSTOCKNAME
,S0.FSTOCKLOCID
,F0L.FNAME FSTOCKLOCNAME
,(SELECT MIN(D1.FNUMBER) FROM T_BD_DEPARTMENT D1 WHERE D1.FDEPTSTOCKID=S0.FSTOCKID AND D1.FDEPTLOCATIONID=S0.FSTOCKLOCID) FDEPTNUMBER
,TBMB.FBASEUNITID
,TBMS.FSTOREUNITID FSTOCKUNITID
,UB0.FUNITID FSTOCKBASEUNITID
,U0L.FNAME FSTOCKUNITNAME
,S0.FQTY
,S0.FSTOCKACTUALQTY
,CONVERT(DECIMAL(23,8),0) FREALQTY
,T2.FSTOREURNUM
,T2.FSTOREURNOM
,isnull(T3.FPRECISION,2) FPRECISION
FROM
(
select ISNULL(S0.FORGID,I0.FSTOCKORGID) FSTOCKORGID,ISNULL(S0.FMATERIALID,I0.FMATERIALID) FMATERIALID,ISNULL(S0.FDEPTSTOCKID,I0.FSTOCKID) FSTOCKID,ISNULL(S0.FDEPTLOCATIONID,I0.FSTOCKLOCID) FSTOCKLOCID,
isnull(S0.FQTY,0) FSTOCKACTUALQTY,ISNULL(FBASEQTY,0) FQTY from 
(
SELECT TDPB.FORGID,D0.FDEPTSTOCKID,D0.FDEPTLOCATIONID,TDPBM.FMATERIALID,SUM(TDPBM.FQTY)-SUM(TDPBM.FRELATEDQTY) AS FQTY 
FROM T_TALNOVEL_POSSalesBill  TDPB
LEFT JOIN T_TALNOVEL_POSSalesBillMaterial TDPBM ON TDPBM.FID = TDPB.FID
LEFT JOIN T_BD_MATERIAL M0 ON M0.FMATERIALID=TDPBM.FMATERIALID
LEFT JOIN T_BD_DEPARTMENT D0 ON D0.FDEPTID=TDPB.FDEPTID
WHERE  ISNULL(TDPBM.FID,0)<>0 AND ISNULL(TDPBM.FMATERIALID,0)<>0 AND TDPB.FDOCUMENTSTATUS IN('B','C','D')
GROUP BY TDPB.FORGID,TDPBM.FMATERIALID,D0.FDEPTSTOCKID,D0.FDEPTLOCATIONID 
)S0
FULL JOIN 
(
SELECT I0.FSTOCKORGID,M0.FMATERIALID,I0.FSTOCKID,I0.FSTOCKLOCID,SUM(FBASEQTY) FBASEQTY FROM T_STK_INVENTORY I0
LEFT JOIN T_BD_MATERIAL M0 ON  M0.FMASTERID = I0.FMATERIALID AND (M0.FUSEORGID = I0.FSTOCKORGID 
OR EXISTS (SELECT 1 FROM T_META_BASEDATATYPE BT WHERE BT.FBASEDATATYPEID= 'BD_MATERIAL' AND BT.FSTRATEGYTYPE=1)) 
WHERE ((I0.FBASEQTY <> 0) OR (I0.FSECQTY <> 0))
GROUP BY I0.FSTOCKORGID,M0.FMATERIALID,I0.FSTOCKID,I0.FSTOCKLOCID
) I0
ON I0.FMATERIALID=S0.FMATERIALID AND I0.FSTOCKORGID=S0.FORGID  AND I0.FSTOCKID = S0.FDEPTSTOCKID AND I0.FSTOCKLOCID = S0.FDEPTLOCATIONID
) S0
LEFT JOIN (SELECT FORGID,FNAME FROM T_ORG_Organizations_L WHERE FLOCALEID=2052) O0L ON O0L.FORGID=S0.FSTOCKORGID	
LEFT JOIN T_BD_MATERIAL M0 ON  S0.FMATERIALID=M0.FMATERIALID
LEFT JOIN (SELECT FMATERIALID,FNAME FROM T_BD_MATERIAL_L  WHERE FLOCALEID=2052) M0L ON S0.FMATERIALID=M0L.FMATERIALID
LEFT JOIN  t_BD_Stock St0 ON S0.FSTOCKID=St0.FSTOCKID
LEFT JOIN (SELECT FSTOCKID,FNAME FROM t_BD_Stock_L  WHERE FLOCALEID=2052)S0L ON S0.FSTOCKID=S0L.FSTOCKID
LEFT JOIN (SELECT FEntryID FID,FNAME FROM dbo.T_BAS_FLEXVALUESENTRY_L WHERE FLOCALEID=2052 )F0L ON S0.FSTOCKLOCID=F0L.FID
LEFT JOIN T_BD_MaterialBase TBMB ON TBMB.FMATERIALID =S0.FMATERIALID
LEFT JOIN T_BD_MATERIALSTOCK TBMS ON TBMS.FMATERIALID =S0.FMATERIALID 	
LEFT JOIN  T_BD_UNIT U0 ON U0.FUNITID=TBMS.FSTOREUNITID	
LEFT JOIN (SELECT FUNITGROUPID,FUNITID FROM T_BD_UNIT WHERE FISBASEUNIT=1)UB0 ON U0.FUNITGROUPID=UB0.FUNITGROUPID
LEFT JOIN (SELECT FUNITID,FNAME FROM T_BD_UNIT_L  WHERE FLOCALEID=2052)U0L ON TBMS.FSTOREUNITID=U0L.FUNITID
LEFT  JOIN T_BD_MATERIAL TM ON  TM.FMATERIALID = S0.FMATERIALID 
LEFT JOIN T_BD_MATERIALSTOCK T2 ON TM.FMATERIALID = T2.FMATERIALID 
LEFT JOIN T_BD_UNIT T3 ON T2.FSTOREUNITID = T3.FUNITID
where ISNULL(S0.FQTY,0)<>0 or ISNULL(S0.FSTOCKACTUALQTY,0)<>0 ";

                // The query is wrapped as a derived table named tmpTbl, so it can appear directly
                // in the FROM clause of the build statement.
                return string.Format("({0}) tmpTbl", string.Format(sql));
            }
        }

            /// <summary>
            /// 从查询临时报表，将临时报表数据格式化成指定格式
            /// </summary>
            /// <param name="tablename"></param>
            /// <param name="filter"></param>
            /// <returns></returns>
            protected override DataTable GetReportData(string tablename, IRptParams filter)
            {
                // The quantities in the temp table are converted and FREALQTY is computed before
                // the read. The returned rows therefore already hold converted values.
                ConvertQty(tablename);

                string strSql = "";
                //分组字段
                string glField = base.ReportProperty.GroupSummaryInfoData.GroupLevelFieldName;
                string filterGroupName = base.ReportProperty.GroupSummaryInfoData.GroupingFieldName;
                // Every column of the temp table is returned, including the FIDENTITYID row number
                // added during the build.
                strSql = string.Format(" SELECT * FROM {0} ", tablename);
                DataTable dtReport = DBUtils.ExecuteDataSet(this.Context, strSql).Tables[0];
                if (dtReport == null || dtReport.Rows.Count == 0)
                {
                    return dtReport;
                }
                 return dtReport;
            }

            protected string GetFilterString(IRptParams filter)
            {
                //过滤条件
                List<string> filterValues = new List<string> { "FMulStockOrg", "FDeptFrom,Number", "FDeptTo,Number", "FStockFrom,Number", "FStockTo,Number", "FMaterialFrom,Number", "FMaterialTo,Number" };
                //过滤字段
                List<string> fieldNames = new List<string> { "FSTOCKORGID", "FDEPTNUMBER", "FDEPTNUMBER", "FSTOCKNUMBER", "FSTOCKNUMBER", "FMATERIALNUMBER", "FMATERIALNUMBER" };
                //过滤条件类型列表
                List<FieldType> fieldTypes = new List<FieldType>() { FieldType.FieldID, FieldType.FieldNumber, FieldType.FieldNumberTo, FieldType.FieldNumber, FieldType.FieldNumberTo, FieldType.FieldNumber, FieldType.FieldNumberTo };

                StringBuilder sb = new StringBuilder(this.GetFilterString(filter, filterValues, fieldNames, fieldTypes, true));

                return sb.ToString();
            }

            /// <summary>
            /// 设置合计字段信息   
            /// </summary>
            /// <param name="filter"></param>
            /// <returns></returns>
            public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
            {
                List<SummaryField> lstSummaryFields = new List<SummaryField>();
                // Only the unconsumed quantity gets a SUM row in the grouped summaries. FQTY and
                // FREALQTY are shown without totals.
                string[] sumFields = new string[]{
                    "FSTOCKACTUALQTY"
                };
                SummaryField summaryField = null;
                foreach (string sumField in sumFields)
                {
                    summaryField = new SummaryField(sumField, BOSEnums.Enu_SummaryType.SUM);
                    lstSummaryFields.Add(summaryField);
                }
                return lstSummaryFields;
            }

            public override void CloseReport()
            {
                var ser = ServiceHelper.GetService<IDBService>();
                List<string> targetList = new List<string>();
                // Releases the temp table name recorded when the report was built.
                targetList.Add(tablename);
                // If the build step never ran, the list holds the field's initial empty string.
                ser.DeleteTemporaryTableName(this.Context, targetList.ToArray());
            }
            #region 单位换算转换
            protected void ConvertQty(string tablename)
            {
                List<string> sbSqlInfo = new List<string>();
                // 先转成基本单位数量                
                string sqlUnitConvertBase = string.Format(@"/*dialect*/ UPDATE {0}
            SET FSTOCKACTUALQTY=isnull(FSTOCKACTUALQTY,0)*
            (CASE ISNULL(G0.FCONVERTNUMERATOR,1) WHEN 0 THEN 1 ELSE (ISNULL(G0.FCONVERTDENOMINATOR,1)/ISNULL(G0.FCONVERTNUMERATOR,1)) END) /
            (CASE ISNULL(G1.FCONVERTNUMERATOR,1) WHEN 0 THEN 1 ELSE ISNULL(G1.FCONVERTDENOMINATOR,1)/ISNULL(G1.FCONVERTNUMERATOR,1) END) ,
            FQTY=isnull(FQTY,0)*
            (CASE ISNULL(G0.FCONVERTNUMERATOR,1) WHEN 0 THEN 1 ELSE (ISNULL(G0.FCONVERTDENOMINATOR,1)/ISNULL(G0.FCONVERTNUMERATOR,1)) END) /
            (CASE ISNULL(G1.FCONVERTNUMERATOR,1) WHEN 0 THEN 1 ELSE ISNULL(G1.FCONVERTDENOMINATOR,1)/ISNULL(G1.FCONVERTNUMERATOR,1) END)
            FROM
            {0}  A
            LEFT JOIN (SELECT FCURRENTUNITID,FDESTUNITID,FCONVERTDENOMINATOR,FCONVERTNUMERATOR FROM T_BD_UNITCONVERTRATE WHERE FCONVERTTYPE=0 ) G0
            ON A.FSTOCKUNITID=G0.FCURRENTUNITID AND A.FSTOCKBASEUNITID=G0.FDESTUNITID
            LEFT JOIN (SELECT  FMATERIALID ,FCURRENTUNITID,FDESTUNITID,FCONVERTNUMERATOR,FCONVERTDENOMINATOR FROM T_BD_UNITCONVERTRATE WHERE FMATERIALID<>0)G1
            ON A.FMATERIALID=G1.FMATERIALID and A.FBASEUNITID=G1.FCURRENTUNITID AND A.FSTOCKBASEUNITID=G1.FDESTUNITID ", tablename);
                // The difference is taken after the conversion, so both sides are already in the
                // same unit. For example, FQTY 10 and FSTOCKACTUALQTY 3 give FREALQTY 7.
                string sqlUnitConvertBaseReal = string.Format(@"/*dialect*/ UPDATE {0} SET FREALQTY=CONVERT(DECIMAL(23,8),isnull(FQTY,0)-isnull(FSTOCKACTUALQTY,0))  ", tablename);
                // The conversion is added first and the difference second. If the order were
                // reversed, FREALQTY would be computed from unconverted quantities.
                sbSqlInfo.Add(sqlUnitConvertBase);
                sbSqlInfo.Add(sqlUnitConvertBaseReal);
                DBUtils.ExecuteBatch(this.Context, sbSqlInfo, 2);
            }
            #endregion
            #region 动态数据库方法
            protected string GetBaseDataByKey(DynamicObject dy, string key, string val)
            {
                // "0" is the marker for "not set". It is returned when the filter object is null,
                // the key is empty, or the nested property is blank.
                string dabledata = "0";
                if (dy != null)
                {
                    // The entry under key is cast to a DynamicObject, and the requested property
                    // (for example Name or Number) is read from it.
                    if (dy[key] != null && !string.IsNullOrWhiteSpace(((DynamicObject)dy[key])[val].ToString()))
                    {
                        dabledata = ((DynamicObject)dy[key])[val].ToString();
                    }

                }
                return dabledata;
            }

            protected string GetDataByKey(DynamicObject dy, string key)
            {
                if (dy != null)
                {
                    // A null or whitespace-only value returns string.Empty instead of the raw
                    // value.
                    if (dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                    {
                        return dy[key].ToString();
                    }
                }
                return string.Empty;
            }

            protected void SetBaseDataTitle(ReportTitles rptTitl, DynamicObject dyFilter, string baseDataFieldFromKey, string baseDataFieldToKey, string Name, string Number, string TilteText)
            {
                string showTextFrom = string.Empty;
                string showTextTo = string.Empty;
                string tempText = string.Empty;
                showTextFrom = Convert.ToString(GetBaseDataByKey(dyFilter, baseDataFieldFromKey, Name));
                showTextTo = Convert.ToString(GetBaseDataByKey(dyFilter, baseDataFieldToKey, Name));

                // A name equal to "0" cannot be told apart from the not-set marker, so that side
                // is shown as empty. Otherwise the number is put in brackets before the name, for
                // example "[M001]Flour".
                showTextFrom = showTextFrom == "0" ? string.Empty : ("[" + Convert.ToString(GetBaseDataByKey(dyFilter, baseDataFieldFromKey, Number)) + "]" + showTextFrom);
                showTextTo = showTextTo == "0" ? string.Empty : ("[" + Convert.ToString(GetBaseDataByKey(dyFilter, baseDataFieldToKey, Number)) + "]" + showTextTo);

                // The product of the lengths is above zero only when both ends are set. Both ends
                // give "from-to", and only one end gives just that end. With neither end, an empty
                // title is still added.
                if ((showTextFrom.Length * showTextTo.Length) > 0)
                {
                    rptTitl.AddTitle(TilteText, showTextFrom + "-" + showTextTo);
                }
                else
                {
                    rptTitl.AddTitle(TilteText, showTextFrom + showTextTo);
                }
            }
            #endregion
            private void setDecimal()
            {
                DecimalControlField f;
                List<DecimalControlField> list = new List<DecimalControlField>();
                //数量
                f = new DecimalControlField();
                
                // Each entry ties a quantity column to the FPRECISION column of its row, so each
                // row is rounded to its stock unit's precision. Rows without a unit row use the
                // view's default of 2.
                f.ByDecimalControlFieldName = "FQTY";
                f.DecimalControlFieldName = "FPRECISION";
                list.Add(f);
                f = new DecimalControlField();
                
                f.ByDecimalControlFieldName = "FSTOCKACTUALQTY";
                f.DecimalControlFieldName = "FPRECISION";
                list.Add(f);
                f = new DecimalControlField();
                
                f.ByDecimalControlFieldName = "FREALQTY";
                f.DecimalControlFieldName = "FPRECISION";
                list.Add(f);
               
      
                // The list replaces any decimal-control list already on ReportProperty.
                base.ReportProperty.DecimalControlFieldList = list;

            }
        }
}
