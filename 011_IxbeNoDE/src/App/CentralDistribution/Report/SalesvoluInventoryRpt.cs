/*
 * Builds a report of stock available for sale for each stock organization and material. The figure
 * is current inventory less reserve locks, minus outstanding store order quantities, and
 * optionally minus stock whose expiry falls within a configured number of days.
 * BuilderReportSqlAndTempTable drives the flow. Search(ctx, filter) first fills FPDRemain through
 * SearchApplyGoods and sets IFDATE; each inventory row is then computed in base units and
 * bulk-inserted into tmpRptTbl. Search() converts those rows to the stock unit into tmpINVENTORY,
 * and a grouped SELECT INTO writes the report table before both temporary tables are dropped.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Transactions;

namespace IxbeNo.DE.App.CentralDistribution.Report
{
    [HotUpdate]
    [Description("即时库存可售量查询服务插件")]
    public class SalesvoluInventoryRpt : SysReportBaseService
    {
        /// <summary>
        /// Set from the IFEXPIRYDATE filter option each time Search(ctx, filter) runs. The row loop
        /// and BuildRptHeader read the value left by the latest run, so it decides both whether
        /// near-expiry stock is subtracted and whether its column is visible.
        /// </summary>
        bool IFDATE = false;
        /// <summary>
        /// Static, so the values written by InitSystemParams are shared by every instance of this
        /// report in the process; saleCountDay is the day threshold compared against days to expiry
        /// in the row loop.
        /// </summary>
        static bool bCountDay;
        static int saleCountDay;

        /// <summary>
        /// Reads both sale-day parameters for the current organization from the
        /// DE_SCMS_SystemParameter profile, with false and "0" as the fallbacks. It is called
        /// inside BuilderReportSqlAndTempTable before the row loop compares against saleCountDay.
        /// </summary>
        private void InitSystemParams()
        {
            long ctlOrg = this.Context.CurrentOrganizationInfo.ID;
            bCountDay = Convert.ToBoolean(IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetSystemProfile(this.Context, ctlOrg,
                                            "DE_SCMS_SystemParameter", "FChkSaleCountDay", false));
            saleCountDay = Convert.ToInt32(IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetSystemProfile(this.Context, ctlOrg,
                                            "DE_SCMS_SystemParameter", "FSaleCountDay", "0"));
        }

        /// <summary>
        /// 定义临时表
        /// </summary>
        string tmpRptTbl = string.Empty;
        /// <summary>
        /// Names come from CreateTmpTbl: tmpRptTbl holds one base-unit row per inventory record,
        /// and tmpINVENTORY holds the same rows converted to the stock unit. Both are dropped at
        /// the end of BuilderReportSqlAndTempTable.
        /// </summary>
        string tmpINVENTORY = string.Empty;

        /// <summary>
        /// Outstanding store order quantity keyed "orgId_materialId", rebuilt by SearchApplyGoods.
        /// The row loop removes a key once it is used, so each quantity is subtracted only once.
        /// </summary>
        private Dictionary<string, decimal> FPDRemain = new Dictionary<string, decimal>();

        public override void Initialize()
        {
            this.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue("即时库存可售量查询", this.Context.UserLocale.LCID);
            // Group summaries work with GetSummaryColumnInfo, which registers the four quantity
            // columns as SUM fields.
            this.ReportProperty.IsGroupSummary = true;
            base.Initialize();
            // Binds the quantity columns to FPRECISION so they display with the stock unit's
            // decimal places.
            SetDecimalControl();
        }


        /// <summary>
        /// Fills tableName for the platform. The order of steps matters: the temporary tables must
        /// exist before the bulk insert, and Search(ctx, filter) must run before the loop because
        /// it fills FPDRemain and sets IFDATE. InitSystemParams must also run before saleCountDay
        /// is compared, and Search() can only convert rows after they are in tmpRptTbl.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            base.BuilderReportSqlAndTempTable(filter, tableName);

            // 生成临时表
            CreateTmpTbl();

            FilterParameter filterParameter = filter.FilterParameter;

            // 生成临时表,将单据体、物料表、单位表数据关联后插入临时表

            string insertSQL = string.Format(this.KSQL_SEQ, GetSortString(filterParameter));
            // Returns one row per organization, material, expiry date and inventory record, with
            // the base quantity already reduced by reserve locks. It also fills FPDRemain and
            // IFDATE.
            DynamicObjectCollection datasOriginal = Search(this.Context, filter); // 取数

            // Column names match tmpRptTbl's CREATE TABLE, and the DataTable carries that table's
            // name, which BulkInserts uses as the target.
            DataTable dt = CreateTmpTable();
            //大批量插入，明显优化代码执行速度
            dt.BeginInit();
            InitSystemParams();
            // seq gives each row a distinct FID starting at 1. Search() keeps FID in both UNION
            // branches, so two rows with otherwise equal values are not collapsed by the UNION.
            int seq = 0;
            foreach (var row in datasOriginal)
            {
                seq++;
                DataRow dr = dt.NewRow();
                dr["FID"] = seq;
                if (row["OLName"] != null)
                {
                    dr["FSTOCKORGID"] = Convert.ToString(row["OLName"]);
                }
                if (row["MNUMBER"] != null)
                {
                    dr["FMATERIALNO"] = Convert.ToString(row["MNUMBER"]);
                }
                if (row["MNAME"] != null)
                {
                    dr["FMATERIALIDName"] = Convert.ToString(row["MNAME"]);
                }
                if (row["KCNAME"] != null)
                {
                    dr["FAUXUNITID"] = Convert.ToString(row["KCNAME"]);
                }
                dr["FMATERIALID"] = Convert.ToInt32(row["FMATERIALID"]);
                dr["FMASTERID"] = Convert.ToInt32(row["FMASTERID"]);
                dr["FBASEUNITID"] = Convert.ToInt32(row["FBASEUNITID"]);
                // inv is the lock-adjusted base quantity. It feeds the inventory column, the
                // near-expiry amount and the available amount.
                decimal inv = Convert.ToDecimal(row["FBASEQTY"]);
                dr["FINVENTRYQty"] = Convert.ToDecimal(row["FBASEQTY"]);

                //取门店订货量
                decimal pdRemainQty = 0;
                // The key matches only when the inventory's stock org equals the order's dispatch
                // org and the material IDs agree. Because the key is removed after use, a material
                // with several lots carries the order only on its first row. For example, lots of
                // 30 and 20 with 15 ordered give 15 and 20 available, which sum to 35 in the final
                // group-by. Orders for pairs with no inventory row never appear.
                if (FPDRemain != null && FPDRemain.Count > 0 && FPDRemain.ContainsKey(Convert.ToString(row["FORGID"]) + "_" + Convert.ToString(row["FMATERIALID"])))
                {
                    pdRemainQty = Convert.ToDecimal(FPDRemain[Convert.ToString(row["FORGID"]) + "_" + Convert.ToString(row["FMATERIALID"])]);
                    FPDRemain.Remove(Convert.ToString(row["FORGID"]) + "_" + Convert.ToString(row["FMATERIALID"]));
                }
                dr["FPDRemainQty"] = pdRemainQty;

                //临期天数=到期日期 - 当前日期
                long exp = 0;
                // exp is in whole days. Expiry dates in 1975 or earlier are treated as absent and
                // leave exp at 0; an expiry 10 days after today gives exp = 10.
                if (IFDATE)
                {
                    if (row["FEXPIRYDATE"] != null && Convert.ToDateTime(row["FEXPIRYDATE"]).Year > 1975)
                    {
                        exp = (Convert.ToDateTime(row["FEXPIRYDATE"])- DateTime.Now.Date).Days;
                    }
                }

                //剩余可售天数 - 临期天数<= 可售天数 剩余可售天数=库存-订货量 ，临期天数=到期日期 - 当前日期
                decimal FKSurplusFPeriodQty = 0;
                // The whole row quantity counts as near expiry when its expiry lies within
                // saleCountDay days, including lots already past expiry whose exp is negative.
                // With saleCountDay 15, a lot expiring in 10 days contributes all of inv, while
                // one expiring in 20 days contributes 0. The date check is repeated because rows
                // without a valid date keep exp at 0, which would otherwise pass the comparison.
                if (IFDATE && exp <= saleCountDay)
                {
                    if (row["FEXPIRYDATE"] != null && Convert.ToDateTime(row["FEXPIRYDATE"]).Year > 1975)
                    {
                        FKSurplusFPeriodQty = inv;
                    }
                }
                dr["FKSurplusFPeriodQty"] = FKSurplusFPeriodQty;

                // With the option on, available = inventory − order − near-expiry; otherwise,
                // inventory − order. For example, inv 30, order 15 and near-expiry 30 give −15,
                // and the negative value is stored as is.
                if (IFDATE)
                {
                    dr["FAvailableQty"] = (inv - pdRemainQty) - FKSurplusFPeriodQty;
                }
                else
                {
                    dr["FAvailableQty"] = (inv - pdRemainQty);
                }

                dt.Rows.Add(dr);
            }
            // Writes all computed rows into tmpRptTbl in one bulk operation.
            DBUtils.BulkInserts(this.Context, dt);


            // Converts the base-unit rows just inserted into stock units in tmpINVENTORY, so it
            // must come after the bulk insert.
            Search();
            // Sums the converted rows per org name, material number, material name (held in
            // FMATERIALID), unit name and precision. It adds the sequence column built from
            // KSQL_SEQ and the checked sort string, and creates tableName with SELECT INTO.
            string sqlsu = string.Format(@"select *,{0} into {1} from(
                                            SELECT FSTOCKORGID,FMATERIALNO,FMATERIALID,FAUXUNITID,sum(FINVENTRYQty) as FINVENTRYQty,sum(FPDRemainQty) as FPDRemainQty,sum(FKSurplusFPeriodQty) as FKSurplusFPeriodQty,sum(FAvailableQty) as FAvailableQty,FPRECISION
                                            from {2}  group by FSTOCKORGID,FMATERIALNO,FMATERIALID,FAUXUNITID,FPRECISION
                                            ) t1  ",
                insertSQL, tableName, tmpINVENTORY);
            //执行SQL
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            dbService.ExecuteDynamicObject(base.Context, sqlsu);

            //清除临时表,
            dbService.DeleteTemporaryTableName(this.Context, new string[] { this.tmpRptTbl, this.tmpINVENTORY });

        }

        /// <summary>
        /// Each comma-separated part must be a single identifier, optionally followed by ASC or
        /// DESC. "FMATERIALNO DESC,FSTOCKORGID" passes unchanged, while a part with any other
        /// character, such as a bracket or semicolon, makes the whole sort fall back to
        /// FSTOCKORGID. A null or empty sort also yields FSTOCKORGID, so only plain column names
        /// ever reach the SQL.
        /// </summary>
        private static string GetSortString(FilterParameter filterParameter)
        {
            string sort = filterParameter.SortString;
            if (string.IsNullOrEmpty(sort))
            {
                return "FSTOCKORGID";
            }
            foreach (string part in sort.Split(','))
            {
                if (!Regex.IsMatch(part, @"^\s*[A-Za-z_][A-Za-z0-9_]*(\s+(ASC|DESC))?\s*$", RegexOptions.IgnoreCase))
                {
                    return "FSTOCKORGID";
                }
            }
            return sort;
        }

        /// <summary>
        /// 创建临时表
        /// </summary>
        private void CreateTmpTbl()
        {
            // Creates both temporary tables under names issued by the platform; CreateTmpTable and
            // Search() depend on these column layouts.
            IDBService service = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            tmpRptTbl = service.CreateTemporaryTableName(this.Context);

            StringBuilder tmpInSql = new StringBuilder();
            tmpInSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpRptTbl));
            tmpInSql.AppendLine("FID INT,");
            tmpInSql.AppendLine("FSTOCKORGID VARCHAR(200),");
            tmpInSql.AppendLine("FMATERIALNO VARCHAR(200),");
            tmpInSql.AppendLine("FMATERIALID int,");
            tmpInSql.AppendLine("FMATERIALIDName VARCHAR(200),");
            tmpInSql.AppendLine("FAUXUNITID VARCHAR(200),");
            tmpInSql.AppendLine("FINVENTRYQty  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            tmpInSql.AppendLine("FPDRemainQty DECIMAL(23,10) NOT NULL DEFAULT(0),");
            tmpInSql.AppendLine("FKSurplusFPeriodQty DECIMAL(23,10) NOT NULL DEFAULT(0),");
            tmpInSql.AppendLine("FAvailableQty DECIMAL(23,10) NOT NULL DEFAULT(0),");
            tmpInSql.AppendLine("FMASTERID int NOT NULL DEFAULT(0),");
            tmpInSql.AppendLine("FBASEUNITID int NOT NULL DEFAULT(0) ");
            tmpInSql.AppendLine(");");

            // Each CREATE TABLE runs in its own RequiresNew scope that is completed at once, so
            // the table is committed apart from any transaction surrounding the report.
            using (KDTransactionScope transaction = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                service.ExecuteDynamicObject(base.Context, tmpInSql.ToString());
                transaction.Complete();
            }

            tmpINVENTORY = service.CreateTemporaryTableName(this.Context);
            tmpInSql = new StringBuilder();
            tmpInSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpINVENTORY));
            tmpInSql.AppendLine("FSTOCKORGID VARCHAR(200),");
            tmpInSql.AppendLine("FMATERIALNO VARCHAR(200),");
            // VARCHAR here, unlike the int column in tmpRptTbl, because Search() writes the
            // material name into this column.
            tmpInSql.AppendLine("FMATERIALID VARCHAR(200),");
            tmpInSql.AppendLine("FAUXUNITID VARCHAR(200),");
            tmpInSql.AppendLine("FINVENTRYQty  DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            tmpInSql.AppendLine("FPDRemainQty DECIMAL(23,10) NOT NULL DEFAULT(0),");
            tmpInSql.AppendLine("FKSurplusFPeriodQty DECIMAL(23,10) NOT NULL DEFAULT(0),");
            tmpInSql.AppendLine("FAvailableQty DECIMAL(23,10) NOT NULL DEFAULT(0),");
            tmpInSql.AppendLine("FPRECISION int NOT NULL DEFAULT(0)");
            tmpInSql.AppendLine(");");

            using (KDTransactionScope transaction = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                service.ExecuteDynamicObject(base.Context, tmpInSql.ToString());
                transaction.Complete();
            }

        }

        /// <summary>
        /// Builds the in-memory table handed to BulkInserts. It has no FPRECISION column, because
        /// Search() takes precision later from the stock unit.
        /// </summary>
        private DataTable CreateTmpTable()
        {
            DataTable dt = new DataTable(tmpRptTbl);
            DataColumn col = new DataColumn("FID", typeof(int));
            dt.Columns.Add(col);

            col = new DataColumn("FSTOCKORGID", typeof(string));
            dt.Columns.Add(col);

            col = new DataColumn("FMATERIALNO", typeof(string));
            dt.Columns.Add(col);

            col = new DataColumn("FMATERIALIDName", typeof(string));
            dt.Columns.Add(col);

            col = new DataColumn("FAUXUNITID", typeof(string));
            dt.Columns.Add(col);

            col = new DataColumn("FINVENTRYQty", typeof(decimal));
            dt.Columns.Add(col);

            col = new DataColumn("FPDRemainQty", typeof(decimal));
            dt.Columns.Add(col);

            col = new DataColumn("FKSurplusFPeriodQty", typeof(decimal));
            dt.Columns.Add(col);

            col = new DataColumn("FAvailableQty", typeof(decimal));
            dt.Columns.Add(col);

            col = new DataColumn("FMASTERID", typeof(int));
            dt.Columns.Add(col);

            col = new DataColumn("FBASEUNITID", typeof(int));
            dt.Columns.Add(col);

            col = new DataColumn("FMATERIALID", typeof(int));
            dt.Columns.Add(col);

            return dt;
        }

        /// <summary>
        /// 构建标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return BuildRptTitle(filter);
        }

        /// <summary>
        /// 报表列
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            return BuildRptHeader(filter);
        }

        /// <summary>
        /// 创建报表头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {

            ReportHeader header = new ReportHeader();
            header.AddChild("FSTOCKORGID", new LocaleValue("库存组织", this.Context.UserLocale.LCID));
            header.AddChild("FMATERIALNO", new LocaleValue("物料编码", this.Context.UserLocale.LCID));
            // Under the FMATERIALID key this column shows the material name, since tmpINVENTORY
            // stores the name in that column.
            header.AddChild("FMATERIALID", new LocaleValue("物料名称", this.Context.UserLocale.LCID));
            header.AddChild("FAUXUNITID", new LocaleValue("库存单位", this.Context.UserLocale.LCID));
            header.AddChild("FINVENTRYQty", new LocaleValue("库存量", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FPDRemainQty", new LocaleValue("门店订货量", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            // The near-expiry column is always added and only its visibility follows IFDATE, so
            // the column layout is the same either way.
            if (!IFDATE)
            {
                header.AddChild("FKSurplusFPeriodQty", new LocaleValue("保质期临期数量", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true).Visible = false;
            }
            else
            {
                header.AddChild("FKSurplusFPeriodQty", new LocaleValue("保质期临期数量", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true).Visible = true;
            }
            header.AddChild("FAvailableQty", new LocaleValue("剩余可售量", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            return header;
        }

        /// <summary>
        /// Titles are added only when organizations are selected. The org names are joined with
        /// ";", and the material range text comes from GetTitleScrope. With no org selection the
        /// result is empty, including the material range.
        /// </summary>
        public ReportTitles BuildRptTitle(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter as DynamicObject;
            ReportTitles titles = new ReportTitles();
            string strOrgName = "";
            if (GetDataByKey(customFilter, "OrgMul").Length > 0)
            {
                if (GetDataByKey(customFilter, "OrgMul").Length > 0)
                {
                    var oOrgs = customFilter["OrgMul"] as DynamicObjectCollection;
                    if (oOrgs != null && oOrgs.Count > 0)
                    {
                        foreach (var oOrg in oOrgs)
                        {
                            var oOrgmul = oOrg["OrgMul"] as DynamicObject;
                            if (strOrgName.Length > 0)
                            {
                                strOrgName += ";";
                            }
                            strOrgName += Convert.ToString(oOrgmul["Name"]);
                        }
                    }
                }

                titles.AddTitle("FOrgMulName", strOrgName);
                titles.AddTitle("FBeginMaterialName", GetTitleScrope(customFilter["BeginMaterialId"] as DynamicObject, customFilter["EndMaterialId"] as DynamicObject));
            }
            return titles;
        }

        /// <summary>
        /// Returns the value's string form, or an empty string when the object, the value or its
        /// text is null or blank. Callers use Length &gt; 0 as a presence test.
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
        /// With a from number 01 named X and a to number 09 named Y, the result is "01(X)--09(Y)".
        /// With only a from number it is "01(X)--", with only a to number "--09(Y)", and with
        /// neither "全部". The name part may be empty.
        /// </summary>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string result = string.Empty;
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                result += "--";
                result += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                result += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                result = "--";
                result += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                result = "全部";
            }
            return result;
        }

        /// <summary>
        /// SearchApplyGoods runs first, so FPDRemain is ready before any inventory row is
        /// processed.
        /// </summary>
        private DynamicObjectCollection Search(Context ctx, IRptParams filter)
        {
            SearchApplyGoods(ctx, filter);
            string sqlWhere = string.Empty;
            string materialWhere = string.Empty;
            DynamicObject customFilter = filter.FilterParameter.CustomFilter as DynamicObject;
            // Selected org IDs are joined into an IN list; the clause is placed in the org-name
            // join as {0}.
            if (GetDataByKey(customFilter, "OrgMul").Length > 0)
            {
                var oOrgs = customFilter["OrgMul"] as DynamicObjectCollection;
                if (oOrgs != null && oOrgs.Count > 0)
                {
                    StringBuilder oSb = new StringBuilder();
                    foreach (var oOrg in oOrgs)
                    {
                        if (oSb.Length > 0)
                        {
                            oSb.Append(",");
                        }
                        oSb.Append(oOrg["OrgMul_Id"]);
                    }
                    sqlWhere += string.Format(" AND TI.FSTOCKORGID IN ({0}) ", oSb);
                }
            }

            // An ID of "0" means no bound. Material numbers are quoted with single quotes doubled
            // and compared as strings, and the clause goes into the material join as {1}.
            if (customFilter["BeginMaterialId_id"].ToString() != "0")
            {
                materialWhere += string.Format(" AND M.FNUMBER >= '{0}' ", ((DynamicObject)customFilter["BeginMaterialId"])["Number"].ToString().Replace("'", "''"));
            }
            if (customFilter["EndMaterialId_id"].ToString() != "0")
            {
                materialWhere += string.Format(" AND M.FNUMBER <= '{0}' ", ((DynamicObject)customFilter["EndMaterialId"])["Number"].ToString().Replace("'", "''"));
            }

            // Compares against the string form of a bool, so only a true option sets IFDATE.
            if (customFilter["IFEXPIRYDATE"].ToString() == "True")
            {
                IFDATE = true;
            }
            else
            {
                IFDATE = false;
            }

            // Quantity is TI.FBASEQTY minus the summed reserve-lock quantity from link-type '4'
            // rows supplied by STK_Inventory, with no lock counted as 0. Inventory rows with zero
            // base quantity are excluded. Grouping includes the expiry date and inventory ID, so
            // separate lots stay separate rows. Names are taken in locale 2052.
            string sqls = string.Format(@"select OL.FNAME as OLName,OL.FORGID as FORGID,M.FNUMBER as MNUMBER,ML.FNAME as MNAME
                                        ,TUS.FNUMBER as KCNUMBER,TUL2.FNAME as KCNAME
                                        ,sum(TI.FBASEQTY - ISNULL(TSUB.FBASELOCKQTY,0)) as FBASEQTY
                                        ,MS.FEXPPERIOD,M.FMATERIALID,M.FMASTERID,TI.FBASEUNITID
                                        ,TSUB.FINVENTRYID,TI.FEXPIRYDATE
                                        from T_STK_INVENTORY TI 
                                        INNER JOIN T_ORG_ORGANIZATIONS O ON TI.FSTOCKORGID=O.FORGID --机构编码
                                        INNER JOIN T_ORG_ORGANIZATIONS_L OL ON TI.FSTOCKORGID=OL.FORGID AND OL.FLOCALEID=2052 {0} --机构名称
                                        INNER JOIN T_BD_MATERIAL M ON ( M.FMASTERID = TI.FMATERIALID AND (M.FUSEORGID = TI.FSTOCKORGID 
                                        OR EXISTS (SELECT 1 FROM T_META_BASEDATATYPE BT WHERE BT.FBASEDATATYPEID= 'BD_MATERIAL' AND BT.FSTRATEGYTYPE=1))) {1} --物料
                                        LEFT JOIN T_BD_MATERIAL_L ML ON M.FMATERIALID=ML.FMATERIALID AND ML.FLOCALEID=2052 --物料名称、规格型号
                                        LEFT JOIN t_BD_MaterialStock MS ON M.FMATERIALID = MS.FMATERIALID 
                                        LEFT JOIN T_BD_UNIT TUS ON MS.FSTOREUNITID= TUS.FUNITID
                                        LEFT JOIN T_BD_UNIT_L TUL2 ON TUS.FUNITID = TUL2.FUNITID AND TUL2.FLOCALEID = 2052
                                        --以下锁库和预留 
                                        left join (
                                        SELECT TLKE.FSUPPLYINTERID AS FINVENTRYID, SUM(TLKE.FBASEQTY) AS FBASELOCKQTY,
                                        SUM(TLKE.FSECQTY) AS FSECLOCKQTY 
                                        FROM T_PLN_RESERVELINKENTRY TLKE INNER JOIN T_PLN_RESERVELINK TLKH ON TLKE.FID = TLKH.FID
                                        WHERE TLKE.FSUPPLYFORMID = 'STK_Inventory' AND TLKE.FLINKTYPE = '4' 
                                        GROUP BY TLKE.FSUPPLYINTERID) TSUB ON TI.FID = TSUB.FINVENTRYID  where  TI.FBASEQTY <>0 
                                        GROUP BY OL.FNAME,OL.FORGID ,M.FNUMBER,ML.FNAME,M.FMATERIALID,TI.FEXPIRYDATE
                                        ,TUL2.FNAME,MS.FEXPPERIOD,TUS.FNUMBER,TSUB.FINVENTRYID,TUS.FNUMBER ,M.FMASTERID,TI.FBASEUNITID
                                        ", sqlWhere, materialWhere);

            return DBServiceHelper.ExecuteDynamicObject(this.Context, sqls);
        }

        /// <summary>
        /// Rewrites filter field names to the table aliases used in the Search(ctx, filter) query
        /// and prefixes " AND " when anything remains. The replacement is a plain substring
        /// replace.
        /// </summary>
        private string getAdvancedWhere(IRptParams filter)
        {
            string strWhere = "";

            //过滤条件   
            strWhere = filter.FilterParameter.FilterString.Trim();
            strWhere = strWhere.Replace("FSTOCKORGNUMBER", "O.FNUMBER");
            strWhere = strWhere.Replace("FSTOCKORGNAME", "OL.FNAME");
            strWhere = strWhere.Replace("FMATERIALNUMBER", "M.FNUMBER");
            strWhere = strWhere.Replace("FMATERIALNAME", "ML.FNAME");
            strWhere = strWhere.Replace("FAUXUNITNUMBER", "TUS.FNUMBER");
            strWhere = strWhere.Replace("FAUXUNITNAME", "TUL2.FNAME");
            if (strWhere != "")
            {
                strWhere = " AND " + strWhere;
            }

            return strWhere;
        }

        /// <summary>
        /// 取门店已订货的量： 对于订货已关闭的单据，按实际订货量计算。
        /// </summary>
        public void SearchApplyGoods(Context ctx, IRptParams filter)
        {
            // A new dictionary on each call ensures no quantities remain from an earlier run.
            FPDRemain = new Dictionary<string, decimal>();
            //过滤条件  
            DynamicObject customFilter = filter.FilterParameter.CustomFilter as DynamicObject;
            StringBuilder whereSb = new StringBuilder();
            // Filters on the dispatch org and the dispatch org's material number, which mirror the
            // stock org and material used as the key in the row loop.
            if (GetDataByKey(customFilter, "OrgMul").Length > 0)
            {
                var oOrgs = customFilter["OrgMul"] as DynamicObjectCollection;
                if (oOrgs != null && oOrgs.Count > 0)
                {
                    StringBuilder oSb = new StringBuilder();
                    foreach (var oOrg in oOrgs)
                    {
                        if (oSb.Length > 0)
                        {
                            oSb.Append(",");
                        }
                        oSb.Append(oOrg["OrgMul_Id"]);
                    }
                    whereSb.Append(string.Format(" AND t2.FDISPATCHORGIDDETAIL IN ({0}) ", oSb));
                }
            }

            if (customFilter["BeginMaterialId_id"].ToString() != "0")
            {
                whereSb.Append(string.Format(" AND M3.FNUMBER >= '{0}' ", ((DynamicObject)customFilter["BeginMaterialId"])["Number"].ToString().Replace("'", "''")));
            }
            if (customFilter["EndMaterialId_id"].ToString() != "0")
            {
                whereSb.Append(string.Format(" AND M3.FNUMBER <= '{0}' ", ((DynamicObject)customFilter["EndMaterialId"])["Number"].ToString().Replace("'", "''")));
            }


            // Only entries from bills with cancel status 'A', document status 'C', pay state not
            // '2' and entry terminate status not 'B' count, and only materials passing the
            // MaterialBase flags. Outstanding is apply minus delivery per entry. The applicant
            // org's material is mapped through its master ID to the dispatch org's material (M3).
            // The inner GROUP BY includes FENTRYID so each entry stays separate, and entries with
            // negative outstanding are dropped before summing per org and material.
            string sqls = string.Format(@"select FORGID,FMATERIALID,sum(FBASEQTY) as QTY from (
                                        select t2.FDISPATCHORGIDDETAIL as FORGID
                                        ,M3.FMATERIALID,
                                        t2.FAPPLYBASEQTY-t2.FDELIVERYBASEQTY as FBASEQTY
                                        from T_SCMS_ApplyGools t1
                                        left join T_SCMS_ApplyGoolsEntry t2 on t1.FID = t2.FID  
                                        INNER JOIN T_BD_MaterialBase MB ON MB.FMATERIALID=t2.FMATERIALID AND ((MB.FIsUnificationCD='0' AND MB.FIsDirectCD='0') OR MB.FIsUnificationCD='1') --统配否，直拨是 不参与计算 
                                        left JOIN T_BD_MATERIAL M1 ON  M1.FMATERIALID = t2.FMATERIALID and M1.FUSEORGID = t1.FAPPLICATIONORGID
                                        left JOIN T_BD_MATERIAL M3  ON  M3.FMASTERID = M1.FMASTERID   and M3.FUSEORGID = t2.FDISPATCHORGIDDETAIL
                                        LEFT JOIN T_BD_MATERIAL_L ML ON M3.FMATERIALID=ML.FMATERIALID AND ML.FLOCALEID=2052 --物料名称、规格型号
                                        LEFT JOIN t_BD_MaterialStock MS ON M3.FMATERIALID = MS.FMATERIALID 
                                        LEFT JOIN T_BD_UNIT TUS ON MS.FSTOREUNITID= TUS.FUNITID
                                        left join T_BD_UNITCONVERTRATE TUC on t2.FBASEUNITID = TUC.FDESTUNITID  and TUS.FUNITID = TUC.FCURRENTUNITID and TUC.FMATERIALID = M3.FMASTERID --转换率
                                        left join T_BD_UNITCONVERTRATE TUCS on TUS.FUNITID = TUCS.FUNITID --转换率
                                        where t1.FCANCELSTATUS='A' and  t1.FDOCUMENTSTATUS = 'C' and t1.FPAYSTATE<>'2' 
                                            AND t2.FMRPTERMINATESTATUS<>'B' {0} 
                                        GROUP BY t2.FDISPATCHORGIDDETAIL,M3.FMATERIALID 
                                        ,t2.FAPPLYBASEQTY,t2.FDELIVERYBASEQTY,t2.FENTRYID
                                        )tsum where FBASEQTY >=0
                                        GROUP BY FORGID,FMATERIALID  ", whereSb.ToString());

            DynamicObjectCollection dyc = DBServiceHelper.ExecuteDynamicObject(this.Context, sqls);
            if (dyc != null && dyc.Count > 0)
            {
                foreach (var dy in dyc)
                {
                    // Only positive totals are stored, and the first value wins for a repeated
                    // key. The key format must match the one built in the row loop.
                    if (!FPDRemain.ContainsKey(dy["FORGID"] + "_" + dy["FMATERIALID"]) && Convert.ToDecimal(dy["Qty"]) > 0)
                    {
                        FPDRemain.Add(Convert.ToString(Convert.ToString(dy["FORGID"]) + "_" + Convert.ToString(dy["FMATERIALID"])), Convert.ToDecimal(dy["Qty"]));
                    }
                }
            }

        }

        /// <summary>
        /// 数据转换
        /// </summary>
        public void Search()
        {
            // The user's locale ID is used for the unit-name join.
            String sinst = this.Context.UserLocale.LCID.ToString();
            // times converts base-unit quantities to the stock unit through e, the base unit of
            // the stock unit's group. The first branch uses rates from the row's base unit to e,
            // and the second uses rates stored from e to the row's base unit. For example, rates
            // base→e 1/1 and box→e 12/1 give times = (1*1)/(12*1) = 1/12, so 24 base becomes
            // ROUND(2, FPRECISION) = 2. Rates with FMATERIALID 0 or the material's master ID both
            // match. Rows with no matching rate in either branch are not inserted.
            string sqlInsert = string.Format(@"/*dialect*/
                                        INSERT INTO {0} 
                                        (FSTOCKORGID,FMATERIALNO,FMATERIALID,FAUXUNITID,FINVENTRYQty,FPDRemainQty,FKSurplusFPeriodQty,FAvailableQty,FPRECISION)
                                        select FSTOCKORGID,FMATERIALNO,FMATERIALIDName as FMATERIALID,FAUXUNITID
                                        ,ROUND(FINVENTRYQty * times, FPRECISION) as FINVENTRYQty
                                        ,ROUND(FPDRemainQty * times, FPRECISION) as FPDRemainQty
                                        ,ROUND(FKSurplusFPeriodQty * times, FPRECISION) as FKSurplusFPeriodQty
                                        ,ROUND(FAvailableQty * times, FPRECISION) as FAvailableQty
                                        ,FPRECISION
                                        from (
                                        select sst.FID,
                                        sst.FSTOCKORGID,sst.FMATERIALNO,sst.FMASTERID,sst.FMATERIALIDName,sst.FMATERIALID,sst.FAUXUNITID,sst.FINVENTRYQty,sst.FPDRemainQty,sst.FKSurplusFPeriodQty,sst.FAvailableQty
                                        ,cast(TBU.FConvertNumerator * TBU2.FConvertDenominator  as float) / (  TBU2.FConvertNumerator *  TBU.FConvertDenominator) times
                                        ,TU.FPRECISION
                                        from {1}  sst
                                        LEFT JOIN t_BD_MaterialStock TMS ON TMS.FMATERIALID = sst.FMATERIALID
                                        LEFT JOIN t_BD_Unit TU ON TU.FUNITID=TMS.FSTOREUNITID
                                        LEFT JOIN t_BD_Unit_L T27 ON TMS.FSTOREUNITID=T27.FUNITID AND T27.FLOCALEID = {2}
                                        INNER JOIN T_BD_UNIT e ON e.FUNITGROUPID IN (SELECT FUNITGROUPID FROM T_BD_UNIT WHERE FUNITID = TMS.FSTOREUNITID) AND e.FISBASEUNIT = 1
                                        INNER JOIN T_BD_UNITCONVERTRATE TBU ON e.FUNITID = TBU.FDestUnitId AND sst.FBASEUNITID = TBU.FCurrentUnitid AND (TBU.FMATERIALID = 0 OR TBU.FMATERIALID = sst.FMASTERID)
                                        INNER JOIN T_BD_UNITCONVERTRATE TBU2 ON e.FUNITID  = TBU2.FDestUnitId AND TMS.FSTOREUNITID = TBU2.FCurrentUnitid AND (TBU2.FMATERIALID = 0 OR TBU2.FMATERIALID = sst.FMASTERID)
                                        
                                        UNION
                                        select sst.FID,
                                       sst.FSTOCKORGID,sst.FMATERIALNO,sst.FMASTERID,sst.FMATERIALIDName,sst.FMATERIALID,sst.FAUXUNITID,sst.FINVENTRYQty,sst.FPDRemainQty,sst.FKSurplusFPeriodQty,sst.FAvailableQty
                                        ,cast(TBU.FConvertDenominator * TBU2.FConvertDenominator as float)/(TBU2.FConvertNumerator* TBU.FConvertNumerator) times
                                        ,TU.FPRECISION
                                        from {1} sst
                                        LEFT JOIN t_BD_MaterialStock TMS ON TMS.FMATERIALID = sst.FMATERIALID
                                        LEFT JOIN t_BD_Unit TU ON TU.FUNITID=TMS.FSTOREUNITID
                                        LEFT JOIN t_BD_Unit_L T27 ON TMS.FSTOREUNITID=T27.FUNITID AND T27.FLOCALEID = {2}
                                        INNER JOIN T_BD_UNIT e ON e.FUNITGROUPID IN (SELECT FUNITGROUPID FROM T_BD_UNIT WHERE FUNITID = TMS.FSTOREUNITID) AND e.FISBASEUNIT = 1
                                        INNER JOIN T_BD_UNITCONVERTRATE TBU ON sst.FBASEUNITID = TBU.FDestUnitId AND e.FUNITID = TBU.FCurrentUnitid AND (TBU.FMATERIALID = 0 OR TBU.FMATERIALID = sst.FMASTERID) 
                                        INNER JOIN T_BD_UNITCONVERTRATE TBU2 ON e.FUNITID  = TBU2.FDestUnitId AND TMS.FSTOREUNITID = TBU2.FCurrentUnitid AND (TBU2.FMATERIALID = 0 OR TBU2.FMATERIALID = sst.FMASTERID)
                                        
                                        ) mt ;
                                        ", tmpINVENTORY, tmpRptTbl, sinst);
            DBServiceHelper.ExecuteDynamicObject(this.Context, sqlInsert);

        }


        /// <summary>
        /// Adds SUM summaries for the four quantity columns to those the base service returns.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {

            List<SummaryField> lstSummary = base.GetSummaryColumnInfo(filter);
            lstSummary.Add(new SummaryField("FINVENTRYQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));
            lstSummary.Add(new SummaryField("FPDRemainQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));
            lstSummary.Add(new SummaryField("FAvailableQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));
            lstSummary.Add(new SummaryField("FKSurplusFPeriodQty", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM));
            return lstSummary;
        }

        /// <summary>
        /// 获取控制字段精度设置
        /// </summary>
        protected void SetDecimalControl()
        {
            // Each quantity column takes its decimal places from FPRECISION, which Search() fills
            // from the stock unit and the final SELECT INTO keeps in tableName.
            List<DecimalControlField> listPriceField = new List<DecimalControlField>();
            DecimalControlField moneyField = new DecimalControlField();
            moneyField.DecimalControlFieldName = "FINVENTRYQty";
            moneyField.ByDecimalControlFieldName = "FPRECISION";
            listPriceField.Add(moneyField);

            moneyField = new DecimalControlField();
            moneyField.DecimalControlFieldName = "FPDRemainQty";
            moneyField.ByDecimalControlFieldName = "FPRECISION";
            listPriceField.Add(moneyField);

            moneyField = new DecimalControlField();
            moneyField.DecimalControlFieldName = "FAvailableQty";
            moneyField.ByDecimalControlFieldName = "FPRECISION";
            listPriceField.Add(moneyField);

            moneyField = new DecimalControlField();
            moneyField.DecimalControlFieldName = "FKSurplusFPeriodQty";
            moneyField.ByDecimalControlFieldName = "FPRECISION";
            listPriceField.Add(moneyField);

            moneyField = new DecimalControlField();
            this.ReportProperty.DecimalControlFieldList = listPriceField;
        }
    }
}
