/*
 * Builds a distribution gross-profit report on the Kingdee BOS report framework. Its rows come
 * from three kinds of source: outbound stock bills, return bills, and receivable entries that have
 * no source bill. Each row carries quantity, revenue, cost, unit price, unit cost, profit and
 * profit rate. On Oracle, BuilderReportSqlAndTempTable writes the union from SetViewTable,
 * filtered by GetFilterString, into the report temp table before calling the base class.
 * GetReportData then converts that table's quantities to stock units with TurnToStockQty, reads it
 * back and fills the derived columns row by row. GetSummaryColumsSQL recomputes those derived
 * columns from summed amounts for group totals, and CloseReportInstance drops the temp table held
 * in tablename.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.SQL;
using IxbeNo.DE.Core.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

/// <summary>
/// 销售分析报表-配送毛利润表
/// </summary>
namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// Server-side report service; the framework calls its overrides to define columns and titles,
    /// fill the temp table, read and post-process rows, and build group totals.
    /// </summary>
    [DisplayName("配送毛利润表服务器端插件"), Description("配送毛利润表服务器端插件")]
    public class DistributionGrossProfitRpt : SysReportBaseService
    {
        private string ORM_chkscheme = string.Empty;
        private DateTime ORM_DateFrom;
        private DateTime ORM_DateTo;
        private string ORM_SaleOrgList = string.Empty;
        private long ORM_PSDepartFrom_Id;
        private long ORM_PSDepartTo_Id;
        private long ORM_MaterialIdFrom_Id;
        private long ORM_MaterialIdTo_Id;
        /// <summary>
        /// 主业务类型
        /// </summary>
        private string ORM_BusinessType = string.Empty;
        /// <summary>
        /// Temp table name captured in the Oracle branch of BuilderReportSqlAndTempTable and handed
        /// to DeleteTemporaryTableName in CloseReportInstance.
        /// </summary>
        private string tablename = "";
        private string superFilter = string.Empty;
        private string orderFilter = string.Empty;
        private string groupFilter = string.Empty;
        private List<SqlObject> sqlList = new List<SqlObject>();
        private List<long> lstNormalIds = new List<long>();
        private List<long> lstStockIds = new List<long>();
        private List<long> lstStraightIds = new List<long>();

        /// <summary>
        /// 插件初始化
        /// </summary>
        public override void Initialize()
        {
            // A normal (flat) report with group summaries turned on, so GetSummaryColumnInfo and
            // GetSummaryColumsSQL take part in producing totals.
            ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("配送毛利润表", "016003000000255", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID); //报表名称
            ReportProperty.IsGroupSummary = true;
            // These name the columns that carry each row's form id and bill id; every branch of
            // SetViewTable fills FFORMID with a fixed form name and FBILLID with the header FID.
            ReportProperty.FormIdFieldName = "FFORMID";
            ReportProperty.BillKeyFieldName = "FBILLID";
            // Precision rules are registered here, before base.Initialize, and they point at the
            // FUnitDecimal and FAmountDecimal columns that QryString selects.
            setDecimal();
            base.Initialize();
        }

        /// <summary>
        /// 返回报表列头定义
        /// </summary>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject FilterCondition = filter.FilterParameter.CustomFilter;
            // Because && binds tighter than ||, this reads as: no sale-org value at all, or a
            // blank one while CustomParams holds at most one entry; either case falls back to the
            // base titles.
            if (FilterCondition["FSaleOrgList"] == null || string.IsNullOrWhiteSpace(FilterCondition["FSaleOrgList"].ToString()) && filter.CustomParams.Count <= 1)
            {
                return base.GetReportTitles(filter);
            }
            return BuilderTitle(filter);
        }
        /// <summary>
        /// 报表列定义
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // Column keys here must match the aliases produced by SetViewTable and listed in
            // QryString. Only the numeric columns passed SqlDecimal and true are typed as
            // decimals.
            var header = new ReportHeader();
            header.AddChild("FSALORGNAME", new LocaleValue(ResManager.LoadKDString("配送组织", "016003000000257", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID)); //配送组织
            header.AddChild("FBILLTYPE", new LocaleValue(ResManager.LoadKDString("单据类型", "016003000000205", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID)); //单据类型
            header.AddChild("FBILLNO", new LocaleValue(ResManager.LoadKDString("单据号", "016003000000266", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID));   //单据号
            header.AddChild("FSALDEPTNAME", new LocaleValue(ResManager.LoadKDString("配送部门", "016003000000261", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID)); //配送部门
            
            header.AddChild("FRECORGNAME", new LocaleValue(ResManager.LoadKDString("收料组织", "016003000000264", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID)); //收料组织
            header.AddChild("FRECDEPTNAME", new LocaleValue(ResManager.LoadKDString("收料部门", "016003000000265", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID)); //收料部门

            header.AddChild("FMATERIALGROUP", new LocaleValue(ResManager.LoadKDString("物料组别", "016003000000258", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID)); //物料分组
            header.AddChild("FMATERIALNUMBER", new LocaleValue(ResManager.LoadKDString("物料编码", "016053000000034", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID)); //物料编码
            header.AddChild("FMATERIALNAME", new LocaleValue(ResManager.LoadKDString("物料名称", "016053000000035", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID)); //物料名称
            header.AddChild("FMODEL", new LocaleValue(ResManager.LoadKDString("规格型号", "016003000000046", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID)); //规格型号
            header.AddChild("FSAVESTYLE", new LocaleValue(ResManager.LoadKDString("存货类别", "016003000000260", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID)); //存货类别
           
            header.AddChild("FCURRENCY", new LocaleValue(ResManager.LoadKDString("币别", "016003000000259", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID)); //本位币
            header.AddChild("FSALUNITNAME", new LocaleValue(ResManager.LoadKDString("单位", "016003000000267", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID)); //单位
            header.AddChild("FSALQTY", new LocaleValue(ResManager.LoadKDString("配送数量", "016003000000268", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true); //配送数量
            header.AddChild("FOUTSTOCKQTY", new LocaleValue(ResManager.LoadKDString("出库数量", "016003000000269", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true); //出库数量
            header.AddChild("FSALRECEIPT", new LocaleValue(ResManager.LoadKDString("配送收入", "016003000000270", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true); //配送收入
            header.AddChild("FCOST", new LocaleValue(ResManager.LoadKDString("配送成本", "016003000000271", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true); //配送成本
            header.AddChild("FPRICE", new LocaleValue(ResManager.LoadKDString("配送单价", "016003000000272", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true); //配送单价
            header.AddChild("FPERCOST", new LocaleValue(ResManager.LoadKDString("单位成本", "016003000000273", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true); //单位成本
            header.AddChild("FSALPROFIT", new LocaleValue(ResManager.LoadKDString("配送毛利润", "016003000000274", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true); //配送毛利润
            header.AddChild("FSALPROFITRATE", new LocaleValue(ResManager.LoadKDString("配送毛利润率%", "016003000000275", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true); //配送毛利润率%

            return header;
        }

        /// <summary>
        /// Builds the three header titles (sale orgs, date range, material range) from the custom
        /// filter; a null filter yields an empty title set.
        /// </summary>
        private ReportTitles BuilderTitle(IRptParams filter)
        {
            ReportTitles result = new ReportTitles();
            DynamicObject FilterCondition = filter.FilterParameter.CustomFilter;
            string column;
            string content;
            if (FilterCondition != null)
            {
                // The stored sale-org value is a comma-separated id list; GetDataByKey turns a
                // missing value into an empty string, which OrgNameList maps to an empty title.
                result.AddTitle("FSaleOrgListTitle", OrgNameList(Convert.ToString(GetDataByKey(FilterCondition, "FSaleOrgList"))));

                // Keeps the first ten characters of each date's string form as the date part; a
                // string shorter than ten characters would throw here.
                column = FilterCondition["FDateFrom"].ToString().Substring(0, 10);
                content = FilterCondition["FDateTo"].ToString().Substring(0, 10);
                result.AddTitle("FDateLimit", column + ResManager.LoadKDString("至", "016003000000276", Kingdee.BOS.Resource.SubSystemType.SCM, new object[0]) + content);

                // GetBaseDataByKey returns "0" when the material is not chosen, so "0" is the
                // not-set marker tested on the next lines.
                column = Convert.ToString(GetBaseDataByKey(FilterCondition, "FMaterialIdFrom", "Name"));
                content = Convert.ToString(GetBaseDataByKey(FilterCondition, "FMaterialIdTo", "Name"));
                // A chosen material becomes "[number]name", for example "[M001]Bolt"; an unset one
                // becomes empty.
                column = (column == "0" ? string.Empty : "[" + Convert.ToString(GetBaseDataByKey(FilterCondition, "FMaterialIdFrom", "Number")) + "]" + column);
                content = (content == "0" ? string.Empty : "[" + Convert.ToString(GetBaseDataByKey(FilterCondition, "FMaterialIdTo", "Number")) + "]" + content);
                // The product of the lengths is positive only when both ends are set, giving
                // "[M001]Bolt-[M009]Nut"; with one end set, only that end is shown, and with
                // neither the title is empty.
                if (column.Length * content.Length > 0)
                {
                    result.AddTitle("FMaterialLimit", column + "-" + content);
                }
                else
                {
                    result.AddTitle("FMaterialLimit", column + content);
                }
            }

            return result;
        }

        /// <summary>
        /// Turns a comma-separated org id list into "[number]name" pairs joined by semicolons, read
        /// in the user's locale; returns an empty string when no valid id remains.
        /// </summary>
        private string OrgNameList(string idList)
        {
            StringBuilder sb = new StringBuilder();
            string url = string.Empty;
            // Trims each piece and keeps only pieces that parse as long, so " 101, x ,102" becomes
            // "101,102" and only numbers reach the IN clause below.
            string safeIdList = string.Join(",", idList.Split(',').Select(id => id.Trim()).Where(id => { long orgId; return long.TryParse(id, out orgId); }));
            if (safeIdList.Length > 0)
            {
                IQueryService orgService = ServiceFactory.GetService<IQueryService>(base.Context);
                QueryBuilderParemeter orgpar = new QueryBuilderParemeter()
                {
                    FormId = "ORG_Organizations",
                    SelectItems = SelectorItemInfo.CreateItems("FNAME,FNUMBER"),
                    FilterClauseWihtKey = string.Format(" FORGID IN ({0}) AND FLOCALEID={1}", safeIdList, base.Context.UserLocale.LCID.ToString())
                };
                // Rows come back in whatever order the query service returns, so the title lists
                // orgs in that order, not the input order.
                DynamicObjectCollection orgdata = orgService.GetDynamicObjectCollection(base.Context, orgpar, null);
                foreach (DynamicObject org in orgdata)
                {
                    sb.Append("[");
                    sb.Append(org["FNUMBER"].ToString());
                    sb.Append("]");
                    sb.Append(org["FNAME"].ToString());
                    sb.Append(";");
                }
                url = sb.ToString();
                if (url.Length > 0)
                {
                    // Drops the trailing ";" left by the loop, so two orgs give "[01]A;[02]B".
                    url = url.Substring(0, url.Length - 1);
                }
            }
            return url;
        }

        //创建临时表并生成SQL报表数据包
        public override void BuilderReportSqlAndTempTable(IRptParams filter, String tableName)
        {
            // Only the Oracle path writes the temp table here; every path then calls the base
            // implementation with the same filter and table name.
            var isOracle = (base.Context.DatabaseType == DatabaseType.Oracle);
            if (isOracle == true)
            {
                tablename = tableName;
                FilterParameter queryParam = filter.FilterParameter;
                string strSql = "SELECT {0},{1} into {2} FROM {3} WHERE {4}";
                // Row numbering follows the user's sort string when there is one, otherwise
                // FBILLID (BillKeyFieldName from Initialize).
                string odrBy = string.Format("order by {0}", queryParam.SortString.Length > 0 ? queryParam.SortString : base.ReportProperty.BillKeyFieldName);
                // KSQL_SEQ becomes a ROW_NUMBER column aliased FIDENTITYID, giving each temp-table
                // row a sequence number in the chosen order.
                KSQL_SEQ = string.Format("ROW_NUMBER() OVER({0}) FIDENTITYID", odrBy);
                // Fills SELECT columns, sequence column, target table, the SetViewTable derived
                // table and the WHERE text. GetFilterString must therefore return a non-empty
                // condition, or the statement ends in a bare WHERE.
                strSql = string.Format(strSql, QryString, KSQL_SEQ, tableName, SetViewTable, GetFilterString(filter));
                strSql = string.Format("/*dialect*/ {0}", TransUtil.Translate(strSql, (int)base.Context.DatabaseType));
                DBUtils.Execute(base.Context, strSql);
            }
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }
        /// <summary>
        /// 查询列
        /// </summary>
        protected string QryString
        {
            get
            {
                StringBuilder str = new StringBuilder();
                // Every name here must exist as an alias in all three branches of SetViewTable.
                // The unit ids and FMASTERID are carried for TurnToStockQty, and FUnitDecimal and
                // FAmountDecimal are carried for the precision rules set in setDecimal.
                str.Append(@"FFORMID,FBILLID,FCDORGID , FSALORGNUMBER,FSALORGNAME
                ,FCDDEPTID,FSALDEPTNUMBER,FSALDEPTNAME,FBILLTYPEID,FBILLTYPE,FBILLNO,FRECORGID
                ,FRECORGNUMBER,FRECORGNAME,FRECDEPTID,FRECDEPTNUMBER,FRECDEPTNAME,FMATERIALID, FAUXPROPID
                ,FOUTSTOCKUNITID,FMASTERID, FMATERIALNUMBER, FMATERIALNAME, FMODEL
                , FSAVESTYLE, FMATERIALGROUP,FRECEUNITID,FSALUNITNAME,FSTOREUNITID, FSALQTY,FOUTSTOCKQTY,FLOCALCURRID 
                , FCURRENCY,FDATE, FSALRECEIPT, FCOST,FPRICE,FPERCOST
                ,FSALPROFIT,FSALPROFITRATE,FUnitDecimal,FAmountDecimal");

                return str.ToString();
            }
        }
        /// <summary>
        /// A derived table built as a UNION ALL of three branches. Outbound stock bills and return
        /// bills are each limited to one fixed FBILLTYPEID. Receivable entries are taken only when
        /// their FSOURCEBILLNO is empty or null. All three branches output the same columns in the
        /// same order.
        /// </summary>
        public string SetViewTable
        {
            // In the stock and return branches, revenue and sales quantity come from the
            // receivable entry that has the same source bill number and a link row whose FSID is
            // the stock entry id. With no such receivable, the ISNULLs turn both into 0.
            get
            {
                // Return rows negate FOUTSTOCKQTY and FCOST, while the receivable-side FSALQTY and
                // FSALRECEIPT keep their stored sign. Receivable-only rows have zero outbound
                // quantity, cost and unit id. FPRICE, FPERCOST, FSALPROFIT and FSALPROFITRATE
                // start as 0.0 and are computed in GetReportData.
                string src = @"SELECT	
                'SAL_OUTSTOCK' FFORMID
                ,t0.FID FBILLID
                ,T0.FCDORGID 
                ,O0.FNUMBER FSALORGNUMBER
                ,O0L.FNAME FSALORGNAME
                ,T0.FCDDEPTID
                ,D0.FNUMBER FSALDEPTNUMBER
                ,D0L.FNAME FSALDEPTNAME
                ,T0.FBILLTYPEID
                ,B0L.FNAME FBILLTYPE
                ,T0.FBILLNO
                ,T0.FRECORGID
                ,O1.FNUMBER FRECORGNUMBER
                ,O1L.FNAME FRECORGNAME
                ,T0.FRECDEPTID
                ,D1.FNUMBER FRECDEPTNUMBER
                ,D1L.FNAME FRECDEPTNAME
                ,T0E.FMATERIALID
                ,T0E.FAUXPROPID FAUXPROPID
                ,T0E.FUNITID FOUTSTOCKUNITID
                ,M0.FMASTERID
                ,M0.FNUMBER FMATERIALNUMBER
                ,M0L.FNAME FMATERIALNAME
                ,M0L.FSPECIFICATION FMODEL
                ,M0CL.FNAME FSAVESTYLE
                ,M0G.FNAME FMATERIALGROUP
                ,ISNULL(R0E.FPRICEUNITID,0) FRECEUNITID
                ,U0L.FNAME FSALUNITNAME
                ,M0S.FSTOREUNITID 
                ,isnull(R0E.FPRICEQTY,0) FSALQTY
                ,isnull(T0E.FREALQTY,0) FOUTSTOCKQTY
                ,T0F.FLOCALCURRID 
                ,C0L.FNAME FCURRENCY
                ,T0.FDATE
                ,isnull(R0E.FNOTAXAMOUNT,0) FSALRECEIPT
                ,isnull(T0EF.FCOSTAMOUNT_LC,0) FCOST
                ,0.0 FPRICE
                ,0.0 FPERCOST
                ,0.0 FSALPROFIT
                ,0.0 FSALPROFITRATE
                ,U0.FPRECISION FUnitDecimal
                ,C0.FAMOUNTDIGITS FAmountDecimal
                FROM T_SAL_OUTSTOCK T0
                INNER JOIN T_SAL_OUTSTOCKENTRY T0E ON T0.FID=T0E.FID 
                INNER JOIN T_SAL_OUTSTOCKFIN T0F ON T0.FID=T0F.FID 
                INNER JOIN T_SAL_OUTSTOCKENTRY_R T0R ON T0E.FENTRYID=T0R.FENTRYID 
                INNER JOIN T_SAL_OUTSTOCKENTRY_F T0EF ON T0E.FENTRYID=T0EF.FENTRYID  
                LEFT JOIN T_BD_MATERIAL M0 ON  T0E.FMATERIALID=M0.FMATERIALID
                LEFT JOIN T_BD_MATERIAL_L M0L ON T0E.FMATERIALID=M0L.FMATERIALID
                LEFT JOIN t_BD_MaterialBase M0B ON T0E.FMATERIALID=M0B.FMATERIALID
                LEFT JOIN T_BD_MATERIALSTOCK M0S ON T0E.FMATERIALID=M0S.FMATERIALID
                LEFT JOIN (SELECT FCATEGORYID,FNAME FROM T_BD_MATERIALCATEGORY_L WHERE FLOCALEID=2052) M0CL ON M0B.FCATEGORYID=M0CL.FCATEGORYID
                LEFT JOIN (SELECT FID,FNAME FROM  T_BD_MATERIALGROUP_L WHERE FLOCALEID=2052) M0G ON M0.FMATERIALGROUP=M0G.FID
                LEFT JOIN T_BD_UNIT U0 ON T0E.FUNITID=U0.FUNITID
                LEFT JOIN (SELECT FUNITID,FNAME FROM T_BD_UNIT_L WHERE FLOCALEID=2052) U0L ON M0S.FSTOREUNITID=U0L.FUNITID
                LEFT JOIN (SELECT arr.*,arro.FSID FROM t_AR_receivableEntry arr
                         INNER JOIN t_AR_receivableEntry_LK arro ON arr.FENTRYID=arro.FENTRYID )R0E ON R0E.FSOURCEBILLNO=T0.FBILLNO AND R0E.FSID = T0E.FENTRYID
                LEFT JOIN T_ORG_Organizations O0 ON O0.FORGID=T0.FCDORGID
                LEFT JOIN (SELECT FORGID,FNAME FROM T_ORG_Organizations_L WHERE FLOCALEID=2052)  O0L ON O0L.FORGID=T0.FCDORGID
                LEFT JOIN T_BD_DEPARTMENT D0 ON D0.FDEPTID=T0.FCDDEPTID
                LEFT JOIN (SELECT FDEPTID,FNAME FROM T_BD_DEPARTMENT_L WHERE FLOCALEID=2052) D0L ON D0L.FDEPTID=D0.FDEPTID
                LEFT JOIN T_ORG_Organizations O1 ON O1.FORGID=T0.FRECORGID
                LEFT JOIN (SELECT FORGID,FNAME FROM T_ORG_Organizations_L WHERE FLOCALEID=2052)  O1L ON O1L.FORGID=T0.FRECORGID
                LEFT JOIN T_BD_DEPARTMENT D1 ON D1.FDEPTID=T0.FRECDEPTID
                LEFT JOIN (SELECT FDEPTID,FNAME FROM T_BD_DEPARTMENT_L WHERE FLOCALEID=2052) D1L ON D1L.FDEPTID=D1.FDEPTID
                LEFT JOIN (SELECT FBILLTYPEID,FNAME FROM T_BAS_BILLTYPE_L WHERE FLOCALEID=2052) B0L ON B0L.FBILLTYPEID=T0.FBILLTYPEID
                LEFT JOIN T_BD_CURRENCY C0 ON C0.FCURRENCYID=T0F.FLOCALCURRID
                LEFT JOIN (SELECT FCURRENCYID,FNAME FROM T_BD_CURRENCY_L WHERE FLOCALEID=2052) C0L ON C0L.FCURRENCYID=T0F.FLOCALCURRID
                WHERE T0.FBILLTYPEID='ee5d5daffb2b424a9fa831a46fac2d5a'

                UNION ALL

                SELECT	 
                'DE_CD_RETURNSTOCK' FFORMID
                ,t0.FID FBILLID
                ,T0.FCDORGID 
                ,O0.FNUMBER FSALORGNUMBER
                ,O0L.FNAME FSALORGNAME
                ,T0.FCDDEPTID
                ,D0.FNUMBER FSALDEPTNUMBER
                ,D0L.FNAME FSALDEPTNAME
                ,T0.FBILLTYPEID
                ,B0L.FNAME FBILLTYPE
                ,T0.FBILLNO
                ,T0.FRECORGID
                ,O1.FNUMBER FRECORGNUMBER
                ,O1L.FNAME FRECORGNAME
                ,T0.FRECEDEPTID
                ,D1.FNUMBER FRECDEPTNUMBER
                ,D1L.FNAME FRECDEPTNAME
                ,T0E.FMATERIALID
                ,T0E.FAUXPROPID FAUXPROPID
                ,T0E.FUNITID FOUTSTOCKUNITID
                ,M0.FMASTERID
                ,M0.FNUMBER FMATERIALNUMBER
                ,M0L.FNAME FMATERIALNAME
                ,M0L.FSPECIFICATION FMODEL
                ,M0CL.FNAME FSAVESTYLE
                ,M0G.FNAME FMATERIALGROUP
                ,ISNULL(R0E.FPRICEUNITID,0) FRECEUNITID
                ,U0L.FNAME FSALUNITNAME
                ,M0S.FSTOREUNITID 
                ,isnull(R0E.FPRICEQTY,0) FSALQTY
                ,isnull(T0E.FREALQTY,0)*(-1) FOUTSTOCKQTY
                ,T0F.FLOCALCURRID 
                ,C0L.FNAME FCURRENCY
                ,T0.FDATE
                ,isnull(R0E.FNOTAXAMOUNT,0) FSALRECEIPT
                ,isnull(T0EF.FCOSTAMOUNT_LC,0)*(-1) FCOST
                ,0.0 FPRICE
                ,0.0 FPERCOST
                ,0.0 FSALPROFIT
                ,0.0 FSALPROFITRATE
                ,U0.FPRECISION FUnitDecimal
                ,C0.FAMOUNTDIGITS FAmountDecimal
                FROM T_SAL_RETURNSTOCK T0
                INNER JOIN  T_SAL_RETURNSTOCKENTRY T0E ON T0.FID=T0E.FID 
                INNER JOIN T_SAL_RETURNSTOCKFIN T0F ON T0.FID=T0F.FID 
                INNER JOIN T_SAL_RETURNSTOCKENTRY_R T0R ON T0E.FENTRYID=T0R.FENTRYID 
                INNER JOIN T_SAL_RETURNSTOCKENTRY_F T0EF ON T0E.FENTRYID=T0EF.FENTRYID  
                LEFT JOIN T_BD_MATERIAL M0 ON  T0E.FMATERIALID=M0.FMATERIALID
                LEFT JOIN T_BD_MATERIAL_L M0L ON T0E.FMATERIALID=M0L.FMATERIALID
                LEFT JOIN t_BD_MaterialBase M0B ON T0E.FMATERIALID=M0B.FMATERIALID
                LEFT JOIN T_BD_MATERIALSTOCK M0S ON T0E.FMATERIALID=M0S.FMATERIALID
                LEFT JOIN (SELECT FCATEGORYID,FNAME FROM T_BD_MATERIALCATEGORY_L WHERE FLOCALEID=2052) M0CL ON M0B.FCATEGORYID=M0CL.FCATEGORYID
                LEFT JOIN (SELECT FID,FNAME FROM  T_BD_MATERIALGROUP_L WHERE FLOCALEID=2052) M0G ON M0.FMATERIALGROUP=M0G.FID
                LEFT JOIN T_BD_UNIT U0 ON T0E.FUNITID=U0.FUNITID
                LEFT JOIN (SELECT FUNITID,FNAME FROM T_BD_UNIT_L WHERE FLOCALEID=2052) U0L ON M0S.FSTOREUNITID=U0L.FUNITID
                LEFT JOIN (SELECT arr.*,arro.FSID FROM t_AR_receivableEntry arr
                         INNER JOIN t_AR_receivableEntry_LK arro ON arr.FENTRYID=arro.FENTRYID )R0E ON R0E.FSOURCEBILLNO=T0.FBILLNO AND R0E.FSID = T0E.FENTRYID
                LEFT JOIN T_ORG_Organizations O0 ON O0.FORGID=T0.FCDORGID
                LEFT JOIN (SELECT FORGID,FNAME FROM T_ORG_Organizations_L WHERE FLOCALEID=2052)  O0L ON O0L.FORGID=T0.FCDORGID
                LEFT JOIN T_BD_DEPARTMENT D0 ON D0.FDEPTID=T0.FCDDEPTID
                LEFT JOIN (SELECT FDEPTID,FNAME FROM T_BD_DEPARTMENT_L WHERE FLOCALEID=2052) D0L ON D0L.FDEPTID=D0.FDEPTID
                LEFT JOIN T_ORG_Organizations O1 ON O1.FORGID=T0.FRECORGID
                LEFT JOIN (SELECT FORGID,FNAME FROM T_ORG_Organizations_L WHERE FLOCALEID=2052)  O1L ON O1L.FORGID=T0.FRECORGID
                LEFT JOIN T_BD_DEPARTMENT D1 ON D1.FDEPTID=T0.FRECEDEPTID
                LEFT JOIN (SELECT FDEPTID,FNAME FROM T_BD_DEPARTMENT_L WHERE FLOCALEID=2052) D1L ON D1L.FDEPTID=D1.FDEPTID
                LEFT JOIN (SELECT FBILLTYPEID,FNAME FROM T_BAS_BILLTYPE_L WHERE FLOCALEID=2052) B0L ON B0L.FBILLTYPEID=T0.FBILLTYPEID
                LEFT JOIN T_BD_CURRENCY C0 ON C0.FCURRENCYID=T0F.FLOCALCURRID
                LEFT JOIN (SELECT FCURRENCYID,FNAME FROM T_BD_CURRENCY_L WHERE FLOCALEID=2052) C0L ON C0L.FCURRENCYID=T0F.FLOCALCURRID
                WHERE T0.FBILLTYPEID='4dab5950aad4424fbe8777d415d4e632'
                UNION ALL

                SELECT 
                'AR_receivable' FFORMID
                ,R0.FID FBILLID
                ,R0.FSALEORGID FCDORGID 
                ,O0.FNUMBER FSALORGNUMBER
                ,O0L.FNAME FSALORGNAME
                ,R0.FSALEDEPTID FCDDEPTID
                ,D0.FNUMBER FSALDEPTNUMBER
                ,D0L.FNAME FSALDEPTNAME
                ,R0.FBILLTYPEID
                ,B0L.FNAME FBILLTYPE
                ,FBILLNO
                ,R0E.FENTRYRECORGID
                ,O1.FNUMBER FRECORGNUMBER
                ,O1L.FNAME FRECORGNAME
                , R0E.FENTRYRECDEPTID
                ,D1.FNUMBER FRECDEPTNUMBER
                ,D1L.FNAME FRECDEPTNAME
                ,R0E.FMATERIALID
                ,'' FAUXPROPID
                ,0 FOUTSTOCKUNITID
                ,M0.FMASTERID
                ,M0.FNUMBER FMATERIALNUMBER
                ,M0L.FNAME FMATERIALNAME
                ,M0L.FSPECIFICATION FMODEL
                ,M0CL.FNAME FSAVESTYLE
                ,M0G.FNAME FMATERIALGROUP
                ,ISNULL(R0E.FPRICEUNITID,0) FRECEUNITID
                ,U0L.FNAME FSALUNITNAME
                ,M0S.FSTOREUNITID 
                ,isnull(R0E.FPRICEQTY,0) FSALQTY
                ,0 FOUTSTOCKQTY
                ,R0F.FMAINBOOKSTDCURRID FLOCALCURRID
                ,C0L.FNAME FCURRENCY
                ,R0.FDATE
                ,isnull(R0E.FNOTAXAMOUNT,0) FSALRECEIPT
                ,0 FCOST
                ,0.0 FPRICE
                ,0.0 FPERCOST
                ,0.0 FSALPROFIT
                ,0.0 FSALPROFITRATE
                ,U0.FPRECISION FUnitDecimal
                ,C0.FAMOUNTDIGITS FAmountDecimal
                 FROM  
                T_AR_RECEIVABLE R0
                INNER JOIN T_AR_RECEIVABLEENTRY R0E ON R0.FID=R0E.FID
                INNER JOIN t_AR_receivableFIN R0F ON R0.FID=R0F.FID
                LEFT JOIN T_BD_MATERIAL M0 ON  R0E.FMATERIALID=M0.FMATERIALID
                LEFT JOIN T_BD_MATERIAL_L M0L ON R0E.FMATERIALID=M0L.FMATERIALID
                LEFT JOIN t_BD_MaterialBase M0B ON R0E.FMATERIALID=M0B.FMATERIALID
                LEFT JOIN T_BD_MATERIALSTOCK M0S ON R0E.FMATERIALID=M0S.FMATERIALID
                LEFT JOIN (SELECT FCATEGORYID,FNAME FROM T_BD_MATERIALCATEGORY_L WHERE FLOCALEID=2052) M0CL ON M0B.FCATEGORYID=M0CL.FCATEGORYID
                LEFT JOIN (SELECT FID,FNAME FROM  T_BD_MATERIALGROUP_L WHERE FLOCALEID=2052) M0G ON M0.FMATERIALGROUP=M0G.FID
                LEFT JOIN T_BD_UNIT U0 ON R0E.FPRICEUNITID=U0.FUNITID
                LEFT JOIN (SELECT FUNITID,FNAME FROM T_BD_UNIT_L WHERE FLOCALEID=2052) U0L ON M0S.FSTOREUNITID=U0L.FUNITID
                LEFT JOIN T_ORG_Organizations O0 ON O0.FORGID=R0.FSALEORGID
                LEFT JOIN (SELECT FORGID,FNAME FROM T_ORG_Organizations_L WHERE FLOCALEID=2052)  O0L ON O0L.FORGID=R0.FSALEORGID
                LEFT JOIN T_BD_DEPARTMENT D0 ON D0.FDEPTID=R0.FSALEDEPTID
                LEFT JOIN (SELECT FDEPTID,FNAME FROM T_BD_DEPARTMENT_L WHERE FLOCALEID=2052) D0L ON D0L.FDEPTID=R0.FSALEDEPTID
                LEFT JOIN T_ORG_Organizations O1 ON O1.FORGID=R0E.FENTRYRECORGID
                LEFT JOIN (SELECT FORGID,FNAME FROM T_ORG_Organizations_L WHERE FLOCALEID=2052)  O1L ON O1L.FORGID=R0E.FENTRYRECORGID
                LEFT JOIN T_BD_DEPARTMENT D1 ON D1.FDEPTID=R0E.FENTRYRECDEPTID
                LEFT JOIN (SELECT FDEPTID,FNAME FROM T_BD_DEPARTMENT_L WHERE FLOCALEID=2052) D1L ON D1L.FDEPTID=R0E.FENTRYRECDEPTID
                LEFT JOIN (SELECT FBILLTYPEID,FNAME FROM T_BAS_BILLTYPE_L WHERE FLOCALEID=2052) B0L ON B0L.FBILLTYPEID=R0.FBILLTYPEID
                LEFT JOIN T_BD_CURRENCY C0 ON C0.FCURRENCYID=R0F.FMAINBOOKSTDCURRID
                LEFT JOIN (SELECT FCURRENCYID,FNAME FROM T_BD_CURRENCY_L WHERE FLOCALEID=2052) C0L ON C0L.FCURRENCYID=R0F.FMAINBOOKSTDCURRID
                WHERE ISNULL(R0E.FSOURCEBILLNO,'')=''   ";

                // The union is wrapped and aliased tmpTbl so it can stand as the FROM source in
                // BuilderReportSqlAndTempTable.
                return
                string.Format("({0}) tmpTbl", string.Format(src));
            }
        }
        /// <summary>
        /// 报表查询条件数据
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected string GetFilterString(IRptParams filter)
        {
            // The three lists are parallel: entry i pairs a filter key with a view column and a
            // comparison type, so they must keep the same length and order.
            List<string> keys = new List<string>() {
                  "FSaleOrgList"
                , "FRecOrgList"
                , "FDateFrom"
                , "FDateTo"
                , "FPSDepartFrom,Number"
                , "FPSDepartTo,Number"
                , "FMaterialIdFrom,Number"
                , "FMaterialIdTo,Number" };

            // Department and material ranges compare against the number columns of the view, while
            // org lists compare against the org id columns.
            List<string> fieldNames = new List<string>() {
                  "FCDORGID"
                , "FRECORGID"
                , "FDATE"
                , "FDATE"
                , "FSALDEPTNUMBER"
                , "FSALDEPTNUMBER"
                , "FMATERIALNUMBER"
                , "FMATERIALNUMBER" };

            List<FieldType> fieldTypes = new List<FieldType>() {
                  FieldType.SaleOrg
                , FieldType.SaleOrg
                , FieldType.DateTimeFrom
                , FieldType.DateTimeTo
                , FieldType.TextFrom
                , FieldType.TextTo
                , FieldType.TextFrom
                , FieldType.TextTo };
            // Builds the condition text through the shared helper, passing this report, the
            // filter, the three lists and true.
            return SysReportBaseServiceExt.GetFilterString(this, filter, keys, fieldNames, fieldTypes, true).ToString();
        }

        //重写父级方法这是获取报表数据，获得本地可改性的DataTable重写
        protected override DataTable GetReportData(string tablename, IRptParams filter)
        {
            // Converts quantities in the temp table to stock units before rows are read, so the
            // prices and unit costs below use converted quantities.
            TurnToStockQty(tablename);
            var ugroupField = base.ReportProperty.GroupSummaryInfoData.GroupLevelFieldName;

            DataTable dt = base.GetReportData(tablename, filter);
            // The clone has the same columns but no rows; the rows are re-imported below in sorted
            // order with new sequence numbers.
            DataTable dtsource = dt.Clone();

            //2.对数据进行逐行处理
            if (dt == null || dt.Rows.Count == 0) return dt;
            //(1).DataTable每行数据进行加工
            var drs = dt.Select("", base.ReportProperty.IdentityFieldName); //进行排序
            // If the configured group-level field is not a column of the result, the group field
            // name is cleared.
            if (!dt.Columns.Contains(ugroupField))
            {
                ugroupField = "";
            }
            for (var index = 0; index < drs.Length; index++)
            {
                // Unit price is revenue over sales quantity, with 0 when the quantity is 0. For
                // example, 1000 over 50 gives 20.
                drs[index]["FPRICE"] = Convert.ToDecimal(drs[index]["FSALQTY"]) == 0 ? 0 : Convert.ToDecimal(drs[index]["FSALRECEIPT"]) / Convert.ToDecimal(drs[index]["FSALQTY"]);
                // Unit cost is cost over outbound quantity, with 0 when that quantity is 0. For
                // example, 800 over 40 gives 20.
                drs[index]["FPERCOST"] = Convert.ToDecimal(drs[index]["FOUTSTOCKQTY"]) == 0 ? 0 : Convert.ToDecimal(drs[index]["FCOST"]) / Convert.ToDecimal(drs[index]["FOUTSTOCKQTY"]);
                // Profit is revenue minus cost, so 1000 and 800 give 200.
                drs[index]["FSALPROFIT"] = Convert.ToDecimal(drs[index]["FSALRECEIPT"]) - Convert.ToDecimal(drs[index]["FCOST"]);
                // Profit rate divides by the absolute revenue, so the rate keeps the sign of the
                // profit. Revenue 1000 and cost 800 give 20. Revenue -500 and cost -400 give
                // -100/500*100 = -20. Zero revenue gives 0.
                drs[index]["FSALPROFITRATE"] = Convert.ToDecimal(drs[index]["FSALRECEIPT"]) == 0 ? 0 : (Convert.ToDecimal(drs[index]["FSALRECEIPT"]) - Convert.ToDecimal(drs[index]["FCOST"])) / Math.Abs(Convert.ToDecimal(drs[index]["FSALRECEIPT"])) * 100;
            }
            // Rewrites the identity column as 1, 2, 3… in the sorted order, so numbering has no
            // gaps in the returned table.
            long seq = 1;
            foreach (var drRow in drs)
            {
                drRow[base.ReportProperty.IdentityFieldName] = seq;
                dtsource.ImportRow(drRow);
                seq++;
            }
            return dtsource;
        }

        //汇总字段
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // The four base amounts are summed directly, while the four derived columns use
            // CUSTOMIZE so GetSummaryColumsSQL can rebuild them from the sums.
            List<SummaryField> summaryCols = new List<SummaryField>();
            string[] summaryAry = new string[] { "FSALQTY", "FOUTSTOCKQTY", "FSALRECEIPT", "FCOST" };
            string[] sumAry = new string[] { "FPRICE", "FPERCOST", "FSALPROFIT", "FSALPROFITRATE" };
            SummaryField fieldInfo = null;
            foreach (var item in summaryAry)
            {
                fieldInfo = new SummaryField(item, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                summaryCols.Add(fieldInfo);
            }
            foreach (var item in sumAry)
            {
                fieldInfo = new SummaryField(item, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.CUSTOMIZE);
                summaryCols.Add(fieldInfo);
            }
            return summaryCols;
        }
        //报表汇总SQL拼装方法
        protected override string GetSummaryColumsSQL(List<SummaryField> summaryFields)
        {
            // Builds the comma-separated aggregate list for a summary query, one expression per
            // field, each aliased to the field key.
            StringBuilder strb = new StringBuilder();
            foreach (SummaryField s in summaryFields)
            {
                switch (s.SummaryType)
                {
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.CUSTOMIZE:
                        {
                            // Ratios are recomputed from totals rather than by adding row ratios.
                            // For rows (qty 1, receipt 10) and (qty 9, receipt 180), the subtotal
                            // price is 190/10 = 19, not 10+20 = 30.
                            if (s.Key == "FPRICE")
                            {
                                strb.AppendFormat("case when isnull(sum(FSALQTY),0) = 0 then 0 else isnull(sum(FSALRECEIPT),0)/ isnull(sum(FSALQTY),0) end AS {0}", s.Key);
                                strb.Append(",");
                            }
                            else if (s.Key == "FPERCOST")
                            {
                                strb.AppendFormat("case when isnull(sum(FOUTSTOCKQTY),0) = 0 then 0 else isnull(sum(FCOST),0)/ isnull(sum(FOUTSTOCKQTY),0) end AS {0}", s.Key);
                                strb.Append(",");
                            }
                            else if (s.Key == "FSALPROFIT")
                            {
                                // Subtotal profit is total revenue minus total cost, which equals
                                // the sum of the row profits.
                                strb.AppendFormat("(isnull(sum(FSALRECEIPT),0)-isnull(sum(FCOST),0))  AS {0}", s.Key);
                                strb.Append(",");
                            }
                            else if (s.Key == "FSALPROFITRATE")
                            {
                                // This divides by the signed revenue total, whereas the row
                                // formula in GetReportData divides by its absolute value. A zero
                                // total gives 0.
                                strb.AppendFormat("case when isnull(sum(FSALRECEIPT),0) = 0 then 0 else (isnull(sum(FSALRECEIPT),0)-isnull(sum(FCOST),0))/ isnull(sum(FSALRECEIPT),0)*100 end AS {0}", s.Key);
                                strb.Append(",");
                            }

                        }
                        break;
                    // NONE adds no expression, and neither does a CUSTOMIZE key not listed above.
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.NONE:
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM:
                        strb.AppendFormat("SUM({0}) AS {0}", s.Key);
                        strb.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.COUNT:
                        strb.AppendFormat("Count(*) AS {0}", s.Key);
                        strb.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.MAX:
                        strb.AppendFormat("MAX({0}) AS {0}", s.Key);
                        strb.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.MIN:
                        strb.AppendFormat("MIN({0}) AS {0}", s.Key);
                        strb.Append(",");
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.AGV:
                        // Averages are rounded to ten decimal places.
                        strb.AppendFormat("ROUND(AVG({0}),10) AS {0}", s.Key);
                        strb.Append(",");
                        break;
                    default:
                        break;
                }
            }
            // Removes the trailing comma. At least one field must have produced an expression,
            // otherwise the length is 0 and Remove fails.
            strb.Remove(strb.Length - 1, 1);
            return strb.ToString();
        }
        /// <summary>
        /// 关闭报表
        /// </summary>
        public override void CloseReport()
        {
        }
        //关闭报表前，释放临时表
        public override void CloseReportInstance()
        {
            // Drops the temp table whose name was captured in tablename, then lets the base class
            // finish closing.
            List<string> lstTempTableName = new List<string>();
            var dbServiceProvider = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            lstTempTableName.Add(tablename);
            dbServiceProvider.DeleteTemporaryTableName(base.Context, lstTempTableName.ToArray());
            base.CloseReportInstance();
        }
        /// <summary>
        /// 取基础资料的值
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        protected string GetBaseDataByKey(DynamicObject dy, string key, string val)
        {
            // Returns the chosen property (such as Name or Number) of a base-data field as text,
            // or "0" when the field is missing or that property is blank.
            string rValue = "0";
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(((DynamicObject)dy[key])[val].ToString()))
            {
                rValue = ((DynamicObject)dy[key])[val].ToString();
            }
            return rValue;
        }
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns the field's text, or an empty string when the object or value is null or
            // only whitespace.
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// 列精度控制
        /// </summary>
        protected List<DecimalControlField> DecimalControlList
        {
            get
            {
                // Builds a new list on each read, tying each of the eight numeric columns to a
                // precision column named FDecimal.
                List<DecimalControlField> list = new List<DecimalControlField>();
                DecimalControlField control = null;
                var fields = new List<string> { "FSALQTY", "FOUTSTOCKQTY", "FSALRECEIPT", "FCOST", "FPRICE", "FPERCOST", "FSALPROFIT", "FSALPROFITRATE" };
                foreach (var field in fields)
                {
                    control = new DecimalControlField();
                    control.ByDecimalControlFieldName = field;
                    control.DecimalControlFieldName = "FDecimal";
                    list.Add(control);
                }
                return list;
            }
        }
        /// <summary>
        /// 小数位数控制--根据指定列控制小数位数
        /// </summary>
        private void setDecimal()
        {
            // Quantity columns take their decimals from FUnitDecimal (the outbound unit's
            // precision, or the price unit's on receivable rows). Amounts and the four derived
            // columns take theirs from FAmountDecimal (the local currency's amount digits).
            DecimalControlField decimalControl;
            List<DecimalControlField> dcfs = new List<DecimalControlField>();

            decimalControl = new DecimalControlField();
            decimalControl.ByDecimalControlFieldName = "FSALQTY";
            decimalControl.DecimalControlFieldName = "FUnitDecimal";
            dcfs.Add(decimalControl);

            decimalControl = new DecimalControlField();
            decimalControl.ByDecimalControlFieldName = "FOUTSTOCKQTY";
            decimalControl.DecimalControlFieldName = "FUnitDecimal";
            dcfs.Add(decimalControl);

            decimalControl = new DecimalControlField();
            decimalControl.ByDecimalControlFieldName = "FSALRECEIPT";
            decimalControl.DecimalControlFieldName = "FAmountDecimal";
            dcfs.Add(decimalControl);

            decimalControl = new DecimalControlField();
            decimalControl.ByDecimalControlFieldName = "FCOST";
            decimalControl.DecimalControlFieldName = "FAmountDecimal";
            dcfs.Add(decimalControl);

            decimalControl = new DecimalControlField();
            decimalControl.ByDecimalControlFieldName = "FPRICE";
            decimalControl.DecimalControlFieldName = "FAmountDecimal";
            dcfs.Add(decimalControl);

            decimalControl = new DecimalControlField();
            decimalControl.ByDecimalControlFieldName = "FPERCOST";
            decimalControl.DecimalControlFieldName = "FAmountDecimal";
            dcfs.Add(decimalControl);

            decimalControl = new DecimalControlField();
            decimalControl.ByDecimalControlFieldName = "FSALPROFIT";
            decimalControl.DecimalControlFieldName = "FAmountDecimal";
            dcfs.Add(decimalControl);

            decimalControl = new DecimalControlField();
            decimalControl.ByDecimalControlFieldName = "FSALPROFITRATE";
            decimalControl.DecimalControlFieldName = "FAmountDecimal";
            dcfs.Add(decimalControl);
            base.ReportProperty.DecimalControlFieldList = dcfs;
        }
        //将基本单位数量折算成数量
        protected void TurnToStockQty(string tablename)
        {
            // Each factor is numerator/denominator from T_BD_UNITCONVERTRATE, or 1 when no row
            // matches or the denominator is 0. Sales quantity is multiplied by its unit's rate to
            // the group base (G1). It is then divided by the stock unit's rate to its base (G2)
            // times a material-specific rate from that base to the sales base (G4). Outbound
            // quantity works the same way with G0 and G3. For example, 5 boxes at 12/1 to base
            // pieces, stored in pieces with no other rates, gives 5*12/(1*1) = 60.
            var sqlTurntouggestPrice = string.Format(
            @"/*dialect*/ UPDATE {0}
            SET FSALQTY=FSALQTY*(CASE ISNULL(g1.FCONVERTDENOMINATOR,0) 
WHEN 0 THEN 1 ELSE 
ISNULL(g1.FCONVERTNUMERATOR,0)/g1.FCONVERTDENOMINATOR END) /((CASE ISNULL(g2.FCONVERTDENOMINATOR,0) 
WHEN 0 THEN 1 ELSE 
ISNULL(g2.FCONVERTNUMERATOR,0)/g2.FCONVERTDENOMINATOR END)
*(CASE ISNULL(g4.FCONVERTDENOMINATOR,0) 
WHEN 0 THEN 1 ELSE 
ISNULL(g4.FCONVERTNUMERATOR,0)/g4.FCONVERTDENOMINATOR END))
            ,FOUTSTOCKQTY=FOUTSTOCKQTY*(CASE ISNULL(g0.FCONVERTDENOMINATOR,0) 
WHEN 0 THEN 1 ELSE 
ISNULL(g0.FCONVERTNUMERATOR,0)/g0.FCONVERTDENOMINATOR END)/
((CASE ISNULL(g2.FCONVERTDENOMINATOR,0) 
WHEN 0 THEN 1 ELSE 
ISNULL(g2.FCONVERTNUMERATOR,0)/g2.FCONVERTDENOMINATOR END)
*(CASE ISNULL(g3.FCONVERTDENOMINATOR,0) 
WHEN 0 THEN 1 ELSE 
ISNULL(g3.FCONVERTNUMERATOR,0)/g3.FCONVERTDENOMINATOR END))
            FROM
            {0}  A
            LEFT JOIN T_BD_UNIT B0
            ON A.FOUTSTOCKUNITID=B0.FUNITID
            LEFT JOIN (SELECT FUNITID,FUNITGROUPID FROM T_BD_UNIt WHERE FISBASEUNIT=1) C0
            ON B0.FUNITGROUPID=C0.FUNITGROUPID
            LEFT JOIN T_BD_UNIT B1
            ON A.FRECEUNITID=B1.FUNITID
            LEFT JOIN (SELECT FUNITID,FUNITGROUPID FROM T_BD_UNIt WHERE FISBASEUNIT=1) C1
            ON B1.FUNITGROUPID=C1.FUNITGROUPID
            LEFT JOIN dbo.T_BD_UNIT B2
            ON A.FSTOREUNITID=B2.FUNITID
            LEFT JOIN (SELECT FUNITID,FUNITGROUPID FROM T_BD_UNIt WHERE FISBASEUNIT=1) C2
            ON B2.FUNITGROUPID=C2.FUNITGROUPID
            LEFT JOIN (SELECT FCURRENTUNITID,FDESTUNITID,FCONVERTDENOMINATOR,FCONVERTNUMERATOR FROM dbo.T_BD_UNITCONVERTRATE WHERE FCONVERTTYPE=0 ) G0
            ON A.FOUTSTOCKUNITID=G0.FCURRENTUNITID AND C0.FUNITID=G0.FDESTUNITID
            LEFT JOIN (SELECT FCURRENTUNITID,FDESTUNITID,FCONVERTDENOMINATOR,FCONVERTNUMERATOR  FROM dbo.T_BD_UNITCONVERTRATE WHERE FCONVERTTYPE=0 ) G1
            ON A.FRECEUNITID=G1.FCURRENTUNITID AND C1.FUNITID=G1.FDESTUNITID
            LEFT JOIN (SELECT FCURRENTUNITID,FDESTUNITID,FCONVERTDENOMINATOR,FCONVERTNUMERATOR  FROM dbo.T_BD_UNITCONVERTRATE WHERE FCONVERTTYPE=0 )G2
            ON A.FSTOREUNITID=G2.FCURRENTUNITID AND C2.FUNITID=G2.FDESTUNITID
            LEFT JOIN (SELECT  FMASTERID ,FCURRENTUNITID,FDESTUNITID,FCONVERTNUMERATOR,FCONVERTDENOMINATOR FROM T_BD_UNITCONVERTRATE WHERE FMASTERID<>0)G3
            ON a.FMASTERID=G3.FMASTERID and C2.FUNITID=G3.FCURRENTUNITID AND C0.FUNITID=G3.FDESTUNITID
            LEFT JOIN (SELECT  FMASTERID ,FCURRENTUNITID,FDESTUNITID,FCONVERTNUMERATOR,FCONVERTDENOMINATOR FROM T_BD_UNITCONVERTRATE WHERE FMASTERID<>0)G4
            ON a.FMASTERID=G4.FMASTERID and C2.FUNITID=G4.FCURRENTUNITID AND C1.FUNITID=G4.FDESTUNITID ",
            tablename);
            // Runs as an in-place update on the temp table, so the converted quantities replace
            // the originals before GetReportData reads the rows.
            DBUtils.Execute(this.Context, sqlTurntouggestPrice);
        }
    }

}
