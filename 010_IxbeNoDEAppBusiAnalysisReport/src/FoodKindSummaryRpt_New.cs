/*
 * Builds a food-category sales summary whose columns are generated at run time, one
 * sales/net-sales pair per food kind read from POS_FOODKIND. CrossKindInfo runs that query and
 * caches both the column list and the matching SUM(CASE…) SQL, and rebuilds them when the
 * organisation filter changes. BuilderReportSqlAndTempTable stores the organisation filter first,
 * then fills the temporary table from a grouped query over His_POSBillDefFoodType_BusinessSum, on
 * SQL Server only. Headers, decimal control and summary columns all loop over the same cached
 * list, so column names match across the temp table, grid and totals.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Resource;
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Orm.DataEntity;

using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm;
using Kingdee.BOS.App;
using Kingdee.BOS.Contracts;

using IxbeNo.DE.Core.Report;


namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 食品类别营业汇总报表
    /// </summary>
    [Description("食品类别营业汇总报表服务端插件（新）"), DisplayName("食品类别营业汇总报表服务端插件（新）")]
    public class FoodKindSummaryRpt_New : Kingdee.BOS.Contracts.Report.SysReportBaseService
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            // 报表参数定义
            this.ReportProperty.DetailReportId = "JALMEREN_DE_TALNOVEL_FoodKindDetailRpt_New";
            // The detail report opened from this summary uses the normal report type, as this
            // report does.
            this.ReportProperty.DetailReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("食品类别营业汇总报表", "016003000000109", SubSystemType.DM), this.Context.UserLocale.LCID);
            this.ReportProperty.SimpleAllCols = false;
            this.ReportProperty.IsGroupSummary = true;
            // Reading DecimalControlList calls CrossKindInfo, so the food-kind query already runs
            // here; OrgFilterString is still empty at this point, so kinds from every organisation
            // are loaded.
            this.ReportProperty.DecimalControlFieldList = DecimalControlList;

            base.Initialize();
        }

        #region 声明
        /// <summary>
        /// Item1 holds (kind name, sales column, net-sales column) triples. Item2 holds the SQL
        /// column expressions that compute them.
        /// </summary>
        private Tuple<List<Tuple<string, string, string>>, string> crossKindInfo;
        private string PayWayType = "";
        private string OrgFilterString = "";
        #endregion

        /// <summary>
        /// 视图SQL
        /// </summary>
        /// <param name="filter"></param>
        private string GetViewTable(IRptParams filter, string groupbyString)
        {
            // The result is a parenthesised derived table aliased T, meant for the FROM clause of
            // the insert statement.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("( select FShopID,FOrgName,FShopDay");
            // Appends the per-kind SUM(CASE…) columns. Each one already starts with a comma.
            builder.AppendLine(CrossKindInfo.Item2);
            builder.AppendLine(" ,SUM(FSaleAmt) as FTotal,SUM(FAbsAmt) as FFoodDiscAmt  ");
            builder.AppendLine(" from His_POSBillDefFoodType_BusinessSum bb ");
            builder.AppendLine(string.Format(" where {0}", GetFilterString(filter)));
            // groupbyString is either empty or begins with a comma, so it can be appended directly
            // after FShopDay.
            builder.AppendLine(string.Format(" group by FShopID,FOrgName,FShopDay{0}) as T", groupbyString));

            return builder.ToString();
        }

        /// <summary>
        /// 返回查询字段（与视图查询结果一致）
        /// </summary>
        string QryString
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                // FShopID is renamed FOrgId here. The per-kind columns follow in the same order as
                // CrossKindInfo.Item1, so they match the header and summary definitions.
                sb.AppendLine(@"FShopID as FOrgId,FOrgName, FShopDay ");
                foreach (Tuple<string, string, string> kis in CrossKindInfo.Item1)
                {
                    sb.AppendFormat(@",{0}", kis.Item2);
                    sb.AppendFormat(@", {0}", kis.Item3);
                }
                // FDecimal is the constant 2. The decimal control list uses this column as the
                // precision for every amount column.
                sb.AppendLine(@",FTotal,FFoodDiscAmt,2 FDecimal");

                return sb.ToString();
            }
        }

        /// <summary>
        /// 获取数据过滤条件
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>过滤条件SQL</returns>
        protected string GetFilterString(IRptParams filter)
        {
            string filterString = " ";

            // The condition list is built only when there is no parent report filter. With a
            // parent filter present, the result stays a single space.
            FilterParameter filterParam = filter.GetParentReportFilter();
            if (filterParam == null)
            {
                // The three lists are matched by position. FBeginDate and FEndDate both map to
                // FShopDay, as the lower and upper bounds of a date range on the same column.
                List<string> fieldNames = new List<string>() { "FOrgId", "FBeginDate", "FEndDate", "FFloor,Number", "FRoom,Number", "FPeriod,Number", "FInvState" };
                List<string> fieldRealNames = new List<string>() { "FShopID", "FShopDay", "FShopDay", "FFloorNo", "FRoomNo", "FTimePeriodNo", "FInvState" };
                List<FieldType> fieldTypes = new List<FieldType>() { Core.Report.FieldType.FTComboBox, Core.Report.FieldType.FTBeginDate, Core.Report.FieldType.FTEndDate, Core.Report.FieldType.FTComboBox, Core.Report.FieldType.FTComboBox, Core.Report.FieldType.FTComboBox, Core.Report.FieldType.FTComboBox };

                filterString = this.GetFilterString(filter, fieldNames, fieldRealNames, fieldTypes, true);
            }

            return filterString;
        }

        /// <summary>
        /// 获取组织过滤条件
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>过滤条件SQL</returns>
        protected string GetOrgFilterString(IRptParams filter)
        {
            string filterString = "";
            // The filter's FOrgId value is applied to FUseOrgID, the organisation column of the
            // POS_FOODKIND query in CrossKindInfo.
            filterString = this.GetFilterString(filter, "FOrgId", "FUseOrgID", Core.Report.FieldType.FTComboBox);

            return filterString;
        }

        /// <summary>
        /// 生成报表临时表
        /// 查询所有需要的数据，存储到数据表（临时表）作为报表的数据源
        /// ERP报表架构就是根据已有的数据源，做数据的再处理，去匹配显示出来。
        /// 从报表参数中获得信息，如何过滤显示报表上的数据
        /// </summary>
        /// <param name="filter">报表过滤过滤参数</param>
        /// <param name="tableName">数据源（临时表）的表名</param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // This must be set before QryString or GetViewTable is read. CrossKindInfo compares it
            // with the last value it used and rebuilds its columns when the two differ.
            OrgFilterString = GetOrgFilterString(filter);

            // On any other database type, no statement is run here and only the base
            // implementation is called.
            bool isSqlServerDb = this.Context.DatabaseType == DatabaseType.MS_SQL_Server;
            if (isSqlServerDb)
            {
                FilterParameter pam = filter.FilterParameter;
                string ROWIDName = "FROWID";
                string insertFieldString = "FOrgId,FShopDay";

                // For example, a group-by string of FFloorNo becomes ",FFloorNo" and is added to
                // the view's GROUP BY.
                string groupby = pam.GroupbyString == "" ? "" : string.Format(",{0}", pam.GroupbyString);

                // Placeholders: {0} is the newid() row id column name, {1} the selected fields,
                // {2} the row-number expression, {3} the target temp table and {4} the view
                // subquery.
                string XSql = @"/*dialect*/ SELECT *,{2} into {3} from (SELECT newid() {0},{1} FROM {4}) tmp;";
                // With no user sort, rows are numbered by FOrgId and then FShopDay.
                string orderby = pam.SortString.Length > 0 ? pam.SortString : insertFieldString;
                orderby = string.Format(@"order by {0}", orderby);
                // KSQL_SEQ is inherited from the base service. Here it becomes the ROW_NUMBER
                // expression that fills FIDENTITYID.
                KSQL_SEQ = string.Format(@"ROW_NUMBER() OVER({0}) FIDENTITYID", orderby);

                // For example, with no sort it produces "SELECT *,ROW_NUMBER() OVER(order by
                // FOrgId,FShopDay) FIDENTITYID into <tableName> from (SELECT newid() FROMWID,…
                // FROM (…) as T) tmp".
                XSql = string.Format(XSql, ROWIDName, QryString, KSQL_SEQ, tableName, GetViewTable(filter, groupby));

                DBUtils.ExecuteBatchWithTime(this.Context, BuildSQLArray(filter, tableName, XSql), 1, 300);
            }

            base.BuilderReportSqlAndTempTable(filter, tableName);
        }

        /// <summary>
        /// 构建临时表SQL语句
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        protected virtual List<string> BuildSQLArray(Kingdee.BOS.Core.Report.IRptParams filter, string tableName, string sql = "")
        {
            List<string> sqlArray = new List<string>();
            // A null or blank statement yields an empty list, so nothing is executed.
            if (!string.IsNullOrWhiteSpace(sql))
            {
                sqlArray.Add(sql);
            }

            return sqlArray;
        }

        /// <summary>
        /// Holds the organisation filter the cached crossKindInfo was built with.
        /// </summary>
        string lastOrgFilterString = string.Empty;

        /// <summary>
        /// 交叉菜类型字段
        /// </summary>
        protected Tuple<List<Tuple<string, string, string>>, string> CrossKindInfo
        {
            get
            {
                // The cache is rebuilt on first use and whenever the organisation filter differs
                // from the one last used.
                if (crossKindInfo == null || lastOrgFilterString != OrgFilterString)
                {
                    lastOrgFilterString = OrgFilterString;

                    #region 获取交叉菜类别，和对应的动态sql列语句
                    // The kind name falls back to the kind number when there is no name in the
                    // user's locale.
                    string sql = string.Format(@"SELECT distinct PF.FNUMBER KINDNO,FUSEORGID,ISNULL(PFL.FNAME,PF.FNUMBER) FName
                                        FROM POS_FOODKIND PF LEFT JOIN POS_FOODKIND_L PFL ON PF.FID=PFL.FID AND PFL.FLocaleID={0} 
                                        WHERE 1=1 {1} ",
                        Context.UserLocale.LCID, string.IsNullOrEmpty(OrgFilterString) ? string.Empty : string.Format(" And {0}", OrgFilterString));

                    var dt = DBServiceHelper.ExecuteDataSet(Context, sql).Tables[0];

                    // Rows are grouped by kind number and then by name. A number that has
                    // different names in different organisations therefore gives one column pair
                    // per name, and each pair sums the same kind.
                    var itemNoInGroups = dt.AsEnumerable().GroupBy(dr => dr.Field<string>("KINDNO"));

                    var kindInfo = from drGrp in itemNoInGroups
                                   from drpGrp in drGrp.GroupBy(kde => kde.Field<string>("FName"))
                                   select new { KindNo = drGrp.Key, FName = drpGrp.Key, OrgNo = String.Join("''", drpGrp.Select(kind => kind["FUSEORGID"])) };

                    List<Tuple<string, string, string>> KindInfos = new List<Tuple<string, string, string>>();
                    StringBuilder sbFoodKind = new StringBuilder();
                    // k and l are always incremented together, so the sales and net-sales columns
                    // of one kind share the same suffix.
                    int k = 0, l = 0;

                    foreach (var fpt in kindInfo)
                    {
                        // Doubling single quotes keeps the kind number valid inside the SQL string
                        // literal below.
                        string kindNo = (fpt.KindNo ?? string.Empty).Replace("'", "''");
                        KindInfos.Add(new Tuple<string, string, string>(string.Format("{0}", fpt.FName), string.Format("FKind{0}", k), string.Format("FKindDisc{0}", k)));
                        // For example, the first kind with number 01 yields ",sum(case FFoodKindNo
                        // when '01' then ISNULL(FSaleAmt,0.0) else 0 end) FKind0", paired with
                        // FKindDisc0 from FAbsAmt.
                        sbFoodKind.AppendFormat(",sum(case FFoodKindNo when '{1}' then ISNULL(FSaleAmt,0.0)  else 0 end) FKind{0}", k++, kindNo);
                        sbFoodKind.AppendFormat(",sum(case FFoodKindNo when '{1}' then ISNULL(FAbsAmt,0.0)  else 0 end) FKindDisc{0}", l++, kindNo);
                    }

                    crossKindInfo = new Tuple<List<Tuple<string, string, string>>, string>(KindInfos, sbFoodKind.ToString());
                    #endregion

                }
                return crossKindInfo;
            }
        }

        /// <summary>
        /// 小数保留位数
        /// </summary>
        protected List<DecimalControlField> DecimalControlList
        {
            get
            {
                // The two fixed totals come first, followed by the two columns of each kind. All
                // of them take their precision from FDecimal.
                List<DecimalControlField> list = new List<DecimalControlField>();
                DecimalControlField decimalControlField = null;
                List<string> fieldNames = new List<string>() { "FTotal", "FFoodDiscAmt" };

                foreach (string fieldName in fieldNames)
                {
                    decimalControlField = new DecimalControlField();
                    decimalControlField.ByDecimalControlFieldName = fieldName;
                    decimalControlField.DecimalControlFieldName = "FDecimal";
                    list.Add(decimalControlField);
                }
                foreach (Tuple<string, string, string> kis in CrossKindInfo.Item1)
                {
                    decimalControlField = new DecimalControlField();
                    decimalControlField.ByDecimalControlFieldName = kis.Item2;
                    decimalControlField.DecimalControlFieldName = "FDecimal";
                    list.Add(decimalControlField);
                    decimalControlField = new DecimalControlField();
                    decimalControlField.ByDecimalControlFieldName = kis.Item3;
                    decimalControlField.DecimalControlFieldName = "FDecimal";
                    list.Add(decimalControlField);
                }
                return list;
            }
        }

        /// <summary>
        /// 返回报表标题簿
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override Kingdee.BOS.Core.Report.ReportTitles GetReportTitles(IRptParams filter)
        {
            #region BillKDKey
            DynamicObject filterCustom = filter.FilterParameter.CustomFilter;
            // Without an organisation in the custom filter, the base titles are used instead of
            // building them here.
            if (filterCustom["FOrgId"] == null || string.IsNullOrWhiteSpace(filterCustom["FOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }
            ReportTitles titles = new ReportTitles();
            if (this.GetDataByKey(filterCustom, "FOrgId").Length > 0)
            {
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterCustom, "FBeginDate")))
                {
                    // Dates are stored in the filter as strings and are converted back to show as
                    // short dates.
                    titles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(filterCustom, "FBeginDate")).ToShortDateString());
                }

                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterCustom, "FEndDate")))
                {
                    titles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(filterCustom, "FEndDate")).ToShortDateString());
                }

                // Period, floor and room titles are built from multi-select filter fields. The
                // invoice state title uses an enum field.
                titles.AddTitle("FPeriodRange", this.GetMulFilterString(filter, "FPeriod"));
                titles.AddTitle("FFloorRange", this.GetMulFilterString(filter, "FFloor"));
                titles.AddTitle("FRoomRange", this.GetMulFilterString(filter, "FRoom"));
                titles.AddTitle("FInvState", this.GetEnmString(filter, "FInvState"));
            }

            return titles;
            #endregion
        }

        /// <summary>
        /// 返回报表列头
        /// </summary>
        /// <param name="filter">过滤参数</param>
        /// <returns>报表列头</returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            var column = filter.FilterParameter.ColumnInfo;

            header.AddChild("FOrgName", new LocaleValue(ResManager.LoadKDString("组织", "016032000000623", SubSystemType.DM), Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FShopDay", new LocaleValue(ResManager.LoadKDString("营业日期", "016032000000624", SubSystemType.DM), Context.UserLocale.LCID), SqlStorageType.SqlSmalldatetime, true);
            header.AddChild("FTotal", new LocaleValue(ResManager.LoadKDString("食品类别销售合计", "016032000000656", SubSystemType.DM), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FFoodDiscAmt", new LocaleValue(ResManager.LoadKDString("食品类别净售合计", "016032000000700", SubSystemType.DM), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            // Two columns are added per kind, named after the kind's display name with "销售金额" and
            // "净售金额" appended. They use the same field names as the temp table columns.
            foreach (Tuple<string, string, string> kis in CrossKindInfo.Item1)
            {
                header.AddChild(kis.Item2, new LocaleValue(kis.Item1 + "销售金额", Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
                header.AddChild(kis.Item3, new LocaleValue(kis.Item1 + "净售金额", Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            }
            return header;
        }

        /// <summary>
        /// 获取合计列
        /// </summary>
        /// <param name="filter">过滤参数</param>
        /// <returns>合计列集</returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Sums are defined for the two fixed totals and for both columns of each kind, used by
            // the group summary enabled in Initialize.
            List<SummaryField> summaryFieldCols = new List<SummaryField>();
            string[] hiddCols = new string[] { "FTotal", "FFoodDiscAmt" };
            SummaryField col = null;
            //进行分类汇总的字段总和
            foreach (string fieldName in hiddCols)
            {
                col = new SummaryField(fieldName, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                summaryFieldCols.Add(col);
            }
            foreach (Tuple<string, string, string> kis in CrossKindInfo.Item1)
            {
                col = new SummaryField(kis.Item2, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                summaryFieldCols.Add(col);
                col = new SummaryField(kis.Item3, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                summaryFieldCols.Add(col);
            }

            return summaryFieldCols;
        }
    }
}
