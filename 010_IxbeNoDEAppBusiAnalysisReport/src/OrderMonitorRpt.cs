/*
 * Builds a store ordering monitor report with one row per approved store goods request and one row
 * per scheduled store and date that has no such request. Initialize creates a temporary table
 * named by the platform database service. Each data build then sends one SQL script that empties
 * that table, fills it from the two sources and copies the rows, with a row number, into the table
 * the platform supplies. Filter fragments from the custom filter and the advanced filter string
 * are spliced into placeholder tokens in that script. The temporary table name is shared state, so
 * Initialize must run before any data build.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Transactions;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    [DisplayName("门店订货情况监控表")]
    [Description("门店订货情况监控表服务端插件")]
    public class OrderMonitorRpt : OrderMonitorRptCommon
    {
        /// <summary>
        /// 报表初始化
        /// </summary>
        public override void Initialize()
        {
            // The report type is set before base.Initialize runs.
            base.ReportProperty.ReportType = ReportType.REPORT_NORMAL;

            //创建临时表
            this.CreateDetailDataTable();
            base.Initialize();
        }

        /// <summary>
        /// 获取临时表DataTable
        /// </summary>
        private void CreateDetailDataTable()
        {
            // Each initialization asks the database service for a new temporary table name for
            // this context, and the overload below creates the table under that name.
            var service = ServiceHelper.GetService<IDBService>();
            this.tmpRptTbl = service.CreateTemporaryTableName(this.Context);

            this.CreateDetailDataTable(tmpRptTbl);
        }

        /// <summary>
        /// 条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return this.BuildRptTitle(filter);
        }

        /// <summary>
        /// The header keys are the column names selected into the result table; FCreatorId and
        /// FIDENTITYID get no column.
        /// </summary>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            return this.BuildRptHeader(filter);
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected override DataTable GetReportData(IRptParams filter)
        {
            return base.GetReportData(filter);
        }

        /// <summary>
        /// 创建查询sql
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            //生成本期数据
            this.SetRptData(tableName, filter);
        }

        /// <summary>
        /// 报表被关闭方法
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// 关闭报表类新实例
        /// 可在此方法中清除客户端报表活动临时表等
        /// </summary>
        public override void CloseReportInstance()
        {
            // DropTmpTbl runs on the instance-close path, ahead of the base cleanup, rather than
            // in CloseReport.
            this.DropTmpTbl();
            base.CloseReportInstance();
        }

        /// <summary>
        /// 创建临时表
        /// </summary>
        protected void CreateDetailDataTable(string tmpRptTbl)
        {
            // The name is stored again so that this overload also works when it is called directly
            // with some other table name.
            this.tmpRptTbl = tmpRptTbl;
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format(" CREATE TABLE {0} ( ", this.tmpRptTbl));
            sb.AppendLine(" 	FScheduleDate DATETIME NULL,   --排班日期");
            sb.AppendLine(" 	FCDorgId INT NULL,   --配送组织ID");
            sb.AppendLine(" 	FCDorgName NVARCHAR(100) NULL,   --配送组织名称");
            sb.AppendLine(" 	FOutStockLineId INT NULL,	--配送路线Id");
            sb.AppendLine(" 	FOutStockLineName NVARCHAR(100) NULL,   --配送路线名称");
            // Store id, store name and both status flags are NOT NULL with defaults. The second
            // INSERT supplies only nine columns, so its bill number, dates and creator name stay
            // NULL and FCreatorId takes the default 0.
            sb.AppendLine(" 	FStoreId INT NOT NULL DEFAULT(0),	--门店Id");
            sb.AppendLine(" 	FStoreName NVARCHAR(100) NOT NULL DEFAULT(''),   --门店名称");
            // The status columns are CHAR(1), but the inserts supply the integers 0 and 1, which
            // SQL Server stores as '0' and '1'.
            sb.AppendLine(" 	FScheduleStatus CHAR(1) NOT NULL DEFAULT('0'),   --排班状态");
            sb.AppendLine(" 	FOrderStatus CHAR(1) NOT NULL DEFAULT('0'),   --订货状态");
            sb.AppendLine(" 	FBillNo NVARCHAR(50) NULL,   --单据编号");
            sb.AppendLine(" 	FDate DATETIME NULL,   --业务日期");
            sb.AppendLine(" 	FCreateDate DATETIME NULL,   --创建日期");
            sb.AppendLine(" 	FApproveDate DATETIME NULL,   --审核日期");
            sb.AppendLine("  FCreatorId INT not null default(0), --创建人Id");
            sb.AppendLine("  FCreatorName NVARCHAR(50) NULL --创建人名称");
            sb.AppendLine(" ) ");

            // RequiresNew runs the CREATE TABLE in its own transaction apart from any surrounding
            // one, and Complete commits it.
            using (var scope = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(this.Context, sb.ToString());

                //提交事务
                scope.Complete();
            }
        }

        /// <summary>
        /// 构建报表表头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            var header = new ReportHeader();

            // Every label is built with the current user's locale id. FScheduleDate is shown
            // simply as the date.
            header.AddChild("FScheduleDate", new LocaleValue("日期", Context.UserLocale.LCID));
            header.AddChild("FCDorgId", new LocaleValue("配送组织编码", Context.UserLocale.LCID));
            header.AddChild("FCDorgName", new LocaleValue("配送组织名称", Context.UserLocale.LCID));
            header.AddChild("FOutStockLineId", new LocaleValue("配送路线编码", Context.UserLocale.LCID));
            header.AddChild("FOutStockLineName", new LocaleValue("配送路线名称", Context.UserLocale.LCID));
            header.AddChild("FStoreId", new LocaleValue("门店编码", Context.UserLocale.LCID));
            header.AddChild("FStoreName", new LocaleValue("门店名称", Context.UserLocale.LCID));
            header.AddChild("FScheduleStatus", new LocaleValue("排班状态", Context.UserLocale.LCID));
            header.AddChild("FOrderStatus", new LocaleValue("订货状态", Context.UserLocale.LCID));
            header.AddChild("FBillNo", new LocaleValue("单据编号", Context.UserLocale.LCID));
            header.AddChild("FDate", new LocaleValue("业务日期", Context.UserLocale.LCID));
            header.AddChild("FCreateDate", new LocaleValue("创建日期", Context.UserLocale.LCID));
            header.AddChild("FApproveDate", new LocaleValue("审核日期", Context.UserLocale.LCID));
            header.AddChild("FCreatorName", new LocaleValue("创建人", Context.UserLocale.LCID));
            return header;
        }

        /// <summary>
        /// 设置报表数据
        /// </summary>
        private void SetRptData(string tableName, IRptParams filter)
        {
            // The whole script travels as one SqlObject with no parameters, so the truncate, both
            // inserts and the SELECT INTO run in order in one batch.
            List<SqlObject> sqlObjectList = new List<SqlObject>();

            StringBuilder sb = new StringBuilder();
            sb.AppendLine(this.GetRptDataSql(tableName, filter));
            sqlObjectList.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));

            DBUtils.ExecuteBatch(this.Context, sqlObjectList);
        }

        /// <summary>
        /// 报表数据sql
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            StringBuilder sb = new StringBuilder();
            // Both fragments are built once and reused for the two INSERT statements.
            string whereRPT = this.GetWhere(filter);
            string whereAdvanced = this.GetAdvancedWhere(filter);

            sb.AppendLine("/*dialect*/");
            // The tokens are literal text inside the SQL from GetRptDetailDataSql, and neither
            // plain token occurs inside an Alter token, so the order of replacement does not
            // matter. For the Alter tokens, request columns are renamed to scheduling columns. For
            // example, " AND TSAE.FDispatchOrgIdDetail IN (101)" becomes " AND
            // TCO.FDISTRIBUTEORGID IN (101)", and the date range moves to TCO.FDATE. The aliases
            // TSD, TSDL, TORG, TORGL, CDTORG and CDTORGL stay as they are because the second
            // insert uses them too.
            sb.AppendLine(this.GetRptDetailDataSql(filter)
                .Replace("GetWhere(filter)", whereRPT)
                .Replace("GetAdvancedWhere(filter)", whereAdvanced)
                .Replace("GetWhereAlter(filter)", whereRPT.Replace("TSAE.FDispatchOrgIdDetail", "TCO.FDISTRIBUTEORGID").Replace("TSA.FAPPLICATIONORGID", "TCO.FORGID").Replace("TSA.FAPPLICATIONDATE", "TCO.FDATE"))
                .Replace("GetAdvancedWhereAlter(filter)", whereAdvanced.Replace("TSAE.FDispatchOrgIdDetail", "TCO.FDISTRIBUTEORGID").Replace("TSA.FAPPLICATIONORGID", "TCO.FORGID").Replace("TSA.FAPPLICATIONDATE", "TCO.FDATE")));

            //添加FIDENTITYID
            string selectFields = "FScheduleDate, FCDorgId, FOutStockLineId, FStoreId, FBILLNO";
            // The row number orders by schedule date, delivery org, route, store and bill number.
            // For two rows that match on the first four, a NULL bill number (an unordered
            // scheduled row) sorts before any bill number in SQL Server's ascending order.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", selectFields);

            // SELECT INTO creates tableName, so that table must not exist yet. FCreatorId is not
            // copied.
            sb.AppendLine(" SELECT FScheduleDate, FCDorgId, FCDorgName, FOutStockLineId, FOutStockLineName, FStoreId, FStoreName, ");
            sb.AppendLine(" FScheduleStatus, FOrderStatus, ");
            sb.AppendLine(" FBILLNO, FDate, FCreateDate, FApproveDate, FCreatorName");
            sb.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, this.tmpRptTbl));

            return sb.ToString();
        }

        /// <summary>
        /// 报表明细数据SQL
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetRptDetailDataSql(IRptParams filter)
        {
            // TRUNCATE clears rows from an earlier build of the same instance, so refreshes do not
            // pile up. The first insert takes requests with status 'C' that are not cancelled
            // ('A'), one per request entry's delivery org, and DISTINCT merges entries that share
            // a delivery org. FScheduleStatus is 1 when a scheduling row matches the store, the
            // delivery org and the date (compared as CONVERT style 23 text), and 0 otherwise.
            // FOrderStatus is always 1. A route matches when the request date is on or after
            // FValidDate and before midnight after FInvalidDate, so the whole invalid day counts.
            string sql = string.Format(@" TRUNCATE TABLE {0} ;
          ----门店要货申请单实际订货数据
          INSERT INTO {0} ( 
            FScheduleDate,   --排班日期
            FCDorgId,   --配送组织ID
            FCDorgName,   --配送组织名称
            FOutStockLineId,	--配送路线
            FOutStockLineName,   --配送路线名称
            FStoreId,   --门店
            FStoreName,   --门店名称
            FScheduleStatus,   --排班状态
            FOrderStatus,   --订货状态
            FBillNo,   --单据编号
            FDate,   --业务日期
            FCreateDate,   --创建日期
            FApproveDate,   --审核日期
            FCreatorId,   --创建人
            FCreatorName   --创建人名称
            ) 
          SELECT DISTINCT CONVERT(varchar(50),TSA.FAPPLICATIONDATE,23),TSAE.FDispatchOrgIdDetail,CDTORGL.FNAME,TSD.Fid,TSDL.FNAME,
            TSA.FAPPLICATIONORGID,TORGL.FNAME,CASE WHEN TCO.FDATE IS NULL THEN 0 ELSE 1 END FScheduleStatus,1 FOrderStatus,
            TSA.FBILLNO,CONVERT(varchar(50),TSA.FAPPLICATIONDATE,23),TSA.FCREATEDATE,TSA.FAPPROVEDATE,TSA.FCREATORID,TUSER.FNAME
            FROM T_SCMS_ApplyGools TSA
            INNER JOIN T_SCMS_APPLYGOOLSENTRY TSAE ON TSAE.FID = TSA.FID
            INNER JOIN T_ORG_ORGANIZATIONS CDTORG ON CDTORG.FORGID = TSAE.FDispatchOrgIdDetail
            LEFT JOIN T_ORG_ORGANIZATIONS_L CDTORGL ON CDTORGL.FORGID = CDTORG.FORGID  
            INNER JOIN T_ORG_ORGANIZATIONS TORG ON TORG.FORGID = TSA.FAPPLICATIONORGID  
            LEFT JOIN T_ORG_ORGANIZATIONS_L TORGL ON TORGL.FORGID = TORG.FORGID  
            LEFT JOIN T_SEC_USER TUSER ON TUSER.FUSERID = TSA.FCREATORID
            LEFT JOIN T_CD_OrderScheduling TCO ON TCO.FORGID = TSA.FAPPLICATIONORGID AND TCO.FDISTRIBUTEORGID = TSAE.FDispatchOrgIdDetail AND TCO.FDATE = CONVERT(varchar(50), TSA.FAPPLICATIONDATE, 23)
            LEFT JOIN (SELECT TSD.Fid,TSD.FDistributeOrgId,TSDE.FSHOPID,TSDE.FValidDate,TSDE.FInvalidDate,TSD.FNUMBER
             FROM T_SCMS_DistributeRoute TSD 
                INNER JOIN T_SCMS_DistributeRouteEntity TSDE ON TSDE.FID = TSD.FID 
                WHERE TSD.FDOCUMENTSTATUS = 'C' AND TSD.FFORBIDSTATUS = 'A') TSD ON TSD.FDistributeOrgId = TSAE.FDispatchOrgIdDetail AND TSD.FSHOPID = TSA.FAPPLICATIONORGID
                AND TSA.FAPPLICATIONDATE >= TSD.FValidDate AND TSA.FAPPLICATIONDATE < DATEADD(DD, 1, TSD.FInvalidDate)
            LEFT JOIN T_SCMS_DistributeRoute_L TSDL ON TSDL.FID = TSD.Fid
            WHERE TSA.FDOCUMENTSTATUS = 'C' AND TSA.FCANCELSTATUS = 'A'   
            GetWhere(filter) GetAdvancedWhere(filter);
           ----门店已排版但未实际订货数据
          INSERT INTO {0} ( 
            FScheduleDate,   --排班日期
            FCDorgId,   --配送组织ID
            FCDorgName,   --配送组织名称
            FOutStockLineId,	--配送路线
            FOutStockLineName,   --配送路线名称
            FStoreId,   --门店
            FStoreName,   --门店名称
            FScheduleStatus,   --排班状态
            FOrderStatus   --订货状态
            )
          SELECT TCO.FDATE,TCO.FDISTRIBUTEORGID,CDTORGL.FNAME,TSD.FID,TSDL.FNAME,TCO.FORGID,TORGL.FNAME,1 FScheduleStatus,0 FOrderStatus
            FROM T_CD_OrderScheduling TCO
            INNER JOIN T_ORG_ORGANIZATIONS TORG ON TORG.FORGID = TCO.FORGID
            INNER JOIN T_ORG_ORGANIZATIONS_L TORGL ON TORGL.FORGID = TORG.FORGID
            INNER JOIN T_ORG_ORGANIZATIONS CDTORG ON CDTORG.FORGID = TCO.FDISTRIBUTEORGID
            INNER JOIN T_ORG_ORGANIZATIONS_L CDTORGL ON CDTORGL.FORGID = CDTORG.FORGID
            LEFT JOIN (SELECT TSD.Fid,TSD.FDistributeOrgId,TSDE.FSHOPID,TSDE.FValidDate,TSDE.FInvalidDate,TSD.FNUMBER
             FROM T_SCMS_DistributeRoute TSD 
                INNER JOIN T_SCMS_DistributeRouteEntity TSDE ON TSDE.FID = TSD.FID 
                WHERE TSD.FDOCUMENTSTATUS = 'C' AND TSD.FFORBIDSTATUS = 'A') TSD ON TSD.FDistributeOrgId = TCO.FDISTRIBUTEORGID AND TSD.FSHOPID = TCO.FORGID
                AND TCO.FDATE >= TSD.FValidDate AND TCO.FDATE < DATEADD(DD, 1, TSD.FInvalidDate)
            LEFT JOIN T_SCMS_DistributeRoute_L TSDL ON TSDL.FID = TSD.FID
            WHERE NOT EXISTS (SELECT 1 FROM T_SCMS_ApplyGools WHERE FDOCUMENTSTATUS = 'C' AND FCANCELSTATUS = 'A' AND FAPPLICATIONORGID = TCO.FORGID AND CONVERT(varchar(50),FAPPLICATIONDATE, 23) = TCO.FDATE)
            GetWhereAlter(filter) GetAdvancedWhereAlter(filter);", tmpRptTbl);

            // The second insert in the script keeps scheduling rows for which no approved,
            // uncancelled request exists from that store on that date. That check ignores the
            // delivery org. Such rows get FScheduleStatus 1 and FOrderStatus 0. Their WHERE begins
            // with NOT EXISTS, so the Alter fragments, which start with AND, append to it
            // directly.
            return sql;
        }

        /// <summary>
        /// 简易过滤
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder whereRPT = new StringBuilder();
            DynamicObject customfilter = filter.FilterParameter.CustomFilter;

            //配送组织
            if (this.GetDataByKey(customfilter, "StockOrgId").Length > 0)
            {
                // The raw StockOrgId value is parsed as a comma list that is split, trimmed,
                // converted to long and deduplicated. For example, "101, 102,101" becomes
                // "101,102", and a non-numeric entry throws in Convert.ToInt64. With no delivery
                // org, the else branch adds " AND 1<>1", so both inserts return no rows.
                string stockOrgIds = string.Join(",", customfilter["StockOrgId"].ToString()
                    .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => Convert.ToInt64(s.Trim())).Distinct().ToList());
                whereRPT.AppendLine(string.Format(" AND TSAE.FDispatchOrgIdDetail IN ({0})", stockOrgIds));
                // The date range is added only when delivery orgs are given. The end bound is one
                // day past EndDate, so the whole end day is included. Both dates are embedded as
                // ToShortDateString text in the current culture.
                whereRPT.AppendLine(string.Format(" AND TSA.FAPPLICATIONDATE >= '{0}' AND TSA.FAPPLICATIONDATE < DATEADD(DD, 1, '{1}') ", Convert.ToDateTime(GetDataByKey(customfilter, "BeginDate")).ToShortDateString(), Convert.ToDateTime(GetDataByKey(customfilter, "EndDate")).ToShortDateString()));
            }
            else
              whereRPT.AppendLine(" AND 1<>1");

            //配送路线
            DynamicObjectCollection outStockLineCol = customfilter["OutStockLineId"] as DynamicObjectCollection;
            // The filter must carry an OutStockLineId collection; an empty one adds no route
            // condition.
            int outStockLineCount = outStockLineCol.Count;

            if (outStockLineCount > 0)
            {
                // TSD is left-joined, so once route ids are given, rows without a matching active
                // route drop out.
                whereRPT.AppendLine(string.Format(" AND TSD.Fid IN ({0})", string.Join(",", outStockLineCol.Select(s => Convert.ToInt64(s["OutStockLineId_id"])).Distinct().ToList())));
            }

            //门店
            DynamicObjectCollection orgCol = customfilter["OrgId"] as DynamicObjectCollection;
            int orgCount = orgCol.Count;

            if (orgCount > 0)
            {
                // Store ids restrict the requesting org; in the Alter form the same list applies
                // to TCO.FORGID.
                whereRPT.AppendLine(string.Format(" AND TSA.FAPPLICATIONORGID IN ({0})", string.Join(",", orgCol.Select(s => Convert.ToInt64(s["OrgId_id"])).Distinct().ToList())));
            }

            return whereRPT.ToString();
        }

        /// <summary>
        /// 高级过滤
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetAdvancedWhere(IRptParams filter)
        {
            //过滤参数
            string whereRPT = "";
            //高级过滤
            whereRPT = filter.FilterParameter.FilterString.Trim();
            //关键字处理
            whereRPT = whereRPT.Replace("FDate", "TSA.FAPPLICATIONDATE");
            // The field keys of the filter string are mapped to aliases that both inserts define.
            // The replacements are plain, case-sensitive substring replacements, and FDate is
            // rewritten first.
            whereRPT = whereRPT.Replace("FCDORGNO", "CDTORG.FNUMBER");
            whereRPT = whereRPT.Replace("FCDORGNAME", "CDTORGL.FNAME");
            whereRPT = whereRPT.Replace("FOUTSTOCKLINENO", "TSD.FNUMBER");
            whereRPT = whereRPT.Replace("FOUTSTOCKLINENAME", "TSDL.FNAME");
            whereRPT = whereRPT.Replace("FSTORENO", "TORG.FNUMBER");
            whereRPT = whereRPT.Replace("FSTORENAME", "TORGL.FNAME");
            if (whereRPT != "")
            {
                // An empty filter string adds nothing. Otherwise the leading AND lets the text
                // follow the fixed WHERE conditions.
                whereRPT = " AND " + whereRPT;
            }
            return whereRPT;
        }
    }
}
