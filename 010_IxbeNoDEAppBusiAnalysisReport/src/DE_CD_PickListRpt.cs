/*
 * Builds a pick-list report from one of three source document types, either as a detail layout
 * (RptType "1") or as a summary layout. It writes SQL into database temporary tables and then
 * selects the result into the table the report platform supplies. BuilderReportSqlAndTempTable
 * reads the custom filter and branches, and both branches call GetWhere first; GetWhere fixes the
 * header/entry tables and column expressions that every later SQL fragment splices in. The detail
 * path pivots base-unit quantities into one column per receiving department, sized by DeptLength,
 * and converts them to each material's stock unit; the summary path totals per material, adds
 * inventory and stock-unit data and lets the platform sum the quantities. GetReportHeaders and
 * GetSummaryColumnInfo read RptType and DeptLength, so they depend on the fields this build step
 * leaves behind.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Transactions;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    [System.ComponentModel.Description("配送拣货报表服务器端插件")]
    [System.ComponentModel.DisplayName("配送拣货报表")]
    public class DE_CD_PickListRpt : DE_CD_PickListRptCommon
    {
        /// <summary>
        /// Turns group summaries on and sets the normal report type before base.Initialize runs.
        /// </summary>
        public override void Initialize()
        {
            base.ReportProperty.IsGroupSummary = true;
            base.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            base.Initialize();
        }

        /// <summary>
        /// Delegates to the inherited BuildRptTitle.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return BuildRptTitle(filter);
        }

        /// <summary>
        /// Delegates to BuildRptHeader, whose column set follows the RptType and DeptLength left by
        /// the last build.
        /// </summary>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            return BuildRptHeader(filter);
        }

        /// <summary>
        /// tableName is the destination table, which SetRptData or SetSumRptData creates through
        /// SELECT ... INTO.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            RptType = GetDataByKey(customFilter, "RptType");
            // PickOrgId_Id is parsed as Int64 and turned back into text, so StockOrgId holds a
            // plain number; later SQL splices it into the material FUSEORGID joins and the
            // inventory FSTOCKORGID join. Convert.ToInt64 of a null object yields 0.
            StockOrgId = Convert.ToInt64(customFilter["PickOrgId_Id"]).ToString();
            // Any RptType other than "1", including an empty one, takes the summary path.
            if(RptType == "1")
            {
                SetRptData(tableName, filter);
            }
            else 
            {
                SetSumRptData(tableName, filter);
            }
            
        }

        public override void CloseReport()
        {
            base.CloseReport();
        }

        public override void CloseReportInstance()
        {
            // The inherited DropTmpTbl runs before the base instance cleanup.
            DropTmpTbl();
            base.CloseReportInstance();
        }


        #region private method
        /// <summary>
        /// 注册汇总行所涉及的列信息
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // The detail layout registers no summary fields; its FDpt columns are text in the
            // staging table because that table also carries a row of department names.
            if (RptType == "1")
            {
                return null;
            }

            // In the summary layout the stock quantity, on-hand stock and base quantity are
            // summed; these names match columns selected into the result table by SetSumRptData
            // and declared as decimal in BuildRptHeader.
            List<SummaryField> list = new List<SummaryField>();
            SummaryField summary = new SummaryField("FQTY", BOSEnums.Enu_SummaryType.SUM);
            list.Add(summary);
            summary = new SummaryField("FInvStockQTY", BOSEnums.Enu_SummaryType.SUM);
            list.Add(summary);
            summary = new SummaryField("FBaseQty", BOSEnums.Enu_SummaryType.SUM);
            list.Add(summary);
            return list;
        }


        /// <summary>
        /// 获取sql
        /// </summary>
        /// <param name="strWhere">过滤条件</param>
        protected void GetRptDataSql(string strWhere)
        {
            // Drives the detail layout: it counts departments to size the pivot, creates both
            // staging tables, then fills them for each receiving organization with one header row
            // followed by converted quantity rows. strWhere comes from GetWhere and starts with "
            // where 1 = 1", so every fragment appended after it can begin with AND.
            StringBuilder sbSQLCreateTemp = new StringBuilder();
            StringBuilder sbSql = new StringBuilder();
            // sbSql is the shared FROM/JOIN clause for the department-count query, the
            // per-organization department query and InsertFullTableData. Every alias strWhere can
            // reference (INS, TBM, TMC, Org, Org_L and, for bill type "3", TBS) must be joined
            // here.
            sbSql.AppendLine(string.Format(" FROM {0} INS ", HEADTABLE));
            sbSql.AppendLine(string.Format(" INNER JOIN {0} INSE ON INS.FID=INSE.FID", ENTRYTABLE));
            sbSql.AppendLine(@" LEFT JOIN T_BD_MATERIAL TBM ON INSE.FMATERIALID = TBM.FMATERIALID");
            sbSql.AppendLine(string.Format(@" LEFT JOIN T_BD_MATERIAL_L TBM_L ON INSE.FMATERIALID = TBM_L.FMATERIALID AND TBM_L.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations Org ON {0}=Org.FORGID", RECORGID));
            sbSql.AppendLine(string.Format(@" LEFT JOIN T_ORG_Organizations_L Org_L ON Org.FORGID=Org_L.FORGID AND Org_L.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(" LEFT JOIN t_BD_MaterialBase TBMB ON TBM.FMATERIALID= TBMB.FMATERIALID");
            sbSql.AppendLine(@" LEFT JOIN T_BD_MATERIALCATEGORY TMC ON TBMB.FCATEGORYID = TMC.FCATEGORYID");
            sbSql.AppendLine(string.Format(@" LEFT JOIN T_BD_MATERIALCATEGORY_L TMC_L ON TBMB.FCATEGORYID = TMC_L.FCATEGORYID AND TMC_L.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(string.Format(@" LEFT JOIN T_BD_DEPARTMENT_L Dpt_L ON {0}=Dpt_L.FDEPTID AND Dpt_L.FLOCALEID = {1} ", RECDEPTID, Context.UserLocale.LCID.ToString()));
            // Supplier tables are joined only for purchase orders, the one bill type for which
            // getAdvancedWhere maps supplier fields instead of throwing.
            if (BillType == "3")
            {
                sbSql.AppendLine("LEFT JOIN t_BD_Supplier TBS ON INS.FSUPPLIERID = TBS.FSUPPLIERID ");
                sbSql.AppendLine(string.Format(@" LEFT JOIN T_BD_SUPPLIER_L TBS_L ON INS.FSUPPLIERID = TBS_L.FSUPPLIERID  AND TBS_L.FLOCALEID = {0} "
                    , Context.UserLocale.LCID.ToString()));
            }
            // The inner query takes distinct organization/department pairs and the outer query
            // counts departments per organization. Example: organization A received goods for
            // departments X, Y and Z and organization B only for X, giving counts 3 and 1.
            sbSQLCreateTemp.Append(@" SELECT FRECORGID,FSALEORGNAME,COUNT(1) AS number FROM ");
            sbSQLCreateTemp.Append(string.Format(@" ( SELECT DISTINCT {0} FRECORGID,Org_L.FNAME FSALEORGNAME,{1} FRECDEPTID,Dpt_L.FNAME FDPTNAME ", RECORGID, RECDEPTID));
            sbSQLCreateTemp.Append(sbSql.ToString());
            sbSQLCreateTemp.Append(strWhere);
            sbSQLCreateTemp.Append(" ) st GROUP BY FRECORGID,FSALEORGNAME ");
            StringBuilder sbLength = new StringBuilder();
            // MAX picks the largest count, 3 in that example, which becomes DeptLength: the number
            // of FDpt columns in both staging tables and in the report header. 0 is the fallback
            // given to ExecuteScalar.
            sbLength.Append(" SELECT max(number) AS dptAmount from (  ");
            sbLength.Append(sbSQLCreateTemp.ToString());
            sbLength.Append(" ) sst; ");
            DeptLength = DBUtils.ExecuteScalar<int>(Context, sbLength.ToString(), 0);

            // Both tables must be created after DeptLength is set, because their FDpt1..FDptN
            // column lists are generated from it.
            CreateTable();
            CreateFullTable();
            // With no department counted, the tables exist without FDpt columns and stay empty, so
            // SetRptData still has a table to select from.
            if (DeptLength == 0) 
            {
                return;
            }

            sbLength.Clear();
            sbLength.Append(sbSQLCreateTemp.ToString());
            // 只Order By未ID，方便后续报表头插入数据保持逻辑一致
            sbLength.Append(" ORDER BY FRECORGID ;");
            // Organizations are read in ID order, one row each with its name, and each one is
            // handled in its own pass below.
            DynamicObjectCollection saleOrgCollection = DBUtils.ExecuteDynamicObject(this.Context, sbLength.ToString());

            StringBuilder sbInsertGb = new StringBuilder();
            StringBuilder sbInsertFullGb = new StringBuilder();
            StringBuilder sbInsertHead = new StringBuilder();
            StringBuilder sbHeadData = new StringBuilder();
            StringBuilder sbTableHead = new StringBuilder();
            StringBuilder sbSqlCase = new StringBuilder();
            foreach (DynamicObject dr in saleOrgCollection)
            {
                // The builders are reused across organizations, so each pass clears them all
                // before appending.
                sbLength.Clear();
                sbInsertGb.Clear();
                sbInsertFullGb.Clear();
                sbInsertHead.Clear();
                sbHeadData.Clear();
                sbTableHead.Clear();
                sbSqlCase.Clear();
                sbInsertHead.Append(string.Format("INSERT INTO {0} ( ", tmpRptGbTbl));
                sbInsertGb.Append(string.Format("INSERT INTO {0} ( ", tmpRptGbTbl));
                sbInsertFullGb.Append(string.Format("INSERT INTO {0} ( ", tmpFullRptTbl));
                string saleName = dr["FSALEORGNAME"].ToString();
                // Departments of this organization are ordered by name, and position i becomes
                // column FDpt(i+1), so header names and pivot CASE expressions line up by index.
                // An organization with fewer departments than DeptLength leaves the higher FDpt
                // columns at their defaults.
                sbLength.Append(string.Format(" SELECT DISTINCT {0} FRECDEPTID,Dpt_L.FNAME FDPTNAME ", RECDEPTID));
                sbLength.Append(sbSql.ToString());
                sbLength.Append(strWhere);
                sbLength.Append(string.Format(" AND {0} = {1}", RECORGID, dr["FRECORGID"].ToString()));
                sbLength.Append(" ORDER BY FDPTNAME; ");
                DynamicObjectCollection dptCollection = DBUtils.ExecuteDynamicObject(this.Context, sbLength.ToString());
                if(dptCollection.Count() != 0)
                {
                    sbInsertHead.Append("FSALEORGNAME");
                    sbInsertGb.Append("FSALEORGID,FSALEORGNAME,FmasterId,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPEID,FMATERIALTYPENAME,FSTOREUNITID,FSTOREUNITNAME");
                    sbInsertFullGb.Append("FSALEORGID,FSALEORGNAME,FmasterId,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPEID,FMATERIALTYPENAME,FBASEUNITID");
                    // The organization name is written as an SQL literal with single quotes
                    // doubled; department names below get the same treatment.
                    sbHeadData.Append("'" + saleName.Replace("'", "''") + "'");
                    for (int i = 0; i < dptCollection.Count(); i++)
                    {
                        // A department with no localized name gets a fixed label, so its header
                        // cell is not blank.
                        if (ObjectUtils.IsNullOrEmpty(dptCollection[i]["FDPTNAME"]))
                        {
                            dptCollection[i]["FDPTNAME"] = "门店数量";
                        }
                        sbInsertHead.Append(",FDpt" + (i + 1));
                        sbInsertGb.Append(",FDpt" + (i + 1));
                        sbInsertFullGb.Append(",FDpt" + (i + 1));
                        sbHeadData.Append(",'" + dptCollection[i]["FDPTNAME"].ToString().Replace("'", "''") + "'");
                        // Each CASE expression sums only its department's rows from the grouped
                        // subquery. With departments 101 and 205 found, FDpt1 sums rows where
                        // FRECDEPTID=101 and FDpt2 rows where it is 205, and ISNULL turns a
                        // department with no rows for a material into 0.
                        sbSqlCase.Append(string.Format(",ISNULL(sum(case when FRECDEPTID={0} then FBASICQTY end),0) as FDpt" + (i + 1), Convert.ToInt64(dptCollection[i]["FRECDEPTID"])));
                    }

                    sbLength.Clear();
                    // One batch per organization runs three steps in this order: fill the full
                    // table with base-unit quantities, add the header row to the staging table,
                    // then convert the full table into stock units and truncate it. The conversion
                    // reads what the first step wrote, and the truncate leaves the full table
                    // empty for the next organization.
                    sbLength.Append(InsertFullTableData(sbInsertFullGb, sbSqlCase, sbSql, strWhere, dr["FRECORGID"].ToString()));
                    sbLength.Append(InsertTableHead(sbInsertHead, sbHeadData));
                    sbLength.Append(InsertTableData(sbInsertGb, dptCollection.Count()));
                    List<SqlObject> sqlObjects = new List<SqlObject>();
                    sqlObjects.Add(new SqlObject(sbLength.ToString(), new List<SqlParam>() { }));
                    DBUtils.ExecuteBatch(base.Context, sqlObjects);
                    sqlObjects.Clear();  
                }
            }
        }

        private StringBuilder InsertFullTableData(StringBuilder sbInsertFullData, StringBuilder sbSqlCase, StringBuilder sbFrom, string strWhere, string orgId)
        {
            // Builds an INSERT ... SELECT into the full table. The inner query sums FBASEUNITQTY
            // per organization, department, material and base unit; the outer query drops the
            // department from the grouping while the CASE list in sbSqlCase spreads each
            // department's sum into its FDpt column. FBASEUNITID is selected before the CASE
            // columns to match the insert column order built in GetRptDataSql.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(sbInsertFullData.ToString());
            sb.AppendLine(" ) SELECT FRECORGID,FSALEORGNAME, ");
            sb.AppendLine(" FMASTERID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL, ");
            sb.AppendLine(" FMATERIALTYPEID,FMATERIALTYPENAME,FBASEUNITID " + sbSqlCase);
            sb.AppendLine(" from ( ");
            sb.AppendLine(string.Format(" SELECT {0} FRECORGID,Org_L.FNAME FSALEORGNAME,{1} FRECDEPTID, ",RECORGID, RECDEPTID));
            sb.AppendLine(" TBM.FMASTERID,TBM.FNUMBER FMATERIALNO,TBM_L.FNAME FMATERIALNAME,TBM_L.FSPECIFICATION FMATERIALMODEL, ");
            sb.AppendLine(" TBMB.FCATEGORYID FMATERIALTYPEID,TMC_L.FName FMATERIALTYPENAME,INSE.FBASEUNITID, ");
            sb.AppendLine(" SUM(INSE.FBASEUNITQTY) FBASICQTY ");
            sb.Append(sbFrom.ToString());
            sb.AppendLine(strWhere);
            // orgId limits this insert to the organization handled in the caller's current pass.
            sb.AppendLine(string.Format(" and {0} = {1} ", RECORGID, orgId));
            sb.AppendLine(string.Format(" GROUP BY {0},Org_L.FNAME,{1}, ", RECORGID, RECDEPTID));
            sb.AppendLine(" TBM.FMASTERID,TBM.FNUMBER,TBM_L.FNAME,TBM_L.FSPECIFICATION, ");
            sb.AppendLine(" TBMB.FCATEGORYID,TMC_L.FName,INSE.FBASEUNITID ");
            sb.AppendLine(" ) st  ");
            sb.AppendLine(" group by  FRECORGID,FSALEORGNAME, ");
            sb.AppendLine(" FMASTERID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL, ");
            sb.AppendLine(" FMATERIALTYPEID,FMATERIALTYPENAME,FBASEUNITID ");
            sb.AppendLine(" order BY FSALEORGNAME,FMATERIALNAME ;");

            return sb;
        }

        private StringBuilder InsertTableHead(StringBuilder sbInsertHead, StringBuilder sbHead)
        {
            // Builds a single-row INSERT of the organization name and department names into the
            // staging table. Its other columns take their defaults, so FmasterId is 0, and in
            // SetRptData's ordering by FSALEORGNAME then FmasterId it comes before that
            // organization's rows with positive master ids.
            StringBuilder sb = new StringBuilder();
            sb.Append(sbInsertHead.ToString());
            sb.Append(" ) Values ( ");
            sb.Append(sbHead + " ); ");
            return sb;
        }

        // 最终插入数据逻辑，先插入信息至全量表(有基本数量)，在整合为单位(库存)下的数量
        private StringBuilder InsertTableData(StringBuilder sbInsertData, int DeptCount)
        {          
            // Converts each full-table row from its base unit into the stock unit the material has
            // under the organization in StockOrgId, and inserts one fstoreqty column per
            // department into the staging table. Materials with no stock unit there, or with no
            // matching conversion rows, drop out through the INNER JOINs.
            string localId = Context.UserLocale.LCID.ToString();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(sbInsertData.ToString());
            sb.AppendLine(" ) SELECT FSALEORGID,FSALEORGNAME,FMASTERID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPEID,FMATERIALTYPENAME,FSTOREUNITID,fstoreunitname ");
            for (int i = 1; i <= DeptCount; i++)
            {
                // Each department quantity is multiplied by times and rounded to the stock unit's
                // FPRECISION, and a result of 0 is stored as NULL so the cell shows blank. With
                // DeptCount 2 this emits fstoreqty1 and fstoreqty2, lining up with FDpt1 and FDpt2
                // in the insert column list.
                sb.AppendLine(string.Format(" ,(case when ROUND(FDpt{0} * times, FPRECISION)=0 then null else ROUND(FDpt{0} * times, FPRECISION) end) fstoreqty{0}", i));
            }

            sb.AppendLine(" from( ");
            // 物料->库存信息的单位 <= 基本单位
            sb.AppendLine(" SELECT sst.FSALEORGID,FSALEORGNAME, sst.FMASTERID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL, ");
            sb.AppendLine(" FMATERIALTYPEID,FMATERIALTYPENAME,TMS.FSTOREUNITID,T27.FNAME FSTOREUNITNAME, ");
            // In this branch TBU converts the document's base unit into e and TBU2 converts the
            // stock unit into e, so times multiplies by TBU's ratio and divides by TBU2's.
            // Example: TBU numerator 1 and denominator 1 with TBU2 numerator 12 and denominator 1
            // gives times 1 * (1/12), turning 24 into 2.
            sb.AppendLine(" (TBU.FConvertNumerator / TBU.FConvertDenominator) * (TBU2.FConvertDenominator / TBU2.FConvertNumerator) times, TU.FPRECISION ");

            for (int i = 1; i <= DeptCount; i++)
            {
                sb.AppendLine(" ,sst.FDpt" + i);
            }
            sb.AppendLine(string.Format(" FROM {0} sst  ", tmpFullRptTbl));
            // TBM is looked up again by master id under StockOrgId, so the stock unit and its
            // precision come from that organization's material record rather than the one on the
            // document row.
            sb.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIAL TBM ON sst.FMASTERID = TBM.FMASTERID AND TBM.FUSEORGID = {0}",  StockOrgId));
            sb.AppendLine(" LEFT JOIN t_BD_MaterialStock TMS ON TBM.FMATERIALID = TMS.FMATERIALID  ");
            sb.AppendLine(" LEFT JOIN t_BD_Unit TU ON TU.FUNITID=TMS.FSTOREUNITID ");
            sb.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L T27 ON TMS.FSTOREUNITID=T27.FUNITID AND T27.FLOCALEID = {0} ", localId));
            // e is the unit flagged FISBASEUNIT in the stock unit's unit group; both conversions
            // pass through it.
            sb.AppendLine(" INNER JOIN T_BD_UNIT e ON e.FUNITGROUPID IN (SELECT FUNITGROUPID FROM T_BD_UNIT WHERE FUNITID = TMS.FSTOREUNITID) AND e.FISBASEUNIT = 1 ");
            // A rate row with FMATERIALID 0 applies to every material. If a material-specific
            // rate also matches, only the material-specific rate is used.
            sb.AppendLine(" INNER JOIN T_BD_UNITCONVERTRATE TBU ON e.FUNITID = TBU.FDestUnitId AND sst.FBASEUNITID = TBU.FCurrentUnitid AND (TBU.FMATERIALID = sst.FMASTERID OR (TBU.FMATERIALID = 0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE R1 WHERE R1.FDestUnitId = TBU.FDestUnitId AND R1.FCurrentUnitid = TBU.FCurrentUnitid AND R1.FMATERIALID = sst.FMASTERID))) ");
            sb.AppendLine(" INNER JOIN T_BD_UNITCONVERTRATE TBU2 ON e.FUNITID  = TBU2.FDestUnitId AND TMS.FSTOREUNITID = TBU2.FCurrentUnitid AND (TBU2.FMATERIALID = sst.FMASTERID OR (TBU2.FMATERIALID = 0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE R2 WHERE R2.FDestUnitId = TBU2.FDestUnitId AND R2.FCurrentUnitid = TBU2.FCurrentUnitid AND R2.FMATERIALID = sst.FMASTERID))) ");
            // The second branch covers rates stored the other way round, with e as the current
            // unit and the document's base unit as the destination, so TBU's ratio is inverted in
            // times. UNION removes rows that both branches produce identically.
            sb.AppendLine(" UNION SELECT sst.FSALEORGID,FSALEORGNAME,sst.FMASTERID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL, ");
            sb.AppendLine(" FMATERIALTYPEID,FMATERIALTYPENAME, TMS.FSTOREUNITID,T27.FNAME FSTOREUNITNAME, ");
            sb.AppendLine(" (TBU.FConvertDenominator / TBU.FConvertNumerator) * (TBU2.FConvertDenominator / TBU2.FConvertNumerator) times, TU.FPRECISION ");
            for (int i = 1; i <= DeptCount; i++)
            {
                sb.AppendLine(" ,sst.FDpt" + i);
            }
            sb.AppendLine(string.Format(" FROM {0} sst  ", tmpFullRptTbl));
            sb.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIAL TBM ON sst.FMASTERID = TBM.FMASTERID AND TBM.FUSEORGID = {0}", StockOrgId));
            sb.AppendLine(" LEFT JOIN t_BD_MaterialStock TMS ON TBM.FMATERIALID = TMS.FMATERIALID  ");
            sb.AppendLine(" LEFT JOIN t_BD_Unit TU ON TU.FUNITID=TMS.FSTOREUNITID ");
            sb.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L T27 ON TMS.FSTOREUNITID=T27.FUNITID AND T27.FLOCALEID = {0} ", localId));
            sb.AppendLine(" INNER JOIN T_BD_UNIT e ON e.FUNITGROUPID IN (SELECT FUNITGROUPID FROM T_BD_UNIT WHERE FUNITID = TMS.FSTOREUNITID) AND e.FISBASEUNIT = 1 ");
            sb.AppendLine(" INNER JOIN T_BD_UNITCONVERTRATE TBU ON sst.FBASEUNITID = TBU.FDestUnitId AND e.FUNITID = TBU.FCurrentUnitid AND (TBU.FMATERIALID = sst.FMASTERID OR (TBU.FMATERIALID = 0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE R1 WHERE R1.FDestUnitId = TBU.FDestUnitId AND R1.FCurrentUnitid = TBU.FCurrentUnitid AND R1.FMATERIALID = sst.FMASTERID))) ");
            sb.AppendLine(" INNER JOIN T_BD_UNITCONVERTRATE TBU2 ON e.FUNITID  = TBU2.FDestUnitId AND TMS.FSTOREUNITID = TBU2.FCurrentUnitid AND (TBU2.FMATERIALID = sst.FMASTERID OR (TBU2.FMATERIALID = 0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE R2 WHERE R2.FDestUnitId = TBU2.FDestUnitId AND R2.FCurrentUnitid = TBU2.FCurrentUnitid AND R2.FMATERIALID = sst.FMASTERID))) ) mt");
            // 插入之后清空在进行操作
            sb.AppendLine(string.Format(" TRUNCATE TABLE {0} ;", tmpFullRptTbl));

            return sb;
        }

        // 全量数据表，只查询基本单位下的求和信息
        private StringBuilder InsertFullSumTableData(string strWhere)
        {
            // Fills the summary full table with one row per material. The inner query sums
            // FBASEUNITQTY by material and base unit under strWhere; the outer query adds the
            // material's inventory base quantity in StockOrgId, with ISNULL giving 0 when no
            // inventory row matches. Supplier tables are joined for bill type "3" because strWhere
            // can name TBS aliases.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format(" INSERT INTO {0} ", tmpFullRptTbl));
            // The insert lists nine columns: st.* supplies the first eight, ending with FBASICQTY
            // into FBaseQty, and the inventory sum fills FInvStockBaseQty.
            sb.AppendLine(" ( FmasterId,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPEID,FMATERIALTYPENAME,FBASEUNITID,FBASEQTY,FInvStockBaseQty) ");
            // ISNULL(SUM(TSI.FBASEQTY), 0) 库存单位 > 基本单位 不存在首行换算
            sb.AppendLine(" SELECT st.*,ISNULL(SUM(TSI.FBASEQTY),0) FROM (");
            // 基本数量
            sb.AppendLine(" SELECT TBM.FMASTERID,TBM.FNUMBER FMATERIALNO,TBM_L.FNAME FMATERIALNAME,TBM_L.FSPECIFICATION FMATERIALMODEL,  ");
            sb.AppendLine(" TBMB.FCATEGORYID FMATERIALTYPEID,TMC_L.FName FMATERIALTYPENAME,INSE.FBASEUNITID,  ");
            sb.AppendLine(" SUM(INSE.FBASEUNITQTY) FBASICQTY  ");
            sb.AppendLine(string.Format(" FROM {0} INS  ", HEADTABLE));
            sb.AppendLine(string.Format(" INNER JOIN {0} INSE ON INS.FID=INSE.FID ", ENTRYTABLE));
            sb.AppendLine(" LEFT JOIN T_BD_MATERIAL TBM ON INSE.FMATERIALID = TBM.FMATERIALID ");
            sb.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIAL_L TBM_L ON INSE.FMATERIALID = TBM_L.FMATERIALID AND TBM_L.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sb.AppendLine(" LEFT JOIN t_BD_MaterialBase TBMB ON TBM.FMATERIALID= TBMB.FMATERIALID ");
            sb.AppendLine(" LEFT JOIN T_BD_MATERIALCATEGORY TMC ON TBMB.FCATEGORYID = TMC.FCATEGORYID ");
            sb.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIALCATEGORY_L TMC_L ON TBMB.FCATEGORYID = TMC_L.FCATEGORYID AND TMC_L.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            sb.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations Org ON {0}=Org.FORGID", RECORGID));
            sb.AppendLine(string.Format(" LEFT JOIN T_ORG_Organizations_L Org_L ON Org.FORGID=Org_L.FORGID AND Org_L.FLOCALEID = {0} ", Context.UserLocale.LCID.ToString()));
            if (BillType == "3")
            {
                sb.AppendLine("LEFT JOIN t_BD_Supplier TBS ON INS.FSUPPLIERID = TBS.FSUPPLIERID ");
                sb.AppendLine(string.Format(@" LEFT JOIN T_BD_SUPPLIER_L TBS_L ON INS.FSUPPLIERID = TBS_L.FSUPPLIERID  AND TBS_L.FLOCALEID = {0} "
                    , Context.UserLocale.LCID.ToString()));
            }
            sb.AppendLine(strWhere);
            sb.AppendLine(" GROUP BY TBM.FMASTERID,TBM.FNUMBER,TBM_L.FNAME,TBM_L.FSPECIFICATION,  ");
            sb.AppendLine(" TBMB.FCATEGORYID,TMC_L.FName,INSE.FBASEUNITID )st ");

            // 库存数量
            sb.AppendLine(string.Format(" LEFT JOIN t_stk_inventory TSI ON TSI.FMATERIALID = st.FMASTERID AND TSI.FSTOCKORGID = {0} ", StockOrgId));
            // FBASICQTY is grouped on because the inner query has already aggregated it, and it
            // passes through unchanged.
            sb.AppendLine(" GROUP BY st.FMASTERID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPEID,FMATERIALTYPENAME,st.FBASEUNITID,FBASICQTY;");
            return sb;
        }
        /// <summary>
        /// 插入汇总数据
        /// </summary>
        private StringBuilder InsertSumTableData()
        {
            // Converts the summary full table into the staging summary table in stock units. It
            // adds the production workshop from t_BD_MaterialProduce as the department, safety and
            // minimum stock from the material's stock data, and the precisions of the stock and
            // base units. Both quantities use the same times factor and are not rounded; the
            // precisions are stored in FQtyDecimal and FBaseQtyDecimal instead.
            string localId = Context.UserLocale.LCID.ToString();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(" INSERT INTO {0} ",tmpRptGbTbl));
            // Order must match the select list below: FWORKSHOPID fills FDPTID, fstoreqty fills
            // FQTY, and FSAFESTOCK and FMINSTOCK fill FSafeQTY and FLowstQTY.
            sb.AppendLine(" (FDPTID,FDPTNAME,FmasterId,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPEID,FMATERIALTYPENAME,FSTOREUNITID,FSTOREUNITNAME,FQTY,FInvStockQTY,FSafeQTY,FLowstQTY,FBASEUNITID,FBaseUNITNAME,FBASEQTY,FQtyDecimal,FBaseQtyDecimal) ");
            sb.AppendLine(" SELECT FWORKSHOPID,FNAME,FMASTERID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPEID,FMATERIALTYPENAME,");
            sb.AppendLine(" FSTOREUNITID,fstoreunitname,fbaseqty * times AS fstoreqty,FInvStockBaseQty* times AS FInvStockQTY,FSAFESTOCK,FMINSTOCK,FBaseUnitId,FBaseUnitName,fbaseqty,FPRECISION,BaseQtyDecimal");
            sb.AppendLine(" from( ");
            sb.AppendLine(" SELECT TMP.FWORKSHOPID,Dpt_L.FNAME, sst.FMASTERID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPEID,FMATERIALTYPENAME,");
            sb.AppendLine(" TMS.FSTOREUNITID,T27.FNAME FSTOREUNITNAME,TMS.FSAFESTOCK,TMS.FMINSTOCK,sst.FBaseUnitId,T28.FNAME AS FBaseUnitName,sst.fbaseqty,FInvStockBaseQty,");
            // Same factor as in InsertTableData: multiply by TBU's ratio from the document base
            // unit to e, then divide by TBU2's ratio from the stock unit to e.
            sb.AppendLine(" (TBU.FConvertNumerator / TBU.FConvertDenominator) * (TBU2.FConvertDenominator / TBU2.FConvertNumerator) times,TU.FPRECISION,TU2.FPRECISION as BaseQtyDecimal");
            sb.AppendLine(string.Format(" FROM {0} sst  ", tmpFullRptTbl));
            sb.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIAL TBM ON sst.FMASTERID = TBM.FMASTERID AND TBM.FUSEORGID = {0}", StockOrgId));
            sb.AppendLine(" LEFT JOIN t_BD_MaterialStock TMS ON TBM.FMATERIALID = TMS.FMATERIALID  ");
            // The workshop comes from the production data of the material under StockOrgId; a
            // material without one keeps a null FDptID, which that nullable column accepts.
            sb.AppendLine(" LEFT JOIN t_BD_MaterialProduce TMP ON TBM.FMATERIALID = TMP.FMATERIALID ");
            sb.AppendLine(" LEFT JOIN t_BD_Unit TU ON TU.FUNITID=TMS.FSTOREUNITID ");
            sb.AppendLine(" LEFT JOIN t_BD_Unit TU2 ON TU2.FUNITID=sst.FBaseUnitId ");
            sb.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L T27 ON TMS.FSTOREUNITID=T27.FUNITID AND T27.FLOCALEID = {0} ", localId));
            sb.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L T28 ON sst.FBaseUNITID=T28.FUNITID AND T28.FLOCALEID = {0} ", localId));
            sb.AppendLine(string.Format(" LEFT JOIN T_BD_DEPARTMENT_L Dpt_L ON TMP.FWORKSHOPID=Dpt_L.FDEPTID AND Dpt_L.FLOCALEID = {0} ", localId));
            // Both branches join the rate table as InsertTableData does, the second one with TBU's
            // direction reversed and its ratio inverted.
            sb.AppendLine(" INNER JOIN T_BD_UNIT e ON e.FUNITGROUPID IN (SELECT FUNITGROUPID FROM T_BD_UNIT WHERE FUNITID = TMS.FSTOREUNITID) AND e.FISBASEUNIT = 1 ");
            sb.AppendLine(" INNER JOIN T_BD_UNITCONVERTRATE TBU ON e.FUNITID = TBU.FDestUnitId AND sst.FBASEUNITID = TBU.FCurrentUnitid AND (TBU.FMATERIALID = sst.FMASTERID OR (TBU.FMATERIALID = 0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE R1 WHERE R1.FDestUnitId = TBU.FDestUnitId AND R1.FCurrentUnitid = TBU.FCurrentUnitid AND R1.FMATERIALID = sst.FMASTERID))) ");
            sb.AppendLine(" INNER JOIN T_BD_UNITCONVERTRATE TBU2 ON e.FUNITID  = TBU2.FDestUnitId AND TMS.FSTOREUNITID = TBU2.FCurrentUnitid AND (TBU2.FMATERIALID = sst.FMASTERID OR (TBU2.FMATERIALID = 0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE R2 WHERE R2.FDestUnitId = TBU2.FDestUnitId AND R2.FCurrentUnitid = TBU2.FCurrentUnitid AND R2.FMATERIALID = sst.FMASTERID))) ");

                             
            sb.AppendLine(" Union SELECT TMP.FWORKSHOPID,Dpt_L.FNAME, sst.FMASTERID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALTYPEID,FMATERIALTYPENAME,");
            sb.AppendLine(" TMS.FSTOREUNITID,T27.FNAME FSTOREUNITNAME,TMS.FSAFESTOCK,TMS.FMINSTOCK,sst.FBaseUnitId,T28.FNAME AS FBaseUnitName,sst.fbaseqty,FInvStockBaseQty,");
            sb.AppendLine(" (TBU.FConvertDenominator / TBU.FConvertNumerator) * (TBU2.FConvertDenominator / TBU2.FConvertNumerator) times,TU.FPRECISION,TU2.FPRECISION as BaseQtyDecimal ");
            sb.AppendLine(string.Format(" FROM {0} sst  ", tmpFullRptTbl));
            sb.AppendLine(string.Format(" LEFT JOIN T_BD_MATERIAL TBM ON sst.FMASTERID = TBM.FMASTERID AND TBM.FUSEORGID = {0}",  StockOrgId));
            sb.AppendLine(" LEFT JOIN t_BD_MaterialStock TMS ON TBM.FMATERIALID = TMS.FMATERIALID  ");
            sb.AppendLine(" LEFT JOIN t_BD_MaterialProduce TMP ON TBM.FMATERIALID = TMP.FMATERIALID ");
            sb.AppendLine(" LEFT JOIN t_BD_Unit TU ON TU.FUNITID=TMS.FSTOREUNITID ");
            sb.AppendLine(" LEFT JOIN t_BD_Unit TU2 ON TU2.FUNITID=sst.FBaseUnitId ");
            sb.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L T27 ON TMS.FSTOREUNITID=T27.FUNITID AND T27.FLOCALEID = {0} ", localId));
            sb.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L T28 ON sst.FBaseUNITID=T28.FUNITID AND T28.FLOCALEID = {0} ", localId));
            sb.AppendLine(string.Format(" LEFT JOIN T_BD_DEPARTMENT_L Dpt_L ON TMP.FWORKSHOPID=Dpt_L.FDEPTID AND Dpt_L.FLOCALEID = {0} ", localId));
            sb.AppendLine(" INNER JOIN T_BD_UNIT e ON e.FUNITGROUPID IN (SELECT FUNITGROUPID FROM T_BD_UNIT WHERE FUNITID = TMS.FSTOREUNITID) AND e.FISBASEUNIT = 1 ");
            sb.AppendLine(" INNER JOIN T_BD_UNITCONVERTRATE TBU ON sst.FBASEUNITID = TBU.FDestUnitId AND e.FUNITID = TBU.FCurrentUnitid AND (TBU.FMATERIALID = sst.FMASTERID OR (TBU.FMATERIALID = 0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE R1 WHERE R1.FDestUnitId = TBU.FDestUnitId AND R1.FCurrentUnitid = TBU.FCurrentUnitid AND R1.FMATERIALID = sst.FMASTERID))) ");
            sb.AppendLine(" INNER JOIN T_BD_UNITCONVERTRATE TBU2 ON e.FUNITID  = TBU2.FDestUnitId AND TMS.FSTOREUNITID = TBU2.FCurrentUnitid AND (TBU2.FMATERIALID = sst.FMASTERID OR (TBU2.FMATERIALID = 0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE R2 WHERE R2.FDestUnitId = TBU2.FDestUnitId AND R2.FCurrentUnitid = TBU2.FCurrentUnitid AND R2.FMATERIALID = sst.FMASTERID))) ) mt;");

            return sb;
        }

        #region 明细报表
        /// <summary>
        /// 设置表结构
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        private void SetRptData(string tableName, IRptParams filter)
        {
            // GetWhere runs first because it also sets the table names and column expressions
            // GetRptDataSql splices in; GetRptDataSql then sets DeptLength and fills the staging
            // table.
            string strWhere = GetWhere(filter);
            GetRptDataSql(strWhere);
            StringBuilder sb = new StringBuilder();
            // ROW_NUMBER supplies FIDENTITYID; ordering by organization name then master id places
            // each organization's header row, with FmasterId 0, ahead of its quantity rows.
            KSQL_SEQ = "ROW_NUMBER() OVER(ORDER BY FSALEORGNAME,FmasterId ) FIDENTITYID";
            sb.AppendLine(" SELECT FSALEORGNAME,FMATERIALTYPENAME,FMATERIALNO FMATERIALNUMBER,");
            sb.AppendLine(" FMATERIALNAME,FMATERIALMODEL,FSTOREUNITNAME");
            // One FDpt column per department slot, matching the columns CreateTable generated from
            // the same DeptLength.
            for(int i = 1; i <= DeptLength; i++)
            {
                sb.AppendLine(" ,FDpt" + i);
            }

            // SELECT ... INTO creates tableName from the staging table, and the same batch then
            // truncates both staging tables.
            sb.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, tmpRptGbTbl));
            sb.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpFullRptTbl));
            sb.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptGbTbl));
            List<SqlObject> sqlObjects = new List<SqlObject>();
            sqlObjects.Add(new SqlObject(sb.ToString(), new List<SqlParam>() { }));
            DBUtils.ExecuteBatch(base.Context, sqlObjects);
        }

        //<summary>
        // 设置表结构
        // </summary>
        // <param name="tableName"></param>
        // <param name="filter"></param>
        private void SetSumRptData(string tableName, IRptParams filter)
        {
            // This path needs no department count, so both tables are created up front. The
            // full-table insert, the conversion and the final SELECT ... INTO go to the database
            // as one batch, in that order, because each step reads the table the previous one
            // filled.
            string strWhere = GetWhere(filter);
            StringBuilder sb = new StringBuilder();

            CreateFullSumTable();
            CreateSumTable();
            sb.Append(InsertFullSumTableData(strWhere));
            sb.Append(InsertSumTableData());
            // Rows are numbered by workshop then material, the same keys as the index
            // CreateSumTable builds.
            KSQL_SEQ = "ROW_NUMBER() OVER(ORDER BY FDptID,FmasterId ) FIDENTITYID";
            sb.AppendLine(" SELECT FDPTNAME,FMATERIALTYPENAME,FMATERIALNO FMATERIALNUMBER,FMATERIALNAME,FMATERIALMODEL,");
            sb.AppendLine(" FSTOREUNITNAME,FQTY,FInvStockQTY,FSAFEQTY,FLOWSTQTY,FBaseUnitNAME,FBASEQTY,FQtyDecimal,FBaseQtyDecimal");


            sb.AppendLine(string.Format(" , {0} INTO {1} FROM {2}", KSQL_SEQ, tableName, tmpRptGbTbl));
            sb.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpFullRptTbl));
            sb.AppendLine(string.Format(" TRUNCATE TABLE {0} ", tmpRptGbTbl));
            List<SqlObject> sqlObjects = new List<SqlObject>();
            sqlObjects.Add(new SqlObject(sb.ToString(), new List<SqlParam>() { }));
            DBUtils.ExecuteBatch(base.Context, sqlObjects);
        }
        /// <summary>
        ///设置报表标题头
        /// </summary>
        protected ReportHeader BuildRptHeader(IRptParams filter)
        {
            // Column keys must equal the aliases selected into the report table, for example
            // FMATERIALNUMBER, which both SELECT ... INTO statements use for FMATERIALNO.
            ReportHeader rptHeader = new ReportHeader();
            if (RptType == "1")
            {
                // 明细报表
                rptHeader.AddChild("FSALEORGNAME", new LocaleValue(ResManager.LoadKDString("门店", "016003000000222", SubSystemType.SCM), Context.UserLocale.LCID));
                rptHeader.AddChild("FMATERIALTYPENAME", new LocaleValue(ResManager.LoadKDString("物料类型", "016003000000044", SubSystemType.SCM), Context.UserLocale.LCID));
                rptHeader.AddChild("FMATERIALNUMBER", new LocaleValue(ResManager.LoadKDString("物料编码", "016053000000034", SubSystemType.SCM), Context.UserLocale.LCID));
                rptHeader.AddChild("FMATERIALNAME", new LocaleValue(ResManager.LoadKDString("物料名称", "016053000000035", SubSystemType.SCM), Context.UserLocale.LCID));
                rptHeader.AddChild("FMATERIALMODEL", new LocaleValue(ResManager.LoadKDString("规格型号", "016003000000046", SubSystemType.SCM), Context.UserLocale.LCID));
                rptHeader.AddChild("FSTOREUNITNAME", new LocaleValue(ResManager.LoadKDString("单位(库存)", "016003000000225", SubSystemType.SCM), Context.UserLocale.LCID));
                // The department columns sit under one grouped quantity caption and are captioned
                // only by position, because the real department names arrive per organization in
                // the header data row.
                ListHeader qtyHeader = rptHeader.AddChild();
                qtyHeader.Caption = new LocaleValue(ResManager.LoadKDString("数量", "016003000000227", SubSystemType.SCM), Context.UserLocale.LCID);
                // Adds as many children as the last build counted in DeptLength, and none when it
                // is 0.
                for (int i = 1; i <= DeptLength; i++)
                {
                    qtyHeader.AddChild("FDpt" + i, new LocaleValue(ResManager.LoadKDString("部门" + i, "016003000000177", SubSystemType.SCM), Context.UserLocale.LCID));
                }
            }
            else 
            {
                // 汇总报表
                rptHeader.AddChild("FDPTNAME", new LocaleValue(ResManager.LoadKDString("生产车间", "016003000000050", SubSystemType.SCM), Context.UserLocale.LCID));
                rptHeader.AddChild("FMATERIALTYPENAME", new LocaleValue(ResManager.LoadKDString("物料类型", "016003000000051", SubSystemType.SCM), Context.UserLocale.LCID));
                rptHeader.AddChild("FMATERIALNUMBER", new LocaleValue(ResManager.LoadKDString("物料编码", "016053000000052", SubSystemType.SCM), Context.UserLocale.LCID));
                rptHeader.AddChild("FMATERIALNAME", new LocaleValue(ResManager.LoadKDString("物料名称", "016053000000053", SubSystemType.SCM), Context.UserLocale.LCID));
                rptHeader.AddChild("FMATERIALMODEL", new LocaleValue(ResManager.LoadKDString("规格型号", "016003000000054", SubSystemType.SCM), Context.UserLocale.LCID));
                rptHeader.AddChild("FSTOREUNITNAME", new LocaleValue(ResManager.LoadKDString("单位(库存)", "016003000000055", SubSystemType.SCM), Context.UserLocale.LCID));
                // The quantity columns are declared as SqlDecimal; FQTY, FInvStockQTY and FBASEQTY
                // are also the fields GetSummaryColumnInfo registers for summing.
                rptHeader.AddChild("FQTY", new LocaleValue(ResManager.LoadKDString("数量(库存)", "016003000000057", SubSystemType.SCM), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
                rptHeader.AddChild("FInvStockQTY", new LocaleValue(ResManager.LoadKDString("现有(库存)", "016003000000059", SubSystemType.SCM), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
                rptHeader.AddChild("FSAFEQTY", new LocaleValue(ResManager.LoadKDString("安全(库存)", "016003000000060", SubSystemType.SCM), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
                rptHeader.AddChild("FLOWSTQTY", new LocaleValue(ResManager.LoadKDString("最小(库存)", "016003000000061", SubSystemType.SCM), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
                rptHeader.AddChild("FBASEUNITNAME", new LocaleValue(ResManager.LoadKDString("单位(基本)", "016003000000056", SubSystemType.SCM), Context.UserLocale.LCID));
                rptHeader.AddChild("FBASEQTY", new LocaleValue(ResManager.LoadKDString("数量(基本)", "016003000000058", SubSystemType.SCM), Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            }


            return rptHeader;
        }

        /// <summary>
        /// 创建全量临时表
        /// </summary>
        protected void CreateFullTable()
        {
            // Each call takes a new temporary table name from IDBService and overwrites
            // tmpFullRptTbl. The FDpt columns here are DECIMAL because this table holds only
            // base-unit numbers.
            IDBService dBService = ServiceHelper.GetService<IDBService>();
            tmpFullRptTbl = dBService.CreateTemporaryTableName(Context);
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpFullRptTbl));
            sbSql.AppendLine(" FSALEORGID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine(" FSALEORGNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine(" FmasterId INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine(" FMATERIALNO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine(" FMATERIALNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine(" FMATERIALMODEL NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine(" FMATERIALTYPEID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine(" FMATERIALTYPENAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            for (int i = 1; i <= DeptLength; i++)
            {
                sbSql.AppendLine(" FDpt" + i + " DECIMAL(23,10) NULL DEFAULT(0), ");
            }
            sbSql.AppendLine(" FBaseUNITID INT NOT NULL DEFAULT(0) ");
            sbSql.AppendLine(" ) ");
            //排除命令执行的错误
            using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                //创建临时表，执行失败写日志响应异常，但不影响返回创建的临时表名
                DBUtils.Execute(Context, sbSql.ToString());

                scope.Complete();
            }

            List<SqlObject> sqlObjects = new List<SqlObject>();
            // The index covers organization and master id, and its name is derived from the
            // generated table name.
            string indexSql = string.Format("CREATE INDEX IX_{0} ON {1} (FSALEORGID,FmasterId);", tmpFullRptTbl, tmpFullRptTbl);
            sqlObjects.Add(new SqlObject(indexSql, new List<SqlParam>() { }));
            DBUtils.ExecuteBatch(base.Context, sqlObjects);
            sqlObjects.Clear();
        }

        /// <summary>
        /// 创建临时表
        /// </summary>
        protected void CreateTable()
        {
            // The staging table's FDpt columns are NVARCHAR rather than DECIMAL because each
            // organization's header row stores department names in them, while the rows below it
            // store converted quantities. Columns an insert leaves out default to an empty string.
            IDBService dBService = ServiceHelper.GetService<IDBService>();
            tmpRptGbTbl = dBService.CreateTemporaryTableName(this.Context);
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpRptGbTbl));
            sbSql.AppendLine(" FSALEORGID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine(" FSALEORGNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine(" FmasterId INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine(" FMATERIALNO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine(" FMATERIALNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine(" FMATERIALMODEL NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine(" FMATERIALTYPEID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine(" FMATERIALTYPENAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            for (int i = 1; i <= DeptLength; i++)
            {
                sbSql.AppendLine(" FDpt" + i + " NVARCHAR(100)  NULL DEFAULT(''), ");
            }
            sbSql.AppendLine(" FSTOREUNITID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine(" FSTOREUNITNAME NVARCHAR(100) NOT NULL DEFAULT('') ");
            sbSql.AppendLine(" ) ");
            //排除命令执行的错误
            using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                //创建临时表，执行失败写日志响应异常，但不影响返回创建的临时表名
                DBUtils.Execute(this.Context, sbSql.ToString());

                scope.Complete();
            }
        }

        /// <summary>
        /// 创建全量汇总临时表
        /// </summary>
        protected void CreateFullSumTable()
        {
            // Holds one base quantity and one inventory base quantity per material; it overwrites
            // tmpFullRptTbl as CreateFullTable does but needs no DeptLength.
            IDBService dBService = ServiceHelper.GetService<IDBService>();
            tmpFullRptTbl = dBService.CreateTemporaryTableName(Context);
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpFullRptTbl));
            sbSql.AppendLine(" FmasterId INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine(" FMATERIALNO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine(" FMATERIALNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine(" FMATERIALMODEL NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine(" FMATERIALTYPEID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine(" FMATERIALTYPENAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine(" FBaseUNITID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine(" FBaseQty DECIMAL(23,10) NULL DEFAULT(0), ");
            sbSql.AppendLine(" FInvStockBaseQty DECIMAL(23,10) NULL DEFAULT(0) ");
            sbSql.AppendLine(" ) ");
            //排除命令执行的错误
            using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                //创建临时表，执行失败写日志响应异常，但不影响返回创建的临时表名
                DBUtils.Execute(Context, sbSql.ToString());
                scope.Complete();
            }

            List<SqlObject> sqlObjects = new List<SqlObject>();
            // FmasterId is the key InsertSumTableData joins this table on.
            string indexSql = string.Format("CREATE INDEX IX_{0} ON {1} (FmasterId);", tmpFullRptTbl, tmpFullRptTbl);
            sqlObjects.Add(new SqlObject(indexSql, new List<SqlParam>() { }));
            DBUtils.ExecuteBatch(this.Context, sqlObjects);
            sqlObjects.Clear();
        }

        /// <summary>
        /// 创建汇总表
        /// </summary>
        protected void CreateSumTable()
        {
            IDBService dBService = ServiceHelper.GetService<IDBService>();
            // Summary staging table: FDptID holds the workshop id, and FQtyDecimal and
            // FBaseQtyDecimal hold unit precisions.
            tmpRptGbTbl = dBService.CreateTemporaryTableName(Context);
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpRptGbTbl));
            sbSql.AppendLine(" FDptID INT NULL DEFAULT(0), ");
            sbSql.AppendLine(" FDptNAME NVARCHAR(100) NULL DEFAULT(''), ");
            sbSql.AppendLine(" FmasterId INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine(" FMATERIALNO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine(" FMATERIALNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine(" FMATERIALMODEL NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine(" FMATERIALTYPEID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine(" FMATERIALTYPENAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine(" FStoreUNITID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine(" FSTOREUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine(" FQty DECIMAL(23,10) NULL DEFAULT(0), ");
            sbSql.AppendLine(" FInvStockQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            sbSql.AppendLine(" FSAFEQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            sbSql.AppendLine(" FLOWSTQTY DECIMAL(23,10) NULL DEFAULT(0), ");
            sbSql.AppendLine(" FBaseUNITID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine(" FBASEUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            sbSql.AppendLine(" FBaseQty DECIMAL(23,10) NULL DEFAULT(0), ");
            sbSql.AppendLine(" FQtyDecimal DECIMAL(23,10) NULL DEFAULT(0), ");
            sbSql.AppendLine(" FBaseQtyDecimal DECIMAL(23,10) NULL DEFAULT(0) ");
            sbSql.AppendLine(" ) ");
            //排除命令执行的错误
            using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.RequiresNew))
            {
                //创建临时表，执行失败写日志响应异常，但不影响返回创建的临时表名
                DBUtils.Execute(Context, sbSql.ToString());
                scope.Complete();
            }

            List<SqlObject> sqlObjects = new List<SqlObject>();
            string indexSql = string.Format("CREATE INDEX IX_{0} ON {1} (FDptID,FmasterId);", tmpRptGbTbl, tmpRptGbTbl);
            sqlObjects.Add(new SqlObject(indexSql, new List<SqlParam>() { }));
            DBUtils.ExecuteBatch(Context, sqlObjects);
            sqlObjects.Clear();
        }

        /// <summary>
        /// 获取过滤条件
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns></returns>
        private string GetWhere(IRptParams filter)
        {
            // As a side effect it sets BillType, HEADTABLE, ENTRYTABLE, RECORGID, RECDEPTID and
            // DATE, which every SQL builder in this class reads, so it must run before them.
            StringBuilder strSql = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            BillType = this.GetDataByKey(customFilter, "SourceBillType");
            // Bill type "1" takes the receiving organization and department from the entry row
            // (INSE) and "2" takes them from the header (INS); for "3" the purchasing organization
            // and department fill those roles.
            switch (BillType)
            {
                //要货申请汇总单
                case "1":
                    HEADTABLE = "T_SCMH_ApplyGoolsSum";
                    ENTRYTABLE = "T_SCMH_ApplyGoolsSumEntry";
                    RECORGID = "INSE.FRECORGID";
                    RECDEPTID = "INSE.FRECDEPTID";
                    DATE = "INS.FSUMDATE";
                    break;
                //销售出库单、采购组织
                case "2":
                    HEADTABLE = "T_SAL_OUTSTOCK";
                    ENTRYTABLE = "T_SAL_OUTSTOCKENTRY";
                    RECORGID = "INS.FRECORGID";
                    RECDEPTID = "INS.FRECDEPTID";
                    DATE = "INS.FDATE";
                    break;
                //采购订单
                case "3":
                    HEADTABLE = "t_PUR_POOrder";
                    ENTRYTABLE = "t_PUR_POOrderEntry";
                    RECORGID = "INS.FPURCHASEORGID";
                    RECDEPTID = "INS.FPURCHASEDEPTID";
                    DATE = "INS.FDATE";
                    break;
            }

            // DateType "2" or "3" replaces the bill type's date column with the creation or
            // approval date; any other value keeps the one chosen above. DATE must be final before
            // getAdvancedWhere substitutes it for FBeginDate.
            switch (customFilter["DateType"].ToString())
            {
                case "2":
                    DATE = "INS.FCREATEDATE";
                    DateTypeName = "创建时间";
                    break;
                case "3":
                    DATE = "INS.FAPPROVEDATE";
                    DateTypeName = "审核时间";
                    break;
            }

            strSql.Append(getAdvancedWhere(filter, this.BillType));

            // With no organization chosen, the always-false 1<>1 makes every query return nothing
            // instead of every organization. Example: OrgId "3, 5,,7" becomes "AND RECORGID in
            // (3,5,7)" with RECORGID's current expression.
            string orgIds = GetDataByKey(customFilter, "OrgId").Length > 0 ? ToIdList(customFilter["OrgId"].ToString()) : string.Empty;
            if (orgIds.Length > 0)
            {
                strSql.AppendLine(string.Format(" AND {0} in ({1})", RECORGID, orgIds));
            }
            else
            {
                strSql.AppendLine(" AND 1<>1");
            }
            // The begin date is inclusive; the end test uses less-than against the day after
            // EndDate, so rows stamped at any time on the end day are kept.
            if (GetDataByKey(customFilter, "BeginDate").Trim() != string.Empty)
            {
                dtBeginDate = Convert.ToDateTime(GetDataByKey(customFilter, "BeginDate"));
                strSql.AppendLine(string.Format(" AND {0} >= '{1}'  ", DATE, dtBeginDate));
            }
            if (GetDataByKey(customFilter, "EndDate").Trim() != string.Empty)
            {
                dtEndDate = Convert.ToDateTime(GetDataByKey(customFilter, "EndDate"));
                strSql.AppendLine(string.Format(" AND {0} < DATEADD(DD , 1,'{1}')", DATE, dtEndDate));
            }
            // A DocumentStatus of "0" adds no condition; any other value is compared with the
            // header's FDOCUMENTSTATUS.
            if (customFilter["DocumentStatus"].ToString() != "0")
            {
                strSql.AppendLine(string.Format(" AND INS.FDOCUMENTSTATUS = '{0}'", customFilter["DocumentStatus"].ToString().Replace("'", "''")));
            }
            // Category and material ranges compare numbers as strings, using the Number of the
            // selected object. A selector left at id 0 adds no bound, so either end of a range can
            // stay open.
            if (customFilter["BeginCategoryID_id"].ToString() != "0")
            {
                strSql.AppendLine(string.Format(" AND TMC.FNumber >= '{0}'", ((DynamicObject)customFilter["BeginCategoryID"])["Number"].ToString().Replace("'", "''")));
            }
            if (customFilter["EndCategoryID_id"].ToString() != "0")
            {
                strSql.AppendLine(string.Format(" AND TMC.FNumber <= '{0}'", ((DynamicObject)customFilter["EndCategoryID"])["Number"].ToString().Replace("'", "''")));
            }
            if (customFilter["BeginMaterialId_id"].ToString() != "0")
            {
                strSql.AppendLine(string.Format(" AND TBM.FNumber >= '{0}'", ((DynamicObject)customFilter["BeginMaterialId"])["Number"].ToString().Replace("'", "''")));
            }
            if (customFilter["EndMaterialId_id"].ToString() != "0")
            {
                strSql.AppendLine(string.Format(" AND TBM.FNumber <= '{0}'", ((DynamicObject)customFilter["EndMaterialId"])["Number"].ToString().Replace("'", "''")));
            }
            return strSql.ToString();
        }

        /// <summary>
        /// Splits a comma-separated list, drops blank entries and re-emits each entry as an Int64,
        /// so only numbers and commas reach the IN list. A non-numeric entry makes Convert.ToInt64
        /// throw a FormatException.
        /// </summary>
        private static string ToIdList(string ids)
        {
            return string.Join(",", ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(s => s.Trim().Length > 0)
                .Select(s => Convert.ToInt64(s.Trim()).ToString()));
        }

        private string getAdvancedWhere(IRptParams filter, string billType)
        {
            // Rewrites the platform's advanced filter string onto this report's aliases. Every
            // result begins with " where 1 = 1", so GetWhere can append AND clauses; an empty
            // filter returns at once and skips all substitutions.
            string strWhere = filter.FilterParameter.FilterString.Trim();

            if (strWhere != "")
            {
                strWhere = " where 1 = 1 AND " + strWhere;
            }
            else
            {
                strWhere = " where 1 = 1 ";
                return strWhere;
            }

            // FBeginDate becomes whatever DATE holds at this point; the organization placeholders
            // map to Org and Org_L, which every FROM clause here joins on RECORGID.
            strWhere = strWhere.Replace("FBeginDate", DATE);
            strWhere = strWhere.Replace("FOrgNumber", "Org.FNUMBER");
            strWhere = strWhere.Replace("FOrgName", "Org_L.FName");
            strWhere = strWhere.Replace("FDocumentStatus", "INS.FDOCUMENTSTATUS");
            strWhere = strWhere.Replace("FBillNo", "INS.FBillNo");
            strWhere = strWhere.Replace("FMATERIALTYPENO", "TMC.FNumber");
            strWhere = strWhere.Replace("FMATERIALTYPENAME", "TMC_L.FNAME");
            strWhere = strWhere.Replace("FMatNumber", "TBM.FNUMBER");
            strWhere = strWhere.Replace("FMatName", "TBM_L.FNAME");
            strWhere = strWhere.Replace("FMatModel", "TBM_L.FSPECIFICATION");

            // Supplier fields are mapped only for purchase orders. For other bill types, a filter
            // naming them raises a validation exception instead of producing SQL against unjoined
            // aliases.
            switch (billType)
            {
                case "3":
                    strWhere = strWhere.Replace("FSuppliorNumber", "TBS.FNUMBER");
                    strWhere = strWhere.Replace("FSuppliorName", "TBS_L.FNAME");
                    break;
                default:
                    if (strWhere.Contains("FSuppliorNumber") || strWhere.Contains("FSuppliorName"))
                    {
                        throw new KDExceptionValidate("filter", "过滤条件", "【供应商】仅在单据类型为采购订单时才可作为条件，请确认!");
                    }
                    break;
            }
            // Remarks map to the header note only for bill type "1", and other bill types reject
            // them in the same way.
            switch (billType)
            {
                //要货申请单
                case "1":
                    strWhere = strWhere.Replace("FRemarks", "INS.FNOTE");
                    break;
                default:
                    if (strWhere.Contains("FRemarks"))
                    {
                        throw new KDExceptionValidate("filter", "过滤条件", "【备注】仅在单据类型为要货申请汇总单时才可作为条件，请确认!");
                    }
                    break;
            }
            // The filter is cut at OR, AND and parentheses, and any fragment mentioning a stock
            // field is replaced by 1 = 1, so those conditions never reach the SQL. Example: "
            // where 1 = 1 AND (FStockNo = 'A') AND INS.FBillNo = 'X'" yields the fragment
            // "FStockNo = 'A'" and becomes "( 1 = 1 ) AND INS.FBillNo = 'X'" after the prefix.
            List<string> list = strWhere.Split(new string[] { "OR", "AND", "(", ")" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            foreach (string str in list)
            {
                if (str.Contains("FStockNo") || str.Contains("FStockName"))
                {
                    strWhere = strWhere.Replace(str, " 1 = 1 ");
                }
            }
            return strWhere;
        }
        #endregion

        #endregion
    }
}
