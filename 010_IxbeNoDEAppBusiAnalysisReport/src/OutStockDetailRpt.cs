/*
 * Builds the distribution out/return stock detail report on the report framework. Initialize sets
 * the report properties and decimal control, and puts a fresh temporary table name in tmpRptTbl.
 * When data is requested, BuilderReportSqlAndTempTable runs one SQL batch. That batch runs the
 * detail template, with GetWhere and getAdvancedWhere supplying its filter clauses, then copies
 * the rows from tmpRptTbl into the framework's table, adding a computed price and a row number.
 * Headers and sum columns come from fixed lists, titles come from BuildRptTitle, and
 * CloseReportInstance drops the temporary tables before the base cleanup runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.App;
using Kingdee.BOS.Core.Base;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Orm;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 配送出/退库明细表
    /// </summary>
    [Description("配送出/退库明细表服务端插件"), DisplayName("配送出/退库明细表")]
    public class OutStockDetailRpt : OutStockDetailRptCommon
    {
        ///<summary>
        ///是否只显示汇总
        ///</summary>
        private bool onlyShowSummary = false;

        ///<summary>
        ///汇总方式
        ///</summary>
        protected RptEnums.Enu_SummaryBasis_GrossProfit summaryBasis;

        private DynamicObject custFilter;
        private string orderBy;

        /// <summary>
        /// 排序表达式
        /// </summary>
        private string sumOrderby = string.Empty;

        private string tempStatusTable = string.Empty;
        private string tOrderTable = string.Empty;
        private string tReciveTable = string.Empty;
        private string tInStockTable = string.Empty;
        private string tReturnTable = string.Empty;
        private string tFilterOrderTable = string.Empty;

        public override void Initialize()
        {
            // The report is a normal report with group summary. The three field names tell the
            // framework which result columns hold the form id, the bill key and the primary key of
            // each row.
            this.ReportProperty.ReportType = ReportType.REP_NORMAL;
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.FormIdFieldName = "FFORMID";
            this.ReportProperty.BillKeyFieldName = "FID";
            this.ReportProperty.PrimaryKeyFieldName = "FBILLNO";
            ReportProperty.ReportName = new LocaleValue("配送出/退库明细表", Context.UserLocale.LCID);

            // Each id column is displayed through its paired name column, so a header key such as
            // FMATERIALID shows FMATERIALNAME while the id stays the key. Both columns of every
            // pair must exist in the result table.
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns = new Dictionary<string, string>();
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FMATERIALID", "FMATERIALNAME");
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FCDORGID", "FCDORGNAME");
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FRECORGID", "FRECORGNAME");
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FRECDEPTID", "FRECDEPTNAME");
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FBILLTYPEID", "FBILLTYPENAME");
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FSTOCKID", "FSTOCKNAME");
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FMATERIALGROUP", "FMATERIALGROUPNAME");
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FUNITID", "FUNITNAME");
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FAUXUNITID", "FAUXUNITNAME");
            this.ReportProperty.SimpleAllCols = false;

            // Decimal control and the temporary table name are set before base.Initialize.
            // tmpRptTbl must hold a name before GetRptDataSql runs, because that query selects
            // from it.
            this.SetDecimalControl();
            this.CreateDetailDataTable();
            base.Initialize();

        }

        /// <summary>
        /// 临时表声明
        /// </summary>
        private Kingdee.BOS.Contracts.IDBService service = Kingdee.BOS.App.ServiceHelper.GetService<Kingdee.BOS.Contracts.IDBService>();
        /// <summary>
        /// 临时表中间数据
        /// </summary>
        private DataTable dtTemp = new DataTable();

        /// <summary>
        /// 临时表-声明临时表
        /// </summary>
        private string tmpRptDetailTbl = "#TEMPDetailTbl";
        private List<SqlObject> lstSql2 = new List<SqlObject>();



        /// <summary>
        /// SQL表达式        
        /// </summary>
        List<SqlObject> lstSql = new List<SqlObject>();
        StringBuilder tempSql = new StringBuilder();
        /// <summary>
        /// SQL表达式
        /// </summary>
        StringBuilder sbSql = new StringBuilder();



        /// <summary>
        /// 生成汇总临时表
        /// </summary>
        private void CreateDetailDataTable()
        {
            //获取临时表名
            tmpRptTbl = service.CreateTemporaryTableName(Context);

            // Delegates to the overload that takes the name, passing the name just obtained from
            // IDBService.
            CreateDetailDataTable(tmpRptTbl);


        }

        

        /// <summary>
        /// 获取报表表头标题数据
        /// </summary>
        /// <param name="filter">过滤器</param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // BuildRptTitle fills dates and ranges only when a stock organization is chosen in the
            // filter.
            return this.BuildRptTitle(filter);
        }

        /// <summary>
        /// 获取表头单据体列属性和默认排序字段
        /// </summary>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            return this.BuildRptHeader(filter);
        }

        /// <summary>
        /// 返回报表体数据
        /// </summary>
        protected override System.Data.DataTable GetReportData(IRptParams filter)
        {
            return base.GetReportData(filter);

        }

        /// <summary>
        /// 创建报表中间表
        /// </summary>
        /// <param name="filter">过滤器</param>
        /// <param name="tableName">临时表</param>
        ///<remarks>创建报表中间表表名,该表名用于保存报表基础数据查询结果，并发用户查询下报表中间表不会冲突</remarks>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // The framework passes in tableName for this query, and SetRptData fills it;
            // GetReportData then reads the rows from that table.
            this.SetRptData(tableName, filter);
        }

        /// <summary>
        /// 报表关闭（正常关闭）时触发该事件,释放报表资源
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// CloseReportInstance
        /// </summary>
        public override void CloseReportInstance()
        {
            // The temporary tables are dropped before the base instance cleanup runs.
            DropTmpTbl();
            base.CloseReportInstance();
        }

        #region Private

        /// <summary>
        /// 生成表头标题
        /// </summary>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            // Column keys must match the result columns of GetRptDataSql. Id keys such as FCDORGID
            // are shown by their name columns through the mapping set in Initialize, and the six
            // numeric columns are declared as SQL decimals.
            ReportHeader header = new ReportHeader();
            header.AddChild("FCDORGID", new LocaleValue("配送组织", Context.UserLocale.LCID));
            header.AddChild("FRECORGID", new LocaleValue("收货组织", Context.UserLocale.LCID));
            header.AddChild("FRECDEPTNO", new LocaleValue("收货部门编码", Context.UserLocale.LCID));
            header.AddChild("FRECDEPTID", new LocaleValue("收货部门名称", Context.UserLocale.LCID));
            header.AddChild("FDATE", new LocaleValue("日期", Context.UserLocale.LCID));
            header.AddChild("FBILLTYPEID", new LocaleValue("单据类型", Context.UserLocale.LCID));
            header.AddChild("FBILLNO", new LocaleValue("单据编号", Context.UserLocale.LCID));
            header.AddChild("FBILLNAME", new LocaleValue("单据名称", Context.UserLocale.LCID));
            header.AddChild("FSTOCKNO", new LocaleValue("仓库编码", Context.UserLocale.LCID));
            header.AddChild("FSTOCKID", new LocaleValue("仓库名称", Context.UserLocale.LCID));
            header.AddChild("FMATERIALNO", new LocaleValue("物料编码", Context.UserLocale.LCID));
            header.AddChild("FMATERIALID", new LocaleValue("物料名称", Context.UserLocale.LCID));
            header.AddChild("FMATERIALGROUP", new LocaleValue("物料分组", Context.UserLocale.LCID));
            header.AddChild("FLOT_TEXT", new LocaleValue("批号", Context.UserLocale.LCID));
            header.AddChild("FUNITID", new LocaleValue("计量单位", Context.UserLocale.LCID));
            header.AddChild("FAUXUNITID", new LocaleValue("辅助单位", Context.UserLocale.LCID));
            header.AddChild("FREALQTY", new LocaleValue("数量", Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FAUXUNITQTY", new LocaleValue("辅助数量", Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FPRICE", new LocaleValue("单价", Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FAMOUNT", new LocaleValue("金额", Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCOSTPRICE", new LocaleValue("成本价", Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCOSTAMOUNT", new LocaleValue("成本金额", Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            return header;
        }

        /// <summary>
        /// 根据过滤条件整理临时表数据
        /// </summary>
        /// <param name="tableName">临时表</param>
        /// <param name="filter">过滤条件</param>
        private void SetRptData(string tableName, IRptParams filter)
        {
            // The whole generated text, the detail statement followed by the copy into tableName,
            // is sent as one SqlObject with no parameters, so both statements run in one batch in
            // that order.
            List<SqlObject> list = new List<SqlObject>();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(this.GetRptDataSql(tableName, filter));
            list.Add(new SqlObject(sql.ToString(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, list);
        }

        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            StringBuilder sql = new StringBuilder();
            // The detail template carries the literal tokens {GetWhere(filter)} and
            // {getAdvancedWhere(filter)}, which are replaced as plain text. Each replacement is
            // either empty or a run of clauses that start with AND.
            sql.AppendLine(this.GetRptDetailDataSql(filter)
                         .Replace("{GetWhere(filter)}", this.GetWhere(filter))
                         .Replace("{getAdvancedWhere(filter)}", this.getAdvancedWhere(filter)));
            // The default sort is organization, date, bill number. A non-empty sort string from
            // the filter replaces it entirely and also drives the row numbering.
            sumOrderby = "FCDORGID, FDATE, FBILLNO";
            if (filter.FilterParameter.SortString.Length > 0)
            {
                sumOrderby = filter.FilterParameter.SortString;
            }
            // FIDENTITYID numbers the copied rows 1, 2, 3 and so on in the chosen sort order.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);
            sql.AppendLine(" SELECT FID, FCDORGID, FCDORGNAME, FRECORGID, FRECORGNAME, FRECDEPTID, FRECDEPTNO, FRECDEPTNAME, ");
            sql.AppendLine(" FDATE, FBILLTYPEID, FBILLTYPENAME, ");
            sql.AppendLine(" FBILLNO, FBILLNAME, FFORMID, FSTOCKID, FSTOCKNO, FSTOCKNAME, FMATERIALID, FMATERIALNO,");
            sql.AppendLine(" FMATERIALNAME, FMATERIALGROUP, FMATERIALGROUPNAME, FLOT_TEXT, FUNITID, FUNITNAME, FAUXUNITID, ");
            // Price is recomputed as amount over quantity. NULLIF turns a zero quantity into NULL
            // so the division yields NULL instead of an error, and ISNULL then shows 0. For
            // example, amount 100 with quantity 4 gives 25, and quantity 0 gives 0.
            sql.AppendLine(" FAUXUNITNAME, FREALQTY, FAUXUNITQTY, ISNULL(FAMOUNT/NULLIF(FREALQTY,0),0) AS FPrice, FAMOUNT, FCOSTPRICE, FCOSTAMOUNT, FPriceDecimal,");
            sql.AppendLine(" FAmountDecimal, FQtyDecimal, FORDER, FSUMSORT");
            // SELECT ... INTO creates tableName from the rows in tmpRptTbl, so tableName must not
            // already exist when this runs.
            sql.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, tmpRptTbl));

            return sql.ToString();
        }

        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal; for
            // example, a'b becomes a''b. A null value is returned unchanged.
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// 将逗号分隔的内码列表规范为数值列表
        /// </summary>
        private static string ToIdList(string value)
        {
            // Empty entries are dropped, and each remaining part is trimmed and parsed as a long,
            // so "1, 2,,3" becomes "1,2,3". A non-numeric part throws FormatException, and an
            // input with no entries gives an empty string.
            List<string> ids = new List<string>();
            foreach (string part in value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                ids.Add(long.Parse(part.Trim()).ToString());
            }
            return string.Join(",", ids);
        }

        /// <summary>
        /// 获取过滤条件
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder where = new StringBuilder();

            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // When organizations are chosen, both the organization list and the date range are
            // applied. The range keeps rows with FDATE on or after the begin date and before the
            // day after the end date, so every time on the end date is included. Without an
            // organization, the else branch appends AND 1<>1, which matches no row.
            if (GetDataByKey(customFilter, "StockOrgId").Length > 0)
            {
                where.AppendLine(string.Format(" AND TS.FCDORGID IN ({0})", ToIdList(customFilter["StockOrgId"].ToString())));
                where.AppendLine(string.Format(" AND TS.FDATE >= '{0}' AND TS.FDATE < DATEADD(DD, 1, '{1}') ", Convert.ToDateTime(GetDataByKey(customFilter, "BeginDate")).ToShortDateString(), Convert.ToDateTime(GetDataByKey(customFilter, "EndDate")).ToShortDateString()));
            }
            else
            {
                where.AppendLine(" AND 1<>1");
            }

            // Each range bound applies only when its _id value is not "0". Bounds compare FNUMBER
            // codes as strings, so ordering is by text; for example, "10" sorts before "9".
            if (customFilter["BeginMaterialGroup_id"].ToString() != "0")
            {
                where.AppendLine(string.Format(" AND TMG.FNUMBER >= '{0}'", EscapeSqlLiteral(((DynamicObject)customFilter["BeginMaterialGroup"])["Number"].ToString())));
            }
            if (customFilter["EndMaterialGroup_id"].ToString() != "0")
            {
                where.AppendLine(string.Format(" AND TMG.FNUMBER <= '{0}'", EscapeSqlLiteral(((DynamicObject)customFilter["EndMaterialGroup"])["Number"].ToString())));
            }
            if (customFilter["BeginMaterialId_id"].ToString() != "0")
            {
                where.AppendLine(string.Format(" AND TM.FNUMBER >= '{0}'", EscapeSqlLiteral(((DynamicObject)customFilter["BeginMaterialId"])["Number"].ToString())));
            }
            if (customFilter["EndMaterialId_id"].ToString() != "0")
            {
                where.AppendLine(string.Format(" AND TM.FNUMBER <= '{0}'", EscapeSqlLiteral(((DynamicObject)customFilter["EndMaterialId"])["Number"].ToString())));
            }
            if (customFilter["BeginStockId_id"].ToString() != "0")
            {
                where.AppendLine(string.Format(" AND TSTK.FNUMBER >= '{0}'", EscapeSqlLiteral(((DynamicObject)customFilter["BeginStockId"])["Number"].ToString())));
            }
            if (customFilter["EndStockId_id"].ToString() != "0")
            {
                where.AppendLine(string.Format(" AND TSTK.FNUMBER <= '{0}'", EscapeSqlLiteral(((DynamicObject)customFilter["EndStockId"])["Number"].ToString())));
            }
           
            //数据模式：我们所有的数据源都是以过滤条件视图为基础；
            //因此批号范围查询的是过滤条件视图里面的批号；
            if (customFilter["BeginLotNo_id"].ToString() != "0")
            {
                where.AppendLine(string.Format(" AND TSE.FLOT_TEXT >= '{0}'", EscapeSqlLiteral(customFilter["BeginLotNo_Text"].ToString())));
            }
            // Lot bounds test the _id value but compare the _Text value against TSE.FLOT_TEXT.
            if (customFilter["EndLotNo_id"].ToString() != "0")
            {
                where.AppendLine(string.Format(" AND TSE.FLOT_TEXT <= '{0}'", EscapeSqlLiteral(customFilter["EndLotNo_Text"].ToString())));
            }
            // Any value other than ALL, compared case-insensitively, is matched exactly against
            // FDOCUMENTSTATUS.
            if (customFilter["DocumentStatus"].ToString().ToUpper() != "ALL")
            {
                where.AppendLine(string.Format(" AND TS.FDOCUMENTSTATUS = '{0}'", EscapeSqlLiteral(customFilter["DocumentStatus"].ToString())));
            }

            return where.ToString();
        }

        private string getAdvancedWhere(IRptParams filter)
        {
            string temp = "";
            //FilterString默认取得的是我们所设置的基本条件。
            temp = filter.FilterParameter.FilterString.Trim();
            // Rewrites the filter expression, written in report column names, into the aliased
            // source columns of the detail query. String.Replace is case-sensitive, so only names
            // written exactly as they appear here are rewritten.
            temp = temp.Replace("FDate", "TS.FDATE");
            temp = temp.Replace("FCDORGNO", "TORG.FNUMBER");
            temp = temp.Replace("FCDORGNAME", "TORGL.FNAME");
            temp = temp.Replace("FRECORGNO", "TORG_R.FNUMBER");
            temp = temp.Replace("FRECORGNAME", "TORGL_R.FNAME");
            temp = temp.Replace("FRECDEPTNO", "TDEPT.FNUMBER");
            temp = temp.Replace("FRECDEPTNAME", "TDEPTL.FNAME");
            temp = temp.Replace("FStockNo", "TSTK.FNUMBER");
            temp = temp.Replace("FStockName", "TSTKL.FNAME");
            temp = temp.Replace("FBillType", "TBTL.fname");
            temp = temp.Replace("FBillNo", "TS.FBILLNO");
            // Both FBillNo and FBillName map to the bill number column.
            temp = temp.Replace("FBillName", "TS.FBILLNO");
            temp = temp.Replace("FMATERIALGROUPNO", "TMG.FNUMBER");
            temp = temp.Replace("FMATERIALGROUPNAME", "TMGL.FNAME");
            temp = temp.Replace("FMATERIALNO", "TM.FNUMBER");
            temp = temp.Replace("FMATERIALNAME", "TML.FNAME");
            temp = temp.Replace("FLOT_TEXT", "TSE.FLOT_TEXT");
            // The AND prefix is added only to non-empty text, matching the form of GetWhere's
            // clauses so both can be placed in the same template.
            if (temp != "")
            {
                temp = " AND " + temp;
            }
            return temp;
        }

        /// <summary>
        /// 返回报表合计行列及是否需要合计,没有数据的情况下合计行需要显示为0
        /// </summary>
        /// <param name="filter">报表过滤条件</param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Only the quantity and amount columns are summed; FPRICE and FCOSTPRICE are left out
            // of the total row.
            List<SummaryField> summaryColumnInfo = new List<SummaryField>();

            SummaryField field;

            //以下操作的字段名必须在显示列表中有对应的字段名，字段名大小写敏感，否则合计行数据将无法显示

            field = new SummaryField("FREALQTY", BOSEnums.Enu_SummaryType.SUM);
            summaryColumnInfo.Add(field);
            field = new SummaryField("FAUXUNITQTY", BOSEnums.Enu_SummaryType.SUM);
            summaryColumnInfo.Add(field);
            field = new SummaryField("FAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            summaryColumnInfo.Add(field); 
            field = new SummaryField("FCOSTAMOUNT", BOSEnums.Enu_SummaryType.SUM);
            summaryColumnInfo.Add(field);
            return summaryColumnInfo;
        }

        /// <summary>
        /// 临时表-更改临时表名称
        /// </summary>
        private string tSummaryTable = string.Empty;
        #endregion
    }
}
