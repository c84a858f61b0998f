/*
 * Builds a report that breaks purchase receipts down by supplier and purchaser. It has two blocks,
 * "in-stock" (进仓) and "direct" (直拨), and each block has one column per material group plus taxless
 * and tax-inclusive totals. Initialize reserves three temporary table names.
 * BuilderReportSqlAndTempTable then reads the distinct material groups of each block into
 * objCellInstock and objCellDirect and runs one SQL batch. That batch fills two pivot tables and a
 * table of all matching supplier/purchaser pairs, joins them into the report table and drops the
 * three. GetReportHeaders and GetSummaryColumnInfo build their dynamic columns from the same two
 * group lists, so their keys must match the aliases that GetRptDataSql generates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// The temporary table names, group lists, sort fields and helpers such as GetDataByKey,
    /// ContactString and DropTmpTbl are not declared in this class and come from
    /// ProviderInDirectSumRptCommon.
    /// </summary>
    [System.ComponentModel.Description("供应商入库直拨汇总报表服务端插件")]
    public class ProviderInDirectSumRpt : ProviderInDirectSumRptCommon
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            this.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue("供应商入库直拨汇总表", this.Context.UserLocale.LCID);

            // The names are reserved once per report instance. Every later GetRptDataSql run
            // reuses them, and each batch creates and drops the tables under the same names.
            CreateDataTable();

            base.Initialize();
        }

        /// <summary>
        /// 创建临时表
        /// </summary>
        protected void CreateDataTable()
        {
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            // Holds the in-stock pivot built by the first SELECT INTO in GetRptDataSql.
            this.tmpRptTblInstock = dbService.CreateTemporaryTableName(this.Context);
            // Holds the direct pivot built by the second SELECT INTO.
            this.tmpRptTblDirect = dbService.CreateTemporaryTableName(this.Context);
            // Holds the distinct supplier/purchaser pairs that drive the final join.
            this.tmpRptTblTotal = dbService.CreateTemporaryTableName(this.Context);
        }

        #region 报表标题
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Titles are added only when both dates are present. With either date missing, even
            // the supplier and purchaser scopes are left out.
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;

            ReportTitles reportTitle = new ReportTitles();
            //提取过滤条件数据 
            if (GetDataByKey(customFilter, "FBeginDate").Length > 0 && GetDataByKey(customFilter, "FEndDate").Length > 0)
            {
                reportTitle.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
                reportTitle.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate")).ToShortDateString());

                // GetTitleScrope turns the begin/end objects into a text such as
                // "S001(Name)--S009(Name)", or an open-ended or all-records caption.
                reportTitle.AddTitle("FProviderScope", GetTitleScrope(customFilter["FBeginSupplierNo"] as DynamicObject,
                    customFilter["FEndSupplierNo"] as DynamicObject));
                reportTitle.AddTitle("FPurchaserScope", GetTitleScrope(customFilter["FBeginPurchaserNo"] as DynamicObject,
                    customFilter["FEndPurchaserNo"] as DynamicObject));
            }
            return reportTitle;
        }
        #endregion

        #region 报表头

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // The supplier and purchaser columns are always present. The columns added after them
            // depend on the group lists filled in BuilderReportSqlAndTempTable.
            ReportHeader header = new ReportHeader();
            header.AddChild("FSUPPLIERName", new LocaleValue("供应商", this.Context.UserLocale.LCID));
            header.AddChild("FPURCHASERName", new LocaleValue("采购员", this.Context.UserLocale.LCID));
            // The two total columns appear only when at least one group exists. This matches
            // GetRptDataSql, which emits FTotal and FAllTotal only in that case, and
            // GetSummaryColumnInfo, which sums them under the same condition.
            if (objCellInstock.Count > 0 || objCellDirect.Count > 0)
            {
                header.AddChild("FTotal", new LocaleValue("不含税合计", this.Context.UserLocale.LCID));
                header.AddChild("FAllTotal", new LocaleValue("含税合计", this.Context.UserLocale.LCID));
            }
            if (objCellInstock.Count > 0)
            {

                // An unnamed parent header groups all in-stock material group columns under one
                // caption.
                ListHeader childHeader = header.AddChild();
                childHeader.Caption = new LocaleValue("进仓", this.Context.UserLocale.LCID);
                for (int i = 0; i < objCellInstock.Count; i++)
                {
                    // The key "InStock" plus the group id must equal the alias produced in
                    // GetRptDataSql, for example InStock101. The caption is the group name
                    // returned by GetMaterialGroup.
                    childHeader.AddChild("InStock" + objCellInstock[i]["FColNameInStock"].ToString(), new LocaleValue(objCellInstock[i]["FNameInStock"].ToString()), SqlStorageType.SqlDecimal, true);// 物料分组
                }
            }
            if (objCellDirect.Count > 0)
            {
                // A second parent header does the same for the direct block. The "Direct" prefix
                // keeps the keys distinct when the same group id occurs in both blocks.
                ListHeader childHeader = header.AddChild();
                childHeader.Caption = new LocaleValue("直拨", this.Context.UserLocale.LCID);
                for (int i = 0; i < objCellDirect.Count; i++)
                {
                    childHeader.AddChild("Direct" + objCellDirect[i]["FColNameDirect"].ToString(), new LocaleValue(objCellDirect[i]["FNameDirect"].ToString()), SqlStorageType.SqlDecimal, true);// 物料分组
                }
            }
            return header;
        }
        #endregion

        /// <summary>
        /// 获取产品类型相关项
        /// </summary>
        /// <param name="InStockType">0:进仓 1：直拨</param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetMaterialGroup(int InStockType, IRptParams filter)
        {
            // Overwrites the quick filter with the combined custom and advanced conditions. This
            // gives the group query exactly the same filter text as the data queries, so every
            // group found here gets a matching pivot column.
            filter.FilterParameter.QuickFilterString = ContactString(GetWhere(filter), getAdvancedWhere(filter));

            StringBuilder strSql = new StringBuilder();
            string fBillTypeID = string.Empty;
            string returnBillTypeId = string.Empty;

            // 0 selects the in-stock bill types, and any other value selects the direct ones. Each
            // side pairs one receipt bill type with one return bill type.
            if (InStockType == 0)
            {
                fBillTypeID = "a1ff32276cd9469dad3bf2494366fa4f";//进仓入库
                returnBillTypeId = "583ed26e77664a9d8346e78aa917ce08";//进仓退料        
                // The group id is returned twice: as the column-name suffix and as the value
                // matched in the CASE expressions. The name falls back to a fixed caption when the
                // group has no localized name.
                strSql.AppendLine("select M.FMATERIALGROUP as FColNameInStock,M.FMATERIALGROUP as FNumberInStock,isnull(MGL.FNAME,'空物料分组') as FNameInStock ");
            }
            else
            {
                fBillTypeID = "5fb172652c004717bb08bfa85972982b";//直拨入库
                returnBillTypeId = "e3f4411a35224a0f94de42b352ddf92e";//直拨退料             
                strSql.AppendLine("select M.FMATERIALGROUP as FColNameDirect,M.FMATERIALGROUP as FNumberDirect,isnull(MGL.FNAME,'空物料分组') as FNameDirect ");
            }
            // Receipts and returns are unioned, so a group that occurs only on returns still gets
            // its own column.
            strSql.AppendLine(" from (");
            strSql.AppendLine("select ST.FPURCHASEORGID,ST.FSUPPLIERID,ST.FPURCHASERID,ST.FDATE,STE.FMATERIALID ");
            strSql.AppendLine("from T_STK_INSTOCK ST ");
            strSql.AppendLine("left join T_STK_INSTOCKENTRY STE on ST.FID=STE.FID ");
            strSql.AppendLine(string.Format("inner join T_BAS_BILLTYPE BT on ST.FBILLTYPEID=BT.FBILLTYPEID and BT.FBILLTYPEID='{0}' ", fBillTypeID));
            strSql.AppendLine(" union all ");
            strSql.AppendLine("select ST.FPURCHASEORGID,ST.FSUPPLIERID,ST.FPURCHASERID,ST.FDATE,STE.FMATERIALID ");
            strSql.AppendLine("from T_PUR_MRB ST ");
            strSql.AppendLine("left join T_PUR_MRBENTRY STE on ST.FID=STE.FID ");
            strSql.AppendLine(string.Format("inner join T_BAS_BILLTYPE BT on ST.FBILLTYPEID=BT.FBILLTYPEID and BT.FBILLTYPEID='{0}' ", returnBillTypeId));
            strSql.AppendLine(" ) ST");
            // These joins expose the ORG, ORGL, SU, SUL, BU and BUL aliases, because the filter
            // text built by GetWhere and getAdvancedWhere refers to them.
            strSql.AppendLine("left join T_ORG_Organizations ORG on ST.FPURCHASEORGID=ORG.FORGID ");
            strSql.AppendLine(string.Format("left join T_ORG_ORGANIZATIONS_L ORGL on ST.FPURCHASEORGID=ORGL.FORGID and ORGL.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine("left join T_BD_SUPPLIER SU on ST.FSUPPLIERID=SU.FSUPPLIERID ");
            strSql.AppendLine(string.Format("left join T_BD_SUPPLIER_L SUL on ST.FSUPPLIERID=SUL.FSUPPLIERID and SUL.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine("left join V_BD_BUYER BU on ST.FPURCHASERID=BU.fid ");
            strSql.AppendLine(string.Format("left join V_BD_BUYER_L BUL on ST.FPURCHASERID=BUL.fid and BUL.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            // The material and material group joins supply the grouping key and its localized
            // name.
            strSql.AppendLine("left join T_BD_MATERIAL M on ST.FMATERIALID=M.FMATERIALID ");
            strSql.AppendLine("left join T_BD_MATERIALGROUP MG on M.FMATERIALGROUP=MG.FID ");
            strSql.AppendLine(string.Format("left join T_BD_MATERIALGROUP_L MGL ON M.FMATERIALGROUP=MGL.FID and MGL.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine("where 1=1 ");
            strSql.AppendLine(string.Format(" {0} ", filter.FilterParameter.QuickFilterString));
            // Produces one row per distinct material group id among the filtered rows, so the row
            // count equals the number of pivot columns in that block.
            strSql.AppendLine(" group by M.FMATERIALGROUP,MGL.FNAME");

            DynamicObjectCollection objCell = DBUtils.ExecuteDynamicObject(this.Context, strSql.ToString());

            return objCell;
        }


        /// <summary>
        /// 过滤条件处理
        /// </summary>
        /// <param name="filter"></param>
        private string GetWhere(IRptParams filter)
        {
            // Every condition starts with " AND ", so the result can be appended directly after
            // "where 1=1".
            StringBuilder whereSql = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // The organization value is reduced to a comma-separated list of numeric ids by
            // ToIdList.
            string orgIds = GetDataByKey(customFilter, "FPurchaseOrgId").Length > 0
                ? ToIdList(customFilter["FPurchaseOrgId"].ToString())
                : string.Empty;
            if (orgIds.Length > 0)
            {
                whereSql.AppendLine(string.Format(" AND ST.FPURCHASEORGID IN ({0})", orgIds));

            }
            else
            {
                // With no usable organization id, the condition is always false and every query
                // returns no rows, giving an empty report.
                whereSql.AppendLine(" AND 1<>1");
            }

            // A null value or the text "0" is treated as an unset date, and the bound is skipped.
            if (customFilter["FBeginDate"] != null && customFilter["FBeginDate"].ToString() != "0")
            {
                // The start date is an inclusive lower bound on the bill date.
                whereSql.AppendLine(string.Format(" AND ST.FDATE >= '{0}'",
                    Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate"))));
            }

            if (customFilter["FEndDate"] != null && customFilter["FEndDate"].ToString() != "0")
            {
                // The end date is an inclusive upper bound, compared against the converted value
                // as is.
                whereSql.AppendLine(string.Format(" AND ST.FDATE <= '{0}'",
                     Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate"))));
            }

            // Supplier bounds compare supplier numbers as text, so the range follows string order,
            // not numeric order.
            if (customFilter["FBeginSupplierNo"] != null && customFilter["FBeginSupplierNo"].ToString() != "0")
            {
                whereSql.AppendLine(string.Format(" AND SU.FNUMBER >= '{0}'",
                    (customFilter["FBeginSupplierNo"] as DynamicObject)["Number"].ToString().Replace("'", "''")));
            }

            if (customFilter["FEndSupplierNo"] != null && customFilter["FEndSupplierNo"].ToString() != "0")
            {
                whereSql.AppendLine(string.Format(" AND SU.FNUMBER <= '{0}'",
                    (customFilter["FEndSupplierNo"] as DynamicObject)["Number"].ToString().Replace("'", "''")));
            }

            // Purchaser bounds read the "FNumber" property of the selected object and are skipped
            // when it is null or when GetDataByKey yields nothing.
            if (GetDataByKey(customFilter, "FBeginPurchaserNo").Length > 0
                && (customFilter["FBeginPurchaserNo"] as DynamicObject)["FNumber"] != null)
            {
                whereSql.AppendLine(string.Format(" AND BU.FNumber >= '{0}'",
                    (customFilter["FBeginPurchaserNo"] as DynamicObject)["FNumber"].ToString().Replace("'", "''")));
            }

            if (GetDataByKey(customFilter, "FEndPurchaserNo").Length > 0
                && (customFilter["FEndPurchaserNo"] as DynamicObject)["FNumber"] != null)
            {
                whereSql.AppendLine(string.Format(" AND BU.FNumber <= '{0}'",
                    (customFilter["FEndPurchaserNo"] as DynamicObject)["FNumber"].ToString().Replace("'", "''")));
            }

            return whereSql.ToString();
        }
        /// <summary>
        /// 首页过滤条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string getAdvancedWhere(IRptParams filter)
        {
            string whereSql = "";
            // Starts from the advanced filter text, whose field keys do not yet match the query
            // aliases.
            whereSql = filter.FilterParameter.FilterString.Trim();
            // Each replacement maps a filter field key to the aliased column used in the report
            // queries. For example, FSupplierNo becomes SU.FNUMBER.
            whereSql = whereSql.Replace("FDate", "ST.FDATE");
            whereSql = whereSql.Replace("FStockOrgNo", "ORG.FNUMBER");
            whereSql = whereSql.Replace("FStockOrgName", "ORGL.FNAME");
            whereSql = whereSql.Replace("FSupplierNo", "SU.FNUMBER");
            whereSql = whereSql.Replace("FSupplierName", "SUL.FNAME");
            whereSql = whereSql.Replace("FPurchaserNo", "BU.FNUMBER");
            whereSql = whereSql.Replace("FPurchaserName", "BUL.FNAME");

            // An empty filter stays empty, so nothing is appended after "where 1=1".
            if (whereSql != "")
            {
                whereSql = " AND " + whereSql;
            }
            return whereSql;
        }

        #region 数据查询
        /// <summary>
        /// 生成临时表
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // Sets the combined filter before anything runs. GetRptDataSql embeds
            // QuickFilterString in all three of its source queries.
            filter.FilterParameter.QuickFilterString = ContactString(GetWhere(filter), getAdvancedWhere(filter));

            // The group lists must be loaded before SetRptData, because GetRptDataSql builds one
            // pivot column per entry. The headers and summary fields later read the same lists.
            objCellInstock = GetMaterialGroup(0, filter);// 进仓

            objCellDirect = GetMaterialGroup(1, filter);// 直拨
            // 查询业务数据
            SetRptData(tableName, filter);
        }

        /// <summary>
        /// 查询实物的SQL
        /// </summary>
        /// <returns></returns>
        private void SetRptData(string tableName, IRptParams filter)
        {

            // The whole report script goes out as one SqlObject with no parameters. The temporary
            // tables are therefore created, joined and dropped in a single batch.
            List<SqlObject> listSql = new List<SqlObject>();
            StringBuilder tmpSql = new StringBuilder();
            tmpSql.AppendLine(GetRptDataSql(tableName, filter));
            listSql.Add(new SqlObject(tmpSql.ToString(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, listSql);
        }

        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            StringBuilder strSql = new StringBuilder();
            string strSqlTot = string.Empty;
            string strSqlAllTot = "";

            // First statement: one row per supplier/purchaser with a column per in-stock group.
            // Each column is the sum of FAmount where the material's group equals that id.
            strSql.AppendLine("select ");
            for (int i = 0; i < objCellInstock.Count; i++)
            {
                if (strSqlTot == string.Empty)
                {
                    // The same CASE sum is also chained into a running total. For example, with
                    // groups 101 and 102 the total is isnull(sum(case … when 101
                    // …),0)+isnull(sum(case … when 102 …),0).
                    strSqlTot = "isnull(sum(case M.FMATERIALGROUP when " + objCellInstock[i]["FNumberInStock"].ToString() + " then  FAmount  end),0)";
                }
                else
                {
                    strSqlTot = strSqlTot + "+isnull(sum(case M.FMATERIALGROUP when " + objCellInstock[i]["FNumberInStock"].ToString() + " then  FAmount  end),0)";
                }
                // Each column is net of returns, because return rows carry negated amounts. For
                // example, a receipt of 500 and a return of 200 in group 101 for one pair give
                // InStock101 = 300.
                strSql.AppendLine("isnull(sum(case M.FMATERIALGROUP when " + objCellInstock[i]["FNumberInStock"].ToString() + " then  FAmount  end),0) as InStock" + objCellInstock[i]["FColNameInStock"].ToString() + ", ");

                // The tax-inclusive total is built the same way from FAllAmount.
                if (string.IsNullOrEmpty(strSqlAllTot))
                {
                    strSqlAllTot = "isnull(sum(case M.FMATERIALGROUP when " + objCellInstock[i]["FNumberInStock"].ToString() + " then  FAllAmount  end),0)";
                }
                else
                {
                    strSqlAllTot = strSqlAllTot + "+isnull(sum(case M.FMATERIALGROUP when " + objCellInstock[i]["FNumberInStock"].ToString() + " then  FAllAmount  end),0)";
                }
            }
            // Each emitted line ends with a comma, so the fixed supplier and purchaser columns can
            // always follow. With no groups, the statement selects only those columns.
            if (strSqlTot != string.Empty)
            {
                strSql.AppendLine(strSqlTot + " as FTotalInStock,");
            }

            if (!string.IsNullOrEmpty(strSqlAllTot))
            {
                strSql.AppendLine(strSqlAllTot + " as FAllTotalInStock,");
            }

            strSql.AppendLine("ST.FSUPPLIERID,SUL.FNAME FSupplierName,ST.FPURCHASERID,BUL.FNAME FPurchaserName ");
            // SELECT INTO creates the temporary table from the result, so its columns follow the
            // aliases built above.
            strSql.AppendLine(string.Format("INTO {0}", tmpRptTblInstock));
            strSql.AppendLine(" from ( ");
            strSql.AppendLine("select ST.FPURCHASEORGID,ST.FSUPPLIERID,ST.FPURCHASERID,ST.FDATE,STE.FMATERIALID,STEF.FAMOUNT,STEF.FALLAMOUNT ");
            strSql.AppendLine("from T_STK_INSTOCK ST ");
            strSql.AppendLine("left join T_STK_INSTOCKFIN STF on ST.FID=STF.FID ");
            strSql.AppendLine("left join T_STK_INSTOCKENTRY STE on ST.FID=STE.FID ");
            strSql.AppendLine("left join T_STK_INSTOCKENTRY_F STEF on STE.FENTRYID=STEF.FENTRYID ");
            strSql.AppendLine("inner join T_BAS_BILLTYPE BT on ST.FBILLTYPEID=BT.FBILLTYPEID and BT.FBILLTYPEID='a1ff32276cd9469dad3bf2494366fa4f' ");
            strSql.AppendLine(" union all ");
            // Return lines are negated so that summing them reduces the receipt amounts.
            strSql.AppendLine("select ST.FPURCHASEORGID,ST.FSUPPLIERID,ST.FPURCHASERID,ST.FDATE,STE.FMATERIALID,0-STEF.FAMOUNT as FAMOUNT,0-STEF.FALLAMOUNT as FALLAMOUNT ");
            strSql.AppendLine("from T_PUR_MRB ST ");
            strSql.AppendLine("left join T_PUR_MRBFIN STF on ST.FID=STF.FID ");
            strSql.AppendLine("left join T_PUR_MRBENTRY STE on ST.FID=STE.FID ");
            strSql.AppendLine("left join T_PUR_MRBENTRY_F STEF on STE.FENTRYID=STEF.FENTRYID ");
            strSql.AppendLine("inner join T_BAS_BILLTYPE BT on ST.FBILLTYPEID=BT.FBILLTYPEID and BT.FBILLTYPEID='583ed26e77664a9d8346e78aa917ce08' ");
            strSql.AppendLine(" ) ST ");
            strSql.AppendLine("left join T_ORG_Organizations ORG on ST.FPURCHASEORGID=ORG.FORGID ");
            strSql.AppendLine(string.Format("left join T_ORG_ORGANIZATIONS_L ORGL on ST.FPURCHASEORGID=ORGL.FORGID and ORGL.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine("left join T_BD_SUPPLIER SU on ST.FSUPPLIERID=SU.FSUPPLIERID ");
            strSql.AppendLine(string.Format("left join T_BD_SUPPLIER_L SUL on ST.FSUPPLIERID=SUL.FSUPPLIERID and SUL.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine("left join V_BD_BUYER BU on ST.FPURCHASERID=BU.fid ");
            strSql.AppendLine(string.Format("left join V_BD_BUYER_L BUL on ST.FPURCHASERID=BUL.fid and BUL.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine("left join T_BD_MATERIAL M on ST.FMATERIALID=M.FMATERIALID ");
            strSql.AppendLine(string.Format("left join T_BD_MATERIAL_L ML on ST.FMATERIALID=ML.FMATERIALID and ML.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine("left join T_BD_MATERIALGROUP MG on M.FMATERIALGROUP=MG.FID ");
            strSql.AppendLine(string.Format("left join T_BD_MATERIALGROUP_L MGL ON M.FMATERIALGROUP=MGL.FID and MGL.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));

            strSql.AppendLine("where 1=1 ");
            strSql.AppendLine(string.Format(" {0} ", filter.FilterParameter.QuickFilterString));
            // Grouping by supplier and purchaser ids plus their names yields one row per pair.
            strSql.AppendLine("group by ST.FSUPPLIERID,SUL.FNAME,ST.FPURCHASERID,BUL.FNAME ");

            // Both totals are cleared, because the direct block reuses the same variables.
            strSqlTot = string.Empty;
            strSqlAllTot = "";
            strSql.AppendLine("select ");
            // Second statement: the same pivot for the direct bill types, written to
            // tmpRptTblDirect with the "Direct" column prefix.
            for (int i = 0; i < objCellDirect.Count; i++)
            {
                if (strSqlTot == string.Empty)
                {
                    strSqlTot = "isnull(sum(case M.FMATERIALGROUP when " + objCellDirect[i]["FNumberDirect"].ToString() + " then  FAmount  end),0)";
                }
                else
                {
                    strSqlTot = strSqlTot + "+isnull(sum(case M.FMATERIALGROUP when " + objCellDirect[i]["FNumberDirect"].ToString() + " then  FAmount  end),0)";
                }
                strSql.AppendLine("isnull(sum(case M.FMATERIALGROUP when " + objCellDirect[i]["FNumberDirect"].ToString() + " then  FAmount  end),0) as Direct" + objCellDirect[i]["FColNameDirect"].ToString() + ", ");

                if (string.IsNullOrEmpty(strSqlAllTot))
                {
                    strSqlAllTot = "isnull(sum(case M.FMATERIALGROUP when " + objCellDirect[i]["FNumberDirect"].ToString() + " then  FAllAmount  end),0)";
                }
                else
                {
                    strSqlAllTot = strSqlAllTot + "+isnull(sum(case M.FMATERIALGROUP when " + objCellDirect[i]["FNumberDirect"].ToString() + " then  FAllAmount  end),0)";
                }
            }
            if (strSqlTot != string.Empty)
            {
                strSql.AppendLine(strSqlTot + " as FTotalDirect,");
            }

            if (!string.IsNullOrEmpty(strSqlAllTot))
            {
                strSql.AppendLine(strSqlAllTot + " as FAllTotalDirect,");
            }

            strSql.AppendLine("ST.FSUPPLIERID,SUL.FNAME FSupplierName,ST.FPURCHASERID,BUL.FNAME FPurchaserName ");
            strSql.AppendLine(string.Format("INTO {0}", tmpRptTblDirect));
            strSql.AppendLine(" from ( ");
            strSql.AppendLine("select ST.FPURCHASEORGID,ST.FSUPPLIERID,ST.FPURCHASERID,ST.FDATE,STE.FMATERIALID,STEF.FAMOUNT,STEF.FALLAMOUNT ");
            strSql.AppendLine("from T_STK_INSTOCK ST ");
            strSql.AppendLine("left join T_STK_INSTOCKFIN STF on ST.FID=STF.FID ");
            strSql.AppendLine("left join T_STK_INSTOCKENTRY STE on ST.FID=STE.FID ");
            strSql.AppendLine("left join T_STK_INSTOCKENTRY_F STEF on STE.FENTRYID=STEF.FENTRYID ");
            strSql.AppendLine("inner join T_BAS_BILLTYPE BT on ST.FBILLTYPEID=BT.FBILLTYPEID and BT.FBILLTYPEID='5fb172652c004717bb08bfa85972982b' ");
            strSql.AppendLine(" union all ");
            strSql.AppendLine("select ST.FPURCHASEORGID,ST.FSUPPLIERID,ST.FPURCHASERID,ST.FDATE,STE.FMATERIALID,0-STEF.FAMOUNT as FAMOUNT,0-STEF.FALLAMOUNT as FALLAMOUNT ");
            strSql.AppendLine("from T_PUR_MRB ST ");
            strSql.AppendLine("left join T_PUR_MRBFIN STF on ST.FID=STF.FID ");
            strSql.AppendLine("left join T_PUR_MRBENTRY STE on ST.FID=STE.FID ");
            strSql.AppendLine("left join T_PUR_MRBENTRY_F STEF on STE.FENTRYID=STEF.FENTRYID ");
            strSql.AppendLine("inner join T_BAS_BILLTYPE BT on ST.FBILLTYPEID=BT.FBILLTYPEID and BT.FBILLTYPEID='e3f4411a35224a0f94de42b352ddf92e' ");
            strSql.AppendLine(" ) ST ");
            strSql.AppendLine("left join T_ORG_Organizations ORG on ST.FPURCHASEORGID=ORG.FORGID ");
            strSql.AppendLine(string.Format("left join T_ORG_ORGANIZATIONS_L ORGL on ST.FPURCHASEORGID=ORGL.FORGID and ORGL.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine("left join T_BD_SUPPLIER SU on ST.FSUPPLIERID=SU.FSUPPLIERID ");
            strSql.AppendLine(string.Format("left join T_BD_SUPPLIER_L SUL on ST.FSUPPLIERID=SUL.FSUPPLIERID and SUL.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine("left join V_BD_BUYER BU on ST.FPURCHASERID=BU.fid ");
            strSql.AppendLine(string.Format("left join V_BD_BUYER_L BUL on ST.FPURCHASERID=BUL.fid and BUL.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine("left join T_BD_MATERIAL M on ST.FMATERIALID=M.FMATERIALID ");
            strSql.AppendLine(string.Format("left join T_BD_MATERIAL_L ML on ST.FMATERIALID=ML.FMATERIALID and ML.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine("left join T_BD_MATERIALGROUP MG on M.FMATERIALGROUP=MG.FID ");
            strSql.AppendLine(string.Format("left join T_BD_MATERIALGROUP_L MGL ON M.FMATERIALGROUP=MGL.FID and MGL.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));

            strSql.AppendLine("where 1=1 ");
            strSql.AppendLine(string.Format(" {0} ", filter.FilterParameter.QuickFilterString));
            strSql.AppendLine("group by ST.FSUPPLIERID,SUL.FNAME,ST.FPURCHASERID,BUL.FNAME ");

            // Third statement: every supplier/purchaser pair found on any of the four bill types.
            // This set drives the final join, so a pair present in only one block still gets a
            // row.
            strSql.AppendLine("select ST.FSUPPLIERID,SUL.FNAME FSupplierName,ST.FPURCHASERID,BUL.FNAME FPurchaserName ");
            strSql.AppendLine(string.Format("INTO {0}", tmpRptTblTotal));
            strSql.AppendLine(" from ( ");
            strSql.AppendLine("select ST.FPURCHASEORGID,ST.FSUPPLIERID,ST.FPURCHASERID,ST.FDATE,STE.FMATERIALID ");
            strSql.AppendLine("from T_STK_INSTOCK ST ");
            strSql.AppendLine("left join T_STK_INSTOCKFIN STF on ST.FID=STF.FID ");
            strSql.AppendLine("left join T_STK_INSTOCKENTRY STE on ST.FID=STE.FID ");
            strSql.AppendLine("left join T_STK_INSTOCKENTRY_F STEF on STE.FENTRYID=STEF.FENTRYID ");
            // This query joins neither material nor material group. That works because the filter
            // text refers only to the ST, ORG, SU and BU aliases and their localized tables, which
            // are joined here.
            strSql.AppendLine("inner join T_BAS_BILLTYPE BT on ST.FBILLTYPEID=BT.FBILLTYPEID and BT.FBILLTYPEID in ('a1ff32276cd9469dad3bf2494366fa4f','5fb172652c004717bb08bfa85972982b') ");
            strSql.AppendLine(" ");
            strSql.AppendLine(" union all ");
            strSql.AppendLine(" ");
            strSql.AppendLine("select ST.FPURCHASEORGID,ST.FSUPPLIERID,ST.FPURCHASERID,ST.FDATE,STE.FMATERIALID ");
            strSql.AppendLine("from T_PUR_MRB ST ");
            strSql.AppendLine("left join T_PUR_MRBFIN STF on ST.FID=STF.FID ");
            strSql.AppendLine("left join T_PUR_MRBENTRY STE on ST.FID=STE.FID ");
            strSql.AppendLine("left join T_PUR_MRBENTRY_F STEF on STE.FENTRYID=STEF.FENTRYID ");
            strSql.AppendLine("inner join T_BAS_BILLTYPE BT on ST.FBILLTYPEID=BT.FBILLTYPEID and BT.FBILLTYPEID in ('583ed26e77664a9d8346e78aa917ce08','e3f4411a35224a0f94de42b352ddf92e') ");
            strSql.AppendLine(" ) ST ");
            strSql.AppendLine("left join T_ORG_Organizations ORG on ST.FPURCHASEORGID=ORG.FORGID ");
            strSql.AppendLine(string.Format("left join T_ORG_ORGANIZATIONS_L ORGL on ST.FPURCHASEORGID=ORGL.FORGID and ORGL.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine("left join T_BD_SUPPLIER SU on ST.FSUPPLIERID=SU.FSUPPLIERID ");
            strSql.AppendLine(string.Format("left join T_BD_SUPPLIER_L SUL on ST.FSUPPLIERID=SUL.FSUPPLIERID and SUL.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine("left join V_BD_BUYER BU on ST.FPURCHASERID=BU.fid ");
            strSql.AppendLine(string.Format("left join V_BD_BUYER_L BUL on ST.FPURCHASERID=BUL.fid and BUL.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            strSql.AppendLine("where 1=1 ");
            strSql.AppendLine(string.Format(" {0} ", filter.FilterParameter.QuickFilterString));
            strSql.AppendLine(" group by ST.FSUPPLIERID,SUL.FNAME,ST.FPURCHASERID,BUL.FNAME ");

            // Rows are always ordered by supplier name first. Any user sort is appended as extra
            // ORDER BY terms, which must refer to columns of the joined tables.
            sumOrderby = "a.FSupplierName";
            if (filter.FilterParameter.SortString.Length > 0)
            {
                sumOrderby = sumOrderby + "," + filter.FilterParameter.SortString;
            }
            // The ordering becomes a ROW_NUMBER column named FIDENTITYID in the report table.
            KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", sumOrderby);

            // Final statement: pivot columns from both blocks, overall totals and all columns of
            // the pair table, written into the report table named by tableName.
            strSql.AppendLine("select ");
            for (int i = 0; i < objCellInstock.Count; i++)
            {
                // These names are selected without a table prefix. That works because the InStock
                // and Direct prefixes make every pivot name unique across b and c.
                strSql.AppendLine("InStock" + objCellInstock[i]["FColNameInStock"].ToString() + ", ");
            }
            for (int i = 0; i < objCellDirect.Count; i++)
            {
                strSql.AppendLine("Direct" + objCellDirect[i]["FColNameDirect"].ToString() + ", ");
            }
            // isnull covers pairs that have no row in one pivot table after the left join. With
            // only one block present, the totals come from that block alone. With no groups at
            // all, no total columns are emitted.
            if (objCellInstock.Count > 0 && objCellDirect.Count > 0)
            {
                strSql.AppendLine(" isnull(b.FTotalInStock,0)+isnull(c.FTotalDirect,0) as FTotal,");
                strSql.AppendLine(" isnull(b.FAllTotalInStock,0)+isnull(c.FAllTotalDirect,0) as FAllTotal,");
            }
            else if (objCellInstock.Count > 0 && objCellDirect.Count == 0)
            {
                strSql.AppendLine(" isnull(b.FTotalInStock,0) as FTotal,");
                strSql.AppendLine(" isnull(b.FAllTotalInStock,0) as FAllTotal,");
            }
            else if (objCellInstock.Count == 0 && objCellDirect.Count > 0)
            {
                strSql.AppendLine(" isnull(c.FTotalDirect,0) as FTotal,");
                strSql.AppendLine(" isnull(c.FAllTotalDirect,0) as FAllTotal,");
            }
            // Both pivot tables are left-joined on supplier and purchaser ids, so every pair in
            // the total table keeps its row.
            strSql.AppendLine(string.Format(" a.*, {0} INTO {1} FROM {2} a left join {3} b on a.FSUPPLIERID=b.FSUPPLIERID and a.FPURCHASERID=b.FPURCHASERID left join {4} c on a.FSUPPLIERID=c.FSUPPLIERID and a.FPURCHASERID=c.FPURCHASERID", KSQL_SEQ, tableName, tmpRptTblTotal, tmpRptTblInstock, tmpRptTblDirect));
            // The three intermediate tables are dropped in the same batch once the report table
            // has been filled.
            strSql.AppendLine(string.Format(" DROP TABLE {0} ", tmpRptTblTotal));
            strSql.AppendLine(string.Format(" DROP TABLE {0} ", tmpRptTblInstock));
            strSql.AppendLine(string.Format(" DROP TABLE {0} ", tmpRptTblDirect));
            return strSql.ToString();
        }
        /// <summary>
        /// 报表关闭时（退出首页时）
        /// </summary>
        public override void CloseReport()
        {
            base.CloseReport();
        }

        /// <summary>
        /// 关闭报表实例（关闭报表会话窗口时）
        /// </summary>
        public override void CloseReportInstance()
        {
            // DropTmpTbl is called before the base cleanup when the report window is closed.
            DropTmpTbl();
            base.CloseReportInstance();
        }
        #endregion


        /// <summary>
        /// 设置合计
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Every pivot column is summed, with keys built exactly as in GetReportHeaders.
            List<SummaryField> colList = new List<SummaryField>();
            SummaryField sumCol;

            for (int i = 0; i < objCellInstock.Count; i++)
            {
                sumCol = new SummaryField("InStock" + objCellInstock[i]["FColNameInStock"].ToString(), Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                colList.Add(sumCol);
            }
            for (int i = 0; i < objCellDirect.Count; i++)
            {
                sumCol = new SummaryField("Direct" + objCellDirect[i]["FColNameDirect"].ToString(), Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                colList.Add(sumCol);
            }

            // The total columns are summed only when they exist, that is, when either block has at
            // least one group.
            if (objCellInstock.Count > 0 || objCellDirect.Count > 0)
            {
                sumCol = new SummaryField("FTotal", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                colList.Add(sumCol);
                sumCol = new SummaryField("FAllTotal", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                colList.Add(sumCol);
            }
            return colList;
        }

        #region 私有方法
        /// <summary>
        /// Splits the text on commas, trims each part and keeps only parts that parse as long. For
        /// example, "100001, 100002,x" becomes "100001,100002". Input with no valid part gives an
        /// empty string, which GetWhere turns into an always-false condition.
        /// </summary>
        private static string ToIdList(string ids)
        {
            List<string> list = new List<string>();
            foreach (string part in ids.Split(','))
            {
                long id;
                if (long.TryParse(part.Trim(), out id))
                {
                    list.Add(id.ToString());
                }
            }
            return string.Join(",", list.ToArray());
        }

        /// <summary>
        /// Formats a "from--to" range as Number(Name). A missing end leaves that side of the "--"
        /// blank, as in "S001(Name)--". When neither bound has a number, the fixed all-records
        /// caption is returned.
        /// </summary>
        private string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string sTitleScope = string.Empty;
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                sTitleScope = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                sTitleScope += "--";
                sTitleScope += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                sTitleScope = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                sTitleScope += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                sTitleScope = "--";
                sTitleScope += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                sTitleScope = "全部";
            }
            return sTitleScope;
        }

        #endregion
    }
}
