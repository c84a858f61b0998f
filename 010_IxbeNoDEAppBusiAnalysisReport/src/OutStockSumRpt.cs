/*
 * Produces a distribution outbound/return summary report on the Kingdee BOS report framework.
 * Initialize sets the report properties and gets a temporary table name for the detail rows. When
 * the framework asks for data, BuilderReportSqlAndTempTable runs a single batch. That batch starts
 * with the base class's detail SQL, with this class's custom and advanced filter conditions put
 * into its placeholders, and then aggregates the rows of tmpRptTbl into the framework's table. The
 * header columns and summary fields name the same four measures that the aggregate produces, and
 * CloseReportInstance calls DropTmpTbl before the base teardown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using System.Text.RegularExpressions;

namespace IxbeNo.DE.App.BusiAnalysis.Report {
	/// <summary>
	///[描述]:OutStockSumRpt-服务端插件
	/// </summary>
	[Description("配送出/退库统计表服务端插件"), DisplayName("配送出/退库统计表")]
	public class OutStockSumRpt : OutStockSumRptCommon
    {
		private bool onlyShowSummary;

		protected RptEnums.Enu_SummaryBasis_GrossProfit summaryBasis;
		private string sumOrderby = string.Empty;
		private string tempStatusTable = string.Empty;
		private string tOrderTable = string.Empty;
		private string tReciveTable = string.Empty;
		private string tInStockTable = string.Empty;
		private string tReturnTable = string.Empty;
		private string tFilterOrderTable = string.Empty;
		private string tSummaryTable = string.Empty;
		private DynamicObject custFilter;
		private string orderBy;
		private List<SqlObject> lstSql2 = new List<SqlObject>();
		private List<SqlObject> lstSql = new List<SqlObject>();
		private StringBuilder tempSql = new StringBuilder();
		private StringBuilder sbSql = new StringBuilder();
		private IDBService service = ServiceHelper.GetService<IDBService>();
		private DataTable dtTemp = new DataTable();

		#region 设置报表核心属性
		public override void Initialize()
        {
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.ReportName = new LocaleValue(("配送出/退货统计表"), base.Context.UserLocale.LCID);

            //列表默认使用“列项目名”显示模式
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns = new Dictionary<string, string>();

            //默认使用“列项目名”显示模式：键：列项目标识；值：显示的子项目标识;
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FCDORGID", "FCDORGNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FRECORGID", "FRECORGNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FRECDEPTID", "FRECDEPTNAME");
            this.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FSTOCKID", "FSTOCKNAME");
           
            this.ReportProperty.SimpleAllCols = false;

			// Decimal settings and the detail temp-table name must be ready before
			// base.Initialize, because GetRptDataSql later reads from tmpRptTbl.
			SetDecimalControl();
			CreateDetailDataTable();

			base.Initialize();
		}
		private string tmpRptDetailTbl = "#TEMPDetailTbl";
		private void CreateDetailDataTable()
		{
			// CreateTemporaryTableName gives a name for this context; it is kept in the inherited
			// tmpRptTbl and passed to the base overload that takes a table name.
			IDBService dbService = ServiceHelper.GetService<IDBService>();
			tmpRptTbl = dbService.CreateTemporaryTableName(this.Context);
			CreateDetailDataTable(tmpRptTbl);
		}

        /// <summary>
        /// 返回报表表头标题
        /// </summary>
        /// <param name="filter">报表过滤条件</param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return BuildRptTitle(filter);
        }


        /// <summary>
        /// 返回报表列头名称
        /// </summary>
        /// <param name="filter">报表过滤条件</param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            return BuildRptHeader(filter);
        }


        /// <summary>
        /// 根据报表过滤条件，返回报表数据
        /// </summary>
        /// <param name="filter">报表过滤条件</param>
        /// <returns></returns>
        protected override DataTable GetReportData(IRptParams filter)
        {
			return base.GetReportData(filter);
        }

		/// <summary>
		/// The framework supplies the table it will read, and SetRptData fills it in one batch, so
		/// the detail and aggregation SQL run together.
		/// </summary>
		public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
		{
			SetRptData(tableName, filter);
		}
		#endregion

		#region 功能重载
		public override void CloseReport()
        {
            base.CloseReport();

        }
		public override void CloseReportInstance()
		{
			DropTmpTbl();
			base.CloseReportInstance();
		}
		#endregion

		#region 构建报表列信息
		protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();

			// The column keys match the aggregate's output columns. Through the mapping set in
			// Initialize, the ID columns show their name subitems.
			header.AddChild("FCDORGID", new LocaleValue("配送组织", this.Context.UserLocale.LCID));
            header.AddChild("FRECORGID", new LocaleValue("收货组织", this.Context.UserLocale.LCID));
            header.AddChild("FRECDEPTNO", new LocaleValue("收货部门编码", this.Context.UserLocale.LCID));
            header.AddChild("FRECDEPTID", new LocaleValue("收货部门名称", this.Context.UserLocale.LCID));

            header.AddChild("FSTOCKNO", new LocaleValue("仓库编码", this.Context.UserLocale.LCID));
            header.AddChild("FSTOCKID", new LocaleValue("仓库名称", this.Context.UserLocale.LCID));

            // The four measure columns are declared as decimals. FBILLCOUNT is the bill count that
            // the outer COUNT produces.
            header.AddChild("FBILLCOUNT", new LocaleValue("单据数量", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
			header.AddChild("FAMOUNT", new LocaleValue("金额", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
			header.AddChild("FALLAMOUNT", new LocaleValue("价税合计", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
			header.AddChild("FCOSTAMOUNT", new LocaleValue("成本金额", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

			return header;
        }

        #endregion

		#region 构建报表数据

		/// <summary>
		/// set data from database
		/// </summary>
		/// <param name="filter"></param>
		private void SetRptData(string tableName, IRptParams filter)
		{
			List<SqlObject> list = new List<SqlObject>();
			var sb = new StringBuilder();

			sb.AppendLine(GetRptDataSql(tableName, filter));
			list.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));


			// The batch has one SqlObject and no parameters. Every filter value is written into
			// the SQL as text, which is why GetWhere passes values through SqlText and SqlIdList.
			DBUtils.ExecuteBatch(this.Context, list);
		}

		protected string GetRptDataSql(string tableName, IRptParams filter)
		{
			StringBuilder sebuilder = new StringBuilder();

			// The placeholders are swapped as plain text, so the tokens in the detail SQL must
			// match these strings exactly. A token that does not match is left in the SQL
			// unchanged.
			sebuilder.AppendLine(GetRptDetailDataSql(filter)
				.Replace("{GetWhere(filter)}", GetWhere(filter))
				.Replace("{getAdvancedWhere(filter)}", getAdvancedWhere(filter)));

			sumOrderby = "FCDORGID, FRECORGID, FRECDEPTNAME ";
			// A non-empty user sort string replaces the default ordering. The ordering drives
			// ROW_NUMBER, which becomes FIDENTITYID, the row sequence of the result table.
			if (filter.FilterParameter.SortString.Length > 0)
			{
				sumOrderby = filter.FilterParameter.SortString;
			}
			KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);


			sebuilder.AppendLine(" SELECT FCDORGID, FCDORGNAME, FRECORGID, FRECORGNAME, FRECDEPTID, FRECDEPTNO, FRECDEPTNAME, ");
			sebuilder.AppendLine(" FSTOCKID, FSTOCKNO, FSTOCKNAME,  ");
			sebuilder.AppendLine(" FBILLCOUNT, FAMOUNT, FALLAMOUNT, FCOSTAMOUNT,");
			sebuilder.AppendLine(" FPriceDecimal, FAmountDecimal, FQtyDecimal, ");
			sebuilder.AppendLine(" FORDER, FSUMSORT");
			// SELECT INTO creates tableName from this query, so that table must not exist before
			// the batch runs.
			sebuilder.AppendLine(string.Format(" , {0} INTO {1} ", KSQL_SEQ, tableName));

			sebuilder.AppendLine(" FROM");
			sebuilder.AppendLine(" (");
			sebuilder.AppendLine("      SELECT FCDORGID, FCDORGNAME, FRECORGID, FRECORGNAME, FRECDEPTID, FRECDEPTNO, FRECDEPTNAME, ");
			sebuilder.AppendLine("      FSTOCKID, FSTOCKNO, FSTOCKNAME,");
			sebuilder.AppendLine("      COUNT(FBILLNO) AS FBILLCOUNT, SUM(FAMOUNT) AS FAMOUNT,SUM(FALLAMOUNT) AS FALLAMOUNT, SUM(FCOSTAMOUNT) AS FCOSTAMOUNT,");
			sebuilder.AppendLine("      MAX(FPriceDecimal) AS FPriceDecimal, MAX(FAmountDecimal) AS FAmountDecimal, MAX(FQtyDecimal) AS FQtyDecimal, ");
			sebuilder.AppendLine("      MIN(FORDER) AS FORDER, MIN(FSUMSORT) AS FSUMSORT");
			sebuilder.AppendLine("      FROM");
			sebuilder.AppendLine("      (");
			// The inner level collapses the detail rows to one row per bill inside each
			// organisation, department and stock group, with null amounts counted as zero. The
			// outer level then counts those bills and sums them. For example, bill A with lines of
			// 10 and 5 and bill B with one line of 3 in the same group give FBILLCOUNT 2 and
			// FAMOUNT 18.
			sebuilder.AppendLine("	        SELECT FCDORGID, FCDORGNAME, FRECORGID, FRECORGNAME, FRECDEPTID, FRECDEPTNO, FRECDEPTNAME, ");
			sebuilder.AppendLine("	        FSTOCKID, FSTOCKNO, FSTOCKNAME, FBILLNO,");
			sebuilder.AppendLine("	        SUM(ISNULL(FAMOUNT,0)) AS FAMOUNT,SUM(ISNULL(FALLAMOUNT,0)) AS FALLAMOUNT, SUM(ISNULL(FCOSTAMOUNT,0)) AS FCOSTAMOUNT, ");
			sebuilder.AppendLine("	        MAX(FPriceDecimal) AS FPriceDecimal, MAX(FAmountDecimal) AS FAmountDecimal, MAX(FQtyDecimal) AS FQtyDecimal, ");
			sebuilder.AppendLine("	        MIN(FORDER) AS FORDER, MIN(FSUMSORT) AS FSUMSORT");
			sebuilder.AppendLine(string.Format(" FROM {0}",tmpRptTbl));
			
			sebuilder.AppendLine("	        GROUP BY FCDORGID, FCDORGNAME, FRECORGID, FRECORGNAME, FRECDEPTID, FRECDEPTNO, FRECDEPTNAME, ");
			sebuilder.AppendLine("	        FSTOCKID, FSTOCKNO, FSTOCKNAME,");
			sebuilder.AppendLine("	        FAmountDecimal, FORDER, FSUMSORT, FBILLNO");
			sebuilder.AppendLine("      ) A");
			sebuilder.AppendLine("      GROUP BY FCDORGID, FCDORGNAME, FRECORGID, FRECORGNAME, FRECDEPTID, FRECDEPTNO, FRECDEPTNAME,");
			sebuilder.AppendLine("      FSTOCKID, FSTOCKNO, FSTOCKNAME");

			sebuilder.AppendLine(" ) B");

			return sebuilder.ToString();

		}

		private string GetWhere(IRptParams filter)
		{
			StringBuilder whereBuilder = new StringBuilder();
			DynamicObject customFilter = filter.FilterParameter.CustomFilter;
			// Without a delivery organisation, the date range is not added either, and 1<>1 makes
			// the query return no rows.
			if (GetDataByKey(customFilter, "StockOrgId").Length > 0)
			{
				whereBuilder.AppendLine(string.Format(" AND TS.FSTOCKORGID IN ({0})" , SqlIdList(customFilter["StockOrgId"])));
				// The end bound is the day after EndDate with a strict less-than, so any time on
				// the end date still counts. For example, an EndDate of D gives FDATE < D + 1 day.
				whereBuilder.AppendLine(string.Format(" AND TS.FDATE >= '{0}' AND TS.FDATE < DATEADD(DD, 1, '{1}') ", Convert.ToDateTime(GetDataByKey(customFilter, "BeginDate")).ToShortDateString(), Convert.ToDateTime(GetDataByKey(customFilter, "EndDate")).ToShortDateString()));
			}
			else
			{
				//不选择配送组织,SQL默认为FALSE
				whereBuilder.AppendLine(" AND 1<>1");
			}

			if (GetDataByKey(customFilter, "FGetStockOrgID").Length > 0)
			{
				whereBuilder.AppendLine(string.Format(" AND TORG_R.FORGID IN ({0})", SqlIdList(customFilter["FGetStockOrgID"])));
			}

			// An _id of "0" means no record was chosen. Otherwise the chosen record's Number
			// bounds the range inclusively, with codes compared as strings.
			if (customFilter["BeginDeptId_id"].ToString() != "0")
			{
				whereBuilder.AppendLine(string.Format(" AND TDEPT.FNUMBER >= '{0}'", SqlText((customFilter["BeginDeptId"] as DynamicObject)["Number"])));
			}
			if (customFilter["EndDeptId_id"].ToString() != "0")
			{
				whereBuilder.AppendLine(string.Format(" AND TDEPT.FNUMBER <= '{0}'", SqlText((customFilter["EndDeptId"] as DynamicObject)["Number"])));
			}
			if (customFilter["BeginStockId_id"].ToString() != "0")
			{
				whereBuilder.AppendLine(string.Format(" AND TSTK.FNUMBER >= '{0}'", SqlText((customFilter["BeginStockId"] as DynamicObject)["Number"])));
			}
			if (customFilter["EndStockId_id"].ToString() != "0")
			{
				whereBuilder.AppendLine(string.Format(" AND TSTK.FNUMBER <= '{0}'", SqlText((customFilter["EndStockId"] as DynamicObject)["Number"])));
			}
			// Any value other than ALL, compared case-insensitively, filters on that exact
			// document status.
			if (customFilter["DocumentStatus"].ToString().ToUpper() != "ALL")
			{
				whereBuilder.AppendLine(string.Format(" AND TS.FDOCUMENTSTATUS = '{0}'", SqlText(customFilter["DocumentStatus"])));
			}

			return whereBuilder.ToString();
		}

		/// <summary>
		/// Doubles single quotes so the value can sit inside a quoted SQL literal; for example, a'b
		/// becomes a''b.
		/// </summary>
		private static string SqlText(object value)
		{
			return Convert.ToString(value).Replace("'", "''");
		}

		/// <summary>
		/// Keeps only digits and commas so the value can go straight into an IN list; for example,
		/// "12, 34" becomes "12,34".
		/// </summary>
		private static string SqlIdList(object value)
		{
			return Regex.Replace(Convert.ToString(value), @"[^0-9,]", "");
		}

		/// <summary>
		/// Maps the advanced filter's field keys onto the aliased columns of the detail SQL by
		/// case-sensitive text replacement; for example, FStockNo = '01' becomes TSTK.FNUMBER =
		/// '01'. A non-blank result gets a leading AND because it is appended after existing
		/// conditions, and a blank result stays blank.
		/// </summary>
		private string getAdvancedWhere(IRptParams filter)
		{
			string strWhere = "";
			strWhere = filter.FilterParameter.FilterString.Trim();
			strWhere = strWhere.Replace("FDate", "TS.FDATE");
			strWhere = strWhere.Replace("FCDORGNO", "TORG.FNUMBER");
			strWhere = strWhere.Replace("FCDORGNAME", "TORGL.FNAME");
			strWhere = strWhere.Replace("FRECORGNO", "TORG_R.FNUMBER");
			strWhere = strWhere.Replace("FRECORGNAME", "TORGL_R.FNAME");
			strWhere = strWhere.Replace("FRecDeptNo", "TDEPT.FNUMBER");
			strWhere = strWhere.Replace("FRecDeptName", "TDEPTL.FNAME");
			strWhere = strWhere.Replace("FStockNo", "TSTK.FNUMBER");
			strWhere = strWhere.Replace("FStockName", "TSTKL.FNAME");
			

	
			if (strWhere != "")
			{
				strWhere = " AND " + strWhere;
			}
			return strWhere;
		}
		#endregion

		#region 报表分组统计行
		/// <summary>
		/// Group summary rows are enabled by IsGroupSummary in Initialize and total these four
		/// measures. Their keys must match the header and aggregate column names.
		/// </summary>
		public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
		{
			var result = new List<SummaryField>();

			SummaryField field = new SummaryField("FBILLCOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
			result.Add(field);

			field = new SummaryField("FAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
			result.Add(field);

			field = new SummaryField("FALLAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
			result.Add(field);

			field = new SummaryField("FCOSTAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
			result.Add(field);

			return result;
		}

		#endregion
	}
}
