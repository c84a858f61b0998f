/*
 * Builds a Kingdee grouped-summary report of store receipt and return lines by copying rows into
 * the table the platform supplies, reading them from a temporary table whose name Initialize
 * reserves in tmpRptTbl. Initialize also sets the display properties and decimal control. Later,
 * BuilderReportSqlAndTempTable runs one SQL batch through SetRptData, and GetRptDataSql writes
 * that batch. The batch is the inherited detail template with its four filter placeholders filled,
 * followed by a SELECT ... INTO that numbers rows by the chosen sort. The placeholders are filled
 * from the custom filter by GetWhere, and from the advanced filter string after its field names
 * are rewritten to table-alias columns. CloseReportInstance runs the inherited cleanup before the
 * base close.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
   
    /// <summary>
    /// 门店收/退库明细表
    /// </summary>
    [Description("门店收/退库明细表服务端插件"), DisplayName("门店收/退库明细表")]
    public class DE_ShopRecDetailRpt : DE_ShopRecDetailRptCommon
    {
        /// <summary>
        /// 是否仅显示汇总行
        /// </summary>
        bool onlyShowSummary;
        string sumOrderby = string.Empty;
        protected RptEnums.Enu_SummaryBasis_GrossProfit summaryBasis;
        string tempStatusTable = string.Empty;
        string tOrderTable = string.Empty;
        string tReciveTable = string.Empty;
        string tInStockTable = string.Empty;
        string tReturnTable = string.Empty;
        string tFilterOrderTable = string.Empty;
        string tSummaryTable = string.Empty;
        List<SqlObject> lstSql2 = new List<SqlObject>();
        List<SqlObject> lstSql = new List<SqlObject>();
        StringBuilder tempSql = new StringBuilder();
        StringBuilder sbSql = new StringBuilder();
        DynamicObject custFilter;

        IDBService service = ServiceHelper.GetService<IDBService>();
        DataTable dtTemp = new DataTable();





        string orderBy;

        string tmpRptDetailTbl = "#TEMPDetailTbl";

        /// <summary>
        /// Sets the report up as a normal report with group summaries. FFORMID and FID identify the
        /// source bill behind each row, and FBILLNO is the row key. tmpRptTbl is assigned here, so
        /// it is already in place when BuilderReportSqlAndTempTable reads it through GetRptDataSql.
        /// </summary>
        public override void Initialize()
        {
            base.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            base.ReportProperty.IsGroupSummary = true;
            base.ReportProperty.FormIdFieldName = "FFORMID";
            base.ReportProperty.BillKeyFieldName = "FID";
            base.ReportProperty.PrimaryKeyFieldName = "FBILLNO";
            base.ReportProperty.ReportName = new LocaleValue("外购入/退库明细表", base.Context.UserLocale.LCID);
            // Each pair makes the grid show the name column in place of the id column; for
            // example, FMATERIALID cells display FMATERIALNAME. Both sides of every pair are
            // selected in GetRptDataSql, and the header keys in BuildRptHeader use the id side.
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns = new Dictionary<string, string>();
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FMATERIALID", "FMATERIALNAME");
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FCDORGID", "FCDORGNAME");
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FRECORGID", "FRECORGNAME");
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FRECDEPTID", "FRECDEPTNAME");
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FBILLTYPEID", "FBILLTYPENAME");
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FSTOCKID", "FSTOCKNAME");
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FMATERIALGROUP", "FMATERIALGROUPNAME");
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FUNITID", "FUNITNAME");
            base.ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns.Add("FAUXUNITID", "FAUXUNITNAME");


            base.ReportProperty.SimpleAllCols = false;
            this.SetDecimalControl();

            this.CreateDetailDataTable();
            base.Initialize();
        }

        /// <summary>
        /// Gets a fresh temporary table name for this context and stores it in the inherited
        /// tmpRptTbl. It then passes that name to the inherited CreateDetailDataTable overload;
        /// GetRptDataSql later copies from this table.
        /// </summary>
        private void CreateDetailDataTable()
        {

            IDBService service = ServiceHelper.GetService<IDBService>();
            tmpRptTbl = service.CreateTemporaryTableName(base.Context);
            CreateDetailDataTable(tmpRptTbl);
        }

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return this.BuildRptTitle(filter);
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            return this.BuildRptHeader(filter);
        }

        protected override DataTable GetReportData(IRptParams filter)
        {
            return base.GetReportData(filter);
        }

        /// <summary>
        /// Platform entry that fills tableName with the report rows; all of the work is delegated
        /// to SetRptData.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            this.SetRptData(tableName, filter);
        }



        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// Runs the inherited DropTmpTbl first, then lets the base close the instance.
        /// </summary>
        public override void CloseReportInstance()
        {
            this.DropTmpTbl();
            base.CloseReportInstance();
        }

        /// <summary>
        /// The order of the columns here is the order in the grid. Id columns such as FCDORGID and
        /// FMATERIALID display through the name columns paired in Initialize. Six columns are typed
        /// SqlDecimal; of these, GetSummaryColumnInfo sums the quantities and amounts but not the
        /// two unit prices.
        /// </summary>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();

            header.AddChild("FCDORGID", new LocaleValue("配送组织", base.Context.UserLocale.LCID));
            header.AddChild("FRECORGID", new LocaleValue("收货组织", base.Context.UserLocale.LCID));
            header.AddChild("FRECDEPTNO", new LocaleValue("收货部门编码", base.Context.UserLocale.LCID));
            header.AddChild("FRECDEPTID", new LocaleValue("收货部门名称", base.Context.UserLocale.LCID));
            header.AddChild("FDATE", new LocaleValue("日期", base.Context.UserLocale.LCID));
            header.AddChild("FBILLTYPEID", new LocaleValue("单据类型", base.Context.UserLocale.LCID));
            header.AddChild("FBILLNO", new LocaleValue("单据编号", base.Context.UserLocale.LCID));
            header.AddChild("FBILLNAME", new LocaleValue("单据名称", base.Context.UserLocale.LCID));
            header.AddChild("FSTOCKNO", new LocaleValue("仓库编码", base.Context.UserLocale.LCID));
            header.AddChild("FSTOCKID", new LocaleValue("仓库名称", base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALNO", new LocaleValue("物料编码", base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALID", new LocaleValue("物料名称", base.Context.UserLocale.LCID));
            header.AddChild("FMATERIALGROUP", new LocaleValue("物料分组", base.Context.UserLocale.LCID));
            header.AddChild("FLOT_TEXT", new LocaleValue("批号", base.Context.UserLocale.LCID));
            header.AddChild("FUNITID", new LocaleValue("计量单位", base.Context.UserLocale.LCID));
            header.AddChild("FAUXUNITID", new LocaleValue("辅助单位", base.Context.UserLocale.LCID));
            header.AddChild("FREALQTY", new LocaleValue("数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FAUXUNITQTY", new LocaleValue("辅助数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FPRICE", new LocaleValue("单价", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FAMOUNT", new LocaleValue("金额", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCOSTPRICE", new LocaleValue("成本价", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCOSTAMOUNT", new LocaleValue("成本金额", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            return header;

        }

        #region 获取过滤条件，得到SQL过滤语句

        /// <summary>
        /// Sends the whole script from GetRptDataSql as a single batch with no parameters, so the
        /// template steps and the final SELECT ... INTO run in order within one call.
        /// </summary>
        private void SetRptData(string tableName, IRptParams filter)
        {
            List<SqlObject> lstSql = new List<SqlObject>();
            StringBuilder tmpSql = new StringBuilder();
            tmpSql.AppendLine(this.GetRptDataSql(tableName, filter));
            lstSql.Add(new SqlObject(tmpSql.ToString(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(base.Context, lstSql);
        }
        /// <summary>
        /// 获取返回表结果项
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            string whereSql = "";
            StringBuilder sbSql = new StringBuilder();

            // The placeholders are literal text in the template. Both the REC and MR basic
            // placeholders receive the same GetWhere output, while each advanced placeholder
            // receives the output of its own mapping method. If a placeholder is absent from the
            // template, its filter is simply not applied.
            whereSql = this.GetRptDetailDataSql(filter).Replace("{RECGetWhere(filter)}", this.GetWhere(filter));
            whereSql = whereSql.Replace("{RECGetAdvancedWhere(filter)}", this.RECGetAdvancedWhere(filter));
            whereSql = whereSql.Replace("{MRGetWhere(filter)}", this.GetWhere(filter));
            whereSql = whereSql.Replace("{MRGetAdvancedWhere(filter)}", this.MRGetAdvancedWhere(filter));

            sbSql.AppendLine(whereSql);

            // The default order groups rows by distribution organization, receiving organization,
            // department name and material group name.
            this.sumOrderby = "FCDORGID, FRECORGID, FRECDEPTNAME, FMATERIALGROUPNAME";

            // The user's sort string replaces the default only if it is a plain column list. For
            // example, "FDATE DESC, FBILLNO" passes, while "LEN(FBILLNO)" fails on its parentheses
            // and the default order is kept.
            if (filter.FilterParameter.SortString.Length > 0 && IsSortList(filter.FilterParameter.SortString))
            {
                this.sumOrderby = filter.FilterParameter.SortString;
            }

            // Numbers each row in sort order into FIDENTITYID. With the default order this reads
            // "ROW_NUMBER() OVER(ORDER BY FCDORGID, FRECORGID, FRECDEPTNAME, FMATERIALGROUPNAME )
            // FIDENTITYID". Any sorted column must exist in tmpRptTbl, or the statement fails.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", this.sumOrderby);


            sbSql.AppendLine(" SELECT FID, FCDORGID, FCDORGNAME, FRECORGID, FRECORGNAME, FRECDEPTID, FRECDEPTNO, FRECDEPTNAME, ");
            sbSql.AppendLine(" FDATE, FBILLTYPEID, FBILLTYPENAME, ");
            sbSql.AppendLine(" FBILLNO, FBILLNAME, FFORMID, FSTOCKID, FSTOCKNO, FSTOCKNAME, FMATERIALID, FMATERIALNO,");
            sbSql.AppendLine(" FMATERIALNAME, FMATERIALGROUP, FMATERIALGROUPNAME, FLOT_TEXT, FUNITID, FUNITNAME, FAUXUNITID, ");
            sbSql.AppendLine(" FAUXUNITNAME, FREALQTY, FAUXUNITQTY, FPRICE, FAMOUNT, FCOSTPRICE, FCOSTAMOUNT, FPriceDecimal,");
            sbSql.AppendLine(" FAmountDecimal, FQtyDecimal, FORDER, FSUMSORT");
            // SELECT ... INTO creates tableName itself, so that table must not exist yet when this
            // runs.
            sbSql.AppendLine(string.Format(" , {0} INTO {1} FROM {2}",new object[] { this.KSQL_SEQ, tableName, this.tmpRptTbl }));

            return sbSql.ToString();
        }



        /// <summary>
        /// Builds AND clauses against the aliases TS, TMG, TM, TSTK and TSE, which the template
        /// must define. Every filter key read through the indexer must be present and non-null,
        /// because ToString is called on it directly.
        /// </summary>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder whereSql = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // With no stock organization, "AND 1<>1" is added, so the report returns no rows
            // rather than rows for all organizations.
            if (this.GetDataByKey(customFilter, "StockOrgId").Length > 0)
            {
                // KeepIdList strips everything except digits and commas before the list goes into
                // IN (...). The range covers the whole end day, because the upper bound is the day
                // after EndDate and is exclusive; a row at 23:59 on EndDate stays in. Both dates
                // use the current culture's short date pattern.
                whereSql.AppendLine(string.Format(" AND TS.FSTOCKORGID IN ({0})", KeepIdList(customFilter["StockOrgId"].ToString())));
                whereSql.AppendLine(string.Format(" AND TS.FDATE >= '{0}' AND TS.FDATE < DATEADD(DD, 1, '{1}') ",
                    Convert.ToDateTime(this.GetDataByKey(customFilter, "BeginDate")).ToShortDateString(),
                    Convert.ToDateTime(this.GetDataByKey(customFilter, "EndDate")).ToShortDateString()));
            }
            else
            {
                whereSql.AppendLine(" AND 1<>1");
            }

            // Each bound is added only when its id is not "0". The bound's number is read from the
            // referenced object and quote-escaped. Numbers are compared as text, so "10" sorts
            // before "9".
            if (customFilter["BeginMaterialGroup_id"].ToString() != "0")
            {
                whereSql.AppendLine(string.Format(" AND TMG.FNUMBER >= '{0}'", EscapeSqlText(((DynamicObject)customFilter["BeginMaterialGroup"])["Number"].ToString())));
            }
            if (customFilter["EndMaterialGroup_id"].ToString() != "0")
            {
                whereSql.AppendLine(string.Format(" AND TMG.FNUMBER <= '{0}'", EscapeSqlText(((DynamicObject)customFilter["EndMaterialGroup"])["Number"].ToString())));
            }
            if (customFilter["BeginMaterialId_id"].ToString() != "0")
            {
                whereSql.AppendLine(string.Format(" AND TM.FNUMBER >= '{0}'", EscapeSqlText(((DynamicObject)customFilter["BeginMaterialId"])["Number"].ToString())));

            }
            if (customFilter["EndMaterialId_id"].ToString() != "0")
            {
                whereSql.AppendLine(string.Format(" AND TM.FNUMBER <= '{0}'", EscapeSqlText(((DynamicObject)customFilter["EndMaterialId"])["Number"].ToString())));
            }
            if (customFilter["BeginStockId_id"].ToString() != "0")
            {
                whereSql.AppendLine(string.Format(" AND TSTK.FNUMBER >= '{0}'", EscapeSqlText(((DynamicObject)customFilter["BeginStockId"])["Number"].ToString())));
            }
            if (customFilter["EndStockId_id"].ToString() != "0")
            {
                whereSql.AppendLine(string.Format(" AND TSTK.FNUMBER <= '{0}'", EscapeSqlText(((DynamicObject)customFilter["EndStockId"])["Number"].ToString())));
            }
            // Lot bounds use the typed lot text rather than the number of a referenced object.
            if (customFilter["BeginLotNo_id"].ToString() != "0")
            {
                whereSql.AppendLine(string.Format(" AND TSE.FLOT_TEXT >= '{0}'", EscapeSqlText(customFilter["BeginLotNo_Text"].ToString())));
            }
            if (customFilter["EndLotNo_id"].ToString() != "0")
            {
                whereSql.AppendLine(string.Format(" AND TSE.FLOT_TEXT <= '{0}'", EscapeSqlText(customFilter["EndLotNo_Text"].ToString())));
            }

            // "ALL" in any letter case turns the status filter off; any other value must match
            // FDOCUMENTSTATUS exactly.
            if (customFilter["DocumentStatus"].ToString().ToUpper() != "ALL")
            {
                whereSql.AppendLine(string.Format(" AND TS.FDOCUMENTSTATUS = '{0}'", EscapeSqlText(customFilter["DocumentStatus"].ToString())));
            }

            return whereSql.ToString();
        }

        /// <summary>
        /// Accepts a comma-separated list of identifiers, each optionally followed by ASC or DESC
        /// in any case. An identifier may contain letters, digits, underscores and dots, but must
        /// not start with a digit. An empty or all-blank string does not match.
        /// </summary>
        private static bool IsSortList(string value)
        {
            return Regex.IsMatch(value,
                @"^\s*[A-Za-z_][A-Za-z0-9_.]*(\s+(ASC|DESC))?\s*(,\s*[A-Za-z_][A-Za-z0-9_.]*(\s+(ASC|DESC))?\s*)*$",
                RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside a '...' literal; for example, A'B
        /// becomes A''B. A null value is returned unchanged.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Keeps only digits and commas, so "1001, 1002" becomes "1001,1002".
        /// </summary>
        private static string KeepIdList(string value)
        {
            StringBuilder ids = new StringBuilder();
            foreach (char c in value)
            {
                if ((c >= '0' && c <= '9') || c == ',')
                {
                    ids.Append(c);
                }
            }
            return ids.ToString();
        }

        /// <summary>
        /// Turns the advanced filter string into SQL on the template's aliases by plain text
        /// replacement. Replace is case-sensitive and also matches substrings. So only the exact
        /// spellings listed are mapped, and a listed name inside a longer word or a string literal
        /// is rewritten too. FBillName and FBillNo both map to TS.FBILLNO.
        /// </summary>
        private string RECGetAdvancedWhere(IRptParams filter)
        {
            string strWhere = "";
            strWhere = filter.FilterParameter.FilterString.Trim();
            strWhere = strWhere.Replace("FDate", "TS.FDATE");
            strWhere = strWhere.Replace("FCDORGNO", "TORG.FNUMBER");
            strWhere = strWhere.Replace("FCDORGNAME", "TORGL.FNAME");
            strWhere = strWhere.Replace("FRECORGNO", "TORG_R.FNUMBER");
            strWhere = strWhere.Replace("FRECORGNAME", "TORGL_R.FNAME");
            strWhere = strWhere.Replace("FRECDEPTNO", "TDEPT.FNUMBER");
            strWhere = strWhere.Replace("FRECDEPTNAME", "TDEPTL.FNAME");
            strWhere = strWhere.Replace("FStockNo", "TSTK.FNUMBER");
            strWhere = strWhere.Replace("FStockName", "TSTKL.FNAME");
            strWhere = strWhere.Replace("FBillType", "TS.FBILLTYPEID");
            strWhere = strWhere.Replace("FBillNo", "TS.FBILLNO");
            strWhere = strWhere.Replace("FBillName", "TS.FBILLNO");
            strWhere = strWhere.Replace("FMATERIALGROUPNO", "TMG.FNUMBER");
            strWhere = strWhere.Replace("FMATERIALGROUPNAME", "TMGL.FNAME");
            strWhere = strWhere.Replace("FMATERIALNO", "TM.FNUMBER");
            strWhere = strWhere.Replace("FMATERIALNAME", "TML.FNAME");
            strWhere = strWhere.Replace("FLOT_TEXT", "TSE.FLOT_TEXT");


            // A non-empty filter gets an AND prefix so it appends to the template's existing
            // WHERE; an empty filter adds nothing.
            if (strWhere != "")
            {
                strWhere = " AND " + strWhere;
            }
            return strWhere;
        }

        /// <summary>
        /// Uses the same mapping as RECGetAdvancedWhere, but its result fills the MR placeholder. A
        /// change to one mapping has to be copied to the other to keep both parts of the template
        /// filtered alike.
        /// </summary>
        private string MRGetAdvancedWhere(IRptParams filter)
        {
            string strWhere = "";
            strWhere = filter.FilterParameter.FilterString.Trim();
            strWhere = strWhere.Replace("FDate", "TS.FDATE");
            strWhere = strWhere.Replace("FCDORGNO", "TORG.FNUMBER");
            strWhere = strWhere.Replace("FCDORGNAME", "TORGL.FNAME");
            strWhere = strWhere.Replace("FRECORGNO", "TORG_R.FNUMBER");
            strWhere = strWhere.Replace("FRECORGNAME", "TORGL_R.FNAME");
            strWhere = strWhere.Replace("FRECDEPTNO", "TDEPT.FNUMBER");
            strWhere = strWhere.Replace("FRECDEPTNAME", "TDEPTL.FNAME");
            strWhere = strWhere.Replace("FStockNo", "TSTK.FNUMBER");
            strWhere = strWhere.Replace("FStockName", "TSTKL.FNAME");
            strWhere = strWhere.Replace("FBillType", "TS.FBILLTYPEID");
            strWhere = strWhere.Replace("FBillNo", "TS.FBILLNO");
            strWhere = strWhere.Replace("FBillName", "TS.FBILLNO");
            strWhere = strWhere.Replace("FMATERIALGROUPNO", "TMG.FNUMBER");
            strWhere = strWhere.Replace("FMATERIALGROUPNAME", "TMGL.FNAME");
            strWhere = strWhere.Replace("FMATERIALNO", "TM.FNUMBER");
            strWhere = strWhere.Replace("FMATERIALNAME", "TML.FNAME");
            strWhere = strWhere.Replace("FLOT_TEXT", "TSE.FLOT_TEXT");


            if (strWhere != "")
            {
                strWhere = " AND " + strWhere;
            }
            return strWhere;
        }

        #endregion

        /// <summary>
        /// Feeds the group summaries enabled in Initialize. Subtotal rows sum quantity, auxiliary
        /// quantity, amount and cost amount.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> list = new List<SummaryField>();
            SummaryField item = new SummaryField("FREALQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FAUXUNITQTY", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            item = new SummaryField("FCOSTAMOUNT", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            list.Add(item);
            return list;
        }

    }
}
